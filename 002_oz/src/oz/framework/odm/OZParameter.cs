/*
 * Holds one parameter's name, integer type code, value and description, all set by the internal
 * constructor and returned exactly as stored by the getters.
 */
using System;
using oz.util;
namespace oz.framework.odm
{
	public class OZParameter
	{
		private String m_name;
		private int m_type;
		private String m_value;
		private String m_desc;

		internal OZParameter(String name, int type, String _value, String desc)
		{
			m_name = name;
			m_type = type;
			m_value = _value;
			m_desc = desc;
		}

		public String GetName()
		{
			return m_name;
		}

		public int GetType()
		{
			return m_type;
		}

		public String GetValue()
		{
			return m_value;
		}

		public String GetDescription()
		{
			return m_desc;
		}
	}
}
