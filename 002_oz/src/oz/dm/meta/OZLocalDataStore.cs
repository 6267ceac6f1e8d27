using oz.util;

namespace oz.dm.meta
{
	/// <summary>
	/// Store every data module creates for itself; it holds the default parameter set. It has no
	/// ODI tag and is left out of the object stream.
	/// </summary>
	public sealed class OZLocalDataStore : OZDataStore
	{
		internal const string LOCAL_STORE_NAME = "OZLocalDataStore";

		public OZLocalDataStore() : base()
		{
			OZAttributeList attrs = new OZAttributeList();
			attrs["NAME"] = LOCAL_STORE_NAME;
			Attribute = attrs;
		}

		public override void Init()
		{
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.LocalDataStore; }
		}
	}
}
