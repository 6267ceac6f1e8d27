/// <summary>
/// Records one inserted or deleted table row; Rollback undoes it by applying the opposite change to
/// the table, skipping checks.
/// </summary>
internal class SqlDelete
{
	private bool isDelete;
	private Table table;
	private object[] row;

	internal SqlDelete(bool delete, Table table, object[] row)
	{
		isDelete = delete;
		this.table = table;
		this.row = row;
	}

	internal void Rollback()
	{
		if (isDelete)
		{
			table.InsertNoCheck(row, null, false);
		}
		else
		{
			table.DeleteNoCheck(row, null, false);
		}
	}
}
