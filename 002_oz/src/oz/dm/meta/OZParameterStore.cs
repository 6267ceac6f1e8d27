namespace oz.dm.meta
{
	/// <summary>
	/// Store of the parameter set (tag OZPARAMETERSTORE); values come from the request.
	/// </summary>
	public sealed class OZParameterStore : OZDataStore
	{
		public OZParameterStore() : base()
		{
		}

		public override void Init()
		{
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.ParameterStore; }
		}
	}
}
