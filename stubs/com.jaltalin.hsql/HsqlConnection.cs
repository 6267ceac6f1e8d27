// Stand-in for com.jaltalin.hsql.HsqlConnection, the ADO.NET connection of the embedded Hypersonic
// SQL engine (not part of this code base). The database is an SQLite file, reached through
// Mono.Data.Sqlite.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace com.jaltalin.hsql
{
	/// <summary>
	/// The server's connection string is "Initial Catalog=&lt;database path&gt;;User Id=..;Pwd=..":
	/// the database lives in the file &lt;database path&gt;.sqlite (its folder is created when
	/// missing). Every statement commits on its own: the repository works on one request through
	/// several pooled connections at once, and SQLite transactions on one file would lock each
	/// other out. A writer waits up to 30 seconds for another.
	/// </summary>
	public class HsqlConnection : DbConnection
	{
		static HsqlConnection()
		{
			SqliteFunction.RegisterFunction(typeof(Concat));
		}

		private readonly SqliteConnection inner = new SqliteConnection();
		private string connectionString = string.Empty;
		private string database = string.Empty;

		public HsqlConnection()
		{
		}

		public HsqlConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public override string ConnectionString
		{
			get { return connectionString; }
			set
			{
				connectionString = value ?? string.Empty;
				database = catalog(connectionString);
				inner.ConnectionString = "Data Source=" + database + ".sqlite;Version=3;Default Timeout=30";
			}
		}

		public override string Database
		{
			get { return database; }
		}

		public override string DataSource
		{
			get { return inner.DataSource; }
		}

		public override string ServerVersion
		{
			get { return inner.ServerVersion; }
		}

		public override ConnectionState State
		{
			get { return inner.State; }
		}

		public override void ChangeDatabase(string databaseName)
		{
			throw new NotSupportedException("An embedded database holds one catalog.");
		}

		public override void Open()
		{
			string folder = Path.GetDirectoryName(Path.GetFullPath(database + ".sqlite"));
			if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
			inner.Open();
			using (IDbCommand command = inner.CreateCommand())
			{
				command.CommandText = "PRAGMA journal_mode=WAL; PRAGMA busy_timeout=30000;";
				command.ExecuteNonQuery();
			}
		}

		public override void Close()
		{
			inner.Close();
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return new HsqlTransaction(this, isolationLevel);
		}

		protected override DbCommand CreateDbCommand()
		{
			return new HsqlCommand(this, inner.CreateCommand());
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) inner.Dispose();
			base.Dispose(disposing);
		}

		private static string catalog(string connectionString)
		{
			foreach (string part in connectionString.Split(';'))
			{
				int eq = part.IndexOf('=');
				if (eq > 0 && part.Substring(0, eq).Trim().Equals("Initial Catalog", StringComparison.OrdinalIgnoreCase))
					return part.Substring(eq + 1).Trim();
			}
			throw new ArgumentException("No Initial Catalog in the connection string.");
		}

		/// <summary>
		/// CONCAT(a, b, ...) as Hypersonic has it: the arguments as text, NULL taken as empty.
		/// </summary>
		[SqliteFunction(Name = "CONCAT", Arguments = -1, FuncType = FunctionType.Scalar)]
		private sealed class Concat : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				StringBuilder text = new StringBuilder();
				foreach (object arg in args)
				{
					if (arg != null && !(arg is DBNull)) text.Append(Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture));
				}
				return text.ToString();
			}
		}
	}

	/// <summary>
	/// A command on the SQLite connection. Date literals written without leading zeros
	/// ('2024-1-5 9:3:7', as Hypersonic took them) are padded, so SQLite stores them in the form
	/// it reads back as dates.
	/// </summary>
	public class HsqlCommand : DbCommand
	{
		private static readonly Regex unpaddedDate = new Regex(@"'(\d{4})-(\d{1,2})-(\d{1,2}) (\d{1,2}):(\d{1,2}):(\d{1,2})'");

		private readonly HsqlConnection connection;
		private readonly SqliteCommand inner;
		private DbTransaction transaction;

		internal HsqlCommand(HsqlConnection connection, SqliteCommand inner)
		{
			this.connection = connection;
			this.inner = inner;
		}

		public override string CommandText
		{
			get { return inner.CommandText; }
			set
			{
				inner.CommandText = value == null ? null : unpaddedDate.Replace(value, m => string.Format("'{0}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}'",
					m.Groups[1].Value, int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value), int.Parse(m.Groups[5].Value), int.Parse(m.Groups[6].Value)));
			}
		}

		public override int CommandTimeout
		{
			get { return inner.CommandTimeout; }
			set { inner.CommandTimeout = value; }
		}

		public override CommandType CommandType
		{
			get { return inner.CommandType; }
			set { inner.CommandType = value; }
		}

		public override UpdateRowSource UpdatedRowSource
		{
			get { return inner.UpdatedRowSource; }
			set { inner.UpdatedRowSource = value; }
		}

		public override bool DesignTimeVisible
		{
			get { return false; }
			set { }
		}

		protected override DbConnection DbConnection
		{
			get { return connection; }
			set { throw new NotSupportedException("A command stays on the connection that made it."); }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return inner.Parameters; }
		}

		protected override DbTransaction DbTransaction
		{
			get { return transaction; }
			set { transaction = value; }
		}

		public override void Cancel()
		{
			inner.Cancel();
		}

		protected override DbParameter CreateDbParameter()
		{
			return inner.CreateParameter();
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return inner.ExecuteReader(behavior);
		}

		public override int ExecuteNonQuery()
		{
			return inner.ExecuteNonQuery();
		}

		public override object ExecuteScalar()
		{
			return inner.ExecuteScalar();
		}

		public override void Prepare()
		{
			inner.Prepare();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) inner.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// The transaction of a connection whose statements commit on their own: Commit and Rollback
	/// have nothing left to do.
	/// </summary>
	public class HsqlTransaction : DbTransaction
	{
		private readonly HsqlConnection connection;
		private readonly IsolationLevel isolationLevel;

		internal HsqlTransaction(HsqlConnection connection, IsolationLevel isolationLevel)
		{
			this.connection = connection;
			this.isolationLevel = isolationLevel;
		}

		protected override DbConnection DbConnection
		{
			get { return connection; }
		}

		public override IsolationLevel IsolationLevel
		{
			get { return isolationLevel; }
		}

		public override void Commit()
		{
		}

		public override void Rollback()
		{
		}
	}
}
