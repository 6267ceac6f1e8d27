/*
 * Turns an HTTP request for OZ Dataservice into a SOAP requestDataModule envelope. GetSOAPMessage
 * decides on gzip, reads the ozds.* request parameters and asks GetODIDataSetinfos for the ODI's
 * parameter list. That list gives default values, and request parameters with the same names
 * override them before the values are escaped into the XML. GetODIDataSetinfos loads and parses
 * the ODI from the repository and refuses ODIs that do not permit the data service. It then maps
 * each dataset name to the fields of that dataset.
 */
using System;
using System.IO;
using System.Security;
using System.Text;
using System.Web;

using oz.dm.meta;
using oz.framework.db;
using oz.util;
using oz.framework.log;
using System.Collections;
using OZDataServiceConfig = oz.server.OZService;
using OZServerImpl = zWjZ;
using ODIParser = oz.server.ODILoader;

namespace oz.framework.ws
{
	/// <summary>
	/// CP Proctocol에서 오는 request에 대해 OZ Dataservice Spec에 맞춰
	/// 자료를 응답한다.
	/// </summary>
	public class ConvertUtil
	{

		private static readonly OZLog log = OZLogManager.GetLogger("ConvertUtil");

		/// <summary>
		/// A null value yields null, so StringBuilder.Append adds nothing. Any other value has
		/// &amp;, &lt;, &gt;, " and ' escaped, so request text cannot break the envelope markup.
		/// </summary>
		private static string EscapeXml(object value)
		{
			return value == null ? null : SecurityElement.Escape(value.ToString());
		}

		/// <summary>
		/// soap format을 만든다.
		/// </summary>
		public static string GetSOAPMessage(HttpContext context, Object sID)
		{
			String encoding = context.Request.Headers["Accept-Encoding"];
			String gzipcontent;

			// An explicit gzipcontent=false, in any case, wins. Otherwise gzip is chosen when
			// Accept-Encoding contains "gzip" anywhere, as in "gzip, deflate". A gzipcontent=true
			// parameter alone, without that header, still gives "false".
			if ((gzipcontent = context.Request["gzipcontent"]) != null && oz.util.OZString.EqualsIgnoreCase(gzipcontent, "false"))
			{
				gzipcontent = "false";
			}
			else if (encoding != null && (encoding.IndexOf("gzip") > -1))
			{
				gzipcontent = "true";
			}
			else
			{
				gzipcontent = "false";
			}

			// The same decision is written into the envelope later as the GZIP element.
			if ("true".Equals(gzipcontent))
				HttpContext.Current.Response.AppendHeader("Content-Encoding", "gzip");

			//
			// read odi; throw app. error if error occurs.
			// 
			HttpRequest req = context.Request;

			bool fixedflag = false;
			bool binflag = false;

			// Only "true", in any case, turns fixed on; any other value, or no value, leaves it
			// false.
			String temp = req.Params["ozds.fixed"];

			if (!oz.util.OZString.IsNullOrEmpty(temp))
			{
				fixedflag = temp.ToLower().Equals("true");
			}

			// Only "compressed", in any case, sets binflag, which is later written as BINARYFORMAT
			// true.
			temp = req.Params["ozds.binaryformat"];

			if (!oz.util.OZString.IsNullOrEmpty(temp))
			{
				binflag = temp.ToLower().Equals("compressed");
			}

			// Index 0 is written as CATEGORY and index 1 as ODINAME. This runs outside the try, so
			// failures here are not wrapped in the HttpException below.
			String[] pathandname = OZString.GetCategoryAndItem(req.Params["ozds.odifullpath"]);

			String[] invalidset = null;
			String[] maxrowsofset = null;

			// Pipe-separated: "ds1|ds2" yields two DATASET entries under INVALIDSET.
			if (!oz.util.OZString.IsNullOrEmpty(req.Params["ozds.invalidset"]))
				invalidset = oz.util.OZString.Split(req.Params["ozds.invalidset"], "|");

			// Entries are name:count pairs, such as "ds1:100|ds2:50".
			if (!oz.util.OZString.IsNullOrEmpty(req.Params["ozds.maxrowsofset"]))
				maxrowsofset = oz.util.OZString.Split(req.Params["ozds.maxrowsofset"], "|");

			OZParameter[] odiparam = null;
			StringBuilder msg = new StringBuilder();
			try
			{
				// Only the "OZParam" entry is used. If the ODI has no dataset of that name,
				// odiparam is null and OZPARAMS stays empty.
				Hashtable hp = GetODIDataSetinfos(req.Params["ozds.odifullpath"], sID);
				odiparam = (OZParameter[])hp["OZParam"];
				String pv = null;
				int i;
				if (odiparam != null)
				{
					for (i = 0; i < odiparam.Length; i++)
					{
						// A request parameter named like an ODI parameter replaces its default
						// value; parameters absent from the request keep the ODI value.
						pv = req.Params[odiparam[i].Key];
						if (pv != null)
						{
							odiparam[i].Value = pv;
						}
					}
				}
				
				String msghead = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><soapenv:Body><requestDataModule xmlns=\"http://ws.jaltalin.com\"><OZDATA xmlns=\"\">";
				String msgtail = "</OZDATA></requestDataModule></soapenv:Body></soapenv:Envelope>";

				msg.Append(msghead);
				msg.Append("<ODINAME>");
				msg.Append(EscapeXml(pathandname[1]));
				msg.Append("</ODINAME>");
				msg.Append("<CATEGORY>");
				msg.Append(EscapeXml(pathandname[0]));
				msg.Append("</CATEGORY>");
				msg.Append("<FETCHUNIT>PER_DATAMODULE</FETCHUNIT>");
				msg.Append("<OZPARAMS>");
				for (int x = 0; odiparam != null && x < odiparam.Length; x++)
				{
					msg.Append("<PARAM>");
					msg.Append("<NAME>");
					msg.Append(EscapeXml(odiparam[x].Key));
					msg.Append("</NAME>");
					msg.Append("<TYPE>");
					// The type is written as a converted type name, without escaping.
					msg.Append(DataTypeConvert.ToTypeName(odiparam[x].Type));
					msg.Append("</TYPE>");
					msg.Append("<VALUE>");
					msg.Append(EscapeXml(odiparam[x].Value));
					msg.Append("</VALUE>");
					msg.Append("</PARAM>");
				}
				msg.Append("</OZPARAMS>");
				if (invalidset != null)
				{
					msg.Append("<INVALIDSET>");
					for (int x = 0; x < invalidset.Length; x++)
					{
						// Null entries from the split are skipped.
						if (invalidset[x] != null)
						{
							msg.Append("<DATASET>");
							msg.Append("<NAME>");
							msg.Append(EscapeXml(invalidset[x]));
							msg.Append("</NAME>");
							msg.Append("</DATASET>");
						}
						
					}
					msg.Append("</INVALIDSET>");
				}
				if (maxrowsofset != null)
				{
					msg.Append("<MAXROWSOFSET>");
					for (int x = 0; x < maxrowsofset.Length; x++)
					{
						if (maxrowsofset[x] != null)
						{
							// Entries without a colon, or with an empty name or count, are
							// skipped. Parts after the second are ignored, so "a:1:2" gives name a
							// and maxrow 1.
							String[] libset = OZString.Split(maxrowsofset[x], ":");
							if (libset != null && libset.Length >= 2
								&& !OZString.IsNullOrEmpty(libset[0])
								&& !OZString.IsNullOrEmpty(libset[1]))
							{
								msg.Append("<DATASET>");
								msg.Append("<NAME>");
								msg.Append(EscapeXml(libset[0]));
								msg.Append("</NAME>");
								msg.Append("<MAXROW>");
								msg.Append(EscapeXml(libset[1]));
								msg.Append("</MAXROW>");
								msg.Append("</DATASET>");
							}
						}
					}
					msg.Append("</MAXROWSOFSET>");
				}
				
				// GZIP, FIXED and BINARYFORMAT are always written, as either true or false.
				if ("true".Equals(gzipcontent))
				{
					msg.Append("<GZIP>true</GZIP>");
				}
				else
				{
					msg.Append("<GZIP>false</GZIP>");
				}

				if (fixedflag)
				{
					msg.Append("<FIXED>true</FIXED>");
				}
				else
				{
					msg.Append("<FIXED>false</FIXED>");
				}

				if (binflag)
				{
					msg.Append("<BINARYFORMAT>true</BINARYFORMAT>");
				}
				else
				{
					msg.Append("<BINARYFORMAT>false</BINARYFORMAT>");
				}
				
				// The CSV options are added only when ozds.format is "csv", in any case. Each one
				// is added only when it is non-empty.
				pv = req.Params["ozds.format"];
				if (pv != null && pv.ToLower().Equals("csv"))
				{
					pv = req.Params["ozds.csvincludefieldname"];
					if (!OZString.IsNullOrEmpty(pv))
					{
						msg.Append("<CSVFIELDNAME>");
						msg.Append(EscapeXml(pv));
						msg.Append("</CSVFIELDNAME>");
					}
					pv = req.Params["ozds.csvincludefieldtype"];
					if (!OZString.IsNullOrEmpty(pv))
					{
						msg.Append("<CSVFIELDTYPE>");
						msg.Append(EscapeXml(pv));
						msg.Append("</CSVFIELDTYPE>");
					}
					pv = req.Params["ozds.csvincludefielddesc"];
					if (!OZString.IsNullOrEmpty(pv))
					{
						msg.Append("<CSVFIELDDESC>");
						msg.Append(EscapeXml(pv));
						msg.Append("</CSVFIELDDESC>");
					}
				}
				msg.Append(msgtail);
			}

			catch (Exception ex)
			{
				// Every failure inside the try becomes an HttpException whose message carries the
				// inner exception and the stack trace. This includes the HttpException that
				// GetODIDataSetinfos throws for unsupported ODIs.
				throw new System.Web.HttpException(ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace);
			}
			
			return msg.ToString();
		}


		public static Hashtable GetODIDataSetinfos(String odiName, Object session)
		{
			bool testmode = OZDataServiceConfig.DataServiceType;
			Hashtable dsinfos = new Hashtable();

			OZDataModule odi;
			// session.ToString() is the repository key, so a null session throws
			// NullReferenceException. The using block disposes the stream once parsing ends.
			using (Stream source = OZServerImpl.Repository2.GetItem(session.ToString(), odiName, true))
			{
				odi = ODIParser.ParseODI(source, session, false);
			}

			String export = odi.DataServiceType;

			// The comparisons ignore case. "false" is always rejected, "default" only when
			// testmode is false, and any other value passes.
			if (OZString.EqualsIgnoreCase("false", export))
			{
				string msg = "OZ Dataservice is not supported.";
				throw new System.Web.HttpException(msg);
			}

			if (OZString.EqualsIgnoreCase("default", export) && !testmode)
			{
				string msg = "OZ Dataservice is not supported.";
				throw new System.Web.HttpException(msg);
			}

			OZDataSetCollection dss = odi.DataSets;

			for (int i = 0; i < dss.Count; i++)
			{
				oz.dm.meta.OZDataSet ds = dss[i];

				OZFieldCollection fs = ds.DataFields;
				OZFieldCollection cfs = ds.CalculatedFields;

				// Data fields fill the array first and calculated fields after them, with index
				// running on across both loops.
				int count = fs.Count + cfs.Count;
				int index = 0;

				OZParameter[] ozparams = new OZParameter[count];
				for (int j = 0; j < fs.Count; j++)
				{
					ozparams[index] = new OZParameter();
					ozparams[index].Key = fs[j].FieldName;
					ozparams[index].Desc = fs[j].Attribute["DESCRIPTION"];
					// Only the OZParam dataset gets values; entries for other datasets hold just
					// Key and Desc.
					if (ds.Name.Equals("OZParam")) ozparams[index].Value = fs[j].Value.ToString();
					index++;
				}
				for (int j = 0; j < cfs.Count; j++)
				{
					ozparams[index] = new OZParameter();
					ozparams[index].Key = cfs[j].FieldName;
					ozparams[index].Desc = cfs[j].Attribute["DESCRIPTION"];
					if (ds.Name.Equals("OZParam")) ozparams[index].Value = cfs[j].Value.ToString();
					index++;
				}
				// Hashtable.Add throws ArgumentException if two datasets share a name.
				dsinfos.Add(ds.Name, ozparams);
			}
			return dsinfos;
		}
	}
}
