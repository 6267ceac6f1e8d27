using System;
using System.Collections;
using System.IO;
using System.Text;
using oz.dm;
using oz.dm.mid;
using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.log;
using oz.util;
using SDMLock = DataModuleSync;
using StreamUtil = IOUtil;
using ResolvedDataModule = ClientDataModule;
using ResolvedDataModuleFactory = DataModuleFrameFactory;
using ParameterResolver = znbZ;
using ParameterSetReader = DataSetList;
using ParameterSet = oz.dm.mid.ClientDataSet;
using ParameterField = oz.dm.mid.DataField;
using OZErrorException = oz.framework.cp.OZCPException;

/// <summary>
/// SDM(ServerDataModule)을 Manage하는 클래스
/// </summary>
internal class SDMFileManager
{
	private static OZLog logger = OZLogManager.GetLogger("SDM");
	private string homeDirectory;
	/// <summary>
	/// This format gives 12 digits in the file name: a two-digit year, then month, day, hour,
	/// minute and second.
	/// </summary>
	private string dateFormat = "yyMMddHHmmss";

	//
	// Constructors
	//
	#region construtor

	/// <summary>
	/// SDMFileManager생성자
	/// </summary>
	/// <param name="home">file을 manage할 directory</param>
	public SDMFileManager( string home )
	{
		homeDirectory = home;
	}

	#endregion

	#region Private

	/// <summary>
	/// file manage key를 만든다.
	/// </summary>
	/// <param name="categoryName">category name</param>
	/// <param name="itemName">item name</param>
	/// <param name="parameters">parameter list를 문자열로 변환한것</param>
	/// <returns>file manage key</returns>
	private string getHashCode( string categoryName, string itemName, string parameters )
	{
		return getHashCode(toString(categoryName, itemName) + parameters, true);
	}

	/// <summary>
	/// file manage key를 만든다.
	/// </summary>
	/// <param name="key">key</param>
	/// <returns>file manage key</returns>
	public static string GetHashCode( string key )
	{
		return getHashCode( key, false );
	}
		
	/// <summary>
	/// hashCode를 만든다
	/// </summary>
	/// <param name="key">key</param>
	/// <param name="padLeft">padLeft사용시는 true</param>
	/// <returns>file manage key</returns>
	private static string getHashCode( string key, bool padLeft )
	{
		// a sums only the high byte of each char, so for ASCII-only keys a stays 0. b sums the
		// whole char. Both use multiply-by-33 steps that wrap modulo 2^32.
		uint a = 0;
		uint b = 0;
		
		char[] c = key.ToCharArray();

		for ( int i = 0, l = c.Length; i < l; i++ )
		{
			a = (uint)(unchecked((a << 5) + a) + ( c[i] >> 8 ));
			b = ((b << 5) + b) + c[i];
		}

		// Each part is written in hex without padding, so the result is 2 to 16 characters long.
		// For example, key "A" (65) gives "0" + "41" = "041", which padLeft turns into
		// "0000000000000041".
		string value = Convert.ToString( a, 16 ) + Convert.ToString( b, 16 );
		
		if ( padLeft )
		{
			return value.PadLeft( 16, '0' );
		}
		
		return value;	
	}

	/// <summary>
	/// file path(directory)를 얻는다.
	/// </summary>
	/// <param name="hashCode">file manage key</param>
	/// <returns>file path</returns>
	private string getDirectory( string hashCode )
	{
		// This needs at least 9 characters, which the 16-character padded hash always provides.
		// "0000000000000041" maps to directory "0/0".
		return OZString.MakeFilePath( new string[] { hashCode[0].ToString(), hashCode[8].ToString() } );
	}

	/// <summary>
	/// file path(directory)를 만든다.
	/// </summary>
	/// <param name="dir">file path</param>
	/// <returns>생성 여부</returns>
	private bool makeDirectory( string dir )
	{
		string errorMessage;
		string path = OZString.MakeFilePath( new string[] { homeDirectory, dir } );
		
		return OZFile.CreateDirectory( path, out errorMessage );
	}

	/// <summary>
	/// fileName getter
	/// </summary>
	/// <param name="categoryName">category name</param>
	/// <param name="itemName">item name</param>
	/// <param name="parameterList">parameter</param>
	/// <returns>file name</returns>
	public string GetFileName( string categoryName, string itemName, OZAttributeList parameterList )
	{
		// The parameter string is sorted, so the same parameters in any order give the same hash
		// and directory.
		string parameterAndKey = this.ToString( parameterList );
		string itemKey = this.toString( categoryName, itemName );
		string hashCode = this.getHashCode( categoryName, itemName, parameterAndKey );
		string directory = getDirectory( hashCode );

		ArrayList similarFiles = getSimilarFiles( directory, hashCode, itemKey );
		int count = similarFiles.Count;
		String file = null;

		// An existing file is reused only when its stored parameters match the request exactly.
		// The hash narrows the search but does not decide on its own.
		for ( int i = 0; i < count; i++ )
		{
			file = (string) similarFiles[i];

			if ( checkParameters( file, parameterList ) )
			{
				return file;
			}
		}

		// The new name has the form dir/hash_index_itemKey_timestamp.sdm and is relative to
		// homeDirectory. The index keeps names apart when different parameter sets hash alike.
		StringBuilder ret = new StringBuilder( 256 );

		ret.Append( directory + "/" );
		ret.Append( hashCode + "_" );
		ret.Append( getNextIndex( directory, hashCode ) + "_" );
		ret.Append( itemKey + "_" );
		ret.Append( DateTime.Now.ToString( dateFormat ) );
		ret.Append( ".sdm" );

		return ret.ToString();
	}

	/// <summary>
	/// 비슷한 file을 찾는다.
	/// </summary>
	/// <param name="categoryName">category name</param>
	/// <param name="itemName">item name</param>
	/// <param name="parameters">parameter</param>
	/// <returns>비슷한 file</returns>
	public ArrayList GetSimilarFiles( string categoryName, string itemName, string parameters )
	{
		string itemKey = this.toString( categoryName, itemName );
		string hashCode = this.getHashCode( categoryName, itemName, parameters );

		return getSimilarFiles( this.getDirectory( hashCode ), hashCode, itemKey );
	}

	/// <summary>
	/// key를 생성한다.
	/// </summary>
	/// <param name="categoryName">category name</param>
	/// <param name="itemName">item name</param>
	/// <param name="parameters">parse되어있는 parameter</param>
	/// <returns>key</returns>
	public string GenerateKey( string categoryName, string itemName, string parameters )
	{
		return OZString.MakeCategoryPath( new string[]{categoryName, itemName} ) + parameters;
	}
	#endregion

	#region Public

	/// <summary>
	/// SDM(Server Data Module)을 SDM파일에 write한다.
	/// </summary>
	/// <param name="fileName">filename</param>
	/// <param name="dataModule">SDM</param>
	/// <returns>write결과</returns>
	public bool Write( string fileName, DataModule dataModule )
	{
		FileStream stream = null;
		bool ret = false;

		try 
		{
			stream = OZFile.CreateFile( OZString.MakeFilePath( new string[]{homeDirectory, fileName} ) );			
			dataModule.Write( stream );
			
			ret = true;
		} 
		catch ( Exception e ) 
		{
			logger.Error( "Failed to write SDM file", e );
		}
		finally
		{
			StreamUtil.Finalize( stream );
		}

		return ret;
	}
		
	/// <summary>
	/// 주어진 file로부터 SDM을 읽어들인다.
	/// </summary>
	/// <param name="fileName">file이 있는 경로+filename</param>	
	/// <param name="modifiedTime">이전에 읽은 file의 수정 시간</param>
	/// <returns>생성된 SDM, error시에는 OZERROR를 throw한다.</returns>
	public DataModule Read( string fileName, ref long modifiedTime )
	{
		OZDataStream stream = null;

		try 
		{
			string filePath = OZString.MakeFilePath( new string[]{homeDirectory, fileName} );
			// truncate the last modified time to whole seconds
			long lastModifiedTime = OZFile.GetLastModifiedTime( filePath ) / 1000 * 1000;

			// null means the file is not newer than the caller's time. Truncating to whole seconds
			// turns 1234567 ms into 1234000, so sub-second differences never force a reload.
			if  ( modifiedTime >= lastModifiedTime )
			{
				return null;
			}
			
			// The ref value is updated before the read, so it has already advanced if the read
			// below throws.
			modifiedTime = lastModifiedTime;

			stream = new OZDataStream( new BufferedStream( OZFile.OpenFile( filePath ) ) );				
			DataModule input = DataModuleFactory.GetInstance( DataModuleType.Normal );

			input.Read( stream );			
			
			return input;
		} 
		catch ( FileNotFoundException e )
		{
			// This catch must stay ahead of the IOException catch, because FileNotFoundException
			// derives from IOException.
			String message = "Can\'t find " + fileName;
			
			logger.Error( message, e );
			
			throw new OZErrorException( OZErrorCode.MNGR_DATAMODULE_NOT_FOUND, message );
		} 
		catch ( IOException ex )
		{
			throw new OZErrorException( OZErrorCode.MNGR_DATAMODULE_IO_ERROR, ex.Message );
		}
		finally
		{
			StreamUtil.Finalize( stream );
		}
	}
		
	/// <summary>
	/// SDM file로부터 파라미터들을 뽑아내 비교하여 validation체크를 한다.
	/// </summary>
	/// <param name="rawDataModule">rawDataModule</param>
	/// <param name="parameters">client에서 받은 parameter</param>
	/// <returns>파라미터들의 valid여부</returns>
	public bool CheckParameters( DataModule rawDataModule, OZAttributeList parameters )
	{
		try 
		{	
			Hashtable paramTable = parameters.ToHashtable();
			ResolvedDataModule dataModule = ResolvedDataModuleFactory.GetInstance( DataModuleType.Normal );

			// Create a ParameterResolver and resolve parameter
			ParameterResolver parameterResolver = new ParameterResolver( rawDataModule, dataModule );	
			parameterResolver.TranseBatch();			

			// DataModule의 parameter는 item param이 없이 category param만 있으므로 category batch를 돌리도록 함
			dataModule.InitBatchReportStream( rawDataModule );

			// parameterSet으로부터 parameter읽기, filter문장에서 비교를 위해서 필요
			ParameterSetReader paramReader = (ParameterSetReader) dataModule.GetSetList( "OZParam" );
			paramReader.Init();
			int i = 0;
			while (paramReader.Next())
			{
				ParameterSet parameterSet = paramReader[i++];
				// Only completed parameter sets are compared. The field count must equal the
				// client's parameter count, and every value must match by exact string comparison.
				if (parameterSet.IsCompleted)
				{
					parameterSet.Next();
					ParameterField[] resolvedParams = parameterSet.Fields;

					int fieldCount = resolvedParams.Length;
					if (fieldCount != parameters.Count)
					{
						return false;
					}
					else
					{
						for ( int j = 0 ; j < fieldCount ; ++j )
						{
							string value = (string) paramTable[resolvedParams[j].FieldName];
							if (value == null || !String.Equals(value, resolvedParams[j].GetString()))
							{
								return false;
							}
						}
					}
				}
			}
		} 
		catch ( IOException e ) 
		{
			logger.Error( "Error occurred during reading data module", e );
		}
		return true;
	}

	/// <summary>
	/// SDM file로부터 파라미터들을 뽑아내 비교하여 validation체크를 한다.
	/// </summary>
	/// <param name="filePath">filePath</param>
	/// <param name="parameters">client에서 받은 parameter</param>
	/// <returns>파라미터들의 valid여부</returns>
	private bool checkParameters( string filePath, OZAttributeList parameters )
	{
		SDMLock fileLock = SDMLock.GetInstance( filePath );
		Hashtable parameterTable = parameters.ToHashtable();
		
		// Acquire is outside the try, so the finally block releases only a lock that was actually
		// taken.
		fileLock.Acquire();
		FileStream fs = null;
		OZDataStream inStream = null;
		
		try 
		{
			string[] paths = new string[]{homeDirectory, filePath};			
			string filePath2 = OZString.MakeFilePath(paths);
			fs = OZFile.OpenFile(filePath2);
			inStream = new OZDataStream( fs );
			
			ParameterExtractor ph = new ParameterExtractor();			
			
			OZParameter[] fileParameters = ph.ExtractParameters( inStream );			
			int size = fileParameters.Length;
			
			// A count mismatch rejects the file before any lookup. A key missing from the request
			// also rejects it, because the table yields null.
			if (parameters.Count != size)
			{
				return false;
			}

			string value = null;

			for ( int i = 0; i < size ; i++ )
			{
				value = (string) parameterTable[fileParameters[i].Key];
				if ( value == null || !String.Equals(value, fileParameters[i].Value) )
				{
					return false;
				}
			}
			return true;
		} 
		catch (Exception ex) 
		{
			// Any failure, including a missing or unreadable file, surfaces as
			// MNGR_DATAMODULE_NOT_SUPPORT.
			throw new OZErrorException( OZErrorCode.MNGR_DATAMODULE_NOT_SUPPORT, ex.Message );
		}
		finally
		{
			StreamUtil.Finalize( inStream );
			fileLock.Release();
		}
	}
		
	/// <summary>
	/// parameter를 string으로 변환한다.
	/// </summary>
	/// <param name="parameters">parameter</param>
	/// <returns>변환된 string, Parameter[ReportCount=10][testParam=1234]</returns>
	public string ToString( OZAttributeList parameters )
	{
		IDictionary sortedList = parameters.ToSortedList();
		StringBuilder ret = new StringBuilder( 256 );
		
		ret.Append( "Parameter" );
		foreach( DictionaryEntry se in sortedList )
		{
			// Example output: Parameter[ReportCount=10][testParam=1234].
			ret.Append( "[" + se.Key + "=" + se.Value + "]" );
		}
		
		return ret.ToString();
	}

	#endregion Public

	/// <summary>
	/// category name과 item name을 합쳐서 key scope에 적합한 형태로 만든다.
	/// </summary>
	/// <param name="categoryName">category name</param>
	/// <param name="itemName">item name</param>
	/// <returns>합쳐진 string</returns>
	private string toString( string categoryName, string itemName )
	{
		StringBuilder ret = new StringBuilder( 256 );
		
		ret.Append( '[' );
		
		string[] tokens = OZString.Tokenize( categoryName, "/" );
		int tokenCount = tokens.Length;

		// Category segments are joined with '_' inside brackets, so the key carries no '/' and can
		// go into a file name. For example, category "a/b" yields the prefix "[a_b]".
		if ( 0 < tokenCount )
		{
			ret.Append( tokens[0] );
		}

		for ( int i = 1; i < tokenCount; i++ )
		{
			ret .Append( '_' );
			ret .Append( tokens[i] );
		}
		
		ret .Append( ']' );

		OZString.TrimExtension( ref itemName, "odi" );

		ret .Append( itemName );
		
		return ret.ToString();
	}

	/// <summary>
	/// 비슷한 file을 찾아낸다.
	/// </summary>
	/// <param name="directory">directory</param>
	/// <param name="hashCode">hashCode, file name</param>
	/// <param name="itemKey">item key</param>
	/// <returns>찾아낸 file들</returns>
	private ArrayList getSimilarFiles( String directory, String hashCode, String itemKey )
	{
		string[] paths1 = new string[]{homeDirectory, directory};
		DirectoryInfo dirInfo = new DirectoryInfo( OZString.MakeFilePath(paths1) );
		ArrayList list = new ArrayList();

		if ( dirInfo.Exists )
		{
			// The pattern hash*itemKey* matches every index and timestamp stored for this hash and
			// item.
			FileInfo[] files = dirInfo.GetFiles( hashCode + "*" + itemKey + "*" );

			if (files != null)
			{
				for ( int i = 0; i < files.Length; i++ )
				{
					string[] paths = new string[]{directory, files[i].Name};
					list.Add( OZString.MakeFilePath(paths) );
				}
			}
		}
		else
		{
			// Not exists directory. Create new one.
			makeDirectory(directory);
		}

		return list;
	}

	/// <summary>
	/// 다음 index를 계산해 낸다.
	/// </summary>
	/// <param name="directory">directory</param>
	/// <param name="hashCode">hashCode</param>
	/// <returns>file index</returns>
	private int getNextIndex( string directory, string hashCode )
	{
		string[] paths1 = new string[]{homeDirectory, directory};
		
		DirectoryInfo dirInfo = new DirectoryInfo( OZString.MakeFilePath(paths1) );

		FileInfo[] files = null;

		if ( dirInfo.Exists )
		{
			// The count covers every file with this hash prefix, whatever its item key. It is 0
			// when the directory is missing.
			files = dirInfo.GetFiles( hashCode + "*" );
		}

		if ( files != null )
		{
			return files.Length;
		}

		return 0;
	}
}
