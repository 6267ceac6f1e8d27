/*
 * Resolves a data set that another data store refers to into the translated form that the
 * referencing store uses, and binds that data set first when needed. Both methods check its state
 * the same way: an unbound subject is bound inside a DataSetActivator scope, a subject still in
 * BINDING is rejected as a source/master link, and any other state goes straight to translation.
 * The batch path translates the first data set of the group that the raw module holds under the
 * subject's name. The real-time path translates the subject's own bound set.
 */
using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.exception;
using oz.framework.policy;
using oz.sql;
using DataSetTranslator = znbZ;
using TranslatedDataSet = oz.dm.mid.ClientDataSet;

namespace oz.dm.meta
{
    public abstract class OZReferencingDataStore : OZDataStore
    {
        /// <summary>
        /// Callers get a bind exception instead of a null when the subject's group is missing or
        /// empty.
        /// </summary>
        internal TranslatedDataSet GetSubjectDataSet(OZDataSet subjectDataSet, oz.dm.mid.DataModule rawDataModule)
        {
            string errorMesg;
            // The activator around Bind initializes the subject's store and data set, and releases
            // them afterwards, only when the subject's module binds per application.
            if (OZBindingState.UNBIND == subjectDataSet.State)
            {
                log.Info(DataModule.ODIFileName + ", " + Name, "Source set isn't bound yet. Start to bind. ");
                // Running in order to get fields
                using (new DataSetActivator(subjectDataSet))
                {
                    subjectDataSet.Bind(rawDataModule);
                }
            }
            else if (OZBindingState.BINDING == subjectDataSet.State)
            {
                // A subject that is still BINDING means its own binding led back to this store, so
                // the source and master are linked. This is logged with the file and store names
                // and then thrown.
                errorMesg = "Source set and master set should not have any relationship. ";
                log.Error(zikZ.CreateMessage(OZErrorCode.MDUL_DM_GROUP_SAME_SOURCE_MASTER, DataModule.ODIFileName, Name, errorMesg));
                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GROUP_SAME_SOURCE_MASTER, Name, errorMesg);
            }

            oz.dm.mid.DataSetGroup dataSetGroup = rawDataModule.GetDataSetGroup(subjectDataSet.Name);
            // A group with no data sets has nothing at index 0 to translate, so it is treated like
            // a missing group.
            if (dataSetGroup == null || dataSetGroup.DataSetSize == 0)
            {
                throw SecureLevelFactory.GetOZBindException(Name, "Invalid binding state. ");
            }
            try
            {
                DataSetTranslator trancePrac = new DataSetTranslator();
                return trancePrac.TranseBatchShadow(dataSetGroup.Hidden, dataSetGroup[0], rawDataModule, dataSetGroup.DataSetName);
            }
            catch (System.IO.IOException e)
            {
                // Only IOException becomes a bind exception with the conversion error code; any
                // other exception passes through unchanged.
                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_CONVERT_I_HC_TRANCE, Name, e.Message);
            }
        }


        /// <summary>
        /// Follows the same flow as GetSubjectDataSet, but binds through BindRealTimeReport with
        /// the output stream and translates the subject's BoundSet instead of looking up a data set
        /// group.
        /// </summary>
        internal TranslatedDataSet GetSubjectRealTimeDataSet(OZDataSet subjectDataSet, oz.dm.mid.DataModule rawDataModule, oz.framework.cp.io.OZDataStream @out)
        {
            if (OZBindingState.UNBIND == subjectDataSet.State)
            {
                log.Info(DataModule.ODIFileName + ", " + Name, "Source set isn't bound yet. Start to bind. ");
                using (new DataSetActivator(subjectDataSet))
                {
                    // Running in order to get fields
                    subjectDataSet.BindRealTimeReport(rawDataModule, @out);
                }
            }
            else if (OZBindingState.BINDING == subjectDataSet.State)
            {
                string errorMesg = "Source set and master set should not have any relationship. ";
                log.Error(zikZ.CreateMessage(OZErrorCode.MDUL_DM_GROUP_SAME_SOURCE_MASTER, DataModule.ODIFileName, Name, errorMesg));
                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GROUP_SAME_SOURCE_MASTER, Name, errorMesg);
            }
            try
            {
                DataSetTranslator trancePrac = new DataSetTranslator();
                return trancePrac.Transe(subjectDataSet.BoundSet, rawDataModule, subjectDataSet.Name);
            }
            catch (System.IO.IOException e)
            {
                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_CONVERT_I_HC_TRANCE, Name, e.Message);
            }
        }

        /// <summary>
        /// Scopes a temporary initialization of a data set and its store around a bind; Dispose
        /// undoes it.
        /// </summary>
        private class DataSetActivator : System.IDisposable
        {
            internal DataSetActivator(OZDataSet dataSet)
            {
                // When BindingUnit lacks the Application bit, _dataSet stays null, so neither Init
                // nor the release in Dispose runs.
                if ((dataSet.DataModule.BindingUnit & BindingUnit.Application) != 0)
                {
                    _dataSet = dataSet;
                    log.Debug("Initializing referencing data set. ");
                    _dataSet.DataStore.Init();
                    _dataSet.Init();
                }
            }

            public void Dispose()
            {
                if (_dataSet != null)
                {
                    log.Debug("Releasing referencing data set. ");
                    // The store is read from the data set before the set is disposed, and it is
                    // released after the set, which reverses the Init order.
                    OZDataStore dataStore = _dataSet.DataStore;
                    _dataSet.Dispose();
                    dataStore.Dispose();
                }
            }

            private OZDataSet _dataSet;
        }
    }
}
