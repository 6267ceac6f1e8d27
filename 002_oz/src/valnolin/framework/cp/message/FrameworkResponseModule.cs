using System;
using System.IO;

using oz.framework.cp.io;
using oz.framework.cp.message;
using IReportInfo = oz.framework.api.IReportInfo;
using zskZ = IOUtil;
using zseZ = OZMessage;

namespace valnolin.framework.cp.message
{
	/// <summary>
	/// Reply to FrameworkRequestModule: the built file for GET_OZD, GET_OZU and GET_ODM_XML, the
	/// added report for ADD_REPORT_INFO, nothing for the other codes.
	/// </summary>
	internal sealed class FrameworkResponseModule : zseZ
	{
		/// <summary>
		/// Set by the request as it is written, read by the response of the same exchange, which
		/// runs on the same thread; it is where the client wants the file.
		/// </summary>
		[ThreadStatic]
		private static Stream t_output;

		internal static void ExpectOutput(Stream output)
		{
			t_output = output;
		}

		private Stream m_file;
		internal Stream File
		{
			get { return m_file; }
			set { m_file = value; }
		}

		private IReportInfo m_reportInfo;
		/// <summary>
		/// On the client a local copy (item, category, display name); changes to it stay local.
		/// </summary>
		internal IReportInfo ReportInfo
		{
			get { return m_reportInfo; }
			set { m_reportInfo = value; }
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_OZD:
				case OZFrameworkConst.GET_OZU:
				case OZFrameworkConst.GET_ODM_XML:
					zskZ.Write(m_file, @out);
					break;
				case OZFrameworkConst.ADD_REPORT_INFO:
					global::ReportInfo info = m_reportInfo as global::ReportInfo;
					@out.WriteString(m_reportInfo.ItemName);
					@out.WriteString(m_reportInfo.CategoryName);
					@out.WriteString(info == null ? m_reportInfo.ItemName : info.DisplayName);
					break;
			}
		}

		internal override void ReadInternal(OZDataStream @in)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_OZD:
				case OZFrameworkConst.GET_OZU:
				case OZFrameworkConst.GET_ODM_XML:
					Stream output = t_output;
					t_output = null;
					m_file = zskZ.Read(@in);
					if (output != null)
					{
						zskZ.Transfer(m_file, output);
						m_file.Position = 0;
					}
					break;
				case OZFrameworkConst.ADD_REPORT_INFO:
					string itemName = @in.ReadString();
					string categoryName = @in.ReadString();
					global::ReportInfo report = new global::ReportInfo(categoryName, itemName);
					report.DisplayName = @in.ReadString();
					m_reportInfo = report;
					break;
			}
		}
	}
}
