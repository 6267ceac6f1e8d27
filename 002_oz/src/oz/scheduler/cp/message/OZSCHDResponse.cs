using System;

using oz.framework.cp.io;
using oz.framework.errorcode;

namespace oz.scheduler.cp.message
{
	/// <summary>
	/// Base of a reply from the scheduler / HTML5 manager. On the wire: the class name, the
	/// sender's protocol version, the message code, a status int (0 = OK; otherwise an error code
	/// and message follow) and then the fields of WriteInternal.
	/// </summary>
	internal abstract class OZSCHDResponse
	{
		private int m_messageCode;
		private int m_version = OZSCHDRequest.CurrentVersion;

		internal int MessageCode
		{
			get { return m_messageCode; }
			set { m_messageCode = value; }
		}

		/// <summary>
		/// Protocol version of the reply: the sender's own when written, the peer's when read.
		/// </summary>
		internal int Version
		{
			get { return m_version; }
			set { m_version = value; }
		}

		internal abstract void ReadInternal(OZDataStream @in, int yourVersion);

		internal abstract void WriteInternal(OZDataStream @out);

		internal void Write(OZDataStream @out)
		{
			@out.WriteString(GetType().FullName);
			@out.WriteInt(m_version);
			@out.WriteInt(m_messageCode);
			@out.WriteInt(0);
			WriteInternal(@out);
			@out.Flush();
		}

		/// <summary>
		/// Reads one reply. The class named on the wire must derive from OZSCHDResponse. An error
		/// reply throws OZSCHDCPException.
		/// </summary>
		internal static OZSCHDResponse ReadResponse(OZDataStream @in)
		{
			string typeName = @in.ReadString();
			int version = @in.ReadInt();
			int messageCode = @in.ReadInt();
			int status = @in.ReadInt();
			if (status != 0)
			{
				string message = @in.ReadString();
				throw new OZSCHDCPException((OZErrorCode)status, message);
			}

			Type type = typeof(OZSCHDResponse).Assembly.GetType(typeName, false);
			if (type == null || !type.IsSubclassOf(typeof(OZSCHDResponse)) || type.IsAbstract)
				throw new OZSCHDCPException(OZErrorCode.COMMON_PROTOCOL_UNKNOWN_SERVICE, "Unknown scheduler response; " + typeName);

			OZSCHDResponse response = (OZSCHDResponse)Activator.CreateInstance(type, true);
			response.m_version = version;
			response.m_messageCode = messageCode;
			response.ReadInternal(@in, version);
			return response;
		}
	}
}
