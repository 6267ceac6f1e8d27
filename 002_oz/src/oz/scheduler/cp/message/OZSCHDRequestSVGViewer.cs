/*
 * Holds the fields of a scheduler request for the viewer and for scheduler print, export and
 * reflect jobs, and turns them into or out of an OZDataStream. The base class's MessageCode picks
 * the layout. ReadInternal and WriteInternal each switch on it, and every case reads or writes a
 * fixed sequence of strings and ints in one order. A sender fills the fields through the
 * properties before calling WriteInternal, and a receiver reads them back after ReadInternal.
 * Document lists travel as a count followed by that many ozd/parameter string pairs. A message
 * code with no case reads and writes nothing.
 */
namespace oz.scheduler.cp.message
{
	using oz.framework.cp.io;
	using oz.framework.svgviewer;

	internal class OZSCHDRequestSVGViewer:OZSCHDRequest
	{
		private string _jsonString; 

		/// <summary>
		/// These two start as empty strings rather than null, so a message written before they are
		/// assigned sends "" in their slots.
		/// </summary>
		private string _serverURL = string.Empty;
		private string _priority = string.Empty;
		private string _alias; 
		private string _tokenID; 
		private string _exportToken;
		/// <summary>
		/// Number of ozd/parameter pairs. In the scheduler print and export writes it drives the
		/// loop over _ozds and _params, so it must not exceed either array's length.
		/// </summary>
		private int _docCnt = 0; 
		/// <summary>
		/// _ozds and _params are parallel arrays, and index i of each belongs to the same document.
		/// They are replaced wholesale by ReadDocuments on read.
		/// </summary>
		private string[] _ozds;
		private string[] _params;
		private string _charSet;
		private int _hashCode;
		
		/// <summary>
		/// Only some message codes use these fields. The GETIMAGE case uses most of them, and the
		/// reflect request also carries _filename. The others leave them untouched.
		/// </summary>
		private string _processorid, _docindex, _pagenum , _htmlstatus , _filename , _reqeustURI ;
		private string _pdfContent;

		/// <summary>
		/// Web Report key
		/// </summary>
		public string Token
		{
			get
			{
				return _tokenID;
			}
			
			set
			{
				_tokenID = value;
			}
			
		}

		public string ExportToken
		{
			get
			{
				return _exportToken;
			}
			
			set
			{
				_exportToken = value;
			}
			
		}

		public string Alias
		{
			get
			{
				return _alias;
			}
			
			set
			{
				this._alias = value;
			}
			
		}
 
		public string JsonString 
		{
			get
			{
				return _jsonString;
			}
			set
			{
				this._jsonString = value;
			}
		} 

		public int DocCnt
		{
			get
			{
				return _docCnt;
			}
			
			set
			{
				this._docCnt = value;
			} 
			
		}

		/// <summary>
		/// Ozds is write-only. Assign it together with Params and DocCnt before writing a scheduler
		/// print or export request, because the write loop indexes both arrays up to DocCnt.
		/// </summary>
		public string[] Ozds
		{
			set
			{
                this._ozds = value;
			}

		}

		public string[] Params
		{
			set
			{
                this._params = value;
			}

		}

		public string CharSet
		{
			get
			{
				return _charSet;
			}
			
			set
			{
				this._charSet = value;
			}
			
		}

		public int HashCode
		{
			get
			{
				return _hashCode;
			}
			
			set
			{
				_hashCode = value;
			}
			
		}

		public string Processorid
		{
			get
			{
				return _processorid;
			}
			
			set
			{
				this._processorid = value;
			}
			
		}

		public string Docindex
		{
			get
			{
				return _docindex;
			}
			set
			{
				this._docindex = value;
			}
		}

		public string Pagenum
		{
			get
			{
				return _pagenum;
			}
			set
			{
				this._pagenum = value;
			}
		}

		public string Htmlstatus
		{
			get
			{
				return _htmlstatus;
			}
			set
			{
				this._htmlstatus = value;
			}
		}

		public string Filename
		{
			get
			{
				return _filename;
			}
			set
			{
				this._filename = value;
			}
		}

		public string ReqeustURI
		{
			get
			{
				return _reqeustURI;
			}
			set
			{
				this._reqeustURI = value;
			}
		}

		// HTML render server
		private string _orignServerURL = ""; 

		public string ServerURL
		{
			get
			{
				return _serverURL;
			}
			set
			{ 
				_serverURL = value;
			}
		}

		 
		public string PDFContent
		{
			get
			{
				return this._pdfContent;
			}
			
			set
			{
				this._pdfContent = value;
			}
			
		}

		/// <summary>
		/// Backed by _orignServerURL, which starts as "". It travels in the new-frame and scheduler
		/// print/export messages but not in the reflect request.
		/// </summary>
		public string OriginServerURL
		{
			get
			{
				return this._orignServerURL; 
			}
			
			set
			{
				this._orignServerURL = value;
			}
			
		}

	 
		/// <summary>
		/// Fills the fields for the current MessageCode by reading them in exactly the order the
		/// sender wrote them. Reading out of order would shift every later value into the wrong
		/// field or fail on a type mismatch.
		/// </summary>
		internal override void  ReadInternal(OZDataStream in_Renamed)
		{
			switch ((Messages) MessageCode)
			{
				// New-frame layout: JSON, alias, int hash, processor id, priority, server URL,
				// origin server URL.
				case Messages.SVGVIEWER_NEWFRAME: 
					_jsonString = in_Renamed.ReadString();
					_alias = in_Renamed.ReadString();
					_hashCode = in_Renamed.ReadInt();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					_serverURL = in_Renamed.ReadString();
					_orignServerURL = in_Renamed.ReadString();
					
					break;
				
				// The viewer check, page, export and print steps share this four-string layout:
				// token, JSON, processor id, priority.
				case Messages.SVGVIEWER_CHECKSTATUS: 
					_tokenID = in_Renamed.ReadString();
					_jsonString = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				case Messages.SVGVIEWER_GETPAGE: 
					_tokenID = in_Renamed.ReadString();
					_jsonString = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				case Messages.SVGVIEWER_GETMHTPAGE: 
					_tokenID = in_Renamed.ReadString();
					_jsonString = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				case Messages.SVGVIEWER_GETPDFPAGE: 
					_tokenID = in_Renamed.ReadString();
					_jsonString = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				case Messages.SVGVIEWER_REQUEST_EXPORT: 
					_tokenID = in_Renamed.ReadString();
					_jsonString = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				case Messages.SVGVIEWER_CHECK_EXPORT: 
					_tokenID = in_Renamed.ReadString();
					_jsonString = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				// Export download swaps the JSON slot for the export token and adds the character
				// set before the processor id.
				case Messages.SVGVIEWER_GET_EXPORT: 
					_tokenID = in_Renamed.ReadString();
					_exportToken = in_Renamed.ReadString();
					_charSet = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				case Messages.SVGVIEWER_REQUEST_PRINT: 
					_tokenID = in_Renamed.ReadString();
					_jsonString = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				case Messages.SVGVIEWER_CHECK_PRINT: 
					_tokenID = in_Renamed.ReadString();
					_jsonString = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				// Print download carries the export token like the export download, but with no
				// character set.
				case Messages.SVGVIEWER_GET_PRINT: 
					_tokenID = in_Renamed.ReadString();
					_exportToken = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				// Scheduler print: alias, document count, the document pairs, then hash, processor
				// id, priority and both server URLs.
				case Messages.REQUEST_SCHEDULER_PRINT: 
					_alias = in_Renamed.ReadString();
					_docCnt = in_Renamed.ReadInt();
					// Example: with a count of 2, the next strings on the stream are consumed as
					// ozd0, param0, ozd1, param1.
					ReadDocuments(in_Renamed, _docCnt, out _ozds, out _params);

					_hashCode = in_Renamed.ReadInt();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					_serverURL = in_Renamed.ReadString();
					_orignServerURL = in_Renamed.ReadString();
					break;

				// Check and get steps for scheduler jobs carry only the token, processor id and
				// priority.
				case Messages.CHECK_SCHEDULER_PRINT: 
					_tokenID = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				case Messages.GET_SCHEDUlER_PRINT: 
					_tokenID = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				case Messages.REQUEST_SCHEDULER_EXPORT: 
					_alias = in_Renamed.ReadString();
					_docCnt = in_Renamed.ReadInt();
					ReadDocuments(in_Renamed, _docCnt, out _ozds, out _params);

					_hashCode = in_Renamed.ReadInt();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					_serverURL = in_Renamed.ReadString();
					_orignServerURL = in_Renamed.ReadString();
					break;

				case Messages.CHECK_SCHEDULER_EXPORT: 
					_tokenID = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				// Differs from the print variant only by the character set between the token and
				// the processor id.
				case Messages.GET_SCHEDUlER_EXPORT: 
					_tokenID = in_Renamed.ReadString();
					_charSet = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				// Image request: token, then HTML status, document index, page number and file
				// name as strings, then processor id and priority.
				case Messages.SVGVIEWER_GETIMAGE:
					_tokenID = in_Renamed.ReadString();
					_htmlstatus = in_Renamed.ReadString();
					_docindex = in_Renamed.ReadString();
					_pagenum = in_Renamed.ReadString();
					_filename = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				// The reflect request reads a document count but no document pairs. A file name
				// and a PDF content string follow, and there is no origin server URL.
				case Messages.REQUEST_SCHEDULER_REFLECT: 
					_alias = in_Renamed.ReadString();
				    _docCnt = in_Renamed.ReadInt();
					_filename = in_Renamed.ReadString();
					_pdfContent = in_Renamed.ReadString();
					_hashCode = in_Renamed.ReadInt();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					_serverURL = in_Renamed.ReadString();
					break; 
				case Messages.CHECK_SCHEDULER_REFLECT: 
					_tokenID = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break;

				case Messages.GET_SCHEDUlER_REFLECT:
					_tokenID = in_Renamed.ReadString();
					_processorid = in_Renamed.ReadString();
					_priority = in_Renamed.ReadString();
					break; 
			}
		}

		/// <summary>
		/// Reads docCnt interleaved ozd/parameter string pairs into two arrays of equal length. A
		/// count of 0 yields two empty arrays rather than null.
		/// </summary>
		private static void ReadDocuments(OZDataStream in_Renamed, int docCnt, out string[] ozds, out string[] prms)
		{
			// A negative count cannot describe a list, so it is rejected before anything else is
			// read from the stream.
			if (docCnt < 0)
				throw new System.IO.InvalidDataException("Invalid document count: " + docCnt);

			System.Collections.Generic.List<string> ozdList = new System.Collections.Generic.List<string>();
			System.Collections.Generic.List<string> paramList = new System.Collections.Generic.List<string>();
			// Each iteration consumes exactly two strings, so the stream ends up positioned just
			// after the last pair.
			for ( int i = 0; i < docCnt; i++ )
			{
				ozdList.Add(in_Renamed.ReadString());
				paramList.Add(in_Renamed.ReadString());
			}
			ozds = ozdList.ToArray();
			prms = paramList.ToArray();
		}

		/// <summary>
		/// Writes the fields for the current MessageCode in the layout ReadInternal expects. Most
		/// cases append an extra empty string after the priority or the server URL.
		/// </summary>
		internal override void  WriteInternal(OZDataStream out_Renamed)
		{
			switch ((Messages) MessageCode)
			{
				case Messages.SVGVIEWER_NEWFRAME: 
					out_Renamed.WriteString(_jsonString);
					out_Renamed.WriteString(_alias);
					out_Renamed.WriteInt(_hashCode);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(_serverURL); 
					// In the new-frame layout, this empty string sits between the server URL and
					// the origin server URL.
					out_Renamed.WriteString(string.Empty);
					out_Renamed.WriteString(_orignServerURL);
					break;
				
				// The same four strings that ReadInternal reads for this code, followed by a
				// trailing empty string.
				case Messages.SVGVIEWER_CHECKSTATUS: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_jsonString);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				case Messages.SVGVIEWER_GETPAGE: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_jsonString);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				case Messages.SVGVIEWER_GETMHTPAGE: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_jsonString);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				case Messages.SVGVIEWER_GETPDFPAGE: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_jsonString);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				case Messages.SVGVIEWER_REQUEST_EXPORT: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_jsonString);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				case Messages.SVGVIEWER_CHECK_EXPORT: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_jsonString);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				// Export download writes token, export token and character set before the
				// processor id, then a trailing empty string.
				case Messages.SVGVIEWER_GET_EXPORT: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_exportToken);
					out_Renamed.WriteString(_charSet);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				case Messages.SVGVIEWER_REQUEST_PRINT: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_jsonString);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				case Messages.SVGVIEWER_CHECK_PRINT: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_jsonString);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				case Messages.SVGVIEWER_GET_PRINT: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_exportToken);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				// Writes alias, count and pairs. A null _ozds or _params, or either array shorter
				// than _docCnt, throws inside the loop below.
				case Messages.REQUEST_SCHEDULER_PRINT: 
					out_Renamed.WriteString(_alias);
					out_Renamed.WriteInt(_docCnt);
					
					// Pairs go out interleaved, ozd then parameter, matching ReadDocuments.
					for ( int i = 0; i < _docCnt; i++ )
					{
						out_Renamed.WriteString(_ozds[i]);
						out_Renamed.WriteString(_params[i]);
					}

					out_Renamed.WriteInt(_hashCode);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(_serverURL);
					out_Renamed.WriteString(string.Empty);
					out_Renamed.WriteString(_orignServerURL);
					break;

				case Messages.CHECK_SCHEDULER_PRINT: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				case Messages.GET_SCHEDUlER_PRINT: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				// Same layout as the scheduler print request, with the same precondition on _ozds,
				// _params and _docCnt.
				case Messages.REQUEST_SCHEDULER_EXPORT: 
					out_Renamed.WriteString(_alias);
					out_Renamed.WriteInt(_docCnt);

					for ( int i = 0; i < _docCnt; i++ )
					{
						out_Renamed.WriteString(_ozds[i]);
						out_Renamed.WriteString(_params[i]);
					}

					out_Renamed.WriteInt(_hashCode);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(_serverURL);
					out_Renamed.WriteString(string.Empty);
					out_Renamed.WriteString(_orignServerURL);
					break;

				case Messages.CHECK_SCHEDULER_EXPORT: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				case Messages.GET_SCHEDUlER_EXPORT: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_charSet);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				// Image request fields, in the same order as the read side, with the trailing
				// empty string last.
				case Messages.SVGVIEWER_GETIMAGE:
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_htmlstatus);
					out_Renamed.WriteString(_docindex);
					out_Renamed.WriteString(_pagenum);
					out_Renamed.WriteString(_filename);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				// The reflect request sends its count but no pairs, followed by file name, PDF
				// content, hash, processor id, priority, server URL and an empty string.
				case Messages.REQUEST_SCHEDULER_REFLECT: 
					out_Renamed.WriteString(_alias);
					out_Renamed.WriteInt(_docCnt);
					out_Renamed.WriteString(_filename);
					out_Renamed.WriteString(_pdfContent);
					out_Renamed.WriteInt(_hashCode);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(_serverURL);
					out_Renamed.WriteString(string.Empty);
					break;
				 
				case Messages.CHECK_SCHEDULER_REFLECT: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break;

				case Messages.GET_SCHEDUlER_REFLECT: 
					out_Renamed.WriteString(_tokenID);
					out_Renamed.WriteString(_processorid);
					out_Renamed.WriteString(_priority);
					out_Renamed.WriteString(string.Empty);
					break; 
			}
		}
	}
}
