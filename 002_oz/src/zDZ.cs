using oz.framework.db;

/// <summary>
/// Output of the embedded row store (implemented by RowOutputBase): index nodes write their links
/// through it and rows their values.
/// </summary>
internal interface zDZ
{
    void WritePosition(int position);
    void WriteSize(int size);
    void WriteType(DataType type);
    void WriteInt(int i);
    void WriteString(string s);
    void Write(object[] data, zSZ table);
}
