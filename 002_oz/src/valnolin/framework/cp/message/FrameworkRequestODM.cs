/*
 * Passes an ODM query to the ReportExporter that FrameworkRequestModule.GetExporter supplies for
 * this request and HTTP context. Every code carries the same body, a category and a name, which
 * ReadInternal also copies into the base category and item fields. FetchMessage picks the exporter
 * method by code and stores its result in the matching FrameworkResponseODM field.
 */
using System;
using System.Web;

using oz.framework.cp.io;
using oz.framework.cp.message;
using zmkZ = OZServiceExceptions;
using zseZ = OZMessage;

namespace valnolin.framework.cp.message
{
	/// <summary>
	/// ODM query of the Module facade for one ODM category and ODI/OZQ/report name:
	/// GET_OZQ_PARAMETERS (report parameters), GET_ODI_PARAMETERS, GET_ODI_ITEM_ARRAY (the ODIs of
	/// an OZQ) and GET_ODI_ITEM_REQUIRED (data set infos). Answered by the client's ReportExporter.
	/// </summary>
	public sealed class FrameworkRequestODM : OZCPRequest
	{
		internal string ODMCategory;
		internal string ODIQName;

		internal override zseZ FetchMessage(OZDataStream @out, HttpContext current, object session)
		{
			FrameworkResponseODM ret = new FrameworkResponseODM();
			ret.MessageCode = MessageCode;
			Environment.CopyTo(ret.Environment);

			ReportExporter exporter = FrameworkRequestModule.GetExporter(this, current);
			// The exporter stays locked for the whole call, so concurrent requests sharing it are
			// served one at a time.
			lock (exporter)
			{
				switch ((OZFrameworkConst)MessageCode)
				{
					case OZFrameworkConst.GET_OZQ_PARAMETERS:
						ret.OZReportParameter = exporter.GetOZReportParameter(ODMCategory, ODIQName);
						break;
					case OZFrameworkConst.GET_ODI_PARAMETERS:
						ret.ODIParameter = exporter.GetODIParameter(ODMCategory, ODIQName);
						break;
					case OZFrameworkConst.GET_ODI_ITEM_ARRAY:
						// GET_ODI_ITEM_ARRAY is answered by GetOZQReportParameter, which gives the
						// ODI items of the named OZQ.
						ret.ODIItemArray = exporter.GetOZQReportParameter(ODMCategory, ODIQName);
						break;
					case OZFrameworkConst.GET_ODI_ITEM_REQUIRED:
						ret.ODIItemInfoArray = exporter.GetReportDataSetInfo(ODMCategory, ODIQName);
						break;
					default:
						throw zmkZ.UnknownServiceException;
				}
			}
			return ret;
		}

		internal override Type MessageCodeType
		{
			get { return typeof(OZFrameworkConst); }
		}

		internal override void ReadInternal(OZDataStream @in)
		{
			// Read for every code, category first and then name, matching the order WriteInternal
			// uses.
			ODMCategory = @in.ReadString();
			ODIQName = @in.ReadString();
			m_categoryName = ODMCategory;
			m_itemName = ODIQName;
			m_svcParams.AppendFormat("odm category;{0},name;{1}", ODMCategory, ODIQName);
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			@out.WriteString(ODMCategory);
			@out.WriteString(ODIQName);
		}
	}
}
