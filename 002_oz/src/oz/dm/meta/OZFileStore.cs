namespace oz.dm.meta
{
	/// <summary>
	/// Store of file based sets (tag OZFILESTORE); the file is named by each set's statement.
	/// </summary>
	public sealed class OZFileStore : OZDataStore
	{
		public OZFileStore() : base()
		{
		}

		public override void Init()
		{
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.FileStore; }
		}
	}
}
