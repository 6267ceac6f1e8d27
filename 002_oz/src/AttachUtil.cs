/*
 * Serializes parallel arrays and repository info records to and from an OZDataStream. The generic
 * Read and Write walk several equal-length arrays one element index at a time and pick a branch by
 * each array's element type. Read also strips recognized tags from strings and decrypts the rest
 * through ServerCrypto, and it chooses how each stream cell is decompressed from the flags and the
 * method. The info methods copy category, group, history, item, user and user-history records into
 * an InfoDictionary under short keys and pass it to OZDictionary, and the matching readers rebuild
 * each record from the same keys. Collection writers put an int count first, and collection
 * readers take it back through ReadCount before reading that many records.
 */
using System;
using System.Data;
using System.Collections;
using oz.framework.cp.io;
using oz.util;
using oz.framework.repository;
using oz.framework.cp;
using oz.framework.repositoryex.info;
using oz.framework.repositoryex.adapter.impl;
using oz.framework.repositoryex.adapter;
using StreamUtil = IOUtil;
using InfoDictionary = oz.util.HashStringDictionary;

/// <summary>
/// Every member is static, so calls share no state through this class.
/// </summary>
internal sealed class AttachUtil
{
	/// <summary>
	/// Read strips this 21-character tag before decrypting the text that follows it; the utf-8 or
	/// oz1 tag can follow it directly to form a longer combined prefix.
	/// </summary>
	private const string SERVER_ENCRYPTED_PREFIX = "[encryptedforserver].";
	/// <summary>
	/// This 8-character tag only counts right after the server tag, where it sends the payload to
	/// ServerCrypto.Decrypt with true.
	/// </summary>
	private const string UTF_8_ENCRYPTED_PREFIX = "[utf-8].";
	/// <summary>
	/// This 6-character tag, right after the server tag, sends the payload to
	/// ServerCrypto.DecryptAES256 instead of Decrypt.
	/// </summary>
	private const string OZ1_ENCRYPTED_PREFIX = "[oz1].";
	/// <summary>
	/// Read checks this 23-character tag on its own, not combined with the others, and always
	/// decrypts its payload with Decrypt(..., true).
	/// </summary>
	private const string INTERNAL_ENCRYPTED_PREFIX = "[encryptedforinternal].";

	#region Attach Read/Write

	/// <summary>
	/// Fills each array in place, one element index at a time across all arrays: with a string[]
	/// and a Stream[] of length 2 it reads string 0, stream 0, string 1, stream 1. No count is read
	/// here, so the arrays must already have the right size and the stream must sit at the first
	/// value. An element type with no branch below, such as a plain int, consumes nothing; Write
	/// emits nothing for it either, so both sides stay aligned.
	/// </summary>
	internal static void Read(bool[] areCompressed, bool[] needObjStreams, bool partialDownload, CompressMethod method, OZDataStream inputStream, params Array[] arrays)
	{
		// Every array is indexed with i up to this shared length.
		int length = OZCollection.AssertIdenticalLength(arrays);

		Type[] eTypes = new Type[arrays.Length];

		// Element types are resolved once so the inner loop only compares cached Type values.
		for(int i = 0; i < arrays.Length; i++) eTypes[i] = arrays[i].GetType().GetElementType();

		for(int i = 0; i < length; i++)
		{
			for(int j = 0; j < arrays.Length; j++)
			{
				Array array = arrays[j];

				if(eTypes[j] == typeof(string))
				{
					string value = inputStream.ReadString();

					// Combined prefixes are tested before the plain server prefix because the
					// plain one is also a prefix of them; testing it first would pass
					// '[utf-8].abc' to Decrypt with the inner tag still attached. Example:
					// '[encryptedforserver].[utf-8].abc' skips 21 + 8 = 29 characters and decrypts
					// 'abc'. The internal tag is checked only after all server forms, and text
					// with no tag at offset 0 or 1 is stored unchanged.
					if(OZString.StartsWith(value, string.Concat(SERVER_ENCRYPTED_PREFIX, UTF_8_ENCRYPTED_PREFIX), true))
						array.SetValue(ServerCrypto.Decrypt(value.Substring(SERVER_ENCRYPTED_PREFIX.Length + UTF_8_ENCRYPTED_PREFIX.Length), true), i);
					else if(OZString.StartsWith(value, string.Concat(SERVER_ENCRYPTED_PREFIX, OZ1_ENCRYPTED_PREFIX), true))
						array.SetValue(ServerCrypto.DecryptAES256(value.Substring(SERVER_ENCRYPTED_PREFIX.Length + OZ1_ENCRYPTED_PREFIX.Length)), i);
					else if(OZString.StartsWith(value, SERVER_ENCRYPTED_PREFIX, true))
						array.SetValue(ServerCrypto.Decrypt(value.Substring(SERVER_ENCRYPTED_PREFIX.Length)), i);
					else if(value.Length > 0 && OZString.StartsWith(value.Substring(1), SERVER_ENCRYPTED_PREFIX, true))
					{
						// Here the value has one character before the server tag, so the same
						// three checks run on Substring(1) and each payload offset adds 1.
						// Example: 'x[encryptedforserver].[oz1].abc' skips 21 + 6 + 1 = 28
						// characters and goes to DecryptAES256. The outer Length > 0 test keeps
						// Substring(1) from throwing on an empty string.
						if(value.Length > 0 && OZString.StartsWith(value.Substring(1), string.Concat(SERVER_ENCRYPTED_PREFIX, UTF_8_ENCRYPTED_PREFIX), true))
							array.SetValue(ServerCrypto.Decrypt(value.Substring(SERVER_ENCRYPTED_PREFIX.Length + UTF_8_ENCRYPTED_PREFIX.Length + 1), true), i);
						else if(value.Length > 0 && OZString.StartsWith(value.Substring(1), string.Concat(SERVER_ENCRYPTED_PREFIX, OZ1_ENCRYPTED_PREFIX), true))
							array.SetValue(ServerCrypto.DecryptAES256(value.Substring(SERVER_ENCRYPTED_PREFIX.Length + OZ1_ENCRYPTED_PREFIX.Length + 1)), i);
						else
							array.SetValue(ServerCrypto.Decrypt(value.Substring(SERVER_ENCRYPTED_PREFIX.Length + 1)), i);
					}
					else if(OZString.StartsWith(value, INTERNAL_ENCRYPTED_PREFIX, true))
						array.SetValue(ServerCrypto.Decrypt(value.Substring(INTERNAL_ENCRYPTED_PREFIX.Length), true), i);
					else if(value.Length > 0 && OZString.StartsWith(value.Substring(1), INTERNAL_ENCRYPTED_PREFIX, true))
						array.SetValue(ServerCrypto.Decrypt(value.Substring(INTERNAL_ENCRYPTED_PREFIX.Length + 1), true), i);
					else
						array.SetValue(value, i);
				}
				else if(eTypes[j] == typeof(bool))
					array.SetValue(inputStream.ReadBoolean(), i);
				else if(eTypes[j] == typeof(long))
					array.SetValue(inputStream.ReadLong(), i);
				else if(eTypes[j] == typeof(System.IO.Stream))
				{
					// partialDownload or a needObjStreams flag keeps the cell exactly as read,
					// with no decompression. Because this is tested first, a cell flagged in both
					// arrays stays compressed. Cells with no flag go through ReadGZip, matching
					// the WriteGZip default in Write.
					if(partialDownload || (needObjStreams != null && needObjStreams[i]))
						array.SetValue(StreamUtil.Read(inputStream), i);
					else if(areCompressed != null && areCompressed[i])
					{
						// A compressed cell is read whole, then decompressed by the method: Zip
						// uses DecompressZip and any other value uses DecompressGZip.
						System.IO.Stream zippedStream = StreamUtil.Read(inputStream);

						// A zero-length stream is stored as Stream.Null without running either
						// decompressor.
						array.SetValue(0 != zippedStream.Length ? CompressMethod.Zip != method ? StreamUtil.DecompressGZip(zippedStream) : StreamUtil.DecompressZip(zippedStream) : System.IO.Stream.Null, i);
					}
					else
						array.SetValue(StreamUtil.ReadGZip(inputStream), i);
				}
				else if(eTypes[j].IsEnum)
					array.SetValue(Enum.ToObject(eTypes[j], inputStream.ReadInt()), i);
			}
		}
	}

	/// <summary>
	/// Overloads without a method pass CompressMethod.Zip, so areCompressed cells decode as Zip
	/// unless a method is given.
	/// </summary>
	internal static void Read(bool[] areCompressed, bool[] needObjStreams, bool partialDownload, OZDataStream inputStream, params Array[] arrays) { Read(areCompressed, needObjStreams, partialDownload, CompressMethod.Zip, inputStream, arrays); }

	/// <summary>
	/// With no flags, every string gets the tag checks and every stream goes through ReadGZip.
	/// </summary>
	internal static void Read(OZDataStream inputStream, params Array[] arrays) { Read(null, null, false, inputStream, arrays); }

	/// <summary>
	/// Only this overload and the full one let the caller pick a method other than Zip.
	/// </summary>
	internal static void Read(bool[] areCompressed, CompressMethod method, OZDataStream inputStream, params Array[] arrays) { Read(areCompressed, null, false, method, inputStream, arrays); }

	internal static void Read(bool[] areCompressed, OZDataStream inputStream, params Array[] arrays) { Read(areCompressed, null, false, CompressMethod.Zip, inputStream, arrays); }

	internal static void Read(bool[] areCompressed, bool[] needObjStreams, OZDataStream inputStream, params Array[] arrays) { Read(areCompressed, needObjStreams, false, inputStream, arrays); }

	/// <summary>
	/// Writes the shared element count, then the values in the same index-by-index order Read uses.
	/// Strings go out as given; nothing here adds the tags that Read strips. Streams with no flag
	/// and no lengthsToSkip are always GZip-compressed.
	/// </summary>
	internal static void Write(bool[] areCompressed, bool[] needObjStreams, int[] lengthsToSkip, CompressMethod method, OZDataStream outputStream, params Array[] arrays)
	{
		int length = OZCollection.AssertIdenticalLength(arrays);

		Type[] eTypes = new Type[arrays.Length];

		for(int i = 0; i < arrays.Length; i++) eTypes[i] = arrays[i].GetType().GetElementType();

		// A reader needs this count to size its arrays before calling Read, which does not read
		// it.
		outputStream.WriteInt(length);

		for(int i = 0; i < length; i++)
		{
			for(int j = 0; j < arrays.Length; j++)
			{
				Array array = arrays[j];

				if(eTypes[j] == typeof(string))
					outputStream.WriteString(array.GetValue(i) as string);
				else if(eTypes[j] == typeof(bool))
					outputStream.WriteBoolean((bool)array.GetValue(i));
				else if(eTypes[j] == typeof(long))
					outputStream.WriteLong((long)array.GetValue(i));
				else if(eTypes[j] == typeof(System.IO.Stream))
				{
					System.IO.Stream inputStreams = array.GetValue(i) as System.IO.Stream;

					// A null or Stream.Null cell is written as a single int 0, whatever the flags
					// say.
					if(inputStreams == null || System.IO.Stream.Null == inputStreams)
						outputStream.WriteInt(0);
					else if(lengthsToSkip != null)
						StreamUtil.Write(inputStreams, outputStream, lengthsToSkip[i]);
					else if((needObjStreams != null && needObjStreams[i]) || (areCompressed != null && areCompressed[i]))
					{
						// For flagged streams the method picks the encoding: GZip compresses them,
						// and any other method sends the bytes as they are.
						if(CompressMethod.GZip == method) StreamUtil.WriteGZip(inputStreams, outputStream);
						else StreamUtil.Write(inputStreams, outputStream);
					}
					else
						StreamUtil.WriteGZip(inputStreams, outputStream);
				}
				else if(eTypes[j].IsEnum)
					outputStream.WriteInt((int)array.GetValue(i));
			}
		}
	}
	/// <summary>
	/// Overloads without a method pass CompressMethod.None, so flagged streams are written without
	/// GZip. The Read overloads default to Zip instead.
	/// </summary>
	internal static void Write(bool[] areCompressed, bool[] needObjStreams, int[] lengthsToSkip, OZDataStream outputStream, params Array[] arrays) { AttachUtil.Write(areCompressed, needObjStreams, lengthsToSkip, CompressMethod.None, outputStream, arrays); }

	internal static void Write(OZDataStream outputStream, params Array[] arrays) { AttachUtil.Write(null, null, null, outputStream, arrays); }

	internal static void Write(int[] lengthsToSkip, OZDataStream outputStream, params Array[] arrays) { AttachUtil.Write(null, null, lengthsToSkip, outputStream, arrays); }

	internal static void Write(bool[] areCompressed, OZDataStream outputStream, params Array[] arrays) { AttachUtil.Write(areCompressed, null, null, outputStream, arrays); }

	internal static void Write(bool[] areCompressed, CompressMethod method, OZDataStream outputStream, params Array[] arrays) { AttachUtil.Write(areCompressed, null, null, method, outputStream, arrays); }

	internal static void Write(bool[] areCompressed, bool[] needObjStreams, OZDataStream outputStream, params Array[] arrays) { AttachUtil.Write(areCompressed, needObjStreams, null, outputStream, arrays); }

#endregion

	/// <summary>
	/// A negative count throws InvalidDataException before any list is built; zero gives an empty
	/// array.
	/// </summary>
	private static int ReadCount(OZDataStream inputStream)
	{
		int length = inputStream.ReadInt();

		if(length < 0) throw new System.IO.InvalidDataException("Invalid element count: " + length);

		return length;
	}

	/// <summary>
	/// Reads the count, then that many category records, in the order Write(ICategoryInfo[]) emits
	/// them.
	/// </summary>
	internal static ICategoryInfo[] ReadCategoryInfos(OZDataStream inputStream)
	{
		int length = ReadCount(inputStream);

		System.Collections.Generic.List<ICategoryInfo> categoryInfos = new System.Collections.Generic.List<ICategoryInfo>();

		for(int i = 0; i < length; i++) { categoryInfos.Add(ReadCategoryInfo(inputStream)); }

		return categoryInfos.ToArray();
	}

	/// <summary>
	/// Rebuilds a category from the keys that Write(ICategoryInfo) sets. Int64.Parse or Int32.Parse
	/// throws when the time or perm text is not a number.
	/// </summary>
	internal static ICategoryInfo ReadCategoryInfo(OZDataStream inputStream)
	{
		InfoDictionary dictionary = new InfoDictionary();

		OZDictionary.Read(dictionary, inputStream);

		OZCategoryInfo categoryInfo = new OZCategoryInfo();

		categoryInfo.ID = dictionary["cID"];
		categoryInfo.Name = dictionary["cName"];
		categoryInfo.ParentID = dictionary["pcID"];
		categoryInfo.ParentName = dictionary["pcName"];
		categoryInfo.Comment = dictionary["comment"];
		categoryInfo.Description = dictionary["desc"];
		categoryInfo.UpdateTime = Int64.Parse(dictionary["time"]);
		categoryInfo.CreatedUserID = dictionary["uID"];
		categoryInfo.CreatedUserName = dictionary["uName"];
		// perm holds the Authority value as its integer text, as Write produces it with ToString.
		categoryInfo.Permission = (Authority)Int32.Parse(dictionary["perm"]);
			
		return categoryInfo;
	}

	/// <summary>
	/// Count first, then each record; ReadCategoryInfos expects exactly this layout.
	/// </summary>
	internal static void Write(OZDataStream outputStream, ICategoryInfo[] categoryInfos)
	{
		int length = OZCollection.GetLength(categoryInfos);

		outputStream.WriteInt(length);

		for(int i = 0; i < length; i++) { Write(outputStream, categoryInfos[i]); }
	}

	/// <summary>
	/// Every field is stored as text under the same keys ReadCategoryInfo looks up, so renaming a
	/// key on one side breaks the other.
	/// </summary>
	internal static void Write(OZDataStream outputStream, ICategoryInfo categoryInfo)
	{
		InfoDictionary dictionary = new InfoDictionary();

		dictionary["cID"] = categoryInfo.ID;
		dictionary["cName"] = categoryInfo.Name;
		dictionary["pcID"] = categoryInfo.ParentID;
		dictionary["pcName"] = categoryInfo.ParentName;
		dictionary["comment"] = categoryInfo.Comment;
		dictionary["desc"] = categoryInfo.Description;
		dictionary["time"] = categoryInfo.UpdateTime.ToString();
		dictionary["uID"] = categoryInfo.CreatedUserID;
		dictionary["uName"] = categoryInfo.CreatedUserName;
		dictionary["perm"] = ((int)(categoryInfo.Permission)).ToString();

		OZDictionary.Write(dictionary, outputStream);
	}

	/// <summary>
	/// Same count-then-records layout as the category reader.
	/// </summary>
	internal static IGroupInfo[] ReadGroupInfos(OZDataStream inputStream)
	{
		int length = ReadCount(inputStream);

		System.Collections.Generic.List<IGroupInfo> groupInfos = new System.Collections.Generic.List<IGroupInfo>();

		for(int i = 0; i < length; i++) { groupInfos.Add(ReadGroupInfo(inputStream)); }

		return groupInfos.ToArray();
	}

	/// <summary>
	/// Administrators come as numbered pairs gAID1/gAName1 through gAIDn/gANamen, with n in gASize;
	/// the loop is 1-based to match Write.
	/// </summary>
	internal static IGroupInfo ReadGroupInfo(OZDataStream inputStream)
	{
		InfoDictionary dictionary = new InfoDictionary();

		OZDictionary.Read(dictionary, inputStream);

		OZGroupInfo groupInfo = new OZGroupInfo();

		groupInfo.ID = dictionary["gID"];
		groupInfo.Name = dictionary["gName"];
		groupInfo.ParentID = dictionary["pgID"];
		groupInfo.ParentName = dictionary["pgName"];
		groupInfo.Description = dictionary["desc"];
		groupInfo.UpdateTime = long.Parse(dictionary["time"]);
			
		// With gASize 0 the loop does not run and Administrators stays an empty Hashtable.
		int gASize = int.Parse(dictionary["gASize"]);

		groupInfo.Administrators = new System.Collections.Hashtable();

		for(int i = 1; i <= gASize; i++)
			groupInfo.Administrators[dictionary["gAID" + i]] = dictionary["gAName" + i];

		groupInfo.Permission = (Authority)Int32.Parse(dictionary["perm"]);
		
		return groupInfo;
	}

	internal static void Write(OZDataStream outputStream, IGroupInfo[] groupInfos)
	{
		int length = OZCollection.GetLength(groupInfos);

		outputStream.WriteInt(length);

		for(int i = 0; i < length; i++) { Write(outputStream, groupInfos[i]); }
	}

	/// <summary>
	/// gASize goes in before the pairs. Numbering follows the Hashtable's enumeration order, not a
	/// sort, and each ID keeps the same number as its name.
	/// </summary>
	internal static void Write(OZDataStream outputStream, IGroupInfo groupInfo)
	{
		InfoDictionary dictionary = new InfoDictionary();

		dictionary["gID"] = groupInfo.ID;
		dictionary["gName"] = groupInfo.Name;
		dictionary["pgID"] = groupInfo.ParentID;
		dictionary["pgName"] = groupInfo.ParentName;
		dictionary["desc"] = groupInfo.Description;
		dictionary["time"] = groupInfo.UpdateTime.ToString();
		// Example: two administrators give gASize '2' and the keys gAID1, gAName1, gAID2, gAName2.
		dictionary["gASize"] = groupInfo.Administrators.Count.ToString();

		int i = 1;

		foreach(DictionaryEntry entry in groupInfo.Administrators)
		{
			// as string yields null for a key or value that is not a string, instead of throwing.
			dictionary["gAID" + i] = entry.Key as string;
			dictionary["gAName" + i] = entry.Value as string;
			i++;
		}

		dictionary["perm"] = ((int)(groupInfo.Permission)).ToString();

		OZDictionary.Write(dictionary, outputStream);
	}

	/// <summary>
	/// Count first, then that many history records.
	/// </summary>
	internal static IHistoryInfo[] ReadHistoryInfos(OZDataStream inputStream)
	{
		int length = ReadCount(inputStream);

		System.Collections.Generic.List<IHistoryInfo> historyInfos = new System.Collections.Generic.List<IHistoryInfo>();

		for(int i = 0 ; i < length ; i++) { historyInfos.Add(ReadHistoryInfo(inputStream)); }

		return historyInfos.ToArray();
	}

	/// <summary>
	/// version is parsed as Int32 and time as Int64; the 'comment' key fills CheckInComment.
	/// </summary>
	internal static IHistoryInfo ReadHistoryInfo(OZDataStream inputStream)
	{
		InfoDictionary dictionary = new InfoDictionary();

		OZDictionary.Read(dictionary, inputStream);
	
		OZHistoryInfo historyInfo = new OZHistoryInfo();
	
		historyInfo.ItemID = dictionary["iID"];
		historyInfo.ItemName = dictionary["iName"];
		historyInfo.Version = Int32.Parse(dictionary["version"]);
		historyInfo.CheckInTime = Int64.Parse(dictionary["time"]);
		historyInfo.CheckInUser = dictionary["checkInUser"];
		historyInfo.CheckInComment = dictionary["comment"];
	
		return historyInfo;
	}

	internal static void Write(OZDataStream outputStream, IHistoryInfo[] historyInfos)
	{
		int length = OZCollection.GetLength(historyInfos);

		outputStream.WriteInt(length);

		for(int i = 0; i < length; i++) { Write(outputStream, historyInfos[i]); }
	}

	/// <summary>
	/// Keys match ReadHistoryInfo one for one; Version and CheckInTime go out as ToString text.
	/// </summary>
	internal static void Write(OZDataStream outputStream, IHistoryInfo historyInfo)
	{
		InfoDictionary dictionary = new InfoDictionary();

		dictionary["iID"] = historyInfo.ItemID;
		dictionary["iName"] = historyInfo.ItemName;
		dictionary["version"] = historyInfo.Version.ToString();
		dictionary["time"] = historyInfo.CheckInTime.ToString();
		dictionary["checkInUser"] = historyInfo.CheckInUser;
		dictionary["comment"] = historyInfo.CheckInComment;

		OZDictionary.Write(dictionary, outputStream);
	}

	/// <summary>
	/// Count first, then that many item records.
	/// </summary>
	internal static IItemInfo[] ReadItemInfos(OZDataStream inputStream)
	{
		int length = ReadCount(inputStream);

		System.Collections.Generic.List<IItemInfo> itemInfo = new System.Collections.Generic.List<IItemInfo>();

		for(int i = 0; i < length; i++) { itemInfo.Add(ReadItemInfo(inputStream)); }

		return itemInfo.ToArray();
	}

	/// <summary>
	/// The update time key is 'updateTime', not the 'time' used by category and history, and cID
	/// and cName hold the item's category. Boolean.Parse accepts the 'True' and 'False' text that
	/// bool.ToString writes for isCheckOut and isDeletable.
	/// </summary>
	internal static IItemInfo ReadItemInfo(OZDataStream inputStream)
	{
		InfoDictionary dictionary = new InfoDictionary();

		OZDictionary.Read(dictionary, inputStream);
	
		OZItemInfo itemInfo = new OZItemInfo();
	
		itemInfo.ID = dictionary["iID"];
		itemInfo.Name = dictionary["iName"];
		itemInfo.CategoryID = dictionary["cID"];
		itemInfo.CategoryName = dictionary["cName"];
		itemInfo.UpdateTime = Int64.Parse(dictionary["updateTime"]);
		itemInfo.Description = dictionary["desc"];
		itemInfo.Comment = dictionary["comment"];
		itemInfo.CreatedUserID = dictionary["createUserID"];
		itemInfo.CreatedUserName = dictionary["createUserName"];
		itemInfo.CheckOutUser = dictionary["checkOutUser"];
		itemInfo.CheckOutLocalPath = dictionary["checkOutLocalPath"];
		itemInfo.IsCheckedOut = Boolean.Parse(dictionary["isCheckOut"]);
		itemInfo.IsDeletable = Boolean.Parse(dictionary["isDeletable"]);
		itemInfo.Permission = (Authority)Int32.Parse(dictionary["perm"]);
	
		return itemInfo;
	}

	internal static void Write(OZDataStream outputStream, IItemInfo[] itemInfos)
	{
		int length = OZCollection.GetLength(itemInfos);

		outputStream.WriteInt(length);

		for(int i = 0; i < length; i++) { Write(outputStream, itemInfos[i]); }
	}

	/// <summary>
	/// Each key here must match ReadItemInfo, which parses the four non-text fields.
	/// </summary>
	internal static void Write(OZDataStream outputStream, IItemInfo itemInfo)
	{
		InfoDictionary dictionary = new InfoDictionary();

		dictionary["iID"] = itemInfo.ID;
		dictionary["iName"] = itemInfo.Name;
		dictionary["cID"] = itemInfo.CategoryID;
		dictionary["cName"] = itemInfo.CategoryName;
		dictionary["updateTime"] = itemInfo.UpdateTime.ToString();
		dictionary["desc"] = itemInfo.Description;
		dictionary["comment"] = itemInfo.Comment;
		dictionary["createUserID"] = itemInfo.CreatedUserID;
		dictionary["createUserName"] = itemInfo.CreatedUserName;
		dictionary["checkOutUser"] = itemInfo.CheckOutUser;
		dictionary["checkOutLocalPath"] = itemInfo.CheckOutLocalPath;
		dictionary["isCheckOut"] = itemInfo.IsCheckedOut.ToString();
		dictionary["isDeletable"] = itemInfo.IsDeletable.ToString();
		dictionary["perm"] = ((int)(itemInfo.Permission)).ToString();

		OZDictionary.Write(dictionary, outputStream);
	}

	/// <summary>
	/// Count first, then that many user records.
	/// </summary>
	internal static IUserInfo[] ReadUserInfos(OZDataStream inputStream)
	{
		int length = ReadCount(inputStream);

		System.Collections.Generic.List<IUserInfo> userInfos = new System.Collections.Generic.List<IUserInfo>();

		for(int i = 0; i < length; i++) { userInfos.Add(ReadUserInfo(inputStream)); }

		return userInfos.ToArray();
	}

	/// <summary>
	/// The update time key is 'updateUserTime'. isLogin and loginEnabled go through Boolean.Parse,
	/// and lastLoginTime and perm are parsed as numbers, so any missing or non-numeric value there
	/// throws.
	/// </summary>
	internal static IUserInfo ReadUserInfo(OZDataStream inputStream)
	{
		InfoDictionary dictionary = new InfoDictionary();

		OZDictionary.Read(dictionary, inputStream);

		OZUserInfo userInfo = new OZUserInfo();

		userInfo.ID = dictionary["uID"];
		userInfo.Name = dictionary["uName"];
		userInfo.GroupID = dictionary["gID"];
		userInfo.GroupName = dictionary["gName"];
		userInfo.Description = dictionary["desc"];
		userInfo.UpdateTime = Int64.Parse(dictionary["updateUserTime"]);
		userInfo.IsLoggedIn = Boolean.Parse(dictionary["isLogin"]);
		userInfo.SessionID = dictionary["sessionID"];
		userInfo.IsLoginEnabled = Boolean.Parse(dictionary["loginEnabled"]);
		userInfo.LoginIP = dictionary["loginIP"];
		userInfo.LastLoginTime = Int64.Parse(dictionary["lastLoginTime"]);
		userInfo.Permission = (Authority)Int32.Parse(dictionary["perm"]);
		userInfo.Allowip = dictionary["allowip"];

		return userInfo;
	}

	/// <summary>
	/// Count first, then that many user-history records.
	/// </summary>
	internal static IUserHistoryInfo[] ReadUserHistoryInfos(OZDataStream inputStream)
	{
		int length = ReadCount(inputStream);

		System.Collections.Generic.List<IUserHistoryInfo> userHisInfos = new System.Collections.Generic.List<IUserHistoryInfo>();

		for(int i = 0 ; i < length ; i++) { userHisInfos.Add(ReadUserHistoryInfo(inputStream)); }

		return userHisInfos.ToArray();
	}

	/// <summary>
	/// createDate is the only parsed field; the other four are copied as text.
	/// </summary>
	internal static IUserHistoryInfo ReadUserHistoryInfo(OZDataStream inputStream)
	{
		InfoDictionary dictionary = new InfoDictionary();

		OZDictionary.Read(dictionary, inputStream);
	
		OZUserHistoryInfo userhisInfo = new OZUserHistoryInfo();
	
		userhisInfo.CreateDate = Int64.Parse(dictionary["createDate"]);
		userhisInfo.TaskCategory = dictionary["taskCategory"];
		userhisInfo.TaskContent = dictionary["taskContent"];
		userhisInfo.IP = dictionary["ip"];
		userhisInfo.UserID = dictionary["userid"];
	
		return userhisInfo;
	}


	/// <summary>
	/// Count first, then each user record, the layout ReadUserInfos expects.
	/// </summary>
	internal static void Write(OZDataStream outputStream, IUserInfo[] userInfos)
	{
		int length = OZCollection.GetLength(userInfos);

		outputStream.WriteInt(length);

		for(int i = 0; i < length; i++) { Write(outputStream, userInfos[i]); }
	}

	/// <summary>
	/// Keys match ReadUserInfo one for one, including allowip.
	/// </summary>
	internal static void Write(OZDataStream outputStream, IUserInfo userInfo)
	{
		InfoDictionary dictionary = new InfoDictionary();

		dictionary["uID"] = userInfo.ID;
		dictionary["uName"] = userInfo.Name;
		dictionary["gID"] = userInfo.GroupID;
		dictionary["gName"] = userInfo.GroupName;
		dictionary["desc"] = userInfo.Description;
		dictionary["updateUserTime"] = userInfo.UpdateTime.ToString();
		dictionary["isLogin"] = userInfo.IsLoggedIn.ToString();
		dictionary["sessionID"] = userInfo.SessionID;
		dictionary["loginEnabled"] = userInfo.IsLoginEnabled.ToString();
		dictionary["loginIP"] = userInfo.LoginIP;
		dictionary["lastLoginTime"] = userInfo.LastLoginTime.ToString();
		dictionary["perm"] = ((int)(userInfo.Permission)).ToString();
		dictionary["allowip"] = userInfo.Allowip;

		OZDictionary.Write(dictionary, outputStream);
	}
	
	/// <summary>
	/// Count first, then each user-history record, the layout ReadUserHistoryInfos expects.
	/// </summary>
	internal static void Write(OZDataStream outputStream, IUserHistoryInfo[] userHistoryInfos)
	{
		int length = OZCollection.GetLength(userHistoryInfos);

		outputStream.WriteInt(length);

		for(int i = 0; i < length; i++) { Write(outputStream, userHistoryInfos[i]); }
	}

	/// <summary>
	/// userid is set first here, but ReadUserHistoryInfo looks each key up by name, so the order of
	/// these assignments does not matter to it.
	/// </summary>
	internal static void Write(OZDataStream outputStream, IUserHistoryInfo userHistoryInfos)
	{
		InfoDictionary dictionary = new InfoDictionary();

		dictionary["userid"] = userHistoryInfos.UserID;
		dictionary["createDate"] = userHistoryInfos.CreateDate.ToString();
		dictionary["taskCategory"] = userHistoryInfos.TaskCategory;
		dictionary["taskContent"] = userHistoryInfos.TaskContent;
		dictionary["ip"] = userHistoryInfos.IP;

		OZDictionary.Write(dictionary, outputStream);
	}

}
