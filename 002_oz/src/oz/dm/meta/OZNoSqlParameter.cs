/*
 * Holds one NoSQL query parameter. Assigning a parameter list as Parent appends the parameter to
 * that list, and DataModule is reached through the list.
 */
namespace oz.dm.meta
{
	/// <summary>
	/// One NoSQL query parameter (tag OZNOSQLPARAMETER): NAME and VALUE.
	/// </summary>
	public sealed class OZNoSqlParameter : OZComponent
	{
		private OZNoSqlParameters m_list;

		public OZNoSqlParameter()
		{
		}

		internal override OZDataModule DataModule
		{
			get { return m_list == null ? null : m_list.DataModule; }
		}

		internal override OZComponent Parent
		{
			get { return m_list; }
			set
			{
				// Every assignment of a list appends this parameter. A parent of any other type
				// leaves the parent null.
				m_list = value as OZNoSqlParameters;
				if (m_list != null)
				{
					m_list.Add(this);
				}
			}
		}

		public string Value
		{
			get { return Attribute["VALUE"]; }
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.NoSqlParameter; }
		}
	}
}
