/*
 * Carries the repository administration reply. ReadInternal and WriteInternal handle the same
 * three fields in the same order for every message code, with a flag before the optional settings.
 */
using System;
using oz.util;
using oz.framework.cp.io;
using oz.framework.cp.message.repositoryex;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message
{
	/// <summary>
	/// Reply to FrameworkRequestRepository: the settings (GET_REPOSITORY_CONFIG) or the items an
	/// encryption or decryption failed on, and the resource sync result.
	/// </summary>
	[DenyObfuscation()]
	internal class FrameworkResponseRepository : OZCPResponse
	{
		private OZAttributeList _configuration;
		private string[] _resourcesSyncErrorMsg;
		private int _resourcesSyncResponseCode;

		internal OZAttributeList Configuration
		{
			get { return _configuration; }
			set { _configuration = value; }
		}

		internal string[] ResourcesSyncErrorMsg
		{
			get { return _resourcesSyncErrorMsg; }
			set { _resourcesSyncErrorMsg = value; }
		}

		internal int ResourcesSyncResponseCode
		{
			get { return _resourcesSyncResponseCode; }
			set { _resourcesSyncResponseCode = value; }
		}

		internal override void ReadInternal(OZDataStream @in)
		{
			_configuration = new OZAttributeList();
			// After a read, Configuration is never null: a false flag leaves an empty list even
			// though the sender had none.
			if (@in.ReadBoolean()) _configuration.Read(@in);
			_resourcesSyncErrorMsg = InfoSerializer.ReadStrings(@in);
			_resourcesSyncResponseCode = @in.ReadInt();
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			// A null configuration is sent as a false flag with no list.
			@out.WriteBoolean(_configuration != null);
			if (_configuration != null) _configuration.Write(@out);
			InfoSerializer.Write(@out, _resourcesSyncErrorMsg);
			@out.WriteInt(_resourcesSyncResponseCode);
		}
	}
}
