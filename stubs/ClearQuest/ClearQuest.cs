// Stand-in for the ClearQuest COM server (ProgID "ClearQuest.Session"). The database name given to
// UserLogon is a folder; each entity is a CSV file there, <entity>.csv, whose header row names the
// fields and whose other rows are the records (plain commas, no quoting). Queries select fields and
// filter them with equality and inequality, SQL text "select f1, f2 from E [where f = 'v']" does
// the same; a workspace query or chart named N selects every field of entity N.
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using oz.dm.meta.cq;

namespace ClearQuestStandIn
{
	[ProgId("ClearQuest.Session")]
	[ComVisible(true)]
	public class Session : IClearQuestSession
	{
		private bool m_logged;
		private string m_folder;

		/// <summary>
		/// This stub ignores password, session_type and database_set and accepts any non-empty
		/// login. The ClearQuest session checks the credentials against its user database.
		/// </summary>
		public void UserLogon(string login_name, string password, string database_name, int session_type, string database_set)
		{
			if (string.IsNullOrEmpty(login_name))
			{
				throw new COMException("No user name");
			}
			m_logged = true;
			m_folder = database_name;
		}

		public IClearQuestResultSet BuildSQLQuery(string sql_string)
		{
			check();
			Match m = Regex.Match(sql_string, @"^\s*select\s+(.+?)\s+from\s+(\w+)(\s+where\s+(\w+)\s*=\s*'([^']*)')?\s*$", RegexOptions.IgnoreCase);
			if (!m.Success)
			{
				throw new COMException("Unsupported SQL; " + sql_string);
			}
			QueryDef query = new QueryDef(m_folder, m.Groups[2].Value);
			foreach (string field in m.Groups[1].Value.Split(','))
			{
				query.BuildField(field.Trim());
			}
			if (m.Groups[3].Success)
			{
				query.BuildFilterOperator(1).BuildFilter(m.Groups[4].Value, 1, m.Groups[5].Value);
			}
			return new ResultSet(query);
		}

		public object GetWorkSpace()
		{
			check();
			return new Workspace(m_folder);
		}

		public IClearQuestResultSet BuildResultSet(object query_def)
		{
			check();
			return new ResultSet((QueryDef)query_def);
		}

		public IClearQuestQueryDef BuildQuery(string primary_entitydef_name)
		{
			check();
			return new QueryDef(m_folder, primary_entitydef_name);
		}

		public bool SignOff()
		{
			m_logged = false;
			return true;
		}

		private void check()
		{
			if (!m_logged)
			{
				throw new COMException("Not logged on");
			}
		}
	}

	public class Workspace : IClearQuestWorkspace
	{
		private readonly string m_folder;

		internal Workspace(string folder)
		{
			m_folder = folder;
		}

		public IClearQuestQueryDef GetQueryDef(string name)
		{
			return new QueryDef(m_folder, name);
		}

		public IClearQuestQueryDef GetChartDef(string name)
		{
			QueryDef query = new QueryDef(m_folder, name);
			foreach (string field in query.Fields)
			{
				query.BuildField(field);
			}
			return query;
		}
	}

	public class QueryDef : IClearQuestQueryDef
	{
		private readonly string m_entity;
		internal readonly FieldDefs Columns = new FieldDefs();
		internal readonly ArrayList Filters = new ArrayList();
		internal readonly string[] Fields;
		internal readonly ArrayList Records = new ArrayList();

		internal QueryDef(string folder, string entity)
		{
			string path = Path.Combine(folder, entity + ".csv");
			if (!File.Exists(path))
			{
				throw new COMException("Unknown entity; " + entity);
			}
			string[] lines = File.ReadAllLines(path);
			Fields = lines[0].Split(',');
			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].Length > 0)
				{
					Records.Add(lines[i].Split(','));
				}
			}
			m_entity = entity;
		}

		internal int FieldIndex(string name)
		{
			for (int i = 0; i < Fields.Length; i++)
			{
				if (string.Equals(Fields[i], name, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			throw new COMException("Unknown field; " + name);
		}

		public void BuildField(string field_path)
		{
			FieldIndex(field_path);
			Columns.Add(new FieldDef(field_path));
		}

		/// <summary>
		/// This stub ignores bool_op and combines every condition with AND. In ClearQuest, bool_op
		/// 2 asks for OR.
		/// </summary>
		public IClearQuestQueryFilter BuildFilterOperator(int bool_op)
		{
			return new Filter(this);
		}

		public IClearQuestQueryFieldDef GetFieldByPosition(short position)
		{
			return Columns.At(position - 1);
		}

		public IClearQuestQueryFilter CreateTopNode(int bool_op)
		{
			return new Filter(this);
		}

		public string GetPrimaryEntityDefName()
		{
			return m_entity;
		}

		public IClearQuestQueryFieldDefs QueryFieldDefs
		{
			get { return Columns; }
			set { }
		}
	}

	public class FieldDef : IClearQuestQueryFieldDef
	{
		internal readonly string Name;

		internal FieldDef(string name)
		{
			Name = name;
			IsShown = true;
		}

		public bool IsShown { get; set; }
		public string Label { get { return Name; } set { } }
		public int SortType { get; set; }
		public int SortOrder { get; set; }
	}

	public class FieldDefs : IClearQuestQueryFieldDefs
	{
		private readonly ArrayList m_list = new ArrayList();

		internal void Add(FieldDef field)
		{
			m_list.Add(field);
		}

		internal FieldDef At(int index)
		{
			return (FieldDef)m_list[index];
		}

		internal ArrayList List
		{
			get { return m_list; }
		}

		public IClearQuestQueryFieldDef item(ref object Index)
		{
			foreach (FieldDef f in m_list)
			{
				if (string.Equals(f.Name, Convert.ToString(Index), StringComparison.OrdinalIgnoreCase))
				{
					return f;
				}
			}
			return null;
		}

		public int Count
		{
			get { return m_list.Count; }
			set { }
		}
	}

	/// <summary>Filter node: every field condition below it must hold (comp_op 1 equal, 2 not equal).</summary>
	public class Filter : IClearQuestQueryFilter
	{
		private readonly QueryDef m_query;

		internal Filter(QueryDef query)
		{
			m_query = query;
		}

		public IClearQuestQueryFilter BuildFilterOperator(int bool_op)
		{
			return new Filter(m_query);
		}

		/// <summary>
		/// Only comp_op 2 negates in this stub. ClearQuest's other comparison operators, such as
		/// less than or like, are all treated here as equality.
		/// </summary>
		public void BuildFilter(string FieldPath, int comp_op, object value)
		{
			string[] values = value is string[] ? (string[])value : new[] { Convert.ToString(value) };
			m_query.Filters.Add(new object[] { m_query.FieldIndex(FieldPath), comp_op, values });
		}
	}

	public class ResultSet : IClearQuestResultSet
	{
		private readonly QueryDef m_query;
		private readonly ArrayList m_rows = new ArrayList();
		private int m_row = -1;

		internal ResultSet(QueryDef query)
		{
			m_query = query;
		}

		public void Execute()
		{
			m_rows.Clear();
			foreach (string[] record in m_query.Records)
			{
				bool keep = true;
				foreach (object[] filter in m_query.Filters)
				{
					bool equal = Array.IndexOf((string[])filter[2], record[(int)filter[0]]) >= 0;
					keep &= (int)filter[1] == 2 ? !equal : equal;
				}
				if (keep)
				{
					m_rows.Add(record);
				}
			}
			m_row = -1;
		}

		public int MoveNext()
		{
			// 1: a row was fetched, 2: no more rows.
			return ++m_row < m_rows.Count && (MaxRowsInMemory <= 0 || m_row < MaxRowsInMemory) ? 1 : 2;
		}

		public int GetNumberOfColumns()
		{
			return m_query.Columns.Count;
		}

		public string GetColumnLabel(int ordinal_column_number)
		{
			return m_query.Columns.At(ordinal_column_number - 1).Name;
		}

		public int GetColumnType(int ordinal_column_number)
		{
			// 2: a short string.
			return 2;
		}

		public object GetColumnValue(int ordinal_column_number)
		{
			string[] record = (string[])m_rows[m_row];
			return record[m_query.FieldIndex(GetColumnLabel(ordinal_column_number))];
		}

		public int MaxRowsInMemory { get; set; }
	}
}
