/*
 * CsvFileReader exposes delimited text from a stream as a DataReader. The setters (charset,
 * delimiters, null mark, error prefix, type-line and quote flags) must be set before Parse. Parse
 * wraps the stream in an OZStreamReader and, when quoting is on, a QuoteProcessTokenizer. It then
 * reads the header row into the field names, the name-to-index map, the column count and an
 * optional type line. Each Read loads one row into m_fieldValues, which both indexers read. Every
 * method branches on whether the tokenizer exists: if it does, rows come from it; if not, raw
 * lines are split on the delimiter.
 */
using ErrorMessageDetailImp = zikZ;
namespace oz.framework.cp.io
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Data;
	using System.IO;

	using oz.framework.errorcode;
	using oz.framework.log;
	using oz.framework.db;
	using oz.framework.policy;
	using oz.util;
	using oz.framework.cp.io;
	
	/// <summary>
	/// Summary description for CSVReader.
	/// </summary>
	internal sealed class CsvFileReader : DataReader
	{
		private string m_name;

		private string charset;
		private string delim;

		private string lineDelim;
		private string nullMark;
		private bool isNulllable;
		private string checkError;

		/// <summary>
		/// 컬럼이 {Object, Object, ...} 형식으로 지정되는지 여부
		/// </summary>
		private bool hasType;

		/// <summary>
		/// Maps each header name to its column index, which the name indexer uses. Keys are
		/// compared case-sensitively.
		/// </summary>
		private Hashtable indexMapping;

		private oz.framework.cp.io.OZStreamReader m_readerStream;

		/// <summary>
		/// CSV 데이터 파일에서 읽어들인 ColName 목록. 
		/// 아래 fieldValues 의 column index 에 해당 column 의 데이터가
		/// 지정되어 있음.
		/// </summary>
		private string[] m_fieldNames;
		private string m_typeLine;
		private string[] m_fieldValues;

		/// <summary>
		/// Holds the header column count. Tokenized rows need at least this many values, and raw
		/// lines are split into exactly this many.
		/// </summary>
		private int m_nCntNames;
		/// <summary>
		/// Counts rows read, including blank and header rows. Error messages report lineNo+1.
		/// </summary>
		private int lineNo;

		private string m_szOdiFileName;
		private string m_szFileLocation;

		public string[] FieldNames
		{
			get
			{
				return m_fieldNames;
			}
		}

		public string[] FieldValues
		{
			get
			{
				return m_fieldValues;
			}
		}

		/////////////////////////////////////////////////
		// For supporting the nested Quote Problem.
		private bool m_bQuoter = false;
		/// <summary>
		/// Created only by Parse when HasQuoter is true. A null value selects the raw-line path
		/// everywhere else.
		/// </summary>
		private QuoteProcessTokenizer m_Reader;
		/////////////////////////////////////////////////

		public string Name
		{
			get
			{
				return m_name;
			}
		}

		public string ODIFileName
		{
			set 
			{
				m_szOdiFileName = value;
			}
		}

		public string FileLocation
		{
			set 
			{
				m_szFileLocation = value;
			}
		}  

		public CsvFileReader(string name)
		{
			this.m_name = name;
		}

		public string CharacterSet 
		{
			set 
			{
				charset = value;
			}
		}

		/// <summary>
		/// Rejects null. The names TAB, SPACE, COMMA, COLON and SEMICOLON, in any letter case,
		/// become their characters, so "tab" becomes a tab character. Any other value, such as "|",
		/// is used literally.
		/// </summary>
		public string FieldDelimiter 
		{
			set 
			{
				if (value==null) 
				{
					throw SecureLevelFactory.GetOZBindException("CSV delimiter is null");
				}
				
				delim = valueConverter.Contains(value) ?
					valueConverter[value] as string : value;
			}
		}

		/// <summary>
		/// The name LINEFEED, in any case, is stored as null. OZStreamReader then uses standard
		/// line endings, and Parse does not give the tokenizer a row delimiter.
		/// </summary>
		public string LineDelimiter 
		{
			set 
			{
				// zero-size delimit 일 경우는 null 로 맞춤..
				lineDelim = OZString.EqualsIgnoreCase(value, LINEFEED) ? null : value;
			}
		}

		public string NullMark 
		{
			set 
			{
				// The mark is stored before the test. Only a non-empty mark turns on null mapping
				// in the int indexer.
				isNulllable = !OZString.IsNullOrEmpty(nullMark = value);
			}
		}

		public string CheckError 
		{
			set 
			{
				checkError = value;
			}
		}

		public bool HasFieldType 
		{
			set 
			{
				hasType = value;
			}
		}

		public bool HasQuoter
		{
			get
			{
				return m_bQuoter;
			}
			set
			{
				m_bQuoter = value;
			}
		}

		private const string LINEFEED = "LINEFEED";

		private static oz.framework.log.OZLog logger = oz.framework.log.OZLogManager.GetLogger("CSVReader");
		private static System.Collections.IDictionary valueConverter = null;

		static CsvFileReader()
		{
			valueConverter = null;
			// Case-insensitive keys let delimiter names match regardless of letter case.
			valueConverter = System.Collections.Specialized.CollectionsUtil.CreateCaseInsensitiveHashtable();
			valueConverter["TAB"] = "\t";
			valueConverter["SPACE"] = " ";
			valueConverter["COMMA"] = ",";
			valueConverter["COLON"] = ":";
			valueConverter["SEMICOLON"] = ";";
		}

		/// <summary>
		/// An unsupported charset and IO errors are turned into bind exceptions. Exceptions raised
		/// while reading the header, such as a missing header or duplicate names, pass through
		/// unchanged.
		/// </summary>
		public void Parse(System.IO.Stream istream) 
		{
			try
			{
				m_readerStream = new oz.framework.cp.io.OZStreamReader(istream, 
					oz.util.OZString.GetEncoding(charset), lineDelim);
				if(m_bQuoter)
				{
					// Quote 처리자체를 hasFieldType 으로 체크해서는 안된다. 
					m_Reader = new QuoteProcessTokenizer(m_readerStream);
					m_Reader.SetQuoteProcess(true);
					m_Reader.SetTokenCol(delim);
					if(!OZString.IsNullOrEmpty(lineDelim))
					{
						m_Reader.SetTokenRow(lineDelim);
					}
				}
				readFieldNameRow();
			} 
			catch(System.NotSupportedException e) 
			{
				string szTemp = "Chatacter set '" + charset + "' is not supported";
				logger.Error(ErrorMessageDetailImp.CreateMessage(OZErrorCode.MDUL_DM_CSV_UNSUPPORTED_ENCODE, szTemp, this.m_szOdiFileName, this.m_name, this.m_szFileLocation), e);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_CSV_UNSUPPORTED_ENCODE, this.m_name, szTemp, e);
			} 
			catch(System.IO.IOException e) 
			{
				string szTemp = "[Line number : " + (lineNo+1) +
					"] IO error occurred during reading CSV file";
				logger.Error(ErrorMessageDetailImp.CreateMessage(OZErrorCode.MDUL_DM_CSV_UNSUPPORTED_ENCODE, szTemp, this.m_szOdiFileName, this.m_name, this.m_szFileLocation), e);

				throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_CSV_READ_DATA, this.m_name, szTemp, e);
			}
		}

		/// <summary>
		/// The stream exists only after Parse. A failure on close is logged as a warning and not
		/// rethrown.
		/// </summary>
		public override void Close()
		{
			try
			{
				m_readerStream.Close();
			} 
			catch(IOException e)
			{
				logger.Warn("Failed to close stream", e);
			}
		}

		public override System.Data.DataTable GetSchemaTable() 
		{
			OZOrderedDictionary _tempColumn = new OZOrderedDictionary();
			// With a type line, column types come from splitting that line like a data row.
			// Otherwise an all-null object array of the same length is used.
			OZDictionary.Insert(_tempColumn, m_fieldNames, hasType ? DataTypeConvert.ToType(splitFields(m_typeLine)) : new object[m_fieldNames.Length]);
			return OZData.CreateSimpleSchemaTable(_tempColumn);
		}

		private string readLine()
		{
			string szTemp = m_readerStream.ReadLine();
			lineNo++;
			return szTemp;
		}

		/// <summary>
		/// @throws NestTokenException
		/// @throws EOFException
		/// @throws IOException
		/// @throws Exception if field errors occrred. e.g. Duplicated
		/// </summary>
		/// <exception cref="IOException"></exception>
		public override bool Read() 
		{
			// On the tokenizer path, reading ends at end of input or at a row holding a single
			// empty value. A row shorter than the header throws. On the raw path, the first null
			// or empty line ends reading, even in the middle of the file.
			try
			{
				if(this.m_Reader != null)
				{
					ArrayList resultVector = new ArrayList();

					lineNo++;
					if(m_Reader.ReadString(resultVector))
					{
						if(resultVector.Count == 1 && OZString.IsNullOrEmpty((string)(resultVector[0])))
						{
							return false;
						}
						if(resultVector.Count < m_nCntNames)
						{
							string szTemp = "[Line number : " + (lineNo+1) +
								"] doesn't have enough values";
							logger.Error(szTemp);
							throw new DataException(szTemp);
						}
						if(resultVector.Count > m_nCntNames)
						{
							// The short-row check above guarantees at least m_nCntNames values, so
							// both branches size the array to the row's count. For example, 3
							// headers and a 5-value row keep all 5 values, and indices 3 and 4 can
							// be reached only through the int indexer.
							m_fieldValues = new string[resultVector.Count];
						}
						else 
						{
							m_fieldValues = new string[m_nCntNames];
						}
						resultVector.CopyTo(m_fieldValues);
						return true;
					}
					else
						return false;
				}
				else
				{
					string line = readLine();
					if (OZString.IsNullOrEmpty(line)) 
					{
						return false;
					}
					fillValues(line);
					return true;
				}
			} 
			catch(IOException e)
			{
				string szTemp = "[Line number : " + (lineNo+1) +
					"] IO error occurred during reading CSV file";
				logger.Error(szTemp, e);
				// IO errors from either path are rethrown as DataException with the line number.
				throw new DataException(szTemp, e);
			}
		}

		/// <summary>
		/// Read fieldNames and do field name mapping.
		/// </summary>
		private void readFieldNameRow() 
		{
			// Skips rows that are empty or hold one whitespace-only value. The error prefix is
			// checked against the first value of every row read, skipped ones included. End of
			// input before a header throws a no-field-info bind exception.
			if (m_Reader != null)
			{
				ArrayList resultVector = new ArrayList();
				do
				{
					if(m_Reader.ReadString(resultVector)) 
					{
						// Error check.
						if (!OZString.IsNullOrEmpty(checkError) && ((string)resultVector[0]).StartsWith(checkError)) 
						{
							// 문자열이 error code로 시작할 경우는 이쪽으로.
							string szTemp = "[" + (string)resultVector[0] + "] Found error representation code";
							logger.Error(ErrorMessageDetailImp.CreateMessage(OZErrorCode.MDUL_DM_CSV_UNSUPPORTED_ENCODE, szTemp, this.m_szOdiFileName, this.m_name, this.m_szFileLocation));
							throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_CSV_CHECK_ERROR, this.m_name, szTemp);
						}
					}
					else 
					{
						// Error!. EOF 이 붙이 않습니다.
						string szTemp = "Failed to get field names due to EOF occurrence";
						logger.Error(ErrorMessageDetailImp.CreateMessage(OZErrorCode.MDUL_DM_CSV_UNSUPPORTED_ENCODE, szTemp, this.m_szOdiFileName, this.m_name, this.m_szFileLocation));
						throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_CSV_NO_FIELDINFO, this.m_name, szTemp);
					}
				} 
				while (resultVector.Count == 0 || 
					(resultVector.Count == 1 && (((string)(resultVector[0]))).Trim().Length == 0));

				ArrayList cols = new ArrayList();
				// Duplicates are found with a case-sensitive linear search, so "ID" and "id" count
				// as different names.
				for(int k=0; k<resultVector.Count ; k++)
				{
					string szTemp = ((string)resultVector[k]);
					if(cols.Contains(szTemp))
					{
						string _e_szTemp = "Field Name[" + szTemp + "] is duplicated.";
						logger.Error(ErrorMessageDetailImp.CreateMessage(OZErrorCode.MDUL_DM_CSV_UNSUPPORTED_ENCODE, _e_szTemp, this.m_szOdiFileName, this.m_name, this.m_szFileLocation));
						throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_CSV, this.m_name, _e_szTemp);
					}
					cols.Add(szTemp);
				}
				m_fieldNames = new string[resultVector.Count];
				cols.CopyTo(m_fieldNames);
				this.m_nCntNames = m_fieldNames.Length;

				indexMapping = new System.Collections.Hashtable(m_fieldNames.Length);
				string curr = string.Empty;
				// On this path duplicates are already excluded, so Add cannot throw.
				for (int i=m_fieldNames.Length-1; i>=0; i--) 
				{
					curr = m_fieldNames[i];
					indexMapping.Add(curr, i);
				}

				if (hasType) 
				{
					// The row after the header is joined back with the delimiter, so
					// GetSchemaTable can split it the same way as a raw line. If no row follows,
					// m_typeLine stays null.
					if(m_Reader.ReadString(resultVector))
						m_typeLine = OZTokenizer.join(delim, resultVector);
				}
			} 
			else 
			{
				String line = null;
				do 
				{
					line = readLine();
					if(line == null)
					{
						// Error!. EOF 이 붙이 않습니다.
						string szTemp = "Failed to get field names due to EOF occurrence";
						logger.Error(ErrorMessageDetailImp.CreateMessage(OZErrorCode.MDUL_DM_CSV_UNSUPPORTED_ENCODE, szTemp, this.m_szOdiFileName, this.m_name, this.m_szFileLocation));
						throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_CSV_NO_FIELDINFO, this.m_name, szTemp);
					} 

					
					// A line starting with the error prefix aborts parsing even after leading
					// blank lines. An empty line never matches a non-empty prefix.
					if (!OZString.IsNullOrEmpty(checkError) && line.StartsWith(checkError)) 
					{
						// 문자열이 error code로 시작할 경우는 이쪽으로.
						string szTemp = "[" + line + "] Found error representation code";
						logger.Error(ErrorMessageDetailImp.CreateMessage(OZErrorCode.MDUL_DM_CSV_UNSUPPORTED_ENCODE, szTemp, this.m_szOdiFileName, this.m_name, this.m_szFileLocation));
						throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_CSV_CHECK_ERROR, this.m_name, szTemp);
					}

				} while(OZString.IsNullOrEmpty(line));

				m_fieldNames = OZString.Tokenize(line, delim);

				indexMapping = new System.Collections.Hashtable(m_fieldNames.Length);
				string curr = string.Empty;
				try
				{
					for (int i=m_fieldNames.Length-1; i>=0; i--) 
					{
						curr = m_fieldNames[i];
						// A duplicate header name makes Add throw ArgumentException, which is
						// reported as a bind exception naming the repeated field.
						indexMapping.Add(curr, i);
					}
				}
				catch(ArgumentException)
				{
					string szTemp = "Field Name[" + curr + "] is duplicated.";
					logger.Error(ErrorMessageDetailImp.CreateMessage(OZErrorCode.MDUL_DM_CSV_UNSUPPORTED_ENCODE, szTemp, this.m_szOdiFileName, this.m_name, this.m_szFileLocation));
					throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_CSV, this.m_name, szTemp);
				}
				this.m_nCntNames = m_fieldNames.Length;

				if (hasType) 
				{
					// The raw line right after the header becomes the type line. It is null if the
					// file ends there.
					m_typeLine = readLine();
				}
			}
		}

		public override object this[string name] 
		{
			get 
			{
				// Hashtable returns null for an unknown key, which is reported as a missing field.
				object indexMappingValue = indexMapping[name];
				
				if (indexMappingValue == null) 
				{
					throw new DataException("[Field Name : " + name + "] Cannot find this field");
				}

				return this[(int)indexMappingValue];
			}
		}

		public override object this[int index] 
		{
			get 
			{
				// A value equal to the null mark under ordinal comparison is returned as null. An
				// index past the current row's array throws.
				string currentFieldValue = m_fieldValues[index];

				if(this.isNulllable && string.Equals(currentFieldValue, this.nullMark)) 
				{
					return null;
				} 
				else 
				{
					return currentFieldValue;
				}
			}
		}

		private void fillValues(string line) 
		{ 
			m_fieldValues = splitFields(line); 
		}

		/// <summary>
		/// Takes exactly m_nCntNames values and ignores any extra ones. With delimiter "," and 3
		/// names, "a,,b" gives [a, "", b], "a,b," gives [a, b, ""], and "a,b,c,d" gives [a, b, c].
		/// The line "a,b" throws because it has too few values.
		/// </summary>
		private string[] splitFields(string line) 
		{
			int end = line.Length;
			int start = 0;
			
			string[] result = new string[m_nCntNames];

			// Delimitor 를 인식을 못하는 케이스 체크를 위하여 변경.
			for (int i=0; i<m_nCntNames; i++) 
			{
				// start passes end only after the previous value ran to the end of the line with
				// no delimiter, so no value is left for this column.
				if(start > end)
				{
					string szTemp = "[Line number : " + (lineNo+1) +
						"] doesn't have enough values";
					logger.Error(szTemp);
					throw new DataException(szTemp);
				}

				int deli = line.IndexOf(this.delim, start);
		
				if (deli<0) 
				{
					deli = end;
				} 
				result[i] = line.Substring(start, deli - start);
				start = deli + this.delim.Length;
			}
			return result;
		}

		/// <summary>
		/// Only one result set is supported.
		/// </summary>
		public override bool NextResult() 
		{
			return false;
		}
	}
}
