/*
 * Handles a GET_TRANSACTION request. ReadInternal takes the ODI name, input data and parameters,
 * decrypting values that carry a known prefix, and reads past any attached files. FetchMessage
 * parses the ODI into a data module, binds the parameters and fires the transaction and
 * transaction-set script events in a fixed order. It returns a FrameworkResponseTransaction that
 * carries either the script result or the error. Its finally block rolls back and detaches each
 * set's open database transaction, disposes the stores, and records the connections used in
 * DBConns for the service log.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;

using oz.framework.cp;
using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.dm;
using oz.dm.meta;
using oz.util;
using OZCPConstant = OZServiceExceptions;
using OZCPResponse = OZMessage;
using OZServerRuntime = zWjZ;
using OZLicenseManager = oz.server.OZService;
using OZEncryption = ServerCrypto;
using OZODIParser = oz.server.ODILoader;

namespace oz.framework.cp.message
{
	public sealed class FrameworkRequestTransaction : OZCPRequest
	{
		#region [ attributes ]
		// for bOZ system service. (internal)
		internal const int DAC_METHOD_0 = 0;
		internal const int DAC_METHOD_1 = 1;
		// for service support
		internal string m_odiName;
		internal string m_inputdata;
		/// <summary>
		/// Starts as OZAttributeList.Null; ReadInternal replaces it with the decoded list.
		/// </summary>
		internal OZAttributeList m_params = OZAttributeList.Null;
		/// <summary>
		/// fileCount, fileNames, filePaths, compress and fileContent run in parallel: WriteInternal
		/// reads indexes 0 to fileCount-1 of each, so every array and the list need at least
		/// fileCount entries, and fileContent must hold byte arrays.
		/// </summary>
		internal int fileCount;
		internal string[] fileNames;
		internal string[] filePaths;
		internal bool[] compress;
		internal ArrayList fileContent;
		// "alias[count]" list of the connections the transaction used, for the service log.
		private string m_dbConns = string.Empty;
		#endregion

		public override string DBConns
		{
			get { return m_dbConns; }
		}

		/// <summary>
		/// Keeps the data module's connection counts as "alias[count]" joined by commas.
		/// </summary>
		private void setDBConns(OZDataModule dm)
		{
			// An empty or missing connection table leaves m_dbConns unchanged.
			Hashtable conns = dm.DBConns;
			if (conns == null || conns.Count == 0)
			{
				return;
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (DictionaryEntry entry in conns)
			{
				// Each entry is written with a leading comma, so db1 with count 2 and db2 with
				// count 1 give ",db1[2],db2[1]" in Hashtable order.
				sb.Append(',').Append(entry.Key).Append('[').Append(entry.Value).Append(']');
			}
			// Drops the leading comma to give "db1[2],db2[1]". The count check above guarantees at
			// least one entry, so a start index of 1 is always in range.
			m_dbConns = sb.ToString(1, sb.Length - 1);
		}

		internal override Type MessageCodeType
		{
			get 
			{ 
				// The read, write and fetch methods all cast MessageCode to this enum.
				return typeof(OZFrameworkConst); 
			}
		}

		#region [ method - Read, Write ]
			
		////////////////////////////////////////////////////////////////////////////////
		// method - Read, Write
		////////////////////////////////////////////////////////////////////////////////
		internal override void ReadInternal(OZDataStream @in)
		{	
			OZFrameworkConst code = (OZFrameworkConst)MessageCode;
			// GET_TRANSACTION is the only code this request handles; any other code throws
			// UnknownServiceException.
			if (code == OZFrameworkConst.GET_TRANSACTION)
			{
				m_odiName = @in.ReadString();
				m_inputdata = @in.ReadString();
				
				m_params = new OZAttributeList();
				OZDictionary.Read(m_params, @in);
				// The security manager's conversion runs on the raw values before the decryption
				// below, so it still sees the prefixed text.
				m_params = OZServerRuntime.SecurityManager.ConvertParam(this.log, HttpRequest, m_params);
				OZAttributeList decodedParams = new OZAttributeList();
				ArrayList paramList = new ArrayList();
				foreach (StringDictionaryEntry ct in m_params)
				{
					paramList.Add(ct);
				}
				
				// Each value is decoded by its prefix into a fresh list. A value with no known
				// prefix is copied unchanged.
				for (int i = 0; i < paramList.Count; i++)
				{
					StringDictionaryEntry entry = (StringDictionaryEntry) paramList[i];
					string value = entry.Value;
					
					if (value.StartsWith("[encryptedforserver]."))
					{
						// The longer [utf-8] and [oz1] prefixes are tested before the bare server
						// prefix. The bare prefix also matches them, and testing it first would
						// leave the inner marker in front of the ciphertext.
						if (value.StartsWith("[encryptedforserver].[utf-8]."))
						{
							value = OZEncryption.Decrypt(value.Substring("[encryptedforserver].[utf-8].".Length), true);
						}
						else if (value.StartsWith("[encryptedforserver].[oz1]."))
						{
							value = OZEncryption.DecryptAES256(value.Substring("[encryptedforserver].[oz1].".Length));
						}
						else
						{
							value = OZEncryption.Decrypt(value.Substring("[encryptedforserver].".Length));
						}
					}
					else if (value.StartsWith("[encryptedforinternal]."))
					{
						value = OZEncryption.Decrypt(value.Substring("[encryptedforinternal].".Length), true);
					}
					decodedParams[entry.Key] = value;
				}
				m_params.Clear();
				m_params = decodedParams;
				
				// Attached files are not kept. Each entry's name, path, flag and length-prefixed
				// bytes are read and dropped, in chunks of at most 8192 bytes, so the stream moves
				// past all the files.
				fileCount = @in.ReadInt();
				for (int i = 0; i < fileCount; i++)
				{
					@in.ReadString();
					@in.ReadString();
					@in.ReadBoolean();
					int l = @in.ReadInt();
					// A length of zero allocates an empty buffer, and the loop body never runs.
					byte[] buffer = new byte[Math.Min(l, 8192)];
					int remaining = l;
					while (remaining > 0)
					{
						int n = Math.Min(remaining, buffer.Length);
						@in.Read(buffer, 0, n);
						remaining -= n;
					}
				}
				// Builds the service-log text, for example "odi name;a.odi,input data;x,report
				// parameter;" followed by the parameter keys.
				m_svcParams.AppendFormat("odi name;{0},input data;{1},report parameter;", m_odiName, m_inputdata);
				m_svcParams.Append(m_params.ToKeyString());
			}
			else 
			{
				throw OZCPConstant.UnknownServiceException;
			}
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			OZFrameworkConst code = (OZFrameworkConst)MessageCode;
			if (code == OZFrameworkConst.GET_TRANSACTION)
			{
				// Field order: ODI name, input data, parameters, file count, then per file its name,
				// path, compress flag and length-prefixed bytes (the order ReadInternal takes).
				@out.WriteString(m_odiName);
				@out.WriteString(m_inputdata);

				OZDictionary.Write(m_params, @out);
				@out.WriteInt(fileCount);

				for (int i = 0; i < fileCount; i++)
				{
					@out.WriteString(fileNames[i]);
					@out.WriteString(filePaths[i]);
					@out.WriteBoolean(compress[i]);
					
					byte[] buffer = (byte[]) fileContent[i];
					@out.WriteInt(buffer.Length);
					@out.Write(buffer, 0, buffer.Length);
				}
			}
			else 
			{
				throw OZCPConstant.UnknownServiceException;
			}
		}

		internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, object session)
		{
			// bOZ 지원을 위한 remote 호출 시의 check기능
			if (!OZLicenseManager.UseEform && !OZSystem.IsBareServer) 
			{
				// This check runs before any ODI work and throws unless the USE-EFORM license is
				// on or the server runs bare.
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.OZTRANSACTION_LICENSE_FAIL, "", "License Fail\t: Not supported\t‘USE-EFORM’ License.");
			}

			ArrayList fileList = new ArrayList();
			OZDataModule dataModule = null;
			OZTransaction transaction = null;
			FrameworkResponseTransaction response = new FrameworkResponseTransaction();
			response.MessageCode = MessageCode;
			string excuteResult = string.Empty;
               
			try
			{
				// dummy ODI
				new DummyClass();

				if (m_odiName.StartsWith("ozp://"))
				{
					m_odiName = m_odiName.Substring(5);
				}

				try 
				{
					// Any failure to fetch or parse the item is reported as
					// OZTRANSACTION_ITEM_NOT_FOUND with the underlying message.
					using (Stream stream = OZServerRuntime.Repository2.GetItem(session, m_odiName, Environment.IsApplicationViewer || Environment.IsReportViewer))
					{
						dataModule = OZODIParser.ParseODI(stream, session, false);
					}
				}
				catch (Exception e) 
				{
					throw SecureLevelFactory.GetOZBindException(OZErrorCode.OZTRANSACTION_ITEM_NOT_FOUND, m_odiName, e.Message);
				}
				// Without an HTTP context, the data module gets no session.
				if (current != null)
				{
					dataModule.Session = current.Session;
				}
				dataModule.ProcessorID = Environment.ProcessorID;
				dataModule.ODIFileName = m_odiName;
				dataModule.IPAddress = ClientIP;
				dataModule.UserID = Environment.UserName;

				// parameter setting
				Hashtable paramHash = m_params.ToHashtable();
				OZDataSet ps = dataModule.ParameterSet;
				// Only keys that match a field of the parameter set are assigned here. The full
				// table still reaches the module through Parameters below.
				foreach (string key in paramHash.Keys)
				{
					OZField field = ps.GetField(key);
					if (field != null)
					{
						field.Value = paramHash[key];
					}
				}
				ps.State = OZBindingState.BOUND;
				
				dataModule.Parameters = paramHash;
				dataModule.ConnectionManager = OZServerRuntime.ConnectionManager;
				// Every statement of a store runs in the one transaction of its one connection.
				dataModule.RequiresSingleConnection = true;
				dataModule.CurrentHttpContext = current;
				Environment.CopyTo(response.Environment);
				// A missing transaction and a transaction with no sets are both rejected with the
				// same item error.
				transaction = dataModule.GetTransaction("");

				if (transaction == null) 
				{
					throw SecureLevelFactory.GetOZBindException(OZErrorCode.OZTRANSACTION_ITEM_ERROR, m_odiName, m_odiName + " file is not an odi for transactions");
				}
				if (dataModule.TranasctionSet.Count == 0)
				{
					throw SecureLevelFactory.GetOZBindException(OZErrorCode.OZTRANSACTION_ITEM_ERROR, m_odiName, m_odiName + " file is not an odi for transactions");
				}

				Hashtable sets = new Hashtable();
				Hashtable args = new Hashtable(dataModule.Parameters);

				// Script events fire in this order: transaction initialize, pre-transaction, each
				// set's initialize, execute, post-transaction, each set's finalize, then
				// transaction finalize.
				transaction.SetInputData(m_inputdata);
				dataModule.FireScriptEvent(EventID.TR_OnInitialize, transaction);
				dataModule.FireScriptEvent(EventID.TR_OnPreTransaction, transaction);
				for (int i = 0; i < dataModule.TranasctionSet.Count; i++)
				{
					dataModule.FireScriptEvent(EventID.TS_OnInitialize, dataModule.TranasctionSet[i]);
				}
				
				sets.Clear();
				sets[dataModule.ParameterSet.Name] = args;
				dataModule.FireScriptEvent(EventID.TR_OnExecute, transaction);
				try
				{
					// The execute handler's result becomes the message of a successful response.
					// If reading it throws, the message stays empty.
					excuteResult = dataModule.ScriptEventResult.ToString();
				}
				catch (Exception)
				{
					// ignore.
				}
				dataModule.FireScriptEvent(EventID.TR_OnPostTransaction, transaction);
				for (int i = 0; i < dataModule.TranasctionSet.Count; i++)
				{
					dataModule.FireScriptEvent(EventID.TS_OnFinalize, dataModule.TranasctionSet[i]);
				}
				dataModule.FireScriptEvent(EventID.TR_OnFinalize, transaction);

				// ExcuteError set to true marks success; the catch below sets it to false.
				response.ExcuteError = true;
				response.ErrCode = (int)OZErrorCode.OK;
				response.ErrMsg = excuteResult;
				 
				return response;
			}
			catch (Exception e)
			{
				// Errors are returned in the response, not thrown. An OZCPException keeps its own
				// code, and any other exception becomes OZTRANSACTION_CRITICAL_ERROR.
				OZErrorCode ozcode = (e is OZCPException) ? ((OZCPException)e).ErrorCode : OZErrorCode.OZTRANSACTION_CRITICAL_ERROR;
				log.Error("Exception occured during fetching", e);
				response.ExcuteError = false;
				response.ErrMsg = e.Message;
				response.ErrCode = (int)ozcode;
				return response;
			}
			finally
			{
				// Runs on success and on failure. It is skipped only when the ODI was never
				// parsed.
				if (dataModule != null)
				{
					for (int i = 0; i < dataModule.TranasctionSet.Count; i++) 
					{
						// rollback if need.
						OZTransactionSet ts = dataModule.TranasctionSet[i];
						OZRDBStore store = (OZRDBStore)ts.DataStore;
						// A store that no statement opened has no connection to clean up.
						if (store.GetConnection() == null)
						{
							continue;
						}
						try 
						{
							// Rolls back only those sets still flagged for rollback whose
							// connection holds an open transaction. A rollback error is swallowed
							// so that cleanup moves on to the next set.
							if (store.GetConnection().Transaction != null && ts.RollBack)
							{
								store.GetConnection().Transaction.Rollback();
							}
							ts.RollBack = false;
						}
						catch (Exception)
						{
							//ignore
						}
						finally
						{
							// The connection's transaction is cleared in a finally block, so it is
							// detached even when the rollback threw.
							store.GetConnection().Transaction = null;
						}
					}
					if (transaction != null)
					{
						// Stores are disposed only after the rollback pass has dealt with their
						// transactions.
						foreach (OZRDBStore store in transaction.getStoreList())
						{
							store.Dispose();
						}
					}
					// Connection counts are recorded last, from the module's table, for DBConns.
					setDBConns(dataModule);
				}
			}
		}
		#endregion
	}
}
