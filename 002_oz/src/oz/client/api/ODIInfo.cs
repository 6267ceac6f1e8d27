/*
 * Holds what is known about one ODI entry of a report or query: its display name, group, category
 * and document name, and flags that set FX, data service and report-embedded entries apart. It
 * also records unused and non-exportable data sets, row limits, per-set field types, and
 * parameters. ODILoader creates instances and fills them through the Attributes, ODIAttributes and
 * EQAttributes setters and the Add methods while it walks the XML. Only name, category, group and
 * document name travel through ITransportable.
 */
using System;
using System.Collections;
using oz.framework.odm;
using oz.util;
using oz.framework.cp.io;
using oz.framework.constant;
using oz.framework.repository;
using zedZ = ReportExporter;

namespace oz.client.api
{
	/// <summary>
	/// OZR화일의 파싱을 통해 얻어진 정보.
	/// </summary>
	internal class ODIInfo : ITransportable
	{
		private const string OZ_DOT_ODI = ".odi";
		private const string OZ_DOT_OZR = ".ozr";

		private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
		private string group = null;
        public string GroupName
        {
            get { return group; }
        }
		private string category = null;
        public string CategoryName
        {
            get { return category; }
        }
		private string odiDocName = null;
        public string ODIName
        {
            get 
            {
                // A null document name yields an empty string. Otherwise an embedded entry returns
                // the stored name as is (after setFile this is the report's file name), FX data
                // returns the display name, and any other entry gets the .odi extension attached.
                if (odiDocName == null) {
                    return "";
                }

                if (includedInOZR) { // the ODI is in mray(ozr)
                    return odiDocName;
                } else if (isFXData) {  // for FX Data
                    return name;
                } else {
                    return OZString.AttachExtension(odiDocName, OZ_DOT_ODI);
                }
            }
        }
		private string fxUrl = null;
        internal string FXURL
        {
            get { return fxUrl; }
            set { fxUrl = value; }
        }
        private bool isFXData = false;
        internal bool IsFXData
        {
            get { return isFXData; }
        }
        private string charSet = null;
        public string CharSet
        {
            get { return charSet; }
            set { charSet = value; }
        }

        private ArrayList unusedSetNames = new ArrayList();	// 포함시키지 않을 
		private OZAttributeList exportables = new OZAttributeList();	// 내보내기 허용여부.
		private OZAttributeList maxRowCounts = new OZAttributeList();	// Max Row Count 여부.
        /// <summary>
        /// Each entry is an object[] of {set name, OZAttributeList mapping field name to type
        /// string}; AddDataSetField and callers of GetDataSets rely on this layout.
        /// </summary>
        private ArrayList dataSets = new ArrayList();

        private bool includedInOZR = false;
        public bool IncludedInOZR
        {
            get { return includedInOZR; }
            set { includedInOZR = value; }
        }

        private bool isDataService = false;
        public bool IsDataService
        {
            get { return isDataService; }
        }

        public void AddUnusedSetName(string setName) {
			unusedSetNames.Add(setName);
		}
		public string[] UnusedSetNames {
            get { return OZCollection.ToStringArray(unusedSetNames); }
		}
        public OZAttributeList Exportable
        {
            get { return exportables; }
        }
		public void AddExportable(string dataSetName, string exportalbe) {
			exportables[dataSetName] = exportalbe;
		}

        public void AddMaxRowCount(string dataSetName, string maxrowcount) {
			maxRowCounts[dataSetName] = maxrowcount;
		}

        public void AddDataSet(string setName) {
            dataSets.Add(new object[] { setName, new OZAttributeList() });
        }
        public void AddDataSetField(string fieldName, string fieldType){
            // Fields always go to the most recently added data set, so AddDataSet must come first;
            // with no set, the index is -1 and ArrayList throws. An empty or null type is stored
            // as "12".
            object[] setInfo = (object[])dataSets[dataSets.Count - 1];
            if (OZString.AreNullOrEmpty(fieldType)) {
                fieldType = "12";
            }
            ((OZAttributeList)setInfo[1])[fieldName] = fieldType;
        }
        /// <summary>
        /// Returns the live list rather than a copy, so changes by the caller affect this instance.
        /// </summary>
        public ArrayList GetDataSets() {
            return dataSets;
        }

        public string GetMaxRowCount(string setName) {
            return maxRowCounts[setName];
        }
		public string GetExportable(string setName) {
			return exportables[setName];
		}

        public ODIInfo()
        {
        }

        /// <summary>
        /// name is built from the untrimmed argument before the extension is added. Example: an
        /// empty category and odiName " q1" give name " q1" and odiDocName "q1.odi".
        /// </summary>
        public ODIInfo(string groupName, string categoryName, string odiName)
        {
            group = groupName;
            category = categoryName;
            odiDocName = odiName;

            name = OZString.IsNullOrEmpty(category) ? odiDocName : OZString.MakeCategoryPath(category, odiDocName);

            if (odiDocName != null) {
                if (odiDocName.Trim().EndsWith(OZ_DOT_ODI))
                {
                    odiDocName = odiDocName.Trim();
                }
                else
                {
                    odiDocName = odiDocName.Trim() + OZ_DOT_ODI;
                }
            }
        }
		/// <summary>
		/// Replaces only the category and document name; Name and the flags keep the values set
		/// from the XML.
		/// </summary>
		public void setFile(string category, string odiName)
        {
            this.category = category;
            this.odiDocName = odiName;
		}

        private oz.util.OZParameter[] parameters = new oz.util.OZParameter[0];
        public oz.util.OZParameter[] Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        public OZAttributeList Attributes {
            set {
                // NAME falls back to ODINAME when it is absent.
                this.Name = value["NAME"] == null ? value["ODINAME"] : value["NAME"];
                this.group = value["GROUP"];
                this.category = value["CATEGORY"];
                this.odiDocName = value["ODINAME"];
                this.fxUrl = value["URL"];

                // Any non-empty URL marks the entry as FX data.
                this.isFXData = !OZString.IsNullOrEmpty(fxUrl);
                // The document names DataService and OZR are matched ignoring case and serve as
                // markers, not file names.
                if (this.odiDocName != null && OZString.EqualsIgnoreCase(this.odiDocName, "DataService")) {
                    this.isDataService = true;
                }

                if (this.odiDocName != null && OZString.EqualsIgnoreCase(this.odiDocName, "OZR")) {
                    this.includedInOZR = true;
                }

                // Only a regular ODI name is trimmed and given .odi; marker names and FX entries
                // keep their raw value. Example: ODINAME "OZR" stays "OZR" until the loader calls
                // setFile with the report's own file name.
                if (!this.isFXData && !this.isDataService && !includedInOZR && this.odiDocName != null) {
                    if (this.odiDocName.Trim().EndsWith(OZ_DOT_ODI)) {
                        this.odiDocName = this.odiDocName.Trim();
                    } else {
                        this.odiDocName = this.odiDocName.Trim() + OZ_DOT_ODI;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the entry from a query DATASETINFO element. The category loses one trailing slash,
        /// parameters are fetched through maker using the raw document name before .odi is
        /// appended, and then the name is normalized as in the constructor. attrs must contain
        /// ODICategoryPath, because EndsWith is called on it directly.
        /// </summary>
        public void EQAttributes(OZAttributeList attrs, zedZ maker) {
                this.Name = attrs["NAME"];
                this.category = attrs["ODICategoryPath"];
                
                if (category.EndsWith("/")) {
                    this.category = category.Substring(0, category.Length-1);
                }

                this.odiDocName = attrs["ODIDocName"];

                oz.framework.odm.OZParameter[] @params = maker.GetODIParameter(category, odiDocName);

                for(int i=0; i<@params.Length; i++) 
                {
                    odiParameters.Add(@params[i]);
                }

                if (this.odiDocName != null) {
                    if (this.odiDocName.Trim().EndsWith(OZ_DOT_ODI)) {
                        this.odiDocName = this.odiDocName.Trim();
                    } else {
                        this.odiDocName = this.odiDocName.Trim() + OZ_DOT_ODI;
                    }
                }
        }

        public OZAttributeList ODIAttributes {
            set {
                string fieldName = value["FIELDNAME"];
                // Each assignment appends one more parameter and never replaces an earlier one.
                // TYPE falls back to 12 through ParseInt's default, and a missing DESCRIPTION
                // becomes an empty string.
                int type = OZString.ParseInt(value["TYPE"], 12);
                string val = value["VALUE"];
                string desc = value["DESCRIPTION"];

                oz.framework.odm.OZParameter param = new oz.framework.odm.OZParameter(fieldName, type, val, desc == null ? "" : desc);
                odiParameters.Add(param);
            }
        }

        /// <summary>
        /// Copies each utility parameter into the framework parameter type field by field. Null in
        /// gives null out, and the element count is preserved.
        /// </summary>
        internal static oz.framework.odm.OZParameter[] ConvertParam(oz.util.OZParameter[] @params)
        {
            if (@params != null) {
                oz.framework.odm.OZParameter[] newParams = new oz.framework.odm.OZParameter[@params.Length];
                for (int i = 0; i < @params.Length; i++)
                {
                    newParams[i] = new oz.framework.odm.OZParameter(@params[i].Key, @params[i].Type, @params[i].Value, @params[i].Desc);
                }
                return newParams;
            }
            return null;
        }

        private ArrayList odiParameters = new ArrayList();
        /// <summary>
        /// Returns a snapshot array, so later additions do not change it.
        /// </summary>
        internal oz.framework.odm.OZParameter[] GetODIParameters() {
            oz.framework.odm.OZParameter[] @params = new oz.framework.odm.OZParameter[odiParameters.Count];
            odiParameters.CopyTo(@params, 0);
            return @params;
        }

        /// <summary>
        /// Reads in exactly the order Write uses: name, category, group, document name. The flags,
        /// data set details and parameters are not transported and keep their defaults on the
        /// reading side.
        /// </summary>
        void ITransportable.Read(OZDataStream @in)
        {
            this.name = @in.ReadString();
            this.category = @in.ReadString();
            this.group = @in.ReadString();
            this.odiDocName = @in.ReadString();
        }

        void ITransportable.Write(OZDataStream @out)
        {
            @out.WriteString(name);
            @out.WriteString(category);
            @out.WriteString(group);
            @out.WriteString(odiDocName);
        }

        /// <summary>
        /// A null collection gives null. Every element must be an ODIInfo, or CopyTo throws.
        /// </summary>
        internal static ODIInfo[] ToArray(ICollection col)
        {
            if (col == null) return null;
            ODIInfo[] objs = new ODIInfo[col.Count];
            col.CopyTo(objs, 0);
            return objs;
        }

    }
}
