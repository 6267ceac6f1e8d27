/*
 * Routes script log calls to the server log and, when a Writer is set, to that text stream as
 * well. Each of the three methods logs first, then writes one line holding the level, the local
 * time down to milliseconds, and the message.
 */
using System;
using System.IO;
using oz.framework.log;

namespace oz.script.js
{
	[JScriptMember]
	class OZJSMessage
    {
		private OZLog log;
		private TextWriter writer;

		internal TextWriter Writer 
		{ 
			get { return writer; } 
			set { writer = value; } 
		} 

		internal OZJSMessage(OZLog log) 
		{ 
			this.log = log; 
		} 

		[JScriptMethod("_ERROR")]
		public void Error(string message) 
		{ 
			this.log.Error(message); 

			// Writer is optional; while it is null, the message reaches only the log.
			if (writer != null)
			{
				this.writer.WriteLine("ERROR " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff") + " " + message);
			}
		} 

		[JScriptMethod("_INFO")]
		public void Info(string message) 
		{ 
			this.log.Info(message);

			if (writer != null)
			{
				this.writer.WriteLine("INFO " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff") + " " + message);
			}
		} 

		[JScriptMethod("_DEBUG")]
		public void Debug(string message)
		{ 
			this.log.Debug(message);

			if (writer != null)
			{
				this.writer.WriteLine("DEBUG " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff") + " " + message);
			}
		} 
	}
}
