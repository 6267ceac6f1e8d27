/*
 * Holds named mail sender settings read from the mail properties file, one sender per alias.
 * initialize splits the properties into groups by alias and registers each one. Registering builds
 * a sender through z7eZ.Create and rewrites that alias's keys in the inherited Properties with a
 * fixed set of defaults. Add, Modify and Remove change both the sender table and Properties and
 * then call Save, whose save override writes each group back as alias.key=value lines.
 */
using System;
using oz.util;
using System.Net.Mail;
using oz.server;
using System.IO;
using System.Collections;
using System.Net.Mime;
using zRjZ = PropertiesConfigurationFile;
using z7eZ = MailSender;

[UseConfigurationOnLocalServer]
internal class OZMailManager : zRjZ
{
	/// <summary>
	/// Maps alias to its sender. It is rebuilt empty on every initialize, so senders from an
	/// earlier load are dropped.
	/// </summary>
	private System.Collections.IDictionary mailSenders;

	internal override string Name
	{
		get
		{
			return "MailManager";
		}
	}

	public OZMailManager()
		: base(PathFinder.MailConfigFileName, OZBareServerConfiguration.Null, false)
	{

	}

	protected internal override void initialize(OZProperties props, bool throwOnError)
	{
		mailSenders = new Hashtable();

		OZStringDictionaryCollection groups = OZDictionary.Split(props);
		foreach (string name in groups.Keys)
		{
			IStringDictionary props2 = groups[name];
			register(name, props2);
		}
	}

	/// <summary>
	/// Writes alias.ori_key into Properties, falling back to DefaultValue when props has no value.
	/// For alias ops with no SMTPServerPort this stores ops.SMTPServerPort=25.
	/// </summary>
	private void InsertProps(oz.util.IStringDictionary props, string alias, string ori_key, string DefaultValue)
	{

		string key = alias + "." + ori_key;
		base.Properties[key] = props[ori_key] == null ? DefaultValue : props[ori_key];
	}

	/// <summary>
	/// Clears every key starting with the alias plus a dot, then writes back the thirteen known
	/// keys. The saved file therefore lists each of them even when empty, and any other key for the
	/// alias is lost. The dot keeps alias ops from clearing ops2 keys.
	/// </summary>
	private void GetIncludeEmptyKey(string alias, oz.util.IStringDictionary props)
	{
		string keyword = alias + ".";
		// Keys are copied to an array first so Properties can be changed inside the loop.
		string[] keys = OZCollection.ToStringArray(this.Properties.Keys);
		foreach (string key in keys)
		{
			if (key.StartsWith(keyword))
				Properties.Remove(key);
		}

		//메일 기본문 활용을 위해 inclue empty key 기능 필요
		InsertProps(props, alias, "active", false.ToString());
		InsertProps(props, alias, "fromSend", "");
		InsertProps(props, alias, "toSend", "");
		InsertProps(props, alias, "SMTPServer", "");
		InsertProps(props, alias, "SMTPServerPort", 25.ToString());
		InsertProps(props, alias, "SMTPUserID", "");
		InsertProps(props, alias, "SMTPUserPassword", "");
		InsertProps(props, alias, "SMTPUserID_encrypted", "");
		InsertProps(props, alias, "SMTPUserPassword_encrypted", "");
		InsertProps(props, alias, "PrefixSubjectMessage", "");
		InsertProps(props, alias, "SendRetryCount", 0.ToString());
		InsertProps(props, alias, "SendRetryPeriodTime", 30.ToString());
		InsertProps(props, alias, "EnableSSL", false.ToString());
	}

	private void register(string name, IStringDictionary props)
	{
		// An existing alias is overwritten here; Add checks for duplicates before calling.
		mailSenders[name] = z7eZ.Create(name, props);
		//IncludeEmpty
		GetIncludeEmptyKey(name, props);
	}

	internal z7eZ GetMailSender(string alias)
	{
		// Unknown aliases throw z5eZ instead of returning null.
		if (!mailSenders.Contains(alias))
			throw new z5eZ("Cannot find proper mail information of '" + alias + "'");

		return (z7eZ)mailSenders[alias];
	}

	internal void Add(string alias, IStringDictionary props)
	{
		if (mailSenders.Contains(alias))
			throw new z5eZ("Specified mail configuration is already registered; " + alias);

		register(alias, props);

		Save();
	}

	/// <summary>
	/// With the same alias, the existing sender is updated in place, parsing numbers and flags with
	/// defaults of 25, 0, 30 and false. A new alias is handled as Remove then Add, so the file is
	/// saved twice.
	/// </summary>
	internal void Modify(string alias, string newAlias, IStringDictionary props)
	{
		if (!mailSenders.Contains(alias))
			throw new z5eZ("Specified mail configuration is not found; " + alias);

		// Checked before Remove, so a name clash leaves the old configuration untouched.
		if (newAlias != alias && mailSenders.Contains(newAlias))
			throw new z5eZ("Mail configuration name already exist; " + newAlias);

		if (newAlias == alias)
		{
			z7eZ sender = (z7eZ)mailSenders[alias];
			sender.Activated = OZString.ParseBool(props["active"], false);
			sender.From = props["fromSend"];
			sender.To = props["toSend"];

			sender.Server = props["SMTPServer"];
			sender.ServerPort = OZString.ParseInt(props["SMTPServerPort"], 25);
			sender.TitlePrefix = props["PrefixSubjectMessage"];
			sender.RetryCount = OZString.ParseInt(props["SendRetryCount"], 0);
			sender.RetryPeriod = OZString.ParseInt(props["SendRetryPeriodTime"], 30);
			sender.EnableSSL = OZString.ParseBool(props["EnableSSL"], false);

			String xUserID = props["SMTPUserID"];
			string xUserPassword = props["SMTPUserPassword"];

			String xEncryptedUserID = props["SMTPUserID_encrypted"];
			string xEncryptedUserPassword = props["SMTPUserPassword_encrypted"];

			String scheme;

			// A non-empty encrypted value wins: Auth.Decode replaces the plain user id or
			// password, and the decoded scheme is not used.
			if (OZString.IsNullOrEmpty(xEncryptedUserID) == false)
			{
				m_log.Info("Using encrypted mail server user id. ");
				oz.framework.db.Auth.Decode(xEncryptedUserID, out scheme, out xUserID);
			}

			if (OZString.IsNullOrEmpty(xEncryptedUserPassword) == false)
			{
				m_log.Info("Using encrypted mail server user password. ");
				oz.framework.db.Auth.Decode(xEncryptedUserPassword, out scheme, out xUserPassword);
			}

			sender.UserID = xUserID;
			sender.UserPassword = xUserPassword;

			//IncludeEmpty
			GetIncludeEmptyKey(alias, props);

			Save();
		}
		else
		{
			// 이름이 다르면, 삭제 후 등록하는 것으로 처리한다.
			Remove(alias);
			Add(newAlias, props);
		}
	}

	internal void Remove(string alias)
	{
		if (!mailSenders.Contains(alias))
			throw new z5eZ("Specified mail configuration is not found; " + alias);

		// The alias's Properties keys, matched on alias plus a dot, are removed too before saving.
		mailSenders.Remove(alias);

		// remove properties
		alias += ".";
		string[] keys = OZCollection.ToStringArray(this.Properties.Keys);
		foreach (string key in keys)
		{
			if (key.StartsWith(alias))
				this.Properties.Remove(key);
		}

		Save();
	}



	protected internal override void save(Stream @out)
	{
		TextWriter writer = new StreamWriter(@out);

		writer.WriteLine("###");
		writer.WriteLine("###    Mail Transport Environment Properties");
		writer.WriteLine("###    Last Modified : " + DateTime.Now.ToString("yyyy.MM.dd.hh.mm.ss"));
		writer.WriteLine("###");
		writer.WriteLine();

		// Groups are rebuilt from Properties, not from mailSenders, so exactly the rewritten key
		// set is written.
		OZStringDictionaryCollection groups = OZDictionary.Split(this.Properties);
		foreach (string name in groups.Keys)
		{
			writer.WriteLine("###");
			writer.WriteLine("### " + name);
			writer.WriteLine("###");

			foreach (StringDictionaryEntry entry in groups[name])
			{
				writer.WriteLine(name + "." + entry.Key + "=" + entry.Value);
			}
			writer.WriteLine();
		}

		writer.Flush();
	}
}
