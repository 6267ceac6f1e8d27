/*
 * Handles one message of the report-exporting service: on the client WriteInternal encodes the
 * fields that a message code carries, on the server ReadInternal decodes the same fields in the
 * same order, and FetchMessage applies them to a ReportExporter and fills a
 * FrameworkResponseModule. Exporters live in a static table keyed by user name and both client
 * addresses, so successive requests from one client build on the same exporter until it sits idle
 * for 30 minutes. Parameter dictionaries cross the wire in the tagged format of writeDictionary
 * and readDictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web;

using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.util;
using zmkZ = OZServiceExceptions;
using zseZ = OZMessage;
using zskZ = IOUtil;

namespace valnolin.framework.cp.message
{
	/// <summary>
	/// Request of the valnolin Module facade. The server keeps one ReportExporter per client (user
	/// and address); the ADD_*, REDIRECT_ODI and SET_PASSWORD codes fill it, and GET_OZD,
	/// GET_OZU and GET_ODM_XML build the document or package from it.
	/// </summary>
	public sealed class FrameworkRequestModule : OZCPRequest
	{
		/// <summary>
		/// Each field is filled only for the message codes that carry it; for the other codes it
		/// keeps its default value.
		/// </summary>
		private KeyValuePair<string, string> m_parameter;
		private string m_odi;
		private string m_value;
		private string m_reportName;
		private string m_reportCategory;
		private IDictionary m_dictionary;
		private string[] m_urls;
		private string[] m_parameters;
		private Stream m_responseStream;

		internal KeyValuePair<string, string> Parameter
		{
			get { return m_parameter; }
			set { m_parameter = value; }
		}

		internal string ODI
		{
			get { return m_odi; }
			set { m_odi = value; }
		}

		internal string Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		internal string ReportName
		{
			get { return m_reportName; }
			set { m_reportName = value; }
		}

		internal string ReportCategory
		{
			get { return m_reportCategory; }
			set { m_reportCategory = value; }
		}

		/// <summary>ODI parameters of ADD_ODI_PARAM: string values, or under the ODI's own name a list of parameter sets.</summary>
		internal IDictionary Dictionary
		{
			get { return m_dictionary; }
			set { m_dictionary = value; }
		}

		/// <summary>Null asks GET_OZD for the single document; an array (even empty) asks for the package.</summary>
		internal string[] Urls
		{
			get { return m_urls; }
			set { m_urls = value; }
		}

		/// <summary>ADD_REPORT_INFO: category, item name, display name.</summary>
		internal string[] Parameters
		{
			get { return m_parameters; }
			set { m_parameters = value; }
		}

		/// <summary>Client side only: the stream that receives the file of the response.</summary>
		internal Stream ResponseStream
		{
			get { return m_responseStream; }
			set { m_responseStream = value; }
		}

		internal override Type MessageCodeType
		{
			get { return typeof(OZFrameworkConst); }
		}

		/// <summary>The memo switch that the facade's MemoAllowed sends as a parameter.</summary>
		private const string MEMO_PARAMETER = "com.ozjava.ozservlet.memo.reporterror.on";

		/// <summary>
		/// Copies the code and environment into the response, then holds the exporter's lock for
		/// the whole switch, so two requests from one client cannot change the exporter while the
		/// other is still using it.
		/// </summary>
		internal override zseZ FetchMessage(OZDataStream @out, HttpContext current, object session)
		{
			FrameworkResponseModule ret = new FrameworkResponseModule();
			ret.MessageCode = MessageCode;
			Environment.CopyTo(ret.Environment);

			ReportExporter exporter = GetExporter(this, current);
			lock (exporter)
			{
				switch ((OZFrameworkConst)MessageCode)
				{
					case OZFrameworkConst.ADD_PARAMETER:
						exporter.AddParameter(m_parameter.Key, m_parameter.Value);
						// The memo switch is stored as an ordinary parameter and also sets
						// MemoAllowed; EqualsIgnoreCase means "TRUE" turns it on as well.
						if (m_parameter.Key == MEMO_PARAMETER)
						{
							exporter.MemoAllowed = OZString.EqualsIgnoreCase("true", m_parameter.Value);
						}
						break;
					case OZFrameworkConst.ADD_APP_PARAMETER:
						exporter.AddApplicationParameter(m_parameter.Key, m_parameter.Value);
						break;
					case OZFrameworkConst.ADD_PARAMETER_TO_ODI:
						exporter.AddODIParameter(m_odi, m_parameter.Key, m_parameter.Value);
						break;
					case OZFrameworkConst.REDIRECT_ODI:
						// The key is "<odi>.dirpath"; the value is the new path.
						exporter.RedirectODI(m_odi, m_parameter.Value);
						break;
					case OZFrameworkConst.SET_PASSWORD:
						exporter.Password = m_value;
						break;
					case OZFrameworkConst.ADD_ODI_PARAM:
						// readDictionary returns null for a count of -1, so an empty Hashtable is
						// passed in its place.
						exporter.AddODIParameter(m_odi, m_reportName, m_reportCategory, m_dictionary == null ? new Hashtable() : m_dictionary);
						break;
					case OZFrameworkConst.GET_OZD:
						// A false flag on the wire leaves m_urls null and returns the single
						// document; any array, even an empty one, makes the package that is
						// written into a MemoryStream.
						if (m_urls == null)
						{
							ret.File = exporter.GetOZD(m_reportName, m_reportCategory);
						}
						else
						{
							MemoryStream package = new MemoryStream();
							exporter.GetOZD(package, m_reportName, m_reportCategory, m_urls);
							ret.File = package;
						}
						break;
					case OZFrameworkConst.GET_OZU:
						MemoryStream application = new MemoryStream();
						// Unlike GET_OZD, m_urls is passed through as it is, even when it is null.
						exporter.GetOZU(application, m_reportName, m_reportCategory, m_urls);
						ret.File = application;
						break;
					case OZFrameworkConst.ADD_REPORT_INFO:
						// Fewer than three entries are rejected before any indexing; entries after
						// the third are ignored.
						if (OZCollection.GetLength(m_parameters) < 3)
						{
							throw new ArgumentException("ADD_REPORT_INFO takes category, item name and display name.");
						}
						ret.ReportInfo = exporter.AddReport(m_parameters[0], m_parameters[1], m_parameters[2]);
						break;
					case OZFrameworkConst.GET_ODM_XML:
						MemoryStream reports = new MemoryStream();
						exporter.GetOZD(reports);
						ret.File = reports;
						break;
					default:
						throw zmkZ.UnknownServiceException;
				}
			}
			return ret;
		}

		/// <summary>
		/// Server side: the reads for each code must match WriteInternal's writes field for field,
		/// or every later field is read from the wrong position.
		/// </summary>
		internal override void ReadInternal(OZDataStream @in)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.ADD_PARAMETER:
				case OZFrameworkConst.ADD_APP_PARAMETER:
					// C# evaluates arguments left to right, so the key is read before the value,
					// matching the write order.
					m_parameter = new KeyValuePair<string, string>(@in.ReadString(), @in.ReadString());
					// Only the key goes into m_svcParams; the value is left out.
					m_svcParams.Append("parameter;" + m_parameter.Key);
					break;
				case OZFrameworkConst.ADD_PARAMETER_TO_ODI:
				case OZFrameworkConst.REDIRECT_ODI:
					m_odi = @in.ReadString();
					m_parameter = new KeyValuePair<string, string>(@in.ReadString(), @in.ReadString());
					m_svcParams.Append("odi;" + m_odi + ",parameter;" + m_parameter.Key);
					break;
				case OZFrameworkConst.SET_PASSWORD:
					m_value = @in.ReadString();
					break;
				case OZFrameworkConst.ADD_ODI_PARAM:
					m_odi = @in.ReadString();
					m_reportName = @in.ReadString();
					m_reportCategory = @in.ReadString();
					m_dictionary = readDictionary(@in);
					m_svcParams.Append("odi;" + m_odi + ",item;" + m_reportName + ",category;" + m_reportCategory);
					break;
				case OZFrameworkConst.GET_OZD:
				case OZFrameworkConst.GET_OZU:
					m_reportName = @in.ReadString();
					m_reportCategory = @in.ReadString();
					// The flag keeps null and empty apart: false gives null, while true followed
					// by an empty array gives an empty array.
					if (@in.ReadBoolean())
					{
						zskZ.Read(out m_urls, @in);
					}
					else
					{
						m_urls = null;
					}
					// Only the GET codes set m_itemName and m_categoryName.
					m_itemName = m_reportName;
					m_categoryName = m_reportCategory;
					m_svcParams.Append("report name;" + m_reportName + ",category name;" + m_reportCategory);
					break;
				case OZFrameworkConst.ADD_REPORT_INFO:
					zskZ.Read(out m_parameters, @in);
					break;
				// GET_ODM_XML has no body, only the code.
				case OZFrameworkConst.GET_ODM_XML:
					break;
				default:
					throw zmkZ.UnknownServiceException;
			}
		}

		/// <summary>
		/// Client side: the response stream is registered before the body is written.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out)
		{
			OZFrameworkConst code = (OZFrameworkConst)MessageCode;
			// The response of this exchange copies its file into ResponseStream.
			bool withFile = code == OZFrameworkConst.GET_OZD || code == OZFrameworkConst.GET_OZU || code == OZFrameworkConst.GET_ODM_XML;
			// Codes that return no file pass null instead of m_responseStream.
			FrameworkResponseModule.ExpectOutput(withFile ? m_responseStream : null);

			switch (code)
			{
				case OZFrameworkConst.ADD_PARAMETER:
				case OZFrameworkConst.ADD_APP_PARAMETER:
					@out.WriteString(m_parameter.Key);
					@out.WriteString(m_parameter.Value);
					break;
				case OZFrameworkConst.ADD_PARAMETER_TO_ODI:
				case OZFrameworkConst.REDIRECT_ODI:
					@out.WriteString(m_odi);
					@out.WriteString(m_parameter.Key);
					@out.WriteString(m_parameter.Value);
					break;
				case OZFrameworkConst.SET_PASSWORD:
					@out.WriteString(m_value);
					break;
				case OZFrameworkConst.ADD_ODI_PARAM:
					@out.WriteString(m_odi);
					@out.WriteString(m_reportName);
					@out.WriteString(m_reportCategory);
					writeDictionary(m_dictionary, @out);
					break;
				case OZFrameworkConst.GET_OZD:
				case OZFrameworkConst.GET_OZU:
					@out.WriteString(m_reportName);
					@out.WriteString(m_reportCategory);
					// The flag goes first, and the array follows only when it is true, as
					// ReadInternal expects.
					@out.WriteBoolean(m_urls != null);
					if (m_urls != null)
					{
						zskZ.Write(m_urls, @out);
					}
					break;
				case OZFrameworkConst.ADD_REPORT_INFO:
					zskZ.Write(m_parameters, @out);
					break;
				case OZFrameworkConst.GET_ODM_XML:
					break;
				default:
					throw zmkZ.UnknownServiceException;
			}
		}

		#region dictionary on the wire

		// Value tags: a string, null, or a list of parameter sets (string dictionaries).
		private const int VALUE_STRING = 0;
		/// <summary>
		/// The tags are written as ints, and readDictionary's switch must use the same numbers.
		/// </summary>
		private const int VALUE_NULL = 1;
		private const int VALUE_SETS = 2;

		/// <summary>
		/// -1 for null; else the count, then per entry its key, a tag and the value.
		/// </summary>
		private static void writeDictionary(IDictionary dictionary, OZDataStream @out)
		{
			// Example: {"a":"x","b":null} is written as 2, "a", 0, "x", "b", 1, though the two
			// entries may come in either order.
			if (dictionary == null)
			{
				@out.WriteInt(-1);
				return;
			}
			@out.WriteInt(dictionary.Count);
			// Hashtable enumeration order is not defined, so entries can reach the wire in any
			// order; the reader stores them by key, so the order does not matter.
			foreach (DictionaryEntry entry in dictionary)
			{
				@out.WriteString(Convert.ToString(entry.Key));
				if (entry.Value == null)
				{
					@out.WriteInt(VALUE_NULL);
				}
				else if (entry.Value is string)
				{
					@out.WriteInt(VALUE_STRING);
					@out.WriteString((string)entry.Value);
				}
				else if (entry.Value is IList)
				{
					IList sets = (IList)entry.Value;
					@out.WriteInt(VALUE_SETS);
					@out.WriteInt(sets.Count);
					// foreach casts each list element to IDictionary, so any other element type
					// throws InvalidCastException; keys and values are sent through
					// Convert.ToString, so they arrive as strings.
					foreach (IDictionary set in sets)
					{
						@out.WriteInt(set.Count);
						foreach (DictionaryEntry parameter in set)
						{
							@out.WriteString(Convert.ToString(parameter.Key));
							@out.WriteString(Convert.ToString(parameter.Value));
						}
					}
				}
				else
				{
					// Any value that is not null, a string or an IList, for example an int, stops
					// the write with an exception.
					throw new oz.framework.api.OZAPIException("Illegal data type; " + entry.Value);
				}
			}
		}

		private static IDictionary readDictionary(OZDataStream @in)
		{
			// A negative count, which writeDictionary sends as -1 for null, returns null. When a
			// key repeats, the indexer keeps the later value.
			int count = @in.ReadInt();
			if (count < 0)
			{
				return null;
			}
			IDictionary dictionary = new Hashtable();
			for (int i = 0; i < count; i++)
			{
				string key = @in.ReadString();
				switch (@in.ReadInt())
				{
					case VALUE_STRING:
						dictionary[key] = @in.ReadString();
						break;
					case VALUE_NULL:
						dictionary[key] = null;
						break;
					case VALUE_SETS:
						IList sets = new ArrayList();
						int setCount = @in.ReadInt();
						for (int j = 0; j < setCount; j++)
						{
							IDictionary set = new Hashtable();
							int parameters = @in.ReadInt();
							for (int k = 0; k < parameters; k++)
							{
								string name = @in.ReadString();
								set[name] = @in.ReadString();
							}
							sets.Add(set);
						}
						dictionary[key] = sets;
						break;
					default:
						// An unknown tag ends the read with an exception, because the length of
						// the value that follows cannot be known.
						throw zmkZ.UnknownServiceException;
				}
			}
			return dictionary;
		}

		#endregion

		#region exporters per client

		/// <summary>An exporter left unused this long is dropped.</summary>
		private const long IDLE_MILLIS = 30L * 60L * 1000L;

		/// <summary>
		/// Maps each client key to an ExporterEntry and is shared by all requests; every access
		/// happens under a lock on the table itself.
		/// </summary>
		private static readonly Hashtable s_exporters = new Hashtable();

		private sealed class ExporterEntry
		{
			internal ReportExporter Exporter;
			/// <summary>
			/// Time of the last lookup, in milliseconds from OZSystem.CurrentTimeInMillis.
			/// </summary>
			internal long LastUsed;
		}

		/// <summary>
		/// The exporter of the request's client, made on first use. It reads forms and binds data
		/// through this same server, as the request's user.
		/// </summary>
		internal static ReportExporter GetExporter(OZCPRequest request, HttpContext current)
		{
			OZEnvironment env = request.Environment;
			// Not keyed by session ID: without auto login every request gets a new session.
			string key = env.UserName + "|" + request.ClientIP + "|" + env.ClientIP;
			// The key uses both request.ClientIP and env.ClientIP, so one user coming from
			// different addresses gets separate exporters.
			long now = OZSystem.CurrentTimeInMillis;
			lock (s_exporters)
			{
				// Keys are collected first and removed afterwards, because removing from a
				// Hashtable while enumerating it throws InvalidOperationException.
				ArrayList idle = new ArrayList();
				foreach (DictionaryEntry e in s_exporters)
				{
					// Example: last used at 1,000 and now 1,801,001 gives 1,800,001, which is more
					// than 1,800,000 ms (30 minutes), so the entry is dropped; a difference of
					// exactly 1,800,000 keeps it.
					if (now - ((ExporterEntry)e.Value).LastUsed > IDLE_MILLIS)
					{
						idle.Add(e.Key);
					}
				}
				foreach (object k in idle)
				{
					s_exporters.Remove(k);
				}

				ExporterEntry entry = (ExporterEntry)s_exporters[key];
				if (entry == null)
				{
					entry = new ExporterEntry();
					// The exporter is created while the table lock is held, so two first requests
					// with the same key cannot both create one.
					entry.Exporter = createExporter(env.UserName, env.Password, current);
					s_exporters[key] = entry;
				}
				// Every lookup refreshes the time, including the one that created the entry.
				entry.LastUsed = now;
				return entry.Exporter;
			}
		}

		/// <summary>
		/// Connects back to this server: through the page's own URL under IIS, else to the local
		/// listener over HTTP or TCP. No auto login: every request logs in with the user's name.
		/// </summary>
		private static ReportExporter createExporter(string user, string password, HttpContext current)
		{
			if (current != null)
			{
				return new ReportExporter(current.Request.Url.GetLeftPart(UriPartial.Path), user, password, false, false);
			}
			// The loopback address and the server's own port are used: the HTTP form when the
			// server runs as a web server, otherwise the host and port form.
			int port = oz.server.OZServer.Port;
			if (oz.server.OZServer.isWebServer)
			{
				return new ReportExporter("http://127.0.0.1:" + port + "/", user, password, false, false);
			}
			return new ReportExporter("127.0.0.1", port, user, password, false, false);
		}

		#endregion
	}
}
