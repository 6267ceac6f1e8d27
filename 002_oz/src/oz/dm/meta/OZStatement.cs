using System;
using System.IO;

using oz.framework.errorcode;
using oz.framework.policy;
using oz.util;

namespace oz.dm.meta
{
	/// <summary>
	/// Source of the text a CSV or XML data set parses (child element of the set, e.g.
	/// OZFILESTATEMENT or OZHTTPSTATEMENT). Parameters in its location are resolved per read.
	/// </summary>
	public abstract class OZStatement : OZComponent
	{
		private OZDataSet m_dataSet;
		private Stream m_stream;
		private string m_designTimeFile;

		protected OZStatement()
		{
		}

		internal override OZDataModule DataModule
		{
			get { return m_dataSet == null ? null : m_dataSet.DataModule; }
		}

		/// <summary>
		/// The parent is the data set; assigning it makes this the set's statement.
		/// </summary>
		internal override OZComponent Parent
		{
			get { return m_dataSet; }
			set
			{
				m_dataSet = value as OZDataSet;
				if (m_dataSet != null)
				{
					m_dataSet.Statement = this;
				}
			}
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.Statement; }
		}

		internal OZDataSet DataSet
		{
			get { return m_dataSet; }
		}

		internal override OZAttributeList Attribute
		{
			get { return base.Attribute == null ? (base.Attribute = new OZAttributeList()) : base.Attribute; }
			set { base.Attribute = value; }
		}

		/// <summary>Where the text comes from, after SetupDataSource.</summary>
		internal abstract string SourceLocation { get; }

		/// <summary>
		/// Takes the connection attributes (from the statement itself or from an alias).
		/// </summary>
		internal virtual void SetupDataSource(IStringDictionary attrs)
		{
			m_designTimeFile = attrs["DESIGNTIMEFILENAME"];
		}

		/// <summary>
		/// A query designer run reads the design-time sample file when one is given.
		/// </summary>
		internal bool UseDesignTimeFile
		{
			get
			{
				return DataModule != null && DataModule.IsQDExecute && !OZString.IsNullOrEmpty(m_designTimeFile);
			}
		}

		/// <summary>Opens the text; the caller parses it and then calls Release.</summary>
		public abstract Stream GetStream();

		public virtual void Release()
		{
			if (m_stream != null)
			{
				try
				{
					m_stream.Close();
				}
				catch (IOException e)
				{
					log.Warn(Name, "Failed to close stream", e);
				}
				m_stream = null;
			}
		}

		/// <summary>Resolves #set.field# references in the value.</summary>
		protected string getValueDynamically(string value)
		{
			if (m_dataSet == null || m_dataSet.DataStore == null)
			{
				return value;
			}
			return m_dataSet.DataStore.ReplaceParameters(value);
		}

		protected Stream getFileStream(string path)
		{
			if (OZString.IsNullOrEmpty(path) || !File.Exists(path))
			{
				string msg = "Cannot find the file; " + path;
				log.Error(Name, msg);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.UNDEFINED, Name, msg);
			}
			m_stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			return m_stream;
		}

		protected Stream getDesignTimeFile()
		{
			return getFileStream(OZString.GetAbsolutePathConvert(getValueDynamically(m_designTimeFile)));
		}

		/// <summary>Keeps a stream opened by a subclass so Release closes it.</summary>
		protected Stream track(Stream stream)
		{
			m_stream = stream;
			return stream;
		}
	}
}
