using System;
using System.IO;

using oz.framework.cp.io;
using oz.dm.mid;
using oz.util;
using OZUtil = IOUtil;

namespace oz.framework.mid
{
	/// <summary>
	/// <para>This module does not use real data module. 
	/// This module is used at deferred service.
	/// At deferred service, server does not create data file, so only empty dummy module is used.
	/// This dummy module has a pointer to real data module.
	/// Real data module means a module on which SQL is executed.
	/// Every working modules with services are like dummy modules. They has references to real data modules
	/// which contain actual data.
	/// </para>
	/// <para>OZServer.NET 3.6 develops this concept in Note type.</para>  
	/// </summary>
	internal sealed class DummyDataModule : DataModule
	{
		/// <summary>Default constructor</summary>
		public DummyDataModule() : base()
		{
		}

		#region	Fetch

		/// <summary>
		/// This module holds no data file of its own, so every file, body and cached-data operation
		/// throws IOException.
		/// </summary>
		public override void WriteCachedDataToOutputStream(OZDataStream @out) 
		{
			throw new IOException("unsupported");
		}

		public override void WriteCachedData(OZDataStream @out, oz.dm.BindingType fetchMode)
		{
			throw new IOException("unsupported");
		}

		#endregion

		
		#region bodyIO

		public override void ReadBody(OZDataStream @in) 
		{
			throw new IOException("unsupported");
		}

		public override void WriteBody(OZDataStream @out) 
		{
			throw new IOException("unsupported");
		}

		#endregion
		

		#region readwrite

		public override Stream InputStream
		{
			get { return null; }
		}
		
		public override oz.dm.DataModuleType Type
		{
			get { return oz.dm.DataModuleType.Memory; }
		}

		public override void Read(string fileName)
		{
			throw new IOException("unsupported");
		}

		public override void Read(FileStream fileInput) 
		{
			throw new IOException("unsupported");
		}

		public override void Write(FileStream fileOutput) 
		{
			throw new IOException("unsupported");
		}

		/// <summary>
		/// Consumes the address, the header and then the body size int, in that order; the body
		/// bytes themselves stay in the stream.
		/// </summary>
		public override void Read(OZDataStream @in) 
		{
			ReadAddress(@in);
			ReadHeader(@in);
			m_bodySize = @in.ReadInt();
		}

		public override void Write(OZDataStream @out) 
		{
			throw new IOException("unsupported");
		}

		public override void Write(OZDataStream @out, string dataSetName, int index)
		{
			throw new IOException("unsupported");
		}
		

		/// <summary>
		/// OutputStream must have been set before this is called; bytes are appended to that
		/// stream.
		/// </summary>
		public override void Write(byte[] data, int length)
		{
			m_rawData.Write(data, 0, length);
		}
		
		
		public override void Close()
		{
			OZUtil.Finalize(m_rawData);
		}
		
		public override OZDataStream OutputStream
		{
			set { m_rawData = value; }
		}
		
		
		/// <summary>
		/// Hidden data sets get a fresh in-memory stream stored under "_" plus the name, and a
		/// second call for the same name replaces the stored stream.
		/// </summary>
		public override OZDataStream GetOutputStream(bool hidden, string dataSetName)
		{
			if(hidden)
			{
				string key = "_" + dataSetName;
				OZDataStream @out = new OZDataStream(new MemoryStream());
				m_hiddenSetStream[key] = @out;
				return @out;
			}
			
			// if not hidden return raw data output stream
			return m_rawData;
		}

		public override OZDataStream GetShadowSourceStream(string dataSetName)
		{
			string key = getShadowStreamKey(dataSetName);
			OZDataStream @out = new OZDataStream(new MemoryStream());
			m_hiddenSetStream[key] = @out;
			return @out;
		}
		
		protected override string getShadowStreamKey(string dataSetName)
		{
			return "_" + dataSetName;
		}

		/// <summary>
		/// The key is built the same way as getShadowStreamKey. Any exception here is swallowed and
		/// is logged only when debug is enabled.
		/// </summary>
		public override void CleanShadowSourceStream(string dataSetName)
		{
			try
			{
				string key = "_" + dataSetName;
				OZDataStream @out = (OZDataStream)m_hiddenSetStream[key];
				OZUtil.Finalize(@out);
				m_hiddenSetStream.Remove(key);
			}
			catch(Exception)
			{
				if(log.IsDebugEnabled)
				{
					log.Debug("Failed to clean GDS source stream of " + dataSetName);
				}
			}
		}
		
		#endregion
	}
}
