/*
 * Holds the identity and machine details a client sends with each message, and moves them between
 * a stream and another instance. Write and Read handle the same fifteen fields in one fixed order
 * of strings, ints and a boolean. A field added, removed or moved in one must change the same way
 * in the other, or every value after it is read from the wrong position. CopyTo lets a request
 * hand its identity to the response it builds, as the repository requests do.
 */
using oz.framework.cp.io;

namespace oz.framework.cp.message
{
	/// <summary>
	/// Client identity block. It travels right after the class name of every message, in the
	/// order Write puts it; Read takes it back in the same order.
	/// </summary>
	public class OZEnvironment
	{
		internal string UserName;
		internal string Password;
		internal string ClientIP;
		internal ClientType CurrentClientType = ClientType.Unknown;
		/// <summary>
		/// Both IDs start at -1 rather than 0 and keep that value until Read or CopyTo sets them.
		/// </summary>
		internal int UserID = -1;
		internal int SessionID = -1;
		internal int CPYourVersion;
		internal int RVIEWER_TYPE;
		internal string DeviceNo;
		internal string MACAddresses;
		internal string IPAddresses;
		internal string HDDSerials;
		internal string ProcessorID;
		internal bool IsEform;
		internal int MultiScreenLic;

		internal bool IsReportViewer
		{
			get { return CurrentClientType == ClientType.ReportViewer; }
		}

		internal bool IsApplicationViewer
		{
			get { return CurrentClientType == ClientType.ApplicationViewer; }
		}

		/// <summary>
		/// This assigns field by field, so the target shares the same string references. A field
		/// added to the class but not listed here stays at its default in the target.
		/// </summary>
		internal void CopyTo(OZEnvironment target)
		{
			target.UserName = UserName;
			target.Password = Password;
			target.ClientIP = ClientIP;
			target.CurrentClientType = CurrentClientType;
			target.UserID = UserID;
			target.SessionID = SessionID;
			target.CPYourVersion = CPYourVersion;
			target.RVIEWER_TYPE = RVIEWER_TYPE;
			target.DeviceNo = DeviceNo;
			target.MACAddresses = MACAddresses;
			target.IPAddresses = IPAddresses;
			target.HDDSerials = HDDSerials;
			target.ProcessorID = ProcessorID;
			target.IsEform = IsEform;
			target.MultiScreenLic = MultiScreenLic;
		}

		internal void Write(OZDataStream @out)
		{
			@out.WriteString(UserName);
			@out.WriteString(Password);
			@out.WriteString(ClientIP);
			// The enum travels as its int value, and Read casts it back without checking. An
			// unknown number therefore comes back as an undefined ClientType, and both
			// IsReportViewer and IsApplicationViewer return false.
			@out.WriteInt((int)CurrentClientType);
			@out.WriteInt(UserID);
			@out.WriteInt(SessionID);
			@out.WriteInt(CPYourVersion);
			@out.WriteInt(RVIEWER_TYPE);
			@out.WriteString(DeviceNo);
			@out.WriteString(MACAddresses);
			@out.WriteString(IPAddresses);
			@out.WriteString(HDDSerials);
			@out.WriteString(ProcessorID);
			@out.WriteBoolean(IsEform);
			@out.WriteInt(MultiScreenLic);
		}

		internal void Read(OZDataStream @in)
		{
			UserName = @in.ReadString();
			Password = @in.ReadString();
			ClientIP = @in.ReadString();
			CurrentClientType = (ClientType)@in.ReadInt();
			UserID = @in.ReadInt();
			SessionID = @in.ReadInt();
			CPYourVersion = @in.ReadInt();
			RVIEWER_TYPE = @in.ReadInt();
			DeviceNo = @in.ReadString();
			MACAddresses = @in.ReadString();
			IPAddresses = @in.ReadString();
			HDDSerials = @in.ReadString();
			ProcessorID = @in.ReadString();
			IsEform = @in.ReadBoolean();
			MultiScreenLic = @in.ReadInt();
		}
	}
}
