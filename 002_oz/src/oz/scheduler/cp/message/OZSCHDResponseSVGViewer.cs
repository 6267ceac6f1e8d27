/*
 * Carries the scheduler's reply to the matching request class, with the layout chosen by the base
 * class's MessageCode. Request, check and new-frame replies hold one JSON string. Fetch replies
 * hold a result string and a second string (an error message or a file name), plus a token from
 * version 6555 on. For fetch replies, ReadInternal keeps the input stream in m_ozin so the caller
 * can read the remaining payload through InputStream. WriteInternal writes the same header and
 * then copies m_ozin to the output. For file-backed replies it first opens the file named by
 * ExportFileName and writes that file's length. Afterwards it closes the file and deletes it in
 * every such case except reflect.
 */
using StreamUtil = IOUtil;
namespace oz.scheduler.cp.message
{
	using oz.framework.cp.io;
	using oz.framework.log;
	using oz.framework.svgviewer;

	[oz.util.DenyObfuscation]
	internal class OZSCHDResponseSVGViewer:OZSCHDResponse
	{
		private string _jsonString; 
		private string _svgContent;
		/// <summary>
		/// Stays null unless a fetch reply was read or Result was set.
		/// </summary>
		private string _result = null;
		private string _exportFileName;
		/// <summary>
		/// The stream the reply was read from, kept so its unread remainder can be copied on. Only
		/// the fetch cases in ReadInternal assign it.
		/// </summary>
		private OZDataStream m_ozin;
		private string _errMsg;
		private string _tokenID; 

		public string JsonString {
			get {
				return _jsonString;
			}
			set {
				this._jsonString = value;
			}
			
		}

		public string SVG
		{
			get
			{
				return _svgContent;
			}
			
			set
			{
				this._svgContent = value;
			}
			
		}

		public string Result
		{
			get
			{
				return _result;
			}
			
			set
			{
				this._result = value;
			}
			
		}

		public string ExportFileName
		{
			get
			{
				return _exportFileName;
			}
			
			set
			{
				this._exportFileName = value;
			}
			
		}

		/// <summary>
		/// Read-only. Null unless ReadInternal handled a fetch message. The caller reads the
		/// payload that follows the header from this stream.
		/// </summary>
		public OZDataStream InputStream
		{
			get
			{
				return this.m_ozin;
			}
		}

		public string ErrMsg
		{
			get
			{
				return _errMsg;
			}
			
			set
			{
				_errMsg = value;
			}
			
		}

		public string TokenID
		{
			get
			{
				return this._tokenID; 
			}
			
			set
			{
				this._tokenID = value;
			}
			
		}

		internal static readonly OZLog log = OZLogManager.GetLogger("OZSCHDResponseSVGViewer");
	 
		/// <summary>
		/// yourVersion is the peer's version and decides whether the token field is present. It
		/// must match the Version that the writer used.
		/// </summary>
		internal override void  ReadInternal(OZDataStream in_Renamed, int yourVersion)
		{
			switch ((Messages) MessageCode)
			{
				case Messages.SVGVIEWER_NEWFRAME: 
					_jsonString = in_Renamed.ReadString();
					break;

				case Messages.SVGVIEWER_CHECKSTATUS: 
					_jsonString = in_Renamed.ReadString();
					break;

				// The three page fetches share one layout: result, error message, then a token
				// when the version is 6555 or later.
				case Messages.SVGVIEWER_GETPAGE:
				case Messages.SVGVIEWER_GETMHTPAGE: 
				case Messages.SVGVIEWER_GETPDFPAGE: 
					_result = in_Renamed.ReadString();
					_errMsg = in_Renamed.ReadString();
					if (yourVersion >= 6555)
					    TokenID = in_Renamed.ReadString();
					// The rest of the stream is left unread here and is consumed later through
					// InputStream.
					this.m_ozin = in_Renamed;
					break;

				case Messages.SVGVIEWER_REQUEST_EXPORT: 
					_jsonString = in_Renamed.ReadString();
					break;

				case Messages.SVGVIEWER_CHECK_EXPORT: 
					_jsonString = in_Renamed.ReadString();
					break;

				// File-backed fetch header: result, file name, then the token when the version
				// allows it.
				case Messages.SVGVIEWER_GET_EXPORT: 
					_result = in_Renamed.ReadString();
					_exportFileName = in_Renamed.ReadString();
					if (yourVersion >= 6555)
					    TokenID = in_Renamed.ReadString();
					this.m_ozin = in_Renamed;
					break;

				case Messages.SVGVIEWER_REQUEST_PRINT: 
					_jsonString = in_Renamed.ReadString();
					break;

				case Messages.SVGVIEWER_CHECK_PRINT: 
					_jsonString = in_Renamed.ReadString();
					break;

				case Messages.SVGVIEWER_GET_PRINT: 
					_result = in_Renamed.ReadString();
					_exportFileName = in_Renamed.ReadString();
					if (yourVersion >= 6555)
					    TokenID = in_Renamed.ReadString();
					this.m_ozin = in_Renamed;
					break;

				case Messages.REQUEST_SCHEDULER_PRINT: 
					_jsonString = in_Renamed.ReadString();
					break;

				case Messages.CHECK_SCHEDULER_PRINT: 
					_jsonString = in_Renamed.ReadString();
					break;

				case Messages.GET_SCHEDUlER_PRINT: 
					_result = in_Renamed.ReadString();
					_exportFileName = in_Renamed.ReadString();
					if (yourVersion >= 6555)
					    TokenID = in_Renamed.ReadString();
					this.m_ozin = in_Renamed;
					break;

				case Messages.REQUEST_SCHEDULER_EXPORT: 
					_jsonString = in_Renamed.ReadString();
					break;

				case Messages.CHECK_SCHEDULER_EXPORT: 
					_jsonString = in_Renamed.ReadString();
					break;

				case Messages.GET_SCHEDUlER_EXPORT: 
					_result = in_Renamed.ReadString();
					_exportFileName = in_Renamed.ReadString();
					if (yourVersion >= 6555)
					    TokenID = in_Renamed.ReadString();
					this.m_ozin = in_Renamed;
					break;

				case Messages.SVGVIEWER_GETIMAGE:
					_result = in_Renamed.ReadString();
					_exportFileName = in_Renamed.ReadString();
					if (yourVersion >= 6555)
					    TokenID = in_Renamed.ReadString();
					this.m_ozin = in_Renamed;
					break;

				case Messages.REQUEST_SCHEDULER_REFLECT: 
					_jsonString = in_Renamed.ReadString();
					break; 

				case Messages.CHECK_SCHEDULER_REFLECT: 
					_jsonString = in_Renamed.ReadString();
					break;

				case Messages.GET_SCHEDUlER_REFLECT: 
					_result = in_Renamed.ReadString();
					_exportFileName = in_Renamed.ReadString();
					if (yourVersion >= 6555)
					    TokenID = in_Renamed.ReadString();
					this.m_ozin = in_Renamed;
					break; 
			}
		}

		/// <summary>
		/// Header fields go out first, then any streamed payload. Copy failures are logged and not
		/// rethrown, so the message ends wherever the copy stopped.
		/// </summary>
		internal override void WriteInternal(OZDataStream out_Renamed)
		{
			// Declared outside the switch so each finally block can close whatever file was
			// opened.
			System.IO.FileStream ozout = null;
			switch ((Messages) MessageCode)
			{
				case Messages.SVGVIEWER_NEWFRAME: 
					out_Renamed.WriteString(_jsonString);
					break;

				case Messages.SVGVIEWER_CHECKSTATUS: 
					out_Renamed.WriteString(_jsonString);
					break;

				case Messages.SVGVIEWER_GETPAGE:
				case Messages.SVGVIEWER_GETMHTPAGE: 
				case Messages.SVGVIEWER_GETPDFPAGE: 
					out_Renamed.WriteString(_result);
					out_Renamed.WriteString(_errMsg);
                    // Uses this message's own Version, so the token is written only when the
                    // reading side expects it.
                    if (Version >= 6555)
					    out_Renamed.WriteString(TokenID);
					try
					{
						StreamUtil.Write(m_ozin, out_Renamed);
					}
					catch (System.Exception e)
					{
						log.Error("Failed to write stream", e);
					}
					finally
					{
						// Flushes in finally so whatever header and payload were written still
						// reach the peer after a failed copy.
						out_Renamed.Flush();
					}
					break;

				case Messages.SVGVIEWER_REQUEST_EXPORT: 
					out_Renamed.WriteString(_jsonString);
					break;

				case Messages.SVGVIEWER_CHECK_EXPORT: 
					out_Renamed.WriteString(_jsonString);
					break;

				case Messages.SVGVIEWER_GET_EXPORT: 
					out_Renamed.WriteString(_result);
					out_Renamed.WriteString(_exportFileName);
                    if (Version >= 6555)
					    out_Renamed.WriteString(TokenID);
					try
					{
						// FileShare.ReadWrite lets the file be opened even while another handle
						// still has it open for writing.
						ozout = new System.IO.FileStream(_exportFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
						// The file's length goes out as a long before the copied bytes.
						out_Renamed.WriteLong(ozout.Length);
						StreamUtil.Write(m_ozin, out_Renamed);
					}
					catch (System.Exception e)
					{
						log.Error("Failed to write stream", e);
					}
					finally
					{
						out_Renamed.Flush(); 
						// The file handle is released before the delete below. The file is removed
						// whether or not the copy succeeded.
						StreamUtil.Finalize(ozout);
						if (System.IO.File.Exists(_exportFileName)) {
							System.IO.File.Delete(_exportFileName);
						}
					}
					break;

				case Messages.SVGVIEWER_REQUEST_PRINT: 
					out_Renamed.WriteString(_jsonString);
					break;

				case Messages.SVGVIEWER_CHECK_PRINT: 
					out_Renamed.WriteString(_jsonString);
					break;

				case Messages.SVGVIEWER_GET_PRINT: 
					out_Renamed.WriteString(_result);
					out_Renamed.WriteString(_exportFileName);
                    if (Version >= 6555)
					    out_Renamed.WriteString(TokenID);
					try
					{
						ozout = new System.IO.FileStream(_exportFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
						out_Renamed.WriteLong(ozout.Length);
						StreamUtil.Write(m_ozin, out_Renamed);
					}
					catch (System.Exception e)
					{
						log.Error("Failed to write stream", e);
					}
					finally
					{
						out_Renamed.Flush(); 
						StreamUtil.Finalize(ozout);
						if (System.IO.File.Exists(_exportFileName)) {
							System.IO.File.Delete(_exportFileName);
						}
					}
					break;

				case Messages.REQUEST_SCHEDULER_PRINT: 
					out_Renamed.WriteString(_jsonString);
					break;

				case Messages.CHECK_SCHEDULER_PRINT: 
					out_Renamed.WriteString(_jsonString);
					break;

				case Messages.GET_SCHEDUlER_PRINT: 
					out_Renamed.WriteString(_result);
					out_Renamed.WriteString(_exportFileName);
                    if (Version >= 6555)
					    out_Renamed.WriteString(TokenID);
					try
					{
						ozout = new System.IO.FileStream(_exportFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
						log.Debug(_exportFileName);
						out_Renamed.WriteLong(ozout.Length); 
						StreamUtil.Write(m_ozin, out_Renamed);
					}
					catch (System.Exception e)
					{
						log.Error("Failed to write stream", e);
					}
					finally
					{ 					    
						out_Renamed.Flush();
						StreamUtil.Finalize(ozout);
						if (System.IO.File.Exists(_exportFileName)) {
							System.IO.File.Delete(_exportFileName);
						}
					}
					break;

				case Messages.REQUEST_SCHEDULER_EXPORT: 
					out_Renamed.WriteString(_jsonString);
					break;

				case Messages.CHECK_SCHEDULER_EXPORT: 
					out_Renamed.WriteString(_jsonString);
					break;

				case Messages.GET_SCHEDUlER_EXPORT: 
					out_Renamed.WriteString(_result);
					out_Renamed.WriteString(_exportFileName);
                    if (Version >= 6555)
					    out_Renamed.WriteString(TokenID);
					try
					{
						ozout = new System.IO.FileStream(_exportFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
						log.Debug(_exportFileName);
						out_Renamed.WriteLong(ozout.Length);
						StreamUtil.Write(m_ozin, out_Renamed);
					}
					catch (System.Exception e)
					{
						log.Error("Failed to write stream", e);
					}
					finally
					{ 
						out_Renamed.Flush();
						StreamUtil.Finalize(ozout);
						if (System.IO.File.Exists(_exportFileName)) {
							System.IO.File.Delete(_exportFileName);
						}
					}
					break;

				case Messages.SVGVIEWER_GETIMAGE:
					out_Renamed.WriteString(_result);
					out_Renamed.WriteString(_exportFileName);
                    if (Version >= 6555)
					    out_Renamed.WriteString(TokenID);
					try
					{
						ozout = new System.IO.FileStream(_exportFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
						log.Debug(_exportFileName);
						out_Renamed.WriteLong(ozout.Length); 
						StreamUtil.Write(m_ozin, out_Renamed);
					}
					catch (System.Exception e)
					{
						log.Error("Failed to write stream", e);
					}
					finally
					{ 					    
						out_Renamed.Flush();
						StreamUtil.Finalize(ozout);
						if (System.IO.File.Exists(_exportFileName)) {
							System.IO.File.Delete(_exportFileName);
						}
					}
					break;

				case Messages.REQUEST_SCHEDULER_REFLECT: 
					out_Renamed.WriteString(_jsonString);
					break;

				case Messages.CHECK_SCHEDULER_REFLECT: 
					out_Renamed.WriteString(_jsonString);
					break;

				// Same header and length-then-copy sequence as the other file-backed cases, but
				// the file is closed and not deleted.
				case Messages.GET_SCHEDUlER_REFLECT: 
					out_Renamed.WriteString(_result);
					out_Renamed.WriteString(_exportFileName);
                    if (Version >= 6555)
					    out_Renamed.WriteString(TokenID);
					try
					{
						ozout = new System.IO.FileStream(_exportFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
						log.Debug(_exportFileName);
						out_Renamed.WriteLong(ozout.Length);
						StreamUtil.Write(m_ozin, out_Renamed);
					}
					catch (System.Exception e)
					{
						log.Error("Failed to write stream", e);
					}
					finally
					{ 
						out_Renamed.Flush();
						StreamUtil.Finalize(ozout);
					}
					break; 
			}
		}
	}
}
