/*
 * Sends data-server requests for data modules, data sets, forms, default parameters and data set
 * descriptions, built on the inherited connector zddZ. Each server call follows the same order:
 * create a request message, stamp it with fillEssentialInformation and a command constant, fill in
 * the item fields, send it with Process and cast the reply to the expected response type. Every
 * data module reply passes through the private create helper, which turns the raw module into a
 * ClientDataModule. The data module methods other than GetSDM catch any failure and rethrow it as
 * OZAPIException. The form, parameter and version calls let exceptions through unchanged.
 */
using System;
using System.IO;

using oz.util;
using oz.framework.api;
using oz.framework.odm;
using oz.framework.constant;
using oz.framework.cp.util;
using oz.framework.cp.message;
using oz.framework.cp.message.admin;
using oz.framework.cp.message.repository;
using oz.framework.datamodule;

using oz.client.display;
using oz.client.encryption;
using oz.client.builtin.reporter.util;

using oz.framework.log;
using zddZ = ServerConnector;
using zxbZ = DataModuleFrameFactory;
using zzcZ = oz.dm.DataModuleFactory;

namespace oz.client.api {
    /// <summary>
    /// 
    /// controlpanel보다 한단계 위쪽의 dataserver interface로 사용용도는 report 문서를 요청하는 것은 아니나 user가 만들고요청하는 문서가 DataModule이기 때문
    /// </summary>
    internal class DataServerClient : zddZ
    {
        /// <summary>
        /// Connects by URL; all arguments go unchanged to the base connector.
        /// </summary>
        public DataServerClient(string url, string id, string password, bool autoLogin, bool useUSL) : base(url, id, password, autoLogin, useUSL)
        {
        }

        /// <summary>
        /// Internal variant that addresses the server by IP and port instead of a URL.
        /// </summary>
        internal DataServerClient(string ip, int port, string id, string password, bool autoLogin, bool useUSL) : base(ip, port, id, password, autoLogin, useUSL)
        {
        }

        /// <summary>
        /// Shorthand for the full overload: no data sets are excluded, no row limits are set, and
        /// the cache type is MemoryCache.
        /// </summary>
        public ClientDataModule GetDataModule(
            string odiName, 
            string categoryName, 
            oz.util.OZParameter[] parameters,
            bool compressed,
            bool forceRefresh,
            oz.dm.DataModuleType dmType)
        {
            return this.GetDataModule(
                odiName, 
                categoryName, 
                parameters, 
                compressed, 
                forceRefresh, 
                dmType, 
                new string[0], 
                new OZMaxRow[0], 
                oz.dm.DataModuleType.MemoryCache);
        }

        /// <summary>
        /// Requests a repository ODI by name and category with GET_DATAMODULE. invalidSets and
        /// maxRows are sent as they are, so empty arrays exclude and limit nothing. The fetch mode
        /// is always Batch.
        /// </summary>
        public ClientDataModule GetDataModule(
            string odiName,
            string categoryName,
            oz.util.OZParameter[] parameters,
            bool compressed,
            bool forceRefresh,
            oz.dm.DataModuleType dmType,
            string[] invalidSets,
            OZMaxRow[] maxRows,
            oz.dm.DataModuleType cacheType)
        {
            oz.framework.cp.message.FrameworkRequestDataModule req = new oz.framework.cp.message.FrameworkRequestDataModule();

            // Stamps the common request fields through the base class and sets the command; every
            // server request in this class starts this way.
            this.fillEssentialInformation(req, oz.framework.cp.message.OZFrameworkConst.GET_DATAMODULE);

            req.ItemName = odiName;
            req.ItemType = oz.framework.repository.OZItemType.ODI;
            req.CategoryName = categoryName;
            // The parameter array is wrapped in an attribute list so it can travel in the message.
            req.Parameters = new oz.util.OZAttributeList(parameters);
            req.Compress = compressed;
            req.ForceRefresh = forceRefresh;
            req.DataModuleType = dmType;
            req.FetchMode = oz.dm.BindingType.Batch;
            req.NotUsedSets = invalidSets;
            req.MaxRows = maxRows;
            req.CacheDataModuleType = cacheType;

            try
            {
                // The cast expects the server to answer with FrameworkResponseDataModule. Any
                // other reply type raises InvalidCastException, which the catch below turns into
                // OZAPIException.
                oz.framework.cp.message.FrameworkResponseDataModule res = (oz.framework.cp.message.FrameworkResponseDataModule)this.Process(req, false);
                return create(res.DataModule, res.InputStream, res.DataModuleType);
            }
            catch (Exception e)
            {
                // Only the message is carried over; the original exception's type and stack trace
                // are not passed on.
                throw new oz.framework.api.OZAPIException(e.Message);
            }
        }

        /// <summary>
        /// Binds one data set of an ODI for an application (GET_APPLICATION_DM): the set and its
        /// masters, or, when masterValues are given, the set alone with those values of its
        /// master set's fields.
        /// </summary>
        public ClientDataModule GetDataSet(
            string odiName,
            string categoryName,
            oz.util.OZParameter[] parameters,
            string dataSetName,
            string masterSetName,
            oz.util.OZParameter[] masterValues)
        {
            oz.framework.cp.message.FrameworkRequestDataModule req = new oz.framework.cp.message.FrameworkRequestDataModule();

            this.fillEssentialInformation(req, oz.framework.cp.message.OZFrameworkConst.GET_APPLICATION_DM);

            req.ItemName = odiName;
            req.ItemType = oz.framework.repository.OZItemType.ODI;
            req.CategoryName = categoryName;
            req.Parameters = new oz.util.OZAttributeList(parameters);
            // Application data set requests always go out with ForceRefresh set and the Normal
            // module type; callers cannot change either here.
            req.ForceRefresh = true;
            req.DataModuleType = oz.dm.DataModuleType.Normal;
            req.FetchMode = oz.dm.BindingType.Batch;
            req.DataSetName = dataSetName;
            // Master values are sent only when there is both a value list and a master set name;
            // if either is missing, the set is requested with its masters. Each value becomes a
            // field typed VARCHAR whatever its content. Example: masterSetName "ORDERS" with one
            // value ID=7 yields a single field ID holding that value under ORDERS.
            if (masterValues != null && !string.IsNullOrEmpty(masterSetName))
            {
                oz.dm.meta.OZFieldCollection fields = new oz.dm.meta.OZFieldCollection();
                foreach (oz.util.OZParameter p in masterValues)
                {
                    oz.dm.meta.OZBasicDataField field = new oz.dm.meta.OZBasicDataField();
                    field.FieldName = p.Key;
                    field.FieldType = oz.framework.db.DataType.VARCHAR;
                    field.Value = p.Value;
                    fields.Add(field);
                }
                oz.dm.meta.OZFieldCollections sets = new oz.dm.meta.OZFieldCollections();
                // The collection holds one entry, keyed by the master set name.
                sets[masterSetName] = fields;
                req.ReferencingFields = sets;
            }

            try
            {
                oz.framework.cp.message.FrameworkResponseDataModule res = (oz.framework.cp.message.FrameworkResponseDataModule)this.Process(req, false);
                return create(res.DataModule, res.InputStream, res.DataModuleType);
            }
            catch (Exception e)
            {
                throw new oz.framework.api.OZAPIException(e.Message);
            }
        }

        /// <summary>
        /// Runs an ODI the caller holds (its bytes go with the request; the server accepts them
        /// from an administrator) instead of one from the repository. odiName names it in the
        /// server's messages.
        /// </summary>
        public ClientDataModule GetDataModule(
            Stream odi,
            string odiName,
            oz.util.OZParameter[] parameters,
            bool compressed,
            oz.dm.DataModuleType dmType)
        {
            oz.framework.cp.message.FrameworkRequestDataModule req = new oz.framework.cp.message.FrameworkRequestDataModule();

            this.fillEssentialInformation(req, oz.framework.cp.message.OZFrameworkConst.GET_DATAMODULE);

            // Copies the caller's stream from its current position to the end in 8192-byte chunks.
            // The stream is neither rewound nor closed here, so it must already be positioned at
            // the start of the ODI.
            MemoryStream bytes = new MemoryStream();
            byte[] buffer = new byte[8192];
            for (int n; (n = odi.Read(buffer, 0, buffer.Length)) > 0; )
            {
                bytes.Write(buffer, 0, n);
            }
            // The whole ODI travels inline in the request as a byte array.
            req.ODI = bytes.ToArray();
            req.ItemName = odiName;
            req.ItemType = oz.framework.repository.OZItemType.ODI;
            // An inline ODI has no repository category, so the category is sent empty.
            req.CategoryName = string.Empty;
            req.Parameters = new oz.util.OZAttributeList(parameters);
            req.Compress = compressed;
            req.ForceRefresh = true;
            req.DataModuleType = dmType;
            req.FetchMode = oz.dm.BindingType.Batch;

            try
            {
                oz.framework.cp.message.FrameworkResponseDataModule res = (oz.framework.cp.message.FrameworkResponseDataModule)this.Process(req, false);
                return create(res.DataModule, res.InputStream, res.DataModuleType);
            }
            catch (Exception e)
            {
                throw new oz.framework.api.OZAPIException(e.Message);
            }
        }

        /// <summary>
        /// Builds a module from a serialized stream locally, without a server round trip. A Normal
        /// DataModule instance is filled by Read and then converted by create like a server reply.
        /// Read errors surface as OZAPIException.
        /// </summary>
        public ClientDataModule GetDataModule(Stream sdm)
        {
            try
            {
                oz.dm.mid.DataModule entity = zzcZ.GetInstance(oz.dm.DataModuleType.Normal);
                entity.Read(new oz.framework.cp.io.OZDataStream(sdm));
                return create(entity, null, oz.dm.DataModuleType.Normal);
            }
            catch (Exception e)
            {
                throw new oz.framework.api.OZAPIException(e.Message);
            }            
        }

        /// <summary>
        /// Fetches a stored data module file by name with GET_USDM and always converts it as
        /// Normal, ignoring the type in the response. Failures propagate without being rewrapped.
        /// </summary>
        public ClientDataModule GetSDM(string fileName, string categoryName)
        {
            oz.framework.cp.message.FrameworkRequestDataModule req = new oz.framework.cp.message.FrameworkRequestDataModule();

            this.fillEssentialInformation(req, oz.framework.cp.message.OZFrameworkConst.GET_USDM);

            req.ItemName = fileName;
            req.CategoryName = categoryName;

            oz.framework.cp.message.FrameworkResponseDataModule res = (oz.framework.cp.message.FrameworkResponseDataModule)this.Process(req);
            return create(res.DataModule, res.InputStream, oz.dm.DataModuleType.Normal);
        }

        /// <summary>
        /// Returns the response's item stream directly for the named form, without reading or
        /// copying it.
        /// </summary>
        public Stream GetForm(string formName, string categoryName)
        {
            oz.framework.cp.message.repository.OZRepositoryRequestItem req = new oz.framework.cp.message.repository.OZRepositoryRequestItem();

            this.fillEssentialInformation(req, oz.framework.cp.message.OZRepositoryMessage.GET_DIRECTITEM);

            req.ItemName = formName;
            req.CategoryName = categoryName;
            oz.framework.cp.message.repository.OZRepositoryResponseItem res = (oz.framework.cp.message.repository.OZRepositoryResponseItem)this.Process(req);
            return res.ItemStream;
        }

        /// <summary>
        /// Same request as the two-argument overload but with GET_DIRECT_ITEM_COMPRESSED and the
        /// compressed flag set in the request.
        /// </summary>
        public Stream GetForm(string formName, string categoryName, bool compressed)
        {
            oz.framework.cp.message.repository.OZRepositoryRequestItem req = new oz.framework.cp.message.repository.OZRepositoryRequestItem();

            this.fillEssentialInformation(req, oz.framework.cp.message.OZRepositoryMessage.GET_DIRECT_ITEM_COMPRESSED);

            req.ItemName = formName;
            req.CategoryName = categoryName;
            req.Compressed = compressed;
            oz.framework.cp.message.repository.OZRepositoryResponseItem res = (oz.framework.cp.message.repository.OZRepositoryResponseItem)this.Process(req);
            return res.ItemStream;
        }

        /// <summary>
        /// Returns the parameter array from the GET_DEFAULT_PARAMETER response as it is.
        /// </summary>
        public oz.util.OZParameter[] GetDefaultParameters(string name, oz.framework.repository.OZItemType type, string categoryName)
        {
            oz.framework.cp.message.FrameworkRequestParameter req = new oz.framework.cp.message.FrameworkRequestParameter();

            this.fillEssentialInformation(req, oz.framework.cp.message.OZFrameworkConst.GET_DEFAULT_PARAMETER);

            req.ItemName = name;
            req.ItemType = type;
            req.CategoryName = categoryName;

            oz.framework.cp.message.FrameworkResponseParameter res = (oz.framework.cp.message.FrameworkResponseParameter)this.Process(req);
            return res.Parameters;
        }

        /// <summary>
        /// Identical to GetDefaultParameters except that it sends the GET_DEFAULT_PARAMETER_EX
        /// command.
        /// </summary>
        public oz.util.OZParameter[] GetDefaultParametersEx(string name, oz.framework.repository.OZItemType type, string categoryName)
        {
            oz.framework.cp.message.FrameworkRequestParameter req = new oz.framework.cp.message.FrameworkRequestParameter();

            this.fillEssentialInformation(req, oz.framework.cp.message.OZFrameworkConst.GET_DEFAULT_PARAMETER_EX);

            req.ItemName = name;
            req.ItemType = type;
            req.CategoryName = categoryName;

            oz.framework.cp.message.FrameworkResponseParameter res = (oz.framework.cp.message.FrameworkResponseParameter)this.Process(req);
            return res.Parameters;
        }

        /// <summary>
        /// Sends a request with no item fields and returns the data module version from the reply.
        /// </summary>
        public int getDMVersion()
        {
            oz.framework.cp.message.FrameworkRequestDataModule req = new oz.framework.cp.message.FrameworkRequestDataModule();

            this.fillEssentialInformation(req, oz.framework.cp.message.OZFrameworkConst.GET_DM_VERSION);

            oz.framework.cp.message.FrameworkResponseDataModule res = (oz.framework.cp.message.FrameworkResponseDataModule)this.Process(req);
            return res.DataModuleVersion;
        }

        /// <summary>
        /// Sends GET_EMPTY_DATAMODULE with the report name as the item and keeps only the data set
        /// descriptions from the reply.
        /// </summary>
        public oz.framework.odm.OZDataSetInfo[] GetReportDataSetInfo(string category, string reportName)
        {
            oz.framework.cp.message.FrameworkRequestDataModule req = new oz.framework.cp.message.FrameworkRequestDataModule();

            this.fillEssentialInformation(req, oz.framework.cp.message.OZFrameworkConst.GET_EMPTY_DATAMODULE);

            req.ItemName = reportName;
            req.CategoryName = category;

            oz.framework.cp.message.FrameworkResponseDataModule res = (oz.framework.cp.message.FrameworkResponseDataModule)this.Process(req);
            return res.OZDataInfos;
        }

        /// <summary>
        /// Creates the client module for dataModuleType through zxbZ, runs znbZ.TranseBatch over
        /// the raw and target modules, then initializes the batch report stream from the raw
        /// module. The type check runs only after these steps, so any type other than Normal ends
        /// in NotSupportedException.
        /// </summary>
        private static ClientDataModule create(oz.dm.mid.DataModule rawDataModule, oz.framework.cp.io.OZDataStream @in, oz.dm.DataModuleType dataModuleType)
        {
            ClientDataModule dataModule = zxbZ.GetInstance(dataModuleType);
            
            new znbZ(rawDataModule, dataModule).TranseBatch();

            dataModule.InitBatchReportStream(rawDataModule);

            if (oz.dm.DataModuleType.Normal != dataModuleType)
            {
                throw new NotSupportedException();
            }

            return dataModule;
        }
    }
}
