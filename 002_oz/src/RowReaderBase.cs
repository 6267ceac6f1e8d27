/// <summary>
/// Base of the row readers of the embedded row store (RowDataReader and its text form).
/// </summary>
internal abstract class RowReaderBase
{
    protected RowReaderBase()
    {
    }
}
