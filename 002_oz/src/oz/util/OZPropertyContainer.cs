namespace oz.util
{
	/// <summary>
	/// Marks written before each named field collection that a query-designer response sends
	/// (followed by a property count, NAME/value pairs and the collection itself).
	/// </summary>
	public sealed class OZPropertyContainer
	{
		/// <summary>one data set's fields</summary>
		public const int OZ_FIELDCOLLECTION_MARK = 0x4F5A0001;
		/// <summary>the fields of one result of a multi data set (NAME, MULTIINDEX)</summary>
		public const int OZ_MULTIFIELDCOLLECTION_MARK = 0x4F5A0002;
		/// <summary>the fields of one table of an ADO data set (NAME, MULTIINDEX)</summary>
		public const int OZ_ADOCOLLECTION_MARK = 0x4F5A0003;

		private OZPropertyContainer()
		{
		}
	}
}
