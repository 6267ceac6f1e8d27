using System;

using oz.framework.db;
using oz.framework.cpext;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.script.js;
using oz.util;
using OZCID = oz.dm.meta.OZClassID;
using ShadowDataSet = oz.dm.mid.ClientDataSet;
using OZEventID = oz.dm.EventID;

namespace oz.dm.meta
{
    /// <summary>
    /// Provides mechanism for the evaluation of an expression as a data source for a report item.
    /// </summary>
    public class OZCalculatedFieldEx : OZCalculatedField
    {
        private ShadowDataSet hcSet;

        /// <summary>
        /// Return special number corresponding to class name of component.
        /// </summary>
        internal override OZCID ClassID
        {
            get
            {
                return OZCID.CALCULATEFIELDEX;
            }
        }

        /// <summary>
        /// A method of obtaining a dataset name.
        /// </summary>
        /// <return>Dataset name</return>
        [JScriptMethod("GetDataSetName")]
        public string GetDataSetName()
        {
            // Parent must be the owning data set.
            return Parent.Name;
        }

        /// <summary>
        /// A method of obtaining rowover index of master dataset.
        /// </summary>
        /// <returns>the number of dataset's cursor</returns>
        [JScriptMethod("GetDataSetRowIndex")]
        public int GetDataSetRowIndex()
        {
            // These script functions exist only while the OnEval event of a calculated field runs.
            // Elsewhere they throw as if undefined.
            if(DataModule.ScriptModule.ExecuteEventID != (int)OZEventID.CALCULATEDFIELD_ONEVAL)
                throw new OZScriptException("Cannot find function GetDataSetRowIndex");

            return _rowIndex;
        }

        /// <summary>
        /// set copy dataset. 
        /// actually it's reference. 
        /// </summary>
        /// <param name="hcSet">
        /// The dataset to duplicated from memory.
        /// </param>
        internal void setShowdowDataSet(ShadowDataSet hcSet)
        {
            // Keeps the reference. Later changes to that set are seen here.
            this.hcSet = hcSet;
        }

        /// <summary>
        /// Getting value as the field's value in specified dataset. 
        /// </summary>
        /// <param name="fieldName">
        /// the string of field's name or setname.fieldname
        /// </param>
        [JScriptMethod("GetDataSetValue")]
        public object GetDataSetValue(string fieldName)
        {
            if(DataModule.ScriptModule.ExecuteEventID != (int)OZEventID.CALCULATEDFIELD_ONEVAL)
                throw new OZScriptException("Cannot find function GetDataSetValue");

            string setName = GetDataSetName();
            // "Orders.Total" gives set "Orders" and field "Total". With no dot, or a leading dot,
            // the own set and the whole string are used.
            int dotLoc = fieldName.IndexOf(".");
            if (dotLoc > 0)
            {
                setName = fieldName.Substring(0, dotLoc);
                fieldName = fieldName.Substring(dotLoc + 1);
            }
            // When a shadow set is attached it answers every lookup, and any "set." prefix is
            // ignored.
            if(hcSet != null)
                return hcSet.GetField(fieldName).GetString();
            else
                return DataModule.GetDataSet(setName).GetField(fieldName).GetString();
        }

        /// <summary>
        /// Modifies the current value of the field.
        /// </summary>
        /// <param name="val">Value to be assigned</param>
        [JScriptMethod("SetFieldData")]
        public void SetFieldData(object val)
        {
            if(DataModule.ScriptModule.ExecuteEventID != (int)OZEventID.CALCULATEDFIELD_ONEVAL)
                throw new OZScriptException("Cannot find function SetFieldData");

            // The value replaces the field's current value for this evaluation.
            m_value = val;
        }

        /// <summary>
        /// this method return true or false by whether given dataset's value is null or not.
        /// </summary>
        /// <param name="fieldName">string, the name of field in this set.</param>
        /// <returns>true : if value was null, false otherwise. </returns>
        [JScriptMethod("IsDataSetValueNull")]
        public bool IsDataSetValueNull(string fieldName)
        {
            object val = GetDataSetValue(fieldName);

            // True only when GetString returned null.
            if(val == null) return true;
            else return false;
        }

        /// <summary>
        /// Return the name of field. 
        /// </summary>
        /// <returns>field's name as string</returns>
        [JScriptMethod("GetFieldName")]
        public string GetFieldName()
        {
            return FieldName;
        }

        /// <summary>
        /// return data module component. 
        /// </summary>
        /// <returns>data module (external access only)</returns>
        [JScriptMethod("GetDataModule")]
        public object GetDataModule()
        {
            return DataModule;
        }

        internal override OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;

                // SCRIPTTYPE is compared case-insensitively. Any other value means the script is
                // not JavaScript.
                IsJavaScript = OZString.EqualsIgnoreCase(value["SCRIPTTYPE"], "JavaScript");
            }
        }
    }
}
