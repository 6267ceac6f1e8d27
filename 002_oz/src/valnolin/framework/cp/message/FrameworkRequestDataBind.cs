/*
 * Handles the data bind settings exchange for administrators. On the server, FetchMessage checks
 * that the session's user is an administrator. It then either copies the current settings into a
 * FrameworkResponseDataBind, or replaces and saves them from the list ReadInternal decoded.
 * ReadInternal and WriteInternal must agree on the body: only SET_DATABIND_CONFIG carries a list,
 * and an unknown code fails in all three methods.
 */
using System;

using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.util;
using zmkZ = OZServiceExceptions;
using zseZ = OZMessage;

namespace valnolin.framework.cp.message
{
	/// <summary>
	/// Administrator request for the data bind settings: GET_DATABIND_CONFIG and
	/// SET_DATABIND_CONFIG(list), which also saves the settings file.
	/// </summary>
	public sealed class FrameworkRequestDataBind : OZCPRequest
	{
		private OZAttributeList m_properties;
		internal OZAttributeList Properties
		{
			get { return m_properties; }
			set { m_properties = value; }
		}

		internal override zseZ FetchMessage(OZDataStream @out, System.Web.HttpContext current, object session)
		{
			if (false == zWjZ.Repository2.User.IsAdministrator(session, zWjZ.Repository2.Repository.GetUserName(session)))
			{
				// Thrown before any response is built, so a non-administrator can neither read nor
				// change the settings.
				throw zmkZ.NotPermissionException;
			}

			FrameworkResponseDataBind ret = new FrameworkResponseDataBind();
			ret.MessageCode = MessageCode;
			// The response echoes the request's code and environment; its own WriteInternal
			// chooses what to send by that code.
			Environment.CopyTo(ret.Environment);

			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_DATABIND_CONFIG:
					ret.Properties = zWjZ.DataBindInfoManager.Configuration;
					break;
				case OZFrameworkConst.SET_DATABIND_CONFIG:
					zWjZ.DataBindInfoManager.Configuration = m_properties;
					// Configuration is replaced before Save, so the saved file holds the new list.
					zWjZ.DataBindInfoManager.Save();
					break;
				default:
					throw zmkZ.UnknownServiceException;
			}
			return ret;
		}

		internal override Type MessageCodeType
		{
			get { return typeof(OZFrameworkConst); }
		}

		internal override void ReadInternal(OZDataStream @in)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.SET_DATABIND_CONFIG:
					m_properties = new OZAttributeList();
					m_properties.Read(@in);
					// Records only the number of received properties, not their values.
					m_svcParams.Append("databind props;properties::" + m_properties.Count);
					break;
				case OZFrameworkConst.GET_DATABIND_CONFIG:
					break;
				default:
					throw zmkZ.UnknownServiceException;
			}
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				// A null list is sent as an empty one, so the reading side always finds a list.
				case OZFrameworkConst.SET_DATABIND_CONFIG:
					(m_properties == null ? new OZAttributeList() : m_properties).Write(@out);
					break;
				case OZFrameworkConst.GET_DATABIND_CONFIG:
					break;
				default:
					throw zmkZ.UnknownServiceException;
			}
		}
	}
}
