/*
 * Keys for log configuration entries. Appender settings are prefixed with the appender name
 * (ROLLING_FILE, CONSOLE, HTTPSTORE_LOG_FILE, XMLSTORE_LOG_FILE), and mail alert settings with
 * Mail. Most constant names match a default in OZLogConfigDefaults.
 */
using System;
internal sealed class OZLogConfigKeys
{
	/// <summary>
	/// SMTP alert settings: sender, recipients, server and port, credentials in plain or _encrypted
	/// form, retry count and period, subject prefix, and a filter on service codes.
	/// </summary>
	internal sealed class Mail
	{
		internal const string Key = "Mail";
		internal const string Activated = "Mail.active";
		internal const string From = "Mail.fromSend";
		internal const string To = "Mail.toSend";
		internal const string ServerAddress = "Mail.SMTPServer";
		internal const string ServerPort = "Mail.SMTPServerPort";
		internal const string UserID = "Mail.SMTPUserID";
		internal const string Password = "Mail.SMTPUserPassword";
		internal const string EncryptedUserID = "Mail.SMTPUserID_encrypted";
		internal const string EncryptedPassword = "Mail.SMTPUserPassword_encrypted";
		internal const string RetryCount = "Mail.SendRetryCount";
		internal const string RetryPeriod = "Mail.SendRetryPeriodTime";
		internal const string Title = "Mail.PrefixSubjectMessage";
		internal const string FilterType = "Mail.FilterType";
		internal const string FilterTarget = "Mail.FilterServiceCode";
		internal const string UseAlias = "Mail.alias";
		/// <summary>
		/// These three are full schema URIs used as mail configuration field names for SMTP
		/// authentication, not dotted config keys.
		/// </summary>
		internal const string AuthenticationKey = "http://schemas.microsoft.com/cdo/configuration/smtpauthenticate";
		internal const string SendUserNameKey = "http://schemas.microsoft.com/cdo/configuration/sendusername";
		internal const string SendPasswordKey = "http://schemas.microsoft.com/cdo/configuration/sendpassword";
	}
	internal const string Level = "xWBQ";
	internal const string RollingFile = "ROLLING_FILE";
	internal const string HttpStoreLogFile = "HTTPSTORE_LOG_FILE";
	internal const string ConsoleAppender = "CONSOLE";
	internal const string FilePath = "ROLLING_FILE.File";
	internal const string Append = "ROLLING_FILE.Append";
	internal const string ImmediateFlush = "ROLLING_FILE.ImmediateFlush";
	/// <summary>
	/// Selects one of the values in OZLogConfigDefaults.RollingTypes.
	/// </summary>
	internal const string RollingType = "ROLLING_FILE.Type";
	internal const string MaxFileSize = "ROLLING_FILE.MaxFileSize";
	internal const string MaxBackupIndex = "ROLLING_FILE.MaxBackupIndex";
	internal const string CharSet = "ROLLING_FILE.CharSet";
	internal const string DatePattern = "ROLLING_FILE.DatePattern";
	internal const string ConsoleType = "CONSOLE.Type";
	internal const string HttpStoreLocation = "HTTPSTORE_LOG_FILE.LOCATION";
	internal const string XmlStoreLogFile = "XMLSTORE_LOG_FILE";
	internal const string XmlStoreLocation = "XMLSTORE_LOG_FILE.LOCATION";
	internal const string XmlStoreMaxCount = "XMLSTORE_LOG_FILE.MAXCOUNT";
	internal const string RequestUriLocation = "REQUEST_URI.LOCATION";
	internal const string BuiltinLoggingUser = "BUILTIN_LOGGING_USER";
	internal const string BuiltinLoggingUserClassName = "BUILTIN_LOGGING_USER.CLASSNAME";
	internal const string MaxHistory = "ROLLING_FILE.MaxHistory";
}
