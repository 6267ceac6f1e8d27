using System;
using System.Collections;
using System.IO;
using System.Web;

using oz.dm.meta;
using oz.framework.cp.io;
using oz.framework.dac;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.server;
using oz.util;
using OZCPResponse = OZMessage;
using zEeZ = DACCategoryRequest;

namespace oz.framework.cp.message
{
	/// <summary>
	/// Data actions (DATAMOUDLE_DAC): inserts, deletes and row updates through the data sets of one
	/// ODI, in one transaction per store. All stores commit after the last action; any failure
	/// rolls all of them back. The reply holds one result text per action.
	/// </summary>
	public sealed class FrameworkRequestDAC : OZCPRequest
	{
		private zEeZ m_transaction = new zEeZ();
		// Data sets already initialized in this request.
		private ArrayList m_initializedSets = new ArrayList();

		public FrameworkRequestDAC()
		{
			MessageCode = (int)OZFrameworkConst.DATAMOUDLE_DAC;
		}

		internal zEeZ Transaction
		{
			get { return m_transaction; }
			set { m_transaction = value == null ? new zEeZ() : value; }
		}

		internal override Type MessageCodeType
		{
			get { return typeof(OZFrameworkConst); }
		}

		internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, object session)
		{
			if ((OZFrameworkConst)MessageCode != OZFrameworkConst.DATAMOUDLE_DAC)
			{
				throw OZServiceExceptions.UnknownServiceException;
			}
			FrameworkResponseDAC response = new FrameworkResponseDAC();
			Environment.CopyTo(response.Environment);

			OZDataModule odi = loadODI(session);
			ArrayList stores = new ArrayList();
			try
			{
				odi.UserID = Environment.UserName;
				odi.IPAddress = ClientIP;
				odi.ProcessorID = Environment.ProcessorID;
				odi.CurrentHttpContext = current;
				if (current != null)
				{
					odi.Session = current.Session;
				}
				odi.ConnectionManager = zWjZ.ConnectionManager;
				odi.SetParameters(m_transaction.ParamSource);

				foreach (OZDACItem item in m_transaction)
				{
					response.AddResult(execute(odi, item, stores));
				}
				foreach (OZDataStore store in stores)
				{
					string result = store.UseDelegate && !store.EnableSetDataAction ? store.Delegate.Commit() : store.Commit();
					if (log.IsDebugEnabled)
					{
						log.Debug(store.Name + " committed; " + result);
					}
				}
			}
			catch (Exception)
			{
				foreach (OZDataStore store in stores)
				{
					try
					{
						if (store.UseDelegate && !store.EnableSetDataAction)
						{
							store.Delegate.Rollback();
						}
						else
						{
							store.Rollback();
						}
					}
					catch (Exception e)
					{
						log.Error(store.Name + " failed to roll back", e);
					}
				}
				throw;
			}
			finally
			{
				foreach (OZDataStore store in stores)
				{
					if (store.UseDelegate)
					{
						store.Delegate.Close();
					}
				}
				odi.Dispose();
			}
			return response;
		}

		private OZDataModule loadODI(object session)
		{
			string path = OZString.MakeCategoryPath(m_transaction.CategoryName, m_transaction.ODIName);
			m_categoryName = m_transaction.CategoryName;
			m_itemName = m_transaction.ODIName;
			using (Stream odi = zWjZ.Repository2.GetItem(session, path, Environment.IsApplicationViewer || Environment.IsReportViewer))
			{
				OZDataModule dm = ODILoader.ParseODI(odi, session, false);
				dm.ODIFileName = path;
				return dm;
			}
		}

		/// <summary>
		/// Runs one action. Its store is opened for data actions on first use and kept in stores.
		/// </summary>
		private string execute(OZDataModule odi, OZDACItem item, ArrayList stores)
		{
			OZDataSet set = odi.GetDataSet(item.DataSetName);
			if (set == null)
			{
				string msg = "Cannot find the data set; " + item.DataSetName;
				log.Error(msg);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_NO_DATASET_NAME, item.DataSetName, msg);
			}
			if (item.ReferencingFields != null)
			{
				odi.SetParameters(item.ReferencingFields);
			}
			OZDataStore store = set.DataStore;
			if (!stores.Contains(store))
			{
				store.Init();
				store.InitDelegate();
				// A delegate that takes the actions runs its own transaction on the store's
				// connection; the store begins one only for the set's own actions.
				if (!store.UseDelegate || store.EnableSetDataAction)
				{
					store.InitDataAction();
				}
				stores.Add(store);
			}
			if (!m_initializedSets.Contains(set))
			{
				set.Init();
				m_initializedSets.Add(set);
			}

			Hashtable parameters = new Hashtable(odi.Parameters);
			if (store.UseDelegate && !store.EnableSetDataAction)
			{
				switch (item.Type)
				{
					case zDeZ.xwAQ:
						return store.Delegate.Insert(item, parameters);
					case zDeZ.xxAQ:
						return store.Delegate.Delete(item, parameters);
					default:
						return store.Delegate.Update(item, parameters);
				}
			}

			OZDataReaderDataSet readerSet = set as OZDataReaderDataSet;
			if (readerSet != null && readerSet.UsePreparedDataAction && !store.IsUDS)
			{
				// Prepared commands take the values by position: new values, then conditions.
				switch (item.Type)
				{
					case zDeZ.xwAQ:
						return set.InsertRow(item.Source);
					case zDeZ.xxAQ:
						return set.DeleteRow(item.Destination);
					default:
						return set.UpdateRow(concat(item.Source, item.Destination));
				}
			}

			// Text actions take the row through "#set.field#" references: the fields hold the
			// condition row, overlaid by the new values.
			setFieldValues(set, item.Destination);
			setFieldValues(set, item.Source);
			string insert = readerSet == null ? null : readerSet.InsertQuery;
			string delete = readerSet == null ? null : readerSet.DeleteQuery;
			string update = readerSet == null ? null : readerSet.UpdateQuery;
			switch (item.Type)
			{
				case zDeZ.xwAQ:
					return set.InsertRow(store.ReplaceParameters(insert), item, parameters);
				case zDeZ.xxAQ:
					return set.DeleteRow(store.ReplaceParameters(delete), item, parameters);
				default:
					return set.UpdateRow(store.ReplaceParameters(update), item, parameters);
			}
		}

		private static void setFieldValues(OZDataSet set, OZDACData[] row)
		{
			if (row == null)
			{
				return;
			}
			foreach (OZDACData data in row)
			{
				OZField field = set.GetField(data.FieldName);
				if (field != null)
				{
					field.Value = data.FieldData;
				}
			}
		}

		private static OZDACData[] concat(OZDACData[] first, OZDACData[] second)
		{
			ArrayList all = new ArrayList();
			if (first != null)
			{
				all.AddRange(first);
			}
			if (second != null)
			{
				all.AddRange(second);
			}
			return (OZDACData[])all.ToArray(typeof(OZDACData));
		}

		/// <summary>
		/// Category, ODI name, parameters, then the items, each with its master parameters.
		/// </summary>
		internal override void ReadInternal(OZDataStream @in)
		{
			m_transaction = new zEeZ();
			m_transaction.Read2(@in);
			m_categoryName = m_transaction.CategoryName;
			m_itemName = m_transaction.ODIName;
			m_svcParams.AppendFormat("odi name;{0},category name;{1},report parameter;{2}", m_itemName, m_categoryName, m_transaction.ParamSource.ToKeyString());
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			m_transaction.Write2(@out);
		}
	}
}
