namespace oz.dm.meta
{
	/// <summary>
	/// Field of a NoSQL data set (tag OZNOSQLFIELD).
	/// </summary>
	public class OZNoSqlField : OZBasicDataField
	{
		public OZNoSqlField() : base()
		{
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.NoSqlField; }
		}
	}
}
