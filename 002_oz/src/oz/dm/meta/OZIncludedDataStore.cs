namespace oz.dm.meta
{
	/// <summary>
	/// Store of the include set (tag OZINCLUDESTORE). It has no source of its own; the included
	/// ODIs bring their stores along.
	/// </summary>
	public sealed class OZIncludedDataStore : OZDataStore
	{
		public OZIncludedDataStore() : base()
		{
		}

		public override void Init()
		{
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.IncludedDataStore; }
		}
	}
}
