using System;
using System.IO;
using System.Runtime.InteropServices;
using oz.framework.mail;

namespace oz.script.js.builtin.common
{
	/// <summary>
	/// Mail for scripts (OZCreator.GetBuiltInObject("OZMail")): the script names a mail profile
	/// of the server (mail.properties alias), fills in the message and sends it through a copy of
	/// that profile's MailSender.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class OZMail : IBuiltinObject
	{
		private MailSender m_sender;

		public OZMail()
		{
		}

		/// <summary>Selects the server's mail profile; must come before the other calls.</summary>
		public void Open(string alias)
		{
			Release();
			m_sender = zWjZ.MailManager.GetMailSender(alias).Clone();
		}

		public string From
		{
			get { return sender.From; }
			set { sender.From = value; }
		}

		public string Subject
		{
			get { return sender.Subject; }
			set { sender.Subject = value; }
		}

		public string Body
		{
			get { return sender.Body; }
			set { sender.Body = value; }
		}

		public bool IsHTML
		{
			get { return sender.IsHTML; }
			set { sender.IsHTML = value; }
		}

		/// <summary>Recipients as a comma-separated list.</summary>
		public void SetTo(string addresses)
		{
			sender.SetRecipients(RecipientType.To, addresses);
		}

		public void SetCC(string addresses)
		{
			sender.SetRecipients(RecipientType.CarbonCopy, addresses);
		}

		public void SetBCC(string addresses)
		{
			sender.SetRecipients(RecipientType.BlindCarbonCopy, addresses);
		}

		/// <summary>Attaches a file from the server's disk under the given name.</summary>
		public void AddAttachment(string name, string path)
		{
			sender.AddAttachment(name, new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
		}

		/// <summary>Attaches the data of an OZBinary under the given name.</summary>
		public void AddBinaryAttachment(string name, OZBinary data)
		{
			sender.AddAttachment(name, data.Stream);
		}

		/// <summary>Sends the mail and waits for the result.</summary>
		public bool Send()
		{
			return sender.SendMail(false);
		}

		public void Release()
		{
			if (m_sender != null)
			{
				m_sender.Dispose();
				m_sender = null;
			}
		}

		private MailSender sender
		{
			get
			{
				if (m_sender == null)
				{
					throw new OZScriptException("OZMail: no mail profile opened; call Open(alias) first.");
				}
				return m_sender;
			}
		}
	}
}
