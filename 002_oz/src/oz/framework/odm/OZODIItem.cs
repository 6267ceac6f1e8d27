/*
 * Read-only record of one ODI entry (category, name, file name and parameter array), set once
 * through the internal constructor, which OZReportParameter.GetODIList fills from each zdfZ entry.
 */
using System;
namespace oz.framework.odm
{
	public class OZODIItem
	{
		private String m_category;
		private String m_odiName;
		private String m_odiFileName;
		private OZParameter[] m_ozParams;

		internal OZODIItem(String category, String odiName, String odiFileName, OZParameter[] ozParams)
		{
			m_category = category;
			m_odiName = odiName;
			m_odiFileName = odiFileName;
			m_ozParams = ozParams;
		}

		public String GetCategory()
		{
			return m_category;
		}

		public String GetODIName()
		{
			return m_odiName;
		}

		public String GetODIFileName()
		{
			return m_odiFileName;
		}

		public OZParameter[] GetODIParameters()
		{
			return m_ozParams;
		}
	}
}
