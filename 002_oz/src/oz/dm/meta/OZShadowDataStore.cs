/*
 * Store that feeds a shadow data set from another data set in the same module. Init looks up the
 * subject set by name, throws if it is missing, and marks it as a shadow source. The subject's
 * client data set is created once and reused, and _endUp records whether the last Next call found
 * no row. The plain getter advances the cursor only when it creates the client data set, while the
 * real-time getter advances it on every call. Dispose closes the client data set and ignores any
 * error.
 */
using oz.dm.mid;
using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.policy;

using System.Collections;
using oz.util;
using oz.script.js;
using OZClientDataSet = oz.dm.mid.ClientDataSet;
using ErrorCodeFormat = zikZ;

namespace oz.dm.meta
{
    public sealed class OZShadowDataStore : OZReferencingDataStore
    {
        private string _subjectDataSetName;
        private OZDataSet _subjectDataSet;

        private OZClientDataSet _clientDataSet;

        private bool _endUp;
        public bool IsEndUp
        {
            get { return _endUp; }
            set { _endUp = value; }
        }

        internal IDictionary logTrace;

        [JScriptProperty("SourceDataSet")]
        public string SubjectDataSetName
        {
            get { return _subjectDataSetName; }
            set { _subjectDataSetName = value; }
        }

        public OZShadowDataStore() { }

        internal override OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;
                // Read from SUBJECTSET, which Init resolves. A missing name or an unknown name
                // makes Init throw.
                _subjectDataSetName = value["SUBJECTSET"];
            }
        }

        public override void Init()
        {
            _subjectDataSet = DataModule.GetDataSet(_subjectDataSetName);
            if (_subjectDataSet == null)
            {
                string reason =
                    "[Source set name : " + _subjectDataSetName + "] " +
                    "Cannot find this data set";
                // The error is logged with the module file and store name before the bind
                // exception is thrown.
                OZComponent.log.Error(ErrorCodeFormat.CreateMessage(OZErrorCode.MDUL_DM_GROUP_NO_SOURCESET,
                    DataModule.ODIFileName, Name, reason));
                throw SecureLevelFactory.GetOZBindException(Name, reason);
            }
            _subjectDataSet.IsShadowSetSource = true;
        }

        public override void Dispose()
        {
            _subjectDataSet = null;
            if (_clientDataSet != null)
            {
                try
                {
                    _clientDataSet.Close();
                }
                catch (System.Exception)
                {
                    ;
                }
            }
            _clientDataSet = null;
            _subjectDataSetName = null;
        }

        internal OZClientDataSet GetSubjectDataSet(oz.dm.mid.DataModule rawDataModule)
        {
            if (_clientDataSet == null)
            {
                _clientDataSet = GetSubjectDataSet(_subjectDataSet, rawDataModule);

                // Moves to the first row once. If the subject has no rows, _endUp is true from the
                // start.
                _endUp = !_clientDataSet.Next();
            }
            return _clientDataSet;
        }

        internal OZClientDataSet GetSubjectRealTimeDataSet(oz.dm.mid.DataModule rawDataModule, OZDataStream @out)
        {
            if (_clientDataSet == null)
            {
                _clientDataSet = GetSubjectRealTimeDataSet(_subjectDataSet, rawDataModule, @out);
            }
            // Advances on every call, including the first, so each call exposes the next row and
            // _endUp reports when the rows run out.
            _endUp = !_clientDataSet.Next();
            return _clientDataSet;
        }

        internal override OZClassID ClassID
        {
            get { return OZClassID.ShadowDataStore; }
        }
    }
}
