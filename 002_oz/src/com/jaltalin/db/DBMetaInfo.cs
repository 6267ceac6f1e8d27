using System.Collections;

namespace com.jaltalin.db
{
	/// <summary>
	/// DB 메타 정보의 컨테이너 역할을 한다.<br />
	/// 이 클래스에서는 어떠한 DB 연결도 이루어지지 않는다.
	/// </summary>
	public sealed class DBMetaInfo
	{
		/// <summary>
		/// 아무 정보도 가지고 있지 않음을 나타낸다.
		/// </summary>
		public static readonly DBMetaInfo Null;

		private System.Collections.IDictionary m_schemas;
		private bool m_crossReference;
		private string m_currentSchema;

		// functions
		private string m_numericFuncs, m_systemFuncs, m_stringFuncs, m_dateFuncs;

		// family name key : procedure attibutes
		private System.Collections.IDictionary m_procedureInfos;
		private System.Collections.ArrayList m_procedureInfos2;

		static DBMetaInfo()
		{
			// Null maps the empty current schema to an empty list, so a lookup of its current
			// schema finds an empty list. These collections are shared by every user of Null, so
			// anything added to them is seen everywhere.
			Null = new DBMetaInfo();
			Null.CurrentSchema = string.Empty;
			Null.Schemas = new System.Collections.Hashtable();
			Null.Schemas[string.Empty] = new System.Collections.ArrayList();
		}

		public DBMetaInfo()
		{
			// ProcedureInfos2 is not created here and stays null until it is set. The other
			// collections start empty.
			m_schemas = new System.Collections.Hashtable();
			m_procedureInfos = new System.Collections.Hashtable();
		}

		/// <summary>
		/// schemaName과 Table관련 정보를 담은 Dictionary를 넣어준다.<br />
		///	Table 이름을 담은 ArrayList<br />
		///	Column 이름을 담은 ArrayList<br />
		///	PrimaryKey 이름을 담은 ArrayList (구현되지 않았음)
		/// </summary>
		public System.Collections.IDictionary Schemas
		{
			get
			{
				return m_schemas;
			}
			set
			{
				this.m_schemas = value;
			}
		}

		/// <summary>
		/// 외부 참조 여부
		/// </summary>
		public bool CrossReference
		{
			get
			{
				return m_crossReference;
			}
			set
			{
				this.m_crossReference = value;
			}
		}

		/// <summary>
		/// 현재 스키마의 이름
		/// </summary>
		public string CurrentSchema
		{
			get
			{
				return m_currentSchema;
			}
			set
			{
				m_currentSchema = value;
			}
		}

		/// <summary>
		/// 수학 함수
		/// </summary>
		public string NumericFunctions
		{
			get
			{
				return m_numericFuncs;
			}
			set
			{
				m_numericFuncs = value;
			}
		}

		/// <summary>
		/// 시스템 함수
		/// </summary>
		public string SystemFunctions
		{
			get
			{
				return m_systemFuncs;
			}
			set
			{
				m_systemFuncs = value;
			}
		}

		/// <summary>
		/// 문자열 함수
		/// </summary>
		public string StringFunctions
		{
			get
			{
				return m_stringFuncs;
			}
			set
			{
				m_stringFuncs = value;
			}
		}

		/// <summary>
		/// 날짜 함수
		/// </summary>
		public string DateTimeFunctions
		{
			get
			{
				return m_dateFuncs;
			}
			set
			{
				m_dateFuncs = value;
			}
		}

		public System.Collections.IDictionary ProcedureInfos
		{
			get
			{
				return m_procedureInfos;
			}
			set
			{
				this.m_procedureInfos = value;
			}
		}

		public System.Collections.ArrayList ProcedureInfos2
		{
			get
			{
				return m_procedureInfos2;
			}
			set
			{
				this.m_procedureInfos2 = value;
			}
		}
	} // DBMetaInfo
}
