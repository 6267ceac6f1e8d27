/*
 * Reads and writes a small item-file header and, through FetchHeader, turns an item stream into a
 * stream positioned at its payload. The header is three type bytes (as ParseHeader reads them),
 * four version bytes, a two-byte little-endian description length, one zero byte and then the
 * description. A description whose first byte is '@' marks an encrypted body. In that case
 * FindPassword matches the name part against the shared userPassKeys table and yields the key that
 * FetchHeader passes to PC1Stream and PasswordStream; GetDescription builds that same
 * '@name/value' text. An "ozR" header wraps nested sections, which FetchHeader either selects by
 * itemType or rebuilds into one in-memory stream. Parsing stores the header, version and
 * description on the instance, so IsEncrypted and FetchHeader both change its state.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

using oz.framework.cp;
using oz.framework.cp.io;
using oz.framework.errorcode;

using oz.util;
using streamToStream = IOUtil;
using LicenseCipher = zBeZ;

namespace oz.framework.data.item
{
	class ItemFileHeader
	{
		public String Header { get { return header; } }

		public String FileType { get { return itemType; } set { itemType = value; } }
		public byte[] Description { get { return description; } set { description = value; } }

		public void SetVersion(byte v1, byte v2, byte v3, byte v4) {
			version1 = v1; version2 = v2; version3 = v3; version4 = v4;
		}
		
		/// <summary>
		/// Returns the version bytes in the order SetVersion or ParseHeader stored them, as a new
		/// four-byte array on each call.
		/// </summary>
		public byte[] Xunq() {
			byte[] version;			
			byte index;
			
			version = new byte[4];
			index = 0;
			
			version[index] = version1;
			version[1] = version2;
			version[2] = version3;
			version[3] = version4;
			return version;
		}

		/// <summary>
		/// Views the description as UTF-8, while FindPassword decodes the same bytes with
		/// Encoding.Default instead.
		/// </summary>
		public String DescriptionText { get { 
			return System.Text.Encoding.UTF8.GetString(description);} set { 
				description = System.Text.Encoding.UTF8.GetBytes(value);}} 

		/// <summary>
		/// Container type tag. FetchHeader matches it case-sensitively with Equals, while its later
		/// itemType checks ignore case.
		/// </summary>
		private const String HeaderResult = "ozR";

		private String itemType;
		
		private byte version1;
		private byte version2;
		private byte version3;
		private byte version4;
		
		private byte[] description;

		private String header;

		public ItemFileHeader(): this(string.Empty)
		{
		}

		public ItemFileHeader(String fileType)
		{
			itemType = fileType;
		}

		/// <summary>
		/// Writes nothing and returns false unless the stream is given and the type has exactly
		/// three characters, matching the three bytes ParseHeader reads back.
		/// </summary>
		public bool WriteHeader(Stream rawOutput)
		{
			if(rawOutput == null)
				return false;
			
			if(itemType == null || 3 != itemType.Length)
				return false;
	
			OZDataStream output = new OZDataStream(rawOutput);
			output.Write(OZString.ToByteArray(itemType));

			((Stream) output).WriteByte(version1);
			((Stream) output).WriteByte(version2);
			((Stream) output).WriteByte(version3);
			((Stream) output).WriteByte(version4);

			// A missing or empty description still writes three zero bytes, so the fixed part
			// stays ten bytes long.
			if(OZCollection.IsNullOrEmpty(description))
			{
				output.WriteShort(0);
				((Stream) output).WriteByte(0);
			}
			else
			{
				// Only the low 16 bits of the length are written, low byte first. For example, 300
				// bytes gives 0x2C then 0x01, which ParseHeader reassembles as 0x2C + (0x01 << 8)
				// = 300.
				int byteCount = description.Length;

				((Stream) output).WriteByte((byte) (byteCount & 255));
				((Stream) output).WriteByte((byte) (byteCount >> 8 & 255));

				((Stream) output).WriteByte(0);
				output.Write(description);
			}
			
			output.Flush();
			return true;
		}

		public String ParseHeader(Stream rawInput)
		{
			return ParseHeader(rawInput, null);
		}
		
		//
		// offset: {last offset} 
		public String ParseHeader(Stream rawInput, int[] offset)
		{
			if(rawInput == null)
			{
				if(offset != null && offset.Length > 0)
					offset[0] = 0;

				return string.Empty;
			}
			
			OZDataStream input = new OZDataStream(rawInput);

			char[] type = new char[3];
			for(int index = 0; index < 3; index ++)
			{
				// Each byte becomes one char, so the type is compared as raw byte values.
				type[index] = ( char) input.ReadByte();
			}
			string t = new string(type);

			header =  t;

			version1 = (byte) input.ReadByte();
			version2 = (byte) input.ReadByte();
			version3 = (byte) input.ReadByte();
			version4 = (byte) input.ReadByte();
 
			short length = (short) (input.ReadByte() + (input.ReadByte() << 8));
			// Skips the byte that WriteHeader always writes as zero.
			input.ReadByte();
			
			if(length > 0)
			{
				byte[] body = new byte[length];
				input.Read(body, 0, body.Length);
				description = body;
			}
			
			if(offset != null && offset.Length > 0)
				offset[0] = 10 + length;

			return t;
		}
		
		public bool FetchHeader(ref Stream in1)
		{
			return FetchHeader(ref in1, false);
		}

		/// <summary>
		/// Copies the whole stream into resultBytes and then rewinds it, so in1 must be seekable.
		/// On return, in1 points at payload data in one of three ways: a replacement stream, the
		/// original rewound for XML, or the original left just past a matching unencrypted header,
		/// which is the false case.
		/// </summary>
		public bool FetchHeader(ref Stream in1, bool bUnionODI_N_OZR)
		{
			MemoryStream buffer = new MemoryStream();
			streamToStream.Transfer(in1, buffer);
			byte[] resultBytes = buffer.ToArray();
			buffer.Close();
			
			in1.Position = 0;

			int [] offset = new int [1]; offset[ 0] = 0;
			String resultHeader = ParseHeader(in1, offset);
			if(resultHeader.Equals(HeaderResult))
			{
				int remainLength = offset[0];
				
				// A '@' first byte marks encryption. The body after the header is read through the
				// PC1Stream and PasswordStream wrappers into memory, so offsets into resultBytes
				// restart at 0.
				if(description != null && description.Length > 1 && (64 == description[0]))
				{
					String key = FindPassword();
					if(key.Length == 0)
					{
						throw new ErrorCodeException(OZErrorCode.MDUL_ITEMENC_INVALID_PASSWORD, "Cannot find password for " + itemType);
					}
					{
						in1 = new PasswordStream(new PC1Stream(in1, getBytesFromHexaString(key)));

						buffer = streamToStream.LoadToMemory(in1, true);
						resultBytes = buffer.ToArray();
						buffer.Close();
						
						remainLength = 0;
					}
				}
			
				// Two big-endian ints follow: a data version and the length of the first (OZR)
				// section. For example, bytes 00 00 07 D1 give version 2001.
				int FileDataVersion = (resultBytes[remainLength] << 24) +
					(resultBytes[remainLength + 1] << 16) +
					(resultBytes[remainLength + 2] << 8) +
					resultBytes[remainLength + 3];

				int tmpOZPLength = (resultBytes[remainLength + 4] << 24) +
					(resultBytes[remainLength + 5] << 16) +
					(resultBytes[remainLength + 6] << 8) +
					resultBytes[remainLength + 7];
				
				remainLength += 8;
				// Rejects a section length larger than the bytes left after these eight.
				if(tmpOZPLength > resultBytes.Length - remainLength)
				{
					throw new OZCPException("Error occurred during fetching file header; " + itemType);
				}
				else if(bUnionODI_N_OZR)
				{
					// Union mode unpacks each section through its own FetchHeader and re-packs
					// their payloads into one memory stream, which is returned in in1.
					in1.Close();

					itemType = HeaderResult;
					byte[] result = new byte[tmpOZPLength];
					Array.Copy(resultBytes, remainLength, result, 0, tmpOZPLength);
					
					ItemFileHeader tmpHeader = new ItemFileHeader("OZR");
					Stream tmpInput = new MemoryStream(result);
					// The nested call rewinds tmpInput and either leaves it past its header or
					// replaces it, so the transfer below reads only the section payload.
					tmpHeader.FetchHeader(ref tmpInput);

					MemoryStream ozrBuffer = new MemoryStream();
					streamToStream.Transfer(tmpInput, ozrBuffer);
					byte[] dataBuffer = ozrBuffer.ToArray();
					tmpInput.Close();
					ozrBuffer.Close();
					
					byte[] dataOdi = null;
					byte[] dataPurstMark = null;
					// Versions above 2000 carry a length-prefixed ODI section followed by a RES
					// section that runs to the end. Lower versions treat all bytes after the OZR
					// section as ODI.
					if(FileDataVersion > 2000)
					{
						remainLength += tmpOZPLength;
						tmpOZPLength = (resultBytes[remainLength] & 255) << 24 |
							(resultBytes[remainLength + 1] & 255) << 16 |
							(resultBytes[remainLength + 2] & 255) << 8 |
							resultBytes[remainLength + 3] & 255;

						remainLength += 4;
						if(tmpOZPLength > 0)
						{
							result = new byte[tmpOZPLength];
							Array.Copy(resultBytes, remainLength, result, 0, tmpOZPLength);
							
							tmpHeader = new ItemFileHeader("odi");
							tmpInput = new MemoryStream(result);

							tmpHeader.FetchHeader(ref tmpInput);
							ozrBuffer = new MemoryStream();
							streamToStream.Transfer(tmpInput, ozrBuffer);
							dataOdi = ozrBuffer.ToArray();
							ozrBuffer.Close();
							
							tmpInput.Close();
							
							remainLength += tmpOZPLength;
						}
						if(resultBytes.Length > remainLength)
						{
							result = new byte[resultBytes.Length - remainLength];
							Array.Copy(resultBytes, remainLength, result, 0, (resultBytes.Length - remainLength));
							
							tmpHeader = new ItemFileHeader("res");
							tmpInput = new MemoryStream(result);
							
							tmpHeader.FetchHeader(ref tmpInput);
							ozrBuffer = new MemoryStream();
							streamToStream.Transfer(tmpInput, ozrBuffer);
							dataPurstMark = ozrBuffer.ToArray();
							ozrBuffer.Close();
							
							tmpInput.Close();
						}
					}
					else
					{
						result = new byte[resultBytes.Length - remainLength - tmpOZPLength];
						Array.Copy(resultBytes, remainLength + tmpOZPLength, result, 0, (resultBytes.Length - remainLength - tmpOZPLength));
						
						tmpHeader = new ItemFileHeader("odi");
						tmpInput = new MemoryStream(result);
						
						tmpHeader.FetchHeader(ref tmpInput);
						ozrBuffer = new MemoryStream();
						streamToStream.Transfer(tmpInput, ozrBuffer);
						dataOdi = ozrBuffer.ToArray();
						ozrBuffer.Close();
						tmpInput.Close();
					}

					// Re-packs as version, OZR length and OZR payload. For versions above 2000
					// this is followed by an ODI length (0 when absent), the ODI payload and the
					// RES payload; otherwise only the ODI payload follows. The int byte order is
					// whatever OZDataStream.WriteInt uses.
					ozrBuffer = new MemoryStream();
					OZDataStream totalOutput = new OZDataStream(ozrBuffer);
					totalOutput.WriteInt(FileDataVersion);
					totalOutput.WriteInt(dataBuffer.Length);
					totalOutput.Write(dataBuffer);
					if(FileDataVersion > 2000)
					{
						if(dataOdi != null)
						{
							totalOutput.WriteInt(dataOdi.Length);
							totalOutput.Write(dataOdi);
						}
						else
						{
							totalOutput.WriteInt(0);
						}
						if(dataPurstMark != null)
						{
							totalOutput.Write(dataPurstMark);
						}
					}
					else
					{
						if(dataOdi != null)
						{
							totalOutput.Write(dataOdi);
						}
					}
					totalOutput.Flush();
					byte[] totalData = ozrBuffer.ToArray();
					totalOutput.Close();
					
					in1 = new MemoryStream(totalData);
					
					return true;
				}
				else if(OZString.EqualsIgnoreCase(itemType, "odi"))
				{
					byte[] result = new byte[resultBytes.Length - remainLength - tmpOZPLength];
					Array.Copy(resultBytes, remainLength + tmpOZPLength, result, 0, (resultBytes.Length - remainLength - tmpOZPLength));
					
					ItemFileHeader tmpHeader = new ItemFileHeader(itemType);
					in1 = new MemoryStream(result);
					return tmpHeader.FetchHeader(ref in1);
						
				}
				else if(OZString.EqualsIgnoreCase(itemType, "ozr"))
				{
					byte[] result = new byte[tmpOZPLength];
					Array.Copy(resultBytes, remainLength, result, 0, tmpOZPLength);
					
					ItemFileHeader tmpHeader = new ItemFileHeader(itemType);
					in1 = new MemoryStream(result);
					return tmpHeader.FetchHeader(ref in1);
				}
				else
				{
					throw new OZCPException("Error occurred during fetching file header; " + itemType);
				}
			}
			else
			{
				// For a plain header of the expected type, this returns true only when in1 is
				// swapped for the decrypting wrapper. Returning false leaves in1 just after the
				// header.
				if(OZString.EqualsIgnoreCase(itemType, resultHeader))
				{
					if(description != null && description.Length > 1 && (64 == description[0]))
					{
						String key = FindPassword();
						
						if(OZString.IsNullOrEmpty(key))
						{
							throw new ErrorCodeException(OZErrorCode.MDUL_ITEMENC_INVALID_PASSWORD, "Cannot find password for " + itemType);
						}
					
						in1 = new PasswordStream(new PC1Stream(in1, getBytesFromHexaString(key)));
						return true;
					}
					return false;
				}
				else
				{
					// A stream longer than five bytes that starts with '<?xml' has no header, so
					// it is rewound and accepted as it is.
					if(resultBytes.Length > 5 && resultBytes[0] == '<'
						&& resultBytes[1] == '?'
						&& resultBytes[2] == 'x'
						&& resultBytes[3] == 'm'
						&& resultBytes[4] == 'l'
						)
					{
						//allow direct XML content
						in1.Position = 0;
						return true;
					}
					else
						throw new OZCPException("Error occurred during fetching file header; " + itemType);
				}
			}
		}
		
		/// <summary>
		/// Parses the header from the current position and restores that position in the finally
		/// block. The header, version and description fields keep the parsed values.
		/// </summary>
		public bool IsEncrypted(Stream in1)
		{
			long pos = in1.Position;

			try
			{
				ParseHeader(in1);
				return (description != null && description.Length > 1 && (64 == description[0]));
			}
			finally
			{
				in1.Position = pos;
			}
		}
		
		private String FindPassword()
		{
			bool currentEnchance = (description != null && 64 == description[0]);
			if(!currentEnchance )
				return string.Empty;
			
			string byteList = Encoding.Default.GetString(description);
			int userPosition = byteList.IndexOf('/');
			if(userPosition < 1)	//there does not exist a string "/"
			{
				return string.Empty;
			}

			string tmpUserName = byteList.Substring(1, userPosition - 1);
			string encryResult = byteList.Substring(userPosition + 1);
			
			bool bFind = false;
			byte[] password = null;
			foreach (string userPassKey in userPassKeys.Keys)
			{
				password = getBytesFromHexaString(userPassKey);

				if(LicenseCipher.Encrypt(password, "user_oz_license") == tmpUserName)
				{
					bFind = true;
					break;
				}
			}

			if(!bFind)
				return string.Empty;

			return LicenseCipher.Decrypt(password, encryResult);
		}

		/// <summary>
		/// Returns null when no keys are registered. Otherwise it picks the given number of random
		/// lowercase letters, each from a 32-bit random value mod 26, and returns their bytes as
		/// hex, so "ab" becomes "6162" and the result is twice the given length.
		/// </summary>
		public String getUserPassKey(int length)
		{
			
			if (userPassKeys.Count==0)
			{
				return null;
			}
			else
			{
				StringWriter tmpSB = new StringWriter();
				String[] charlist = OZString.Split("a,b,c,d,e,f,g,h,i,j,k,l,m,n,o,p,q,r,s,t,u,v,w,x,y,z", ",");
				using (RandomNumberGenerator tmpRandom = RandomNumberGenerator.Create())
				{
					byte[] randomBytes = new byte[4];
					for (int i = 0; i < length; i ++)
					{
						tmpRandom.GetBytes(randomBytes);
						tmpSB.Write(charlist[(int) (BitConverter.ToUInt32(randomBytes, 0) % (uint) charlist.Length)]);
					}
				}
				return byteArrayToHex(Encoding.Default.GetBytes(tmpSB.ToString()));
			}
		}
		
		
		/// <summary>
		/// Null or empty input gives null. Each byte gets a leading '0' and is cut to its last two
		/// lowercase digits, so 0x0A gives "0a" and 0xFF gives "ff".
		/// </summary>
		private static String byteArrayToHex(byte[] ba)
		{
			if (ba == null || ba.Length == 0)
			{
				return null;
			}
			StringWriter tmpSB = new StringWriter();
			String tmpHex = null;
			for (int x=0; x < ba.Length; x++)
			{
				tmpHex = "0" + ba[x].ToString("x");
				tmpSB.Write(tmpHex.Substring(tmpHex.Length-2));
			}
			
			return tmpSB.ToString();
		}
		
		public String GetDescription(String key)
		{
			StringWriter buffer = new StringWriter();
			buffer.Write('@');

			byte[] passNumber = null;
			foreach (string tmp in userPassKeys.Keys)
			{
				passNumber = getBytesFromHexaString(tmp);
				buffer.Write(LicenseCipher.Encrypt(passNumber, "user_oz_license"));
				break;
			}

			buffer.Write('/');
			buffer.Write(LicenseCipher.Encrypt(passNumber, key));
			return buffer.ToString();
		}
		
		/// <summary>
		/// Process-wide table shared by all instances. Only its keys are read here, and each key is
		/// a hex string of key bytes.
		/// </summary>
		internal static System.Collections.IDictionary userPassKeys = new System.Collections.Hashtable();
		
		
		/// <summary>
		/// Renders the int's bytes in BitConverter order as uppercase pairs, so on a little-endian
		/// machine 1 gives "01000000".
		/// </summary>
		private static String ToHexString(int nor)
		{
			byte[] array = BitConverter.GetBytes((int) nor);
			String buffer = "";
			for(int index = 0; index < array.Length; index ++)
			{
				buffer += array[index].ToString("X2");
			}
			return buffer;
		}
		
		/// <summary>
		/// Decodes pairs of hex digits in either case, so "0aff" gives {0x0A, 0xFF}. An odd length
		/// makes the last Substring throw.
		/// </summary>
		private static byte[] getBytesFromHexaString(String key)
		{
			int length = key.Length;
			
			byte[] bytes = new byte[length / 2];
			for (int index = 0; index < length; index += 2)
			{
				bytes[index / 2] = Convert.ToByte(key.Substring(index, 2), 16);
			}

			return bytes;
		}
	}
}
