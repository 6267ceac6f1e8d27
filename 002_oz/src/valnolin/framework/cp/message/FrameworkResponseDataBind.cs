/*
 * Carries the data bind settings back to the client: only GET_DATABIND_CONFIG has a body, the
 * settings list, and any other code writes and reads nothing.
 */
using System;

using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.util;
using zseZ = OZMessage;

namespace valnolin.framework.cp.message
{
	/// <summary>
	/// Reply to FrameworkRequestDataBind; GET_DATABIND_CONFIG carries the settings list.
	/// </summary>
	internal sealed class FrameworkResponseDataBind : zseZ
	{
		private OZAttributeList m_properties;
		internal OZAttributeList Properties
		{
			get { return m_properties; }
			set { m_properties = value; }
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			// A null list is written as an empty one, so ReadInternal always finds a list to read.
			if ((OZFrameworkConst)MessageCode == OZFrameworkConst.GET_DATABIND_CONFIG)
				(m_properties == null ? new OZAttributeList() : m_properties).Write(@out);
		}

		internal override void ReadInternal(OZDataStream @in)
		{
			if ((OZFrameworkConst)MessageCode == OZFrameworkConst.GET_DATABIND_CONFIG)
			{
				m_properties = new OZAttributeList();
				m_properties.Read(@in);
			}
		}
	}
}
