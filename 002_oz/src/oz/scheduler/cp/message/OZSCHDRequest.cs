using System;

using oz.framework.cp.io;

namespace oz.scheduler.cp.message
{
	/// <summary>
	/// Base of a request to the scheduler / HTML5 manager. On the wire: the class name, the
	/// protocol version, the message code, then the fields of WriteInternal.
	/// </summary>
	internal abstract class OZSCHDRequest
	{
		/// <summary>
		/// Protocol version this side speaks. From 6555 on, file replies carry a token id.
		/// </summary>
		internal const int CurrentVersion = 6555;

		private int m_messageCode;
		private int m_version = CurrentVersion;

		internal int MessageCode
		{
			get { return m_messageCode; }
			set { m_messageCode = value; }
		}

		internal int Version
		{
			get { return m_version; }
			set { m_version = value; }
		}

		internal abstract void ReadInternal(OZDataStream @in);

		internal abstract void WriteInternal(OZDataStream @out);

		internal void Write(OZDataStream @out)
		{
			@out.WriteString(GetType().FullName);
			@out.WriteInt(m_version);
			@out.WriteInt(m_messageCode);
			WriteInternal(@out);
			@out.Flush();
		}

		/// <summary>
		/// Reads what Write wrote after the class name.
		/// </summary>
		internal void Read(OZDataStream @in)
		{
			m_version = @in.ReadInt();
			m_messageCode = @in.ReadInt();
			ReadInternal(@in);
		}
	}
}
