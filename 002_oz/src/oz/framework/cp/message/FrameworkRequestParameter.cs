using System;
using System.IO;
using System.Web;

using oz.dm.meta.querylanguage;
using oz.framework.cp.io;
using oz.framework.repository;
using oz.util;
using OZCPResponse = OZMessage;
using zskZ = IOUtil;

namespace oz.framework.cp.message
{
	/// <summary>
	/// Default parameters of a repository item (ODI or report): GET_DEFAULT_PARAMETER gives name
	/// and value of each, GET_DEFAULT_PARAMETER_EX also type, description and the FX item fields.
	/// </summary>
	public sealed class FrameworkRequestParameter : OZCPRequest
	{
		private OZItemType m_itemType = OZItemType.ODI;

		internal string ItemName
		{
			get { return m_itemName; }
			set { m_itemName = value; }
		}

		internal string CategoryName
		{
			get { return m_categoryName; }
			set { m_categoryName = value; }
		}

		internal OZItemType ItemType
		{
			get { return m_itemType; }
			set { m_itemType = value; }
		}

		internal override Type MessageCodeType
		{
			get { return typeof(OZFrameworkConst); }
		}

		internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, object session)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_DEFAULT_PARAMETER:
				case OZFrameworkConst.GET_DEFAULT_PARAMETER_EX:
					break;
				default:
					throw OZServiceExceptions.UnknownServiceException;
			}
			FrameworkResponseParameter response = new FrameworkResponseParameter();
			response.MessageCode = MessageCode;
			Environment.CopyTo(response.Environment);

			string path = OZString.MakeCategoryPath(m_categoryName, m_itemName);
			using (Stream item = zWjZ.Repository2.GetItem(session, path, Environment.IsApplicationViewer || Environment.IsReportViewer))
			{
				response.Parameters = ParamLoader.ParseParameters(item, m_itemType);
			}
			return response;
		}

		/// <summary>
		/// Item name, category, item type (int).
		/// </summary>
		internal override void ReadInternal(OZDataStream @in)
		{
			m_itemName = @in.ReadString();
			m_categoryName = @in.ReadString();
			m_itemType = (OZItemType)@in.ReadInt();
			m_svcParams.AppendFormat("item name;{0},category name;{1}", m_itemName, m_categoryName);
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			@out.WriteString(m_itemName);
			@out.WriteString(m_categoryName);
			@out.WriteInt((int)m_itemType);
		}
	}

	/// <summary>
	/// Reply to FrameworkRequestParameter.
	/// </summary>
	[DenyObfuscation]
	internal sealed class FrameworkResponseParameter : OZCPResponse
	{
		private OZParameter[] m_parameters = new OZParameter[0];

		internal OZParameter[] Parameters
		{
			get { return m_parameters; }
			set { m_parameters = value == null ? new OZParameter[0] : value; }
		}

		/// <summary>
		/// The plain reply is the parameter list (key, value each). The EX reply adds per parameter
		/// type, description, FX flag, FX item name, framework URL and parameter char set.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out)
		{
			zskZ.Write(m_parameters, @out);
			if ((OZFrameworkConst)MessageCode != OZFrameworkConst.GET_DEFAULT_PARAMETER_EX)
			{
				return;
			}
			foreach (OZParameter p in m_parameters)
			{
				@out.WriteInt(p.Type);
				@out.WriteString(p.Desc);
				@out.WriteBoolean(p.IsFXParameter);
				@out.WriteString(p.FXItemName);
				@out.WriteString(p.FrameworkURL);
				@out.WriteString(p.ParamCharSet);
			}
		}

		internal override void ReadInternal(OZDataStream @in)
		{
			m_parameters = (OZParameter[])zskZ.Read(typeof(OZParameter), @in);
			if ((OZFrameworkConst)MessageCode != OZFrameworkConst.GET_DEFAULT_PARAMETER_EX)
			{
				return;
			}
			foreach (OZParameter p in m_parameters)
			{
				p.Type = @in.ReadInt();
				p.Desc = @in.ReadString();
				p.IsFXParameter = @in.ReadBoolean();
				p.FXItemName = @in.ReadString();
				p.FrameworkURL = @in.ReadString();
				p.ParamCharSet = @in.ReadString();
			}
		}
	}
}
