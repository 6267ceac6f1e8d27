/*
 * Holds the names of the data sets a merge data set reads from, parsed from the ORIGINALSETS
 * attribute, plus a table of those sets once bound. Setting Attribute must come first, since Init
 * and PrepareReferencingDataSets both walk the parsed names. Init fails when there are no names
 * and looks each one up in the module. PrepareReferencingDataSets binds every name not yet in the
 * table. GetBoundDataSet then returns a bound set by name.
 */
using System;
using System.Collections;
using System.Data;
using oz.framework.cp.io;
using oz.framework.policy;
using oz.util;
using ClassID = oz.dm.meta.OZClassID;
using SubjectDataSet = oz.dm.mid.ClientDataSet;

namespace oz.dm.meta
{
    public class OZMergeDataStore : OZReferencingDataStore
    {
        public OZMergeDataStore()
        {
            _boundDataSets = new Hashtable();
        }

        internal override ClassID ClassID
        {
            get
            {
                return ClassID.OZMergeDataSet;
            }
        }

        public override void Init()
        {
            // An absent or empty ORIGINALSETS value yields no names, so binding is refused here
            // instead of failing later.
            if (OZCollection.IsNullOrEmpty(_referencingDataSetNames))
                throw SecureLevelFactory.GetOZBindException(Name, "No referencing data sets found. ");


            foreach (string referencingDataSetName in _referencingDataSetNames)
            {
                OZDataSet dataSet = DataModule[referencingDataSetName];
                OZComponent.log.Debug(
                    "Success to resolve data set; " + referencingDataSetName);
            }
        }

        private string[] _referencingDataSetNames;

        internal string[] ReferencingDataSetNames
        {
            get
            {
                return _referencingDataSetNames;
            }
        }

        internal void PrepareReferencingDataSets(OZMergeDataSet dataSet,
                                                 oz.dm.mid.DataModule rawDataModule, OZDataStream @out)
        {
            foreach (string referencingDataSetName in _referencingDataSetNames)
            {
                // Names already in the table are kept as they are, so a later call with a
                // different module binds nothing new for them.
                if (!_boundDataSets.Contains(referencingDataSetName))
                {
                    OZDataSet legacyDataSet = DataModule[referencingDataSetName];
                    _boundDataSets[referencingDataSetName] = GetSubjectDataSet(legacyDataSet, rawDataModule);
                }
            }
        }

        internal SubjectDataSet GetBoundDataSet(string name)
        {
            // An unknown or not-yet-prepared name raises DataException instead of returning null.
            if (!_boundDataSets.Contains(name))
                throw new DataException("Cannot resolve data set; " + name);

            // The "as" cast yields null if the stored value is not a SubjectDataSet.
            return _boundDataSets[name] as SubjectDataSet;
        }

        private IDictionary _boundDataSets;

        internal override OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;

                // ORIGINALSETS lists data set names joined by this separator, e.g.
                // "A^|VALNOLIN|^B" for A and B.
                _referencingDataSetNames = OZString.Split(value["ORIGINALSETS"], "^|VALNOLIN|^");
            }
        }
    }
}
