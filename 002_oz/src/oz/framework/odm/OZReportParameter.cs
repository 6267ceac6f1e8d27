/*
 * Keeps the zdfZ entries and form parameters given to its internal constructor. GetODIList builds
 * fresh OZODIItem copies on every call from each entry's category, name, ODIName and parameters,
 * while GetFormParameters returns the stored array.
 */
using oz.framework.repository;
using zdfZ = oz.client.api.ODIInfo;
namespace oz.framework.odm
{
	public class OZReportParameter
	{
		private zdfZ[] m_items;
		private OZParameter[] m_formParams;

		internal OZReportParameter(zdfZ[] items, OZParameter[] formParams)
		{
			m_items = items;
			m_formParams = formParams;
		}

		public OZODIItem[] GetODIList()
		{
			OZODIItem[] dst = new OZODIItem[m_items.Length];
			for (int i = 0; i < dst.Length; i++)
			{
				dst[i] = new OZODIItem(m_items[i].CategoryName, m_items[i].Name, m_items[i].ODIName, m_items[i].GetODIParameters());
			}
			return dst;
		}

		public OZParameter[] GetFormParameters()
		{
			return m_formParams;
		}
	}
}
