using System;
using System.Data;

namespace oz.dm.meta
{
	/// <summary>
	/// NoSQL data set (tag OZNOSQLSET); its query parameters come from OZNOSQLPARAMETERS. Binding
	/// fails because no NoSQL engine is available.
	/// </summary>
	public sealed class OZNoSqlDataSet : OZDataSet
	{
		private OZNoSqlParameters m_parameters;

		public OZNoSqlDataSet() : base()
		{
		}

		internal OZNoSqlParameters Parameters
		{
			get { return m_parameters; }
			set { m_parameters = value; }
		}

		public override IDataReader GetDataReader()
		{
			throw new NotSupportedException("[" + Name + "] NoSQL data sets are not supported by this server.");
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.NoSqlDataSet; }
		}
	}
}
