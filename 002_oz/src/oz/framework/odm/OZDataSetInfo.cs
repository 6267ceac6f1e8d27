/*
 * Records one data set's settings: its name, service type, whether it is used and exportable, its
 * field list and a row limit. All of these are set by the constructor and only read back through
 * getters afterwards.
 */
using System;
using oz.util;
namespace oz.framework.odm {

	public class OZDataSetInfo {
      public const string OZODIITEM = "ODI";
      public const string OZDATASERVICE = "DataService";
      public const string OZFXITEM = "FXData";
	
		private String dataSetName;
		private bool used;
		private OZAttributeList dataFlds;

      private int maxRowCount ;
      private String dataSetServiceType;
		/// <summary>
		/// The initial true is always replaced by the constructor's exportable argument.
		/// </summary>
		private bool exportalbe = true;


		/// <summary>
		/// The setType argument becomes the service type, and maxrowcount is stored as given, with
		/// no range check.
		/// </summary>
		public OZDataSetInfo (String dataSetName, String setType,  bool used, bool exportable, OZAttributeList dataFlds, int maxrowcount) {
			this.dataSetName = dataSetName;
			this.used = used;
         	this.dataFlds = dataFlds;
         	this.dataSetServiceType = setType;
			this.exportalbe = exportable;
         this.maxRowCount = maxrowcount;
		}


		public bool GetUse() {
			return used;
		}

		public String GetDataSetName() {
			return dataSetName;
		}
		public OZAttributeList GetDataSetFields() {
			return dataFlds;
		}

      	public int GetMaxRowCount()
      		{
		  return maxRowCount ;
      }
 
		public String GetDataSetServiceType() {
			return dataSetServiceType;
		}

		public bool GetExportable() {
			return exportalbe;
		}


	}
}
