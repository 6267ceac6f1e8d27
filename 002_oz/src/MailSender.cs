/*
 * Holds one SMTP configuration together with the content of a single message, and sends that
 * message through the mail API that matches the running runtime. Create fills an instance from a
 * string dictionary of settings and decodes encrypted credentials when they are given. Callers
 * then set the subject, body, recipients and attachments before calling SendMail. SendMail runs
 * Send11 (System.Web.Mail) on runtime major version 1 and Send20 (System.Net.Mail through
 * reflection) otherwise. Both paths retry up to RetryCount extra times, record the outcome in
 * _sended and dispose the attachment streams afterwards.
 */
using System;
using System.Net;
using System.IO;
using System.Collections;
using System.Threading;

using valnolin.framework;
using valnolin.framework.log;
using oz.framework.log;
using valnolin.framework.mail;
using oz.framework.mail;
using valnolin.util;
using oz.util;
using System.Web.Mail;
using MailAttachmentEx = OZNamedStream;
using OZAssembly = oz.server.AssemblyConfiguration;
using OZReflection = oz.dms.ReflectionUtility;
using StreamCopier = IOUtil;

internal sealed class MailSender : IDisposable
{
	private static readonly OZLog log = OZLogManager.GetLogger("MailSender");

	private bool _activated = false;
	internal bool Activated
	{
		get
		{
			return _activated;
		}

		set
		{
			_activated = value;
		}
	}

	private bool _isHTML = false;
	internal bool IsHTML
	{
		get
		{
			return _isHTML;
		}

		set
		{
			_isHTML = value;
		}
	}

	/// <summary>
	/// Written only by the send paths. It is true after a successful send and false after a
	/// preparation failure or after all retries are used up. SendMail returns it.
	/// </summary>
	private bool _sended = false;
	
	private string _name = null;
	internal string Name
	{
		get
		{
			return _name;
		}

		set
		{
			_name = value;
		}
	}
	
	private string _from = null;
	internal string From
	{
		get
		{
			return _from;
		}

		set
		{
			_from = value;
		}
	}
	
	private string _to = null;
	internal string To
	{
		get
		{
			return _to;
		}

		set
		{
			_to = value;
		}
	}

	/// <summary>
	/// _cc and _bcc have no properties; only SetRecipients sets them.
	/// </summary>
	private string _cc = null;

	private string _bcc = null;
	
	private string _server = null;
	internal string Server
	{
		get
		{
			return _server;
		}

		set
		{
			_server = value;
		}
	}
	
	private int _serverPort = 25;
	internal int ServerPort
	{
		get
		{
			return _serverPort;
		}

		set
		{
			_serverPort = value;
		}
	}
	
	private string _userId = null;
	internal string UserID
	{
		get
		{
			return _userId;
		}

		set
		{
			_userId = value;
		}
	}
	
	private string _userPassword = null;
	internal string UserPassword
	{
		get
		{
			return _userPassword;
		}

		set
		{
			_userPassword = value;
		}
	}
	
	private string _titlePrefix = null;
	internal string TitlePrefix
	{
		get
		{
			return _titlePrefix;
		}

		set
		{
			_titlePrefix = value;
		}
	}
	
	/// <summary>
	/// Number of extra attempts after the first one, so 0 means a single attempt.
	/// </summary>
	private int _retryCount = 0;
	internal int RetryCount
	{
		get
		{
			return _retryCount;
		}

		set
		{
			_retryCount = value;
		}
	}
	
	/// <summary>
	/// Seconds to wait between attempts; the send loops multiply it by 1000 for Thread.Sleep.
	/// </summary>
	private int _retryPeriod = 30;
	internal int RetryPeriod
	{
		get
		{
			return _retryPeriod;
		}

		set
		{
			_retryPeriod = value;
		}
	}

	private bool _enableSSL = false;
	internal bool EnableSSL
	{
		get
		{
			return _enableSSL;
		}

		set
		{
			_enableSSL = value;
		}
	}
	
	private string _subject = null;
	internal string Subject
	{
		get
		{
			return _subject;
		}

		set
		{
			_subject = value;
		}
	}
	
	private string _body = null;
	internal string Body
	{
		get
		{
			return _body;
		}

		set
		{
			_body = value;
		}
	}

	/// <summary>
	/// Stays null until the first AddAttachment call; DisposeAttachments returns early on null.
	/// </summary>
	private IList attaches = null;
	/// <summary>
	/// Both send paths reset the stream's Position to 0, so the stream must be seekable. It is
	/// disposed once a send finishes, so the caller should not reuse it.
	/// </summary>
	internal void AddAttachment(string name, Stream inStream)
	{
		if(attaches == null)
		{
			attaches = new System.Collections.ArrayList();
		}

		attaches.Add(new MailAttachmentEx(name, inStream));
	}

	/// <summary>
	/// Replaces, rather than appends to, the recipient string for the given kind. A RecipientType
	/// value outside the three cases is ignored.
	/// </summary>
	internal void SetRecipients(RecipientType type, string to)
	{
		switch(type)
		{
		case RecipientType.To:
			_to = to;
			break;
		case RecipientType.CarbonCopy:
			_cc = to;
			break;
		case RecipientType.BlindCarbonCopy:
			_bcc = to;
			break;
		}
	}

	internal MailSender()
	{
	}

	/// <summary>
	/// ParseBool and ParseInt get these defaults: inactive, port 25, no retries, a 30-second period
	/// and SSL off. A non-empty encrypted credential key replaces the plain SMTPUserID or
	/// SMTPUserPassword value with its decoded result.
	/// </summary>
	internal static MailSender Create(string name, IStringDictionary props)
	{
		MailSender config = new MailSender();
		config.Name = name;
		config.Activated = OZString.ParseBool(props["active"], false);
		config.From = props["fromSend"];
		config.To = props["toSend"];
		config.Server = props["SMTPServer"];
		config.ServerPort = OZString.ParseInt(props["SMTPServerPort"], 25);
		config.TitlePrefix = props["PrefixSubjectMessage"];
		config.RetryCount = OZString.ParseInt(props["SendRetryCount"], 0);
		config.RetryPeriod = OZString.ParseInt(props["SendRetryPeriodTime"], 30);
		config.EnableSSL = OZString.ParseBool(props["EnableSSL"], false);
		
		string uid = props["SMTPUserID"];
		string upass = props["SMTPUserPassword"];
		string encrypted_uid = props["SMTPUserID_encrypted"];
		string encrypted_upass = props["SMTPUserPassword_encrypted"];
		string useless;
		if(!OZString.IsNullOrEmpty(encrypted_uid))
		{
			log.Info("Using encrypted mail server user id. ");
			// Only the second output of Decode is kept as the credential; the first is discarded.
			oz.framework.db.Auth.Decode(encrypted_uid, out useless, out uid);
		}

		if(!OZString.IsNullOrEmpty(encrypted_upass))
		{
			log.Info("Using encrypted mail server user password. ");
			oz.framework.db.Auth.Decode(encrypted_upass, out useless, out upass);
		}

		config.UserID = uid;
		config.UserPassword = upass;
		
		return config;
	}

	public void Dispose()
    {
	}
	
	/// <summary>
	/// Called from the finally blocks of Send11 and Send20, so attachment streams are disposed
	/// whether the send succeeds, fails or throws.
	/// </summary>
	private void DisposeAttachments()
	{
		if(attaches == null)
		{
			return;
		}

		foreach(MailAttachmentEx attach in attaches)
		{
			attach.InputStream.Dispose();
		}
	}

	private delegate void SimpleMethod();

	/// <summary>
	/// Copies only the connection and configuration settings. The subject, body, CC, BCC, HTML
	/// flag, attachments and send result keep their defaults in the copy.
	/// </summary>
	internal MailSender Clone()
	{
		MailSender newOne = new MailSender();
		
		newOne.Name = Name;
		newOne.Activated = Activated;
		newOne.From = From;
		newOne.To = To;
		newOne.Server = Server;
		newOne.ServerPort = ServerPort;
		newOne.TitlePrefix = TitlePrefix;
		newOne.RetryCount = RetryCount;
		newOne.RetryPeriod = RetryPeriod;
		newOne.UserID = UserID;
		newOne.UserPassword = UserPassword;
		newOne.EnableSSL = EnableSSL;

		return newOne;
	}

	// for .net 1.x
	private void Send11()
	{
		try
		{
			Send11_in();
		}
		finally
		{
			DisposeAttachments();
		}
	}

	// for .net 1.x
	private void Send11_in()
	{
		MailMessage message = new MailMessage();
		message.From = _from;
		message.To = _to;
		message.Subject = _subject;
		message.BodyFormat = MailFormat.Text;
		message.Body = _body;
		message.Cc = _cc;
		message.Bcc = _bcc;
		message.BodyFormat = _isHTML ? MailFormat.Html : MailFormat.Text;
		// The port and the SSL flag travel as per-message configuration fields keyed by schema
		// URLs, not as settings on SmtpMail.
		message.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport", _serverPort);
		message.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpusessl", _enableSSL);

		// Credentials are added only when both the user id and the password are non-empty;
		// otherwise the message goes without authentication.
		if(!OZString.IsNullOrEmpty(_userId) && !OZString.IsNullOrEmpty(_userPassword))
		{
			log.Debug("Setting up smtp authentication information. ");
			message.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", "1");
			message.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", _userId);
			message.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", _userPassword);
		}
		
		IList tempFiles = new ArrayList();
		for(int i = 0, len = OZCollection.GetLength(attaches); i < len; i++)
		{
			MailAttachmentEx attach = (MailAttachmentEx)attaches[i];
			// Each attachment stream is copied to a temporary file whose extension matches the
			// attachment name, because MailAttachment is built from a file path. For example,
			// "report.pdf" gives a temp path ending in ".pdf".
			string path = Path.ChangeExtension(
					Path.GetTempFileName(),
					Path.GetExtension(attach.Name)
				);
			tempFiles.Add(path);
			
			using(Stream outFile = new FileStream(path, FileMode.Create))
			{
				Stream inFile = attach.InputStream;
				// Rewinds so the whole stream is copied even if it was read earlier.
				inFile.Position = 0;
				
				StreamCopier.Transfer(inFile, outFile);
			}
			log.Debug("Created temporary attachment file. ");
			message.Attachments.Add(new MailAttachment(path));
		}

		try
		{
			// Makes _retryCount + 1 attempts. With RetryCount 2 and RetryPeriod 30 there are up to
			// three attempts with a 30-second sleep before each of the two retries.
			for(int r = 0; r < _retryCount + 1/* try count here*/; r++)
			{
				try
				{
					// SmtpServer is a static setting on SmtpMail, so it is assigned right before
					// each attempt.
					SmtpMail.SmtpServer = _server;
					SmtpMail.Send(message);

					log.Info("Success to send mail. ");
					_sended = true;
					return;
				}
				catch(Exception e)
				{
					log.Error("Failed to send mail. ", e);
				}

				// Sleeps only between attempts, never after the last one.
				if(r < _retryCount)
				{
					Thread.Sleep(_retryPeriod * 1000);
					log.Info(OZString.GetOrdinal(r + 1) + " retry to send mail. ");
				}
				else
				{
					log.Error("Retry count exeeded. Sending mail failed completely. ");
				}
			}
			
			_sended = false;
		}
		finally
		{
			// Temporary files are removed whether sending succeeded, failed or an exception
			// escaped.
			foreach(string path in tempFiles)
			{
				OZFile.Remove(path);
			}
		}
	}

	// for .net 2.0 or later
	private void Send20()
	{
		try
		{
			Send20_in();
		}
		finally
		{
			DisposeAttachments();
		}
	}

	// for .net 2.0 or later
	private void Send20_in()
	{
		// Declared outside the try so the retry loop below can use the objects built during
		// preparation.
		object smtp = null;
		object message = null;

		try
		{
			// SmtpClient, MailMessage and Attachment are created by type name with constructor
			// arguments, and their members are set through OZReflection. This method therefore has
			// no compile-time reference to System.Net.Mail.
			smtp = OZAssembly.LoadFromCurrentDomain("System.Net.Mail.SmtpClient", true, _server, _serverPort);
			OZReflection.SetProperty(smtp, "EnableSsl", _enableSSL);

			message = OZAssembly.LoadFromCurrentDomain("System.Net.Mail.MailMessage", true, _from, _to, _subject, _body);
			OZReflection.SetProperty(message, "IsBodyHtml", _isHTML);
			if(!OZString.IsNullOrEmpty(_cc))
			{
				object cc = OZReflection.GetProperty(message, "CC");
				OZReflection.InvokeMethod(cc, "Add", _cc);
			}
			if(!OZString.IsNullOrEmpty(_bcc))
			{
				object bcc = OZReflection.GetProperty(message, "Bcc");
				OZReflection.InvokeMethod(bcc, "Add", _bcc);
			}

			if(!OZString.IsNullOrEmpty(_userId) && !OZString.IsNullOrEmpty(_userPassword))
			{
				log.Debug("Setting up smtp authentication information. ");
				OZReflection.SetProperty(smtp, "Credentials", new NetworkCredential(_userId, _userPassword));
			}
			
			for(int i = 0, len = OZCollection.GetLength(attaches); i < len; i++)
			{
				MailAttachmentEx attach = (MailAttachmentEx)attaches[i];
				// Rewinds each stream before it is handed to the Attachment constructor.
				attach.InputStream.Position = 0;
				object att = OZAssembly.LoadFromCurrentDomain("System.Net.Mail.Attachment", true, attach.InputStream, attach.Name);
				object atts = OZReflection.GetProperty(message, "Attachments");
				OZReflection.InvokeMethod(atts, "Add", att);
			}
		}
		catch(Exception e)
		{
			// Any failure while building the client or the message ends the send at once, with no
			// retries.
			log.Error("Failed to prepare send mail. ", e);
			_sended = false;
			return;
		}
		
		// Same retry schedule as Send11_in: _retryCount + 1 attempts, sleeping _retryPeriod
		// seconds between them.
		for(int r = 0; r < _retryCount + 1/* try count here*/; r++)
		{
			try
			{
				OZReflection.InvokeMethod(smtp, "Send", message);

				log.Info("Success to send mail. ");
				_sended = true;
				return;
			}
			catch(Exception e)
			{
				log.Error("Failed to send mail. ", e);
			}

			if(r < _retryCount)
			{
				Thread.Sleep(_retryPeriod * 1000);
				log.Info(OZString.GetOrdinal(r + 1) + " retry to send mail. ");
			}
			else
			{
				log.Error("Retry count exeeded. Sending mail failed completely. ");
			}
		}
		
		_sended = false;
	}

	/// <summary>
	/// Returns false without sending when the configuration is inactive or when dispatching the
	/// send throws.
	/// </summary>
	internal bool SendMail(bool isAsync)
	{
		if(!_activated)
		{
			log.Warn("Mail request for inactivated configuration. Request denied. ");
			return false;
		}

		SimpleMethod method = null;
		try
		{
			// Runtime major version 1 selects the System.Web.Mail path; any later version uses the
			// reflection-based path.
			if(Environment.Version.Major == 1)
			{
				method = new SimpleMethod(Send11);
			}
			else
			{
				method = new SimpleMethod(Send20);
			}
			
			if(!OZString.IsNullOrEmpty(_titlePrefix))
			{
				// The prefix is joined with a single space, so "[Alert]" and "Disk full" give
				// "[Alert] Disk full". _subject is changed in place, so calling SendMail again on
				// the same instance adds the prefix a second time.
				_subject = _titlePrefix + " " + _subject;
			}

			// BeginInvoke runs the send on a thread-pool thread. When isAsync is false, EndInvoke
			// waits for it and rethrows anything that escaped, which the catch below logs.
			IAsyncResult result = method.BeginInvoke(null, null);
			if(!isAsync)
			{
				method.EndInvoke(result);
			}
			
			// In asynchronous mode this returns without waiting, so _sended may not yet reflect
			// this send.
			return _sended;
		}
		catch(Exception e)
		{
			log.Error("Failed to send mail. ", e);

			return false;
		}
	}
}
