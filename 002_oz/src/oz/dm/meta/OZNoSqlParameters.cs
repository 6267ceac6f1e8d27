/*
 * Keeps a data set's NoSQL parameters in the order they join. Each OZNoSqlParameter adds itself
 * when its Parent is set. Setting this list's Parent to an OZNoSqlDataSet registers the list as
 * that set's Parameters.
 */
using System.Collections;

namespace oz.dm.meta
{
	/// <summary>
	/// Parameter list of a NoSQL data set (tag OZNOSQLPARAMETERS), holding OZNOSQLPARAMETER items.
	/// </summary>
	public sealed class OZNoSqlParameters : OZComponent
	{
		private OZDataSet m_dataSet;
		private ArrayList m_items = new ArrayList();

		public OZNoSqlParameters()
		{
		}

		internal override OZDataModule DataModule
		{
			get { return m_dataSet == null ? null : m_dataSet.DataModule; }
		}

		internal override OZComponent Parent
		{
			get { return m_dataSet; }
			set
			{
				// A non-data-set parent becomes null. A data set that is not a NoSQL set keeps the
				// list as its parent but does not register it.
				m_dataSet = value as OZDataSet;
				if (m_dataSet is OZNoSqlDataSet)
				{
					((OZNoSqlDataSet)m_dataSet).Parameters = this;
				}
			}
		}

		internal IList Items
		{
			get { return m_items; }
		}

		internal void Add(OZNoSqlParameter parameter)
		{
			m_items.Add(parameter);
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.NoSqlParameters; }
		}
	}
}
