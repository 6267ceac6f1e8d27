using System;
using System.Xml.Serialization;
using System.IO;
using oz.util;
using oz.dm.meta;
using ConfigurationBase = PropertiesConfigurationFile;

namespace oz.server {
	/// <summary>
	/// 클라이언트에게 데이터바인딩을 제공하기 위한 설정 정보
	/// </summary>
	[UseConfigurationOnLocalServer]
	internal sealed class BindConfiguration : ConfigurationBase{
		/// <summary>
		/// These are the only two SDM types. An sdmType setting of "UTF" (any case) selects UTF,
		/// and any other value, or a missing one, selects Base64.
		/// </summary>
		private const int SDM_TYPE_BASE64 = 1;
		private const int SDM_TYPE_UTF = 2;

		/// <summary>
		/// 최초 조회 시 Fetch할 Record Count
		/// </summary>
		private int m_concurrentFirstRow = 0;

		/// <summary>
		/// 서버에서 XmlDataSet 객체를 파일에 저장할지 여부
		/// </summary>
		private bool m_fileStoreXmlDataSet;

		/// <summary>
		/// 최초 Fetch할 Data Size
		/// </summary>
		private int m_concurrentFetchSize = 4096;

		/// <summary>
		/// SDM 타입
		/// </summary>
		private int m_sdmType = SDM_TYPE_BASE64;

		#region Runtime Properties

		/// <summary>
		/// 최초 Fetch할 Data Size
		/// </summary>
		public int ConcurrentFetchSize => m_concurrentFetchSize;

		/// <summary>
		/// 동시 fetch 시 처음으로 서버에서 얻어갈 Row Number
		/// </summary>
		public int ConcurrentFirstRow => m_concurrentFirstRow;

		/// <summary>
		/// 설정 정보의 이름을 반환한다.
		/// </summary>
		internal override string Name => "BindInfo";

		/// <summary>
		/// 서버에서 XmlDataSet 객체를 파일에 저장할지 여부를 가져오거나
		/// 설정한다.
		/// </summary>
		internal bool FileStoreXmlDataSet{
			get { return m_fileStoreXmlDataSet;        }
			set { m_fileStoreXmlDataSet = value;       }
		}

		#endregion

		/// <summary>
		/// 생성자
		/// </summary>
		public BindConfiguration()
			: base(PathFinder.DataBindConfigFileName, OZBareServerConfiguration.DataBind, false){ }

		///<summary> 설정 정보를 초기화합니다.
		///</summary>
		protected internal override void initialize(OZProperties props, bool throwOnError){
			m_concurrentFetchSize = props.GetIntProperty("ConcurrentFetchSize", 4096); 
			// The fetch size has a floor of 256. For example, a configured 100 becomes 256.
			if(m_concurrentFetchSize < 256) m_concurrentFetchSize = 256;

			m_concurrentFirstRow = props.GetIntProperty("ConcurrentFirstRow", 0);
			// A negative first row is clamped to 0.
			if(m_concurrentFirstRow < 0) m_concurrentFirstRow = 0; 

			if (logger.IsDebugEnabled){
				logger.Debug("Concurrent fetch size : " + m_concurrentFetchSize + " byte");
				logger.Debug("Concurrent first row : " + m_concurrentFirstRow + " row");
			}

			//설정 파일을 통해 저장방식 선택
			string fileStoreXmlDataSet = props.GetProperty("FileStoreXmlDataSet", "new");

			// Only the value "new" (any case), which is also the default, turns file storage on.
			// Any other value turns it off.
			if(OZString.EqualsIgnoreCase(fileStoreXmlDataSet, "new")) m_fileStoreXmlDataSet = true;
			else m_fileStoreXmlDataSet = false;

			logger.Debug("m_fileStoreXmlDataSet=" + m_fileStoreXmlDataSet);

			string tttype = props.GetProperty("sdmType", "");
			if (OZString.EqualsIgnoreCase(tttype, "UTF")) m_sdmType = SDM_TYPE_UTF;
			else m_sdmType = SDM_TYPE_BASE64;
		}
		
		/// <summary> SDM타입을 동적으로 변경될 수 있도록 함
		/// <br> SDM_TYPE_BASE64 or SDM_TYPE_UTF
		/// </summary>
		public int SDMType => m_sdmType;

		/// <summary>
		/// 동시 Fetch 시, 초기 fetch size를 반환한다.
		/// </summary>
		/// <param name="dset"></param>
		/// <returns></returns>
		public int GetConcurrentFetchSize(OZDataSet dset){
			int cfSize =  0;
			// Passing a null dataset, or one whose own size is 0, falls back to the server
			// setting. A per-dataset size below 256, negative ones included, is raised to 256. For
			// example, 0 uses the configured value and 100 becomes 256.
			if (dset != null){ 
				cfSize = dset.ConcurrentFetchSize;
			}

			if (cfSize == 0) cfSize = m_concurrentFetchSize;
			else if (cfSize < 256 ) cfSize = 256; 
			return cfSize;
		}

		/// <summary>
		/// 동시 Fetch 시, 리턴할 첫번째 record index를 반환한다.
		/// </summary>
		/// <param name="dset"></param>
		/// <returns></returns>
		public int GetConcurrentFirstRow(OZDataSet dset){
			// The dataset must not be null here. A dataset first row of 0 falls back to the server
			// setting.
			int cfRow = dset.ConcurrentFirstRow;
			if (cfRow == 0) cfRow = m_concurrentFirstRow;
			return cfRow;
		}

		/// <summary>
		/// 현재 DataBind 설정 정보를 OZAttributeList로 반환한다.
		/// </summary>
		public OZAttributeList Configuration{
			get{
				OZAttributeList attr = new OZAttributeList();
				// Only the fetch size and first row are exposed. sdmType and FileStoreXmlDataSet
				// are not included.
				attr["ConcurrentFetchSize"] = m_concurrentFetchSize.ToString();
				attr["ConcurrentFirstRow"] = m_concurrentFirstRow.ToString();
	
				return attr;
			}
			set{
				if (logger.IsDebugEnabled){
					logger.Debug("Updating data bind configuration");
				}

				// initialize falls back to defaults for missing keys. Assigning a list without
				// them therefore resets FileStoreXmlDataSet to true and sdmType to Base64.
				this.initialize(value.ToProperties(), false);
			}
		}

		protected internal override void save(Stream @out){
			logger.Info("Start to save data bind properties");

			StreamWriter writer = null;
			try{
				writer = new StreamWriter(@out);

				writer.WriteLine("###");
				writer.WriteLine("###    Data Bind Properties");
				// "hh" is a 12-hour clock with no AM/PM marker.
				writer.WriteLine("###    Last Modified : "+DateTime.Now.ToString("yyyy.MM.dd.hh.mm.ss"));
				writer.WriteLine("###");               
				writer.WriteLine();
				writer.WriteLine("ConcurrentFetchSize="+m_concurrentFetchSize);
				writer.WriteLine("ConcurrentFirstRow="+m_concurrentFirstRow);
				writer.WriteLine();

				// sdmType is written only for UTF, because its absence reloads as Base64.
				// FileStoreXmlDataSet is never written, so it reloads as the default, true.
				if (m_sdmType == SDM_TYPE_UTF){
					writer.WriteLine("sdmType=UTF");
					writer.WriteLine();
				}

				writer.WriteLine();
				writer.WriteLine("###    End.");					
				writer.Flush();

				logger.Info("Finished to save data bind property");

			} finally{
				// Closing the StreamWriter also closes the stream passed in.
				if(writer != null) writer.Close();
			}
		}

	}
}
