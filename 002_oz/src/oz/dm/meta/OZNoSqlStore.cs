using System;

namespace oz.dm.meta
{
	/// <summary>
	/// NoSQL store (tag OZNOSQLSTORE). The definition is kept so such ODIs load and show in the
	/// designer; this server has no NoSQL engine, so its sets cannot be bound.
	/// </summary>
	public sealed class OZNoSqlStore : OZDataStore
	{
		public OZNoSqlStore() : base()
		{
		}

		public override void Init()
		{
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.NoSqlStore; }
		}
	}
}
