using System.Data;

namespace oz.dm.meta
{
	/// <summary>
	/// A data set that reads one result set of a reader shared by its multi data set group.
	/// </summary>
	public interface OZMultiDataSet
	{
		string GroupName { get; }

		int Index { get; }

		IDataReader CurrentDataReader { get; set; }
	}
}
