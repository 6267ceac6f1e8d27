namespace oz.dm.meta
{
	/// <summary>
	/// Store of sets read over http (tag OZHTTPSTORE); the URL is in each set's statement.
	/// </summary>
	public sealed class OZHTTPStore : OZDataStore
	{
		public OZHTTPStore() : base()
		{
		}

		public override void Init()
		{
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.HttpStore; }
		}
	}
}
