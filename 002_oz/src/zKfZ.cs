/*
 * Loads the repository settings, picks and builds the repository adapter, and serves item reads,
 * file encryption and decryption, history lookups and distribution on top of that adapter.
 * initialize must run first, because it sets the adapter, the item root xoIQ, the distribute root
 * xsIQ and the extension allow-list that the other methods read. For the BUILTIN type it also
 * registers a vendor and a connection pool, and Release removes that pool again. The encrypt and
 * decrypt paths read each item through getItem, rebuild it around a file header and overwrite the
 * item's file in place. distributeItem copies item streams into folders under xsIQ after checking
 * that every target stays inside that root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using oz.util;
using oz.server;
using oz.framework.repositoryex;
using oz.framework.db;
using oz.framework.repositoryex.adapter;
using oz.framework.repositoryex.adapter.rdb;
using oz.framework.repositoryex.adapter.hybrid;
using oz.framework.repositoryex.adapter.local;
using oz.framework.repositoryex.info;
using oz.udr;

using System.Xml;
using oz.framework.errorcode;
using zRjZ = PropertiesConfigurationFile;
using zefZ = oz.framework.data.item.ItemFileHeader;
using z1bZ = oz.server.ODILoader;
using zskZ = IOUtil;
using OZRepositoryException = RepositoryException;
using zSfZ = IOZServerSessionFactory;
using ICSharpCode.SharpZipLib.GZip;

/// <summary>
/// Overrides initialize, save, Release and Name of its base configuration file class; the m_props
/// read in save belongs to that base.
/// </summary>
internal  class zKfZ:zRjZ
{
      /// <summary>
      /// Root folder of the repository item files, set in initialize from REPOSITORY_FILE_PATH.
      /// Encrypt and decrypt build the path of a non-RDB item as xoIQ + "/" + item ID.
      /// </summary>
      public string xoIQ = "";
      /// <summary>
      /// Credentials read from NETWORK_USER and NETWORK_PASSWORD, or empty when those keys are
      /// missing, and handed to zjkZ.UseConnction.
      /// </summary>
      private string networkUser = String.Empty;
      private string networkPassword = String.Empty;
      /// <summary>
      /// True only between adding the built-in pool in initialize and removing it in Release, so
      /// RemovePool runs at most once per pool.
      /// </summary>
      private bool builtinDBCreated = false;
      /// <summary>
      /// Read from REPOSITORY_ACCESS_BY_HTTP_GET at the end of initialize; stays false if
      /// initialize throws earlier.
      /// </summary>
      private bool allowAccessByHttpGet = false;
      /// <summary>
      /// Read from REPOSITORY_HTTP_GET_CHECK_SESSION at the end of initialize; defaults to false.
      /// </summary>
      private bool checkHttpSession = false;
      /// <summary>
      /// Null until initialize creates it; Release checks for null before closing the repository.
      /// </summary>
      private OZRepositoryAdapter adapter = null;
      /// <summary>
      /// Holds the result of the BUILTIN branch's UseConnction call, so the later call with xoIQ is
      /// skipped when that call succeeded.
      /// </summary>
      private bool isConnected = false;
      /// <summary>
      /// Case-insensitive set of extensions without the leading dot; only the keys matter, and
      /// every value is 0. Stays null unless REPOSITORY_ALLOWD_FILE_EXTENSIONS is present.
      /// </summary>
      private Dictionary<string, byte> allowedExtensionMap = null;
      private bool useAllowedExtensions = false;
      /// <summary>
      /// Distribute root, used as a plain string prefix for category and item IDs with no separator
      /// added. An empty value makes isInDistributePath use the filesystem root as its base.
      /// </summary>
      public string xsIQ = "";

      /**
       * initialize - Create repository
       */
      public zKfZ(): base(PathFinder.RepositoryConfigFileName, OZBareServerConfiguration.RepositoryEx, true)
      {
      }

      /**
       * Whether the http-get access is allowed or not
       */
      internal bool AllowAccessByHttpGet
      {
            get
            {
                  return allowAccessByHttpGet;
            }
      }

      /**
       * Whether checking the http session IDs or not
       */
      internal bool CheckHttpSession
      {
            get
            {
                  return checkHttpSession;
            }
      }

      /**
       * OZ repository adapter
       */
      internal OZRepositoryAdapter Adapter
      {
            // Null until initialize has created it; the item, category and history methods below
            // dereference it without a null check, so they need a successful initialize first.
            get
            {
                  return adapter;
            }
      }

      /**
       * The name of the resource
       */
      internal override string Name
      {
            get
            {
                  return "Repository";
            }
      }

      /**
       * initialize
       *
       * @param props
       * @throws Exception
       */
      protected internal override void initialize(OZProperties props, bool throwOnError)
      {
            string type;
            // A non-empty REPOSITORY_CLASS skips the type switch and is loaded as given, so no
            // built-in pool is made on that path.
            string repositoryClass = props["REPOSITORY_CLASS"];
            if(OZString.IsNullOrEmpty(repositoryClass))
            {
                  // Network settings are read here because the BUILTIN branch needs them before
                  // the try block reads them again.
                  type = props["REPOSITORY_TYPE"];
                  if(props.ContainsKey("NETWORK_USER"))
                        networkUser = props["NETWORK_USER"];
                  else
                        networkUser = string.Empty;
                  if(props.ContainsKey("NETWORK_PASSWORD"))
                        networkPassword = props["NETWORK_PASSWORD"];
                  else
                        networkPassword = string.Empty;
                  // Type names match ignoring case: NONE gives the local adapter, BUILTIN and RDB
                  // give the RDB adapter, and HYBRID gives the hybrid adapter. USER leaves
                  // repositoryClass as it is, and any other value is logged and thrown.
                  if(OZString.EqualsIgnoreCase("NONE",type))
                  {
                        repositoryClass = typeof(OZLocalRepositoryAdapter).FullName;
                  }
                  else if(OZString.EqualsIgnoreCase("BUILTIN",type))
                  {
                        // BUILTIN uses the RDB adapter against an embedded database: a vendor and
                        // a pool are registered here and reached through the alias that is written
                        // into props below.
                        repositoryClass = typeof(OZRDBRepositoryAdapter).FullName;
                        string local_repository_location;
                        if(props.ContainsKey("REPOSITORY_FILE_PATH"))
                              local_repository_location = props["REPOSITORY_FILE_PATH"];
                        else
                              local_repository_location = "%OZ_HOME%/repository_files/";
                        // A path that starts with a backslash, such as a network share, is kept as
                        // written; any other path has the OZ_HOME placeholder replaced through
                        // PathFinder.
                        if(!local_repository_location.StartsWith("\\"))
                              local_repository_location = PathFinder.ReplaceOZHOME(local_repository_location);
                        // The database lives in db_file under the repository folder, and that full
                        // path becomes the pool's dsn item below.
                        local_repository_location = OZString.MakeFilePath(local_repository_location, "db_file");
                        // The boolean result is kept in isConnected so the shared block below does
                        // not connect a second time.
                        isConnected = zjkZ.UseConnction(local_repository_location, networkUser, networkPassword);

                        //make builtin database vendor info
                        VendorInfo builtinDBVendor = new VendorInfo();
                        // The same literal is set as builtinDBPool.Vendor below, leading line
                        // break characters included; keep the two strings identical.
                        builtinDBVendor.Name = "\r\nozhsql";
                        // The pool fills dsn and user below. password is not in Items, and the
                        // pool sets no password.
                        builtinDBVendor.UrlFormat = "Initial Catalog={dsn};User Id={user};Pwd={password}";
                        builtinDBVendor.Items.Add("dsn");
                        builtinDBVendor.Items.Add("user");
                        builtinDBVendor.Driver = "com.jaltalin.hsql.HsqlConnection"; // embedded HSQL driver: not part of this build
                        builtinDBVendor.DateExpression = "'@YYYY-@MM-@DD @hh:@mm:@ss'";
                        builtinDBVendor.HandlerFullName = typeof(com.jaltalin.db.HsqlHandler).FullName;
                        builtinDBVendor.InitializeKeyFormat();
                        // Maps the DATE field type to TIMESTAMP for this vendor.
                        builtinDBVendor.AddFieldType("DATE", "TIMESTAMP");
                        // The vendor is registered before the pool that names it is added.
                        zWjZ.VendorManager.AddVendorInfo(builtinDBVendor);

                        //make pool
                        ConnectionPoolInfo builtinDBPool = new ConnectionPoolInfo();
                        // The chained assignment sets the pool alias and also writes it into
                        // props, so adapter.Setup receives REPOSITORY_DB_ALIAS pointing at this
                        // pool. save skips exactly this alias and value pair.
                        props["REPOSITORY_DB_ALIAS"] = builtinDBPool.Alias = "@builtin_hssql";
                        builtinDBPool.IsBuiltinDB = true;
                        builtinDBPool.Vendor = "\r\nozhsql";
                        builtinDBPool.DoConnectionCheck = false;
                        builtinDBPool.Items["dsn"] = local_repository_location;
                        builtinDBPool.Items["user"] = "sa";
                        // The pool starts with 20 connections and is capped at 1000.
                        builtinDBPool.InitialConnections = 20;
                        builtinDBPool.MaxConnections = 1000;

                        // On failure the error is logged and rethrown as a repository exception
                        // carrying the inner message; builtinDBCreated stays false, so Release
                        // won't try to remove the pool.
                        try
                        {
                              zWjZ.ConnectionManager.AddPool(builtinDBPool);
                        }
                        catch(Exception e)
                        {
                              xEnQ.Error("Fail to make builtin database connection. ", e);
                              throw new OZRepositoryException("Fail to make builtin database connection. " + e.Message);
                        }

                        // Set only after AddPool has returned without throwing.
                        builtinDBCreated = true;


                  }
                  else if(OZString.EqualsIgnoreCase("RDB",type))
                  {
                        repositoryClass = typeof(OZRDBRepositoryAdapter).FullName;
                  }
                  else if(OZString.EqualsIgnoreCase("HYBRID",type))
                  {
                        repositoryClass = typeof(OZHYBRIDRepositoryAdapter).FullName;
                  }
                  else if(OZString.EqualsIgnoreCase("USER",type))
                  { //User defined..
                  }
                  else
                  {
                        string msg = "Unknown repository type; " + type;
                        xEnQ.Error(msg);
                        throw new OZRepositoryException(msg);
                  }
            }
            // Any failure in this block is logged and rethrown with throw;, so the original
            // exception and its stack reach the caller.
            try
            {
                  // The type is loaded by its full name and must implement IRepository, otherwise
                  // a repository exception is thrown.
                  object instance = zWjZ.AssemblyManager.Load(repositoryClass);
                  if(!(instance is IRepository))
                        throw new OZRepositoryException("Repository class must implement IRepository interface. ");


                  // Read again because a non-empty REPOSITORY_CLASS skipped the block above.
                  if(props.ContainsKey("NETWORK_USER"))
                        networkUser = props["NETWORK_USER"];
                  else
                        networkUser = string.Empty;
                  if(props.ContainsKey("NETWORK_PASSWORD"))
                        networkPassword = props["NETWORK_PASSWORD"];
                  else
                        networkPassword = string.Empty;
                  // Defaults to the repository_files folder under OZ_HOME; the same backslash rule
                  // as above decides whether the placeholder is replaced.
                  if(props.ContainsKey("REPOSITORY_FILE_PATH"))
                        xoIQ = props["REPOSITORY_FILE_PATH"];
                  else
                        xoIQ = "%OZ_HOME%/repository_files/";
                  if(!xoIQ.StartsWith("\\"))
                        xoIQ = PathFinder.ReplaceOZHOME(xoIQ);



                  // Parsed with a default of false, then removed and written back as exactly
                  // "true" or "false", so Setup and save see a normalized value; a missing key
                  // becomes "false".
                  bool removeTempDirectory = OZString.ParseBool(props["DELETE_TEMP_DIRECTORY"], false);
                  if(props.ContainsKey("DELETE_TEMP_DIRECTORY"))
                        props.Remove("DELETE_TEMP_DIRECTORY");
                  if(removeTempDirectory)
                        props["DELETE_TEMP_DIRECTORY"] = "true";
                  else
                        props["DELETE_TEMP_DIRECTORY"] = "false";

                  // Runs when the BUILTIN branch did not run or its call returned false. This call
                  // gets the folder xoIQ, not the db_file path, and its result is not stored.
                  if(!isConnected)
                        zjkZ.UseConnction(xoIQ, networkUser, networkPassword);

                  // Defaults to true when the key is missing or unparsable, and is normalized to
                  // "true" or "false" like the flag above.
                  bool isAccessPermissions = OZString.ParseBool(props["REPOSITORY_ITEM_CATEGORY_ACCESS_PERMISSIONS"], true);
                  if(isAccessPermissions)
                        props["REPOSITORY_ITEM_CATEGORY_ACCESS_PERMISSIONS"] = "true";
                  else
                        props["REPOSITORY_ITEM_CATEGORY_ACCESS_PERMISSIONS"] = "false";

                  // A missing key becomes an empty string, which later makes distribution use the
                  // filesystem root as its base.
                  if(props["REPOSITORY_DISTRIBUTE_PATH"] == null)
                  {
                        props["REPOSITORY_DISTRIBUTE_PATH"] = "";
                  }
                  else
                  {
                        string distPath = props["REPOSITORY_DISTRIBUTE_PATH"];
                        // A path that does not exist is probed by creating and then deleting the
                        // folder; if either step throws, the path is replaced by an empty string.
                        // Only the last folder is deleted, so any parent folders that
                        // CreateDirectory made stay behind.
                        if(!Directory.Exists(distPath))
                        {
                              try
                              {
                                    Directory.CreateDirectory(distPath);
                                    Directory.Delete(distPath);
                              }
                              catch(Exception )
                              {
                                    distPath = "";
                              }
                        }
                        props["REPOSITORY_DISTRIBUTE_PATH"] = distPath;
                  }
                  // Copied only after the probe above, so xsIQ is either a usable path or empty.
                  xsIQ = props["REPOSITORY_DISTRIBUTE_PATH"];

                  // Setup receives props after all the normalizing above, including the built-in
                  // alias and the rewritten flags.
                  adapter = new OZRepositoryAdapter((IRepository)instance);
                  adapter.Setup(props);

                  // The temp folder is emptied only when DELETE_TEMP_DIRECTORY is true and the
                  // adapter's TempDirectory exists after Setup. Every error is swallowed, so
                  // cleanup never stops initialization.
                  if((removeTempDirectory) && Directory.Exists(adapter.TempDirectory))
                  {
                        try
                        {
                              if(Directory.Exists(adapter.TempDirectory))
                              {
                                    DirectoryInfo dir = new DirectoryInfo(adapter.TempDirectory);
                                    // DirectoryInfo.Delete() without arguments removes only empty
                                    // folders; a non-empty one throws and is skipped by the empty
                                    // catch.
                                    DirectoryInfo[] lst = dir.GetDirectories();
                                    for(int i=0;i<lst.Length;i++)
                                    {
                                          try
                                          {
                                                lst[i].Delete();
                                          }
                                          catch(Exception)
                                          {
                                          }
                                    }
                                    // Only files directly in the temp folder are deleted, each on
                                    // its own, so one locked file does not stop the rest.
                                    FileInfo[] flst = dir.GetFiles();
                                    for(int i=0;i<flst.Length;i++)
                                    {
                                          try
                                          {
                                                flst[i].Delete();
                                          }
                                          catch(Exception)
                                          {

                                          }
                                    }
                              }
                        }
                        catch(Exception)
                        {
                        }
                  }

                  // The repository is opened last, after setup and temp cleanup are done.
                  adapter.Repository.Open();
            }
            catch(Exception e)
            {
                  xEnQ.Error("Failed to initialize repository. ", e);
                  throw;
            }

            // Reached only when the try block succeeded; both HTTP flags default to false.
            allowAccessByHttpGet = OZString.ParseBool(props["REPOSITORY_ACCESS_BY_HTTP_GET"], false);
            checkHttpSession = OZString.ParseBool(props["REPOSITORY_HTTP_GET_CHECK_SESSION"], false);

            // The key is spelled ALLOWD. Its presence, even with an empty value, turns the
            // allow-list on.
            string allowedExtensions = props.ContainsKey("REPOSITORY_ALLOWD_FILE_EXTENSIONS") ?
                  props["REPOSITORY_ALLOWD_FILE_EXTENSIONS"] : null;
            if(allowedExtensions != null)
            {
                  useAllowedExtensions = true;
                  // Example: "pdf, PNG ,pdf,," gives pdf and png; the duplicate and the empty
                  // parts are dropped, and odi, ozr and ozd are then always added. An empty value
                  // leaves only those three.
                  string[] items = allowedExtensions.Split(',');
                  allowedExtensionMap = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase);
                  for(int i = 0; i < items.Length; i++)
                  {
                        // Entries are trimmed and lowercased; a leading dot is kept, so ".png"
                        // never matches, because GetFileExtension returns extensions without the
                        // dot.
                        string ext = items[i].Trim().ToLowerInvariant();
                        if(ext.Length > 0 && !allowedExtensionMap.ContainsKey(ext))
                        {
                              allowedExtensionMap.Add(ext, 0);
                        }
                  }

                  // The indexer is used here so that listing these extensions in the property does
                  // not throw a duplicate-key error.
                  allowedExtensionMap["odi"] = 0;
                  allowedExtensionMap["ozr"] = 0;
                  allowedExtensionMap["ozd"] = 0;
            }
            else
            {
                  useAllowedExtensions = false;
            }
      }

      /**
       * Release with session object
       *
       * @param session
       */
      internal void Release(object session)
      {
            // The session is destroyed only when it is non-null and the repository implements
            // zSfZ; the full Release runs in every case.
            if(session != null)
            {
                  if(adapter.Repository is zSfZ)
                  {
                        ((zSfZ)adapter.Repository).DestroySession(ref session, false);
                  }
            }
            Release();
      }

      /**
       * Release
       *
       */
      internal override void Release()
      {
            // The repository is closed before the built-in pool is removed. A failed removal is
            // only logged, and the flag is cleared first, so removal is not tried again.
            if(adapter != null)
                  adapter.Repository.Close();

            try
            {
                  if(builtinDBCreated)
                  {
                        builtinDBCreated = false;
                        if(xEnQ.IsDebugEnabled)
                              xEnQ.Debug("Removing built-in repository database connections. ");
                        zWjZ.ConnectionManager.RemovePool("@builtin_hssql");
                  }
            }
            catch(Exception e)
            {
                  xEnQ.Error("Failed to release builtin db connection.", e);
            }

      }

      /**
       * Get repository item
       *
       * @param session    session object
       * @param itemID   item ID
       * @return     input stream of item
       */
      internal System.IO.Stream getItem(object session, string itemID)
      {
            // Single-element arrays act as out parameters for the batch GetItems call, which fills
            // slot 0 with the error code and message for this one ID.
            OZErrorCode[] errcode = new OZErrorCode[1];
            string[] errmsg = new string[1];
            System.IO.Stream[] result = Adapter.Item.GetItems(session, new string[]{itemID}, errcode, errmsg);
            // A null stream in slot 0 is how the adapter reports failure; the error code is kept
            // in the thrown exception.
            if(result[0] == null)
            {
                  string errormsg = "Failed to get item : [" + itemID + "] " + errmsg[0];
                  string loggingMsg;
                  // The message may contain a "$oz$" marker: only the text after it is logged,
                  // while the exception keeps the full message. Example: "A$oz$B" logs "Failed to
                  // get item : [id] B". A marker at index 0 counts as absent, so the whole message
                  // is logged.
                  int endidx = errmsg[0].IndexOf("$oz$");
                  if(endidx > 0) 
                  {
                        loggingMsg = errmsg[0].Substring(0, endidx);
                        xEnQ.Error("Failed to get item : [" + itemID + "] " + errmsg[0].Substring(endidx + 4));
                  }
                  else
                  {
                        loggingMsg = errmsg[0];
                        xEnQ.Error(loggingMsg);
                  }
                  throw new OZRepositoryException(errcode[0], errormsg);
            } 

            return result[0];
      }

      /**
       * Save the properties
       *
       * @param out
       * @throws IOException
       */
      protected internal override void save(System.IO.Stream out_renamed)
      {
            // The writer is flushed but never disposed, so the caller's stream stays open after
            // save returns.
            StreamWriter writer = new StreamWriter(out_renamed, Encoding.UTF8);

            writer.WriteLine("###");
            writer.WriteLine("###    Repository Properties");
            // hh is the 12-hour clock with no AM/PM marker, so 14:05 prints as 02.05.
            writer.WriteLine("###    Last Modified : " + DateTime.Now.ToString("yyyy.MM.dd.hh.mm.ss"));
            writer.WriteLine("###");
            writer.WriteLine();

            foreach(StringDictionaryEntry entry in m_props)
            {
                  // Only the alias injected for the built-in database is skipped; initialize
                  // writes it again on the next BUILTIN load. Any other REPOSITORY_DB_ALIAS value
                  // is saved.
                  if(entry.Key == "REPOSITORY_DB_ALIAS" && entry.Value == "@builtin_hssql") continue;
                  // The extension list is written only when its value is non-null; every other key
                  // is always written, and a null value gives "key=".
                  if(String.Equals(entry.Key, "REPOSITORY_ALLOWD_FILE_EXTENSIONS"))
                  {
                        if(entry.Value != null)
                              writer.WriteLine(entry.Key + '=' + entry.Value);
                  }
                  else
                  {
                        writer.WriteLine(entry.Key + '=' + entry.Value);
                  }
            }
            writer.WriteLine();
            writer.WriteLine("###    End.");
            writer.Flush();
            xEnQ.Info("Finished to save repository property");
      }

      /// <summary>
      /// resource 정보를 설정 한다.
      /// </summary>
      private byte[] resourceModify(System.Xml.XmlDocument doc, OZUDRResult result, zefZ fHeader)
      {
            // Rebuilds the first OZRESOURCES element from the UDR result and returns the document
            // as bytes, with the file header in front when one is given.
            OZUDRInfo udrInfo = result.UDRInfo;
            // The languages are joined with the fixed separator token and stored in the LANG
            // attribute; the cast assumes an OZRESOURCES element exists.
            string langVal = OZTokenizer.join("#%$oz*&^", udrInfo.Language);
            XmlNode resource = doc.GetElementsByTagName("OZRESOURCES").Item(0);
            ((XmlElement)resource).SetAttribute("LANG", langVal);

            XmlNode childnode = null;
            // Removes every child, whitespace text nodes included, so the list is rebuilt from
            // nothing.
            while(true)
            {
                  childnode = resource.FirstChild;
                  if(childnode == null)
                  {
                        break;
                  }
                  resource.RemoveChild(childnode);
            }

            oz.udr.Resource[] res = udrInfo.Resource;
            int size = 0;
            if(res != null)
            {
                  size = res.Length;
            }

            // Indentation text nodes go before each entry, and a shorter one goes after the last
            // entry so the closing tag lines up; with no resources only the leading node is added.
            resource.AppendChild(doc.CreateTextNode("\n\t\t\t"));

            for(int val = 0; val < size; val++)
            {
                  XmlElement rsc = doc.CreateElement("OZRESOURCE");
                  rsc.SetAttribute("FIELDNAME", res[val].Name);

                  // Values are joined with the same separator, then newlines and tabs are replaced
                  // by tokens so they survive in an attribute. Example: "a\nb" becomes
                  // "a~OZ#CRLFb".
                  String text = OZString.Replace(OZTokenizer.join("#%$oz*&^", res[val].Value), "\n", "~OZ#CRLF");
                  text = OZString.Replace(text, "\t", "~OZ#TAB");
                  rsc.SetAttribute("VALUE", text);

                  rsc.SetAttribute("DESCRIPTION", res[val].Desc);
                  resource.AppendChild(rsc);
                  if(val != (size - 1))
                  {
                        resource.AppendChild(doc.CreateTextNode("\n\t\t\t"));
                  }
                  else
                  {
                        resource.AppendChild(doc.CreateTextNode("\n\t\t"));
                  }
            }

            MemoryStream ms = new MemoryStream();
            // UTF8Encoding(false, false) writes no byte order mark and does not throw on invalid
            // characters.
            XmlTextWriter xtwriter = new XmlTextWriter(ms, new System.Text.UTF8Encoding(false, false));

            // The header goes into the same MemoryStream before Save, so its bytes come before the
            // XML.
            if(fHeader != null)
            {
                  fHeader.WriteHeader(ms);
            }

            doc.Save(xtwriter);
            ms.Flush();
            // ToArray returns the whole buffer whatever Position is.
            ms.Position = 0;

            return ms.ToArray();
      }

      /// <summary>
      /// 확장자가 ozf, oza, ozc, ozs, ozr인지 체크한다.  
      /// </summary>
      private bool isCryptExt(string strExt)
      {
            // A case-insensitive match on five extensions; odi, res and ozd are not in this set.
            if(OZString.EqualsIgnoreCase(strExt, "ozf") || OZString.EqualsIgnoreCase(strExt, "oza")
                  || OZString.EqualsIgnoreCase(strExt, "ozc") || OZString.EqualsIgnoreCase(strExt, "ozs") 
                  || OZString.EqualsIgnoreCase(strExt, "ozr"))
            {
                  return true;
            }
            else
            {
                  return false;
            }
      }

      /// <summary>
      /// Item을 암호화 한다.
      /// </summary>
      internal OZAttributeList EncryptFile(object session, String[] itemIDs)
      {
            // The result maps every item ID that was left unencrypted, either skipped or failed,
            // to itself; items that were encrypted do not appear in it.
            OZAttributeList ozattr = new OZAttributeList();

            String fileType = String.Empty;

            for(int i=0, n=itemIDs.Length; i<n; i++)
            {
                  // The type is taken from the last three characters of the ID, so "a/b.OZR" gives
                  // "OZR"; an ID shorter than three characters throws.
                  fileType = itemIDs[i].Substring(itemIDs[i].Length - 3);

                  // 대상 확장자인지 체크
                  if(isCryptExt(fileType))
                  {
                        EncryptFile(session, itemIDs[i], fileType, ozattr);
                  }
                  else
                        ozattr[itemIDs[i]]=itemIDs[i];
            }

            return ozattr;
      }

      /// <summary>
      /// Mirrors the ID-list encryption: it returns the IDs that were skipped or failed to decrypt.
      /// </summary>
      internal OZAttributeList DecryptFile(object session, String[] itemIDs)
      {
            OZAttributeList ozattr = new OZAttributeList();

            String fileType = String.Empty;

            for(int i=0, n=itemIDs.Length; i<n; i++)
            {
                  fileType = itemIDs[i].Substring(itemIDs[i].Length - 3);

                  // 대상 확장자인지 체크
                  if(isCryptExt(fileType))
                  {
                        DecryptFile(session, itemIDs[i], fileType, ozattr);
                  }
                  else
                        ozattr[itemIDs[i]] = itemIDs[i];
            }

            return ozattr;
      }

      /// <summary>
      /// Category에 속한 파일을 암호화 한다.
      /// </summary>
      internal OZAttributeList EncryptFile(object session, String categoryID, bool isRecursive)
      {
            OZAttributeList ozattr = new OZAttributeList();
            // Items directly in the category are handled first; the recursive pass then covers the
            // other categories that GetCategoryInfos returns.
            IItemInfo[] itemInfos = Adapter.Category.GetItemInfos(session, categoryID);

            String fileType = String.Empty;

            for(int i=0, n=itemInfos.Length; i<n; i++)
            {
                  fileType = itemInfos[i].ID.Substring(itemInfos[i].ID.Length - 3);

                  //대상 확장자인지 체크
                  if(isCryptExt(fileType))
                  {
                        EncryptFile(session, itemInfos[i].ID, fileType, ozattr);
                  }
                  else
                        ozattr[itemInfos[i].ID] = itemInfos[i].ID;
            }

            if(isRecursive)
            {
                  ICategoryInfo[] categoryInfo = Adapter.Category.GetCategoryInfos(session, categoryID, true);
                  for(int categoryIdx=0; categoryIdx<categoryInfo.Length; categoryIdx++)
                  {
                        // Any entry whose ID equals categoryID, ignoring case, is skipped so its
                        // items are not handled twice.
                        if(!OZString.EqualsIgnoreCase(categoryID, categoryInfo[categoryIdx].ID))
                        {
                              itemInfos = Adapter.Category.GetItemInfos(session, categoryInfo[categoryIdx].ID);
                              for(int i=0, n=itemInfos.Length; i<n; i++)
                              {
                                    fileType = itemInfos[i].ID.Substring(itemInfos[i].ID.Length - 3);

                                    // 대상 확장자인지 체크
                                    if(isCryptExt(fileType))
                                    {
                                          EncryptFile(session, itemInfos[i].ID, fileType, ozattr);
                                    }
                                    else
                                          ozattr[itemInfos[i].ID] = itemInfos[i].ID;
                              }
                        }

                  }
            }

            return ozattr;
      }

      /// <summary>
      /// Mirrors the category encryption above, calling the per-item DecryptFile.
      /// </summary>
      internal OZAttributeList DecryptFile(object session, String categoryID, bool isRecursive)
      {
            OZAttributeList ozattr = new OZAttributeList();
            IItemInfo[] itemInfos = Adapter.Category.GetItemInfos(session, categoryID);

            String fileType = String.Empty;

            for(int i=0, n=itemInfos.Length; i<n; i++)
            {
                  fileType = itemInfos[i].ID.Substring(itemInfos[i].ID.Length - 3);

                  // 대상 확장자인지 체크
                  if(isCryptExt(fileType))
                  {
                        DecryptFile(session, itemInfos[i].ID, fileType, ozattr);
                  }
                  else
                        ozattr[itemInfos[i].ID] = itemInfos[i].ID;
            }

            if(isRecursive)
            {
                  ICategoryInfo[] categoryInfo = Adapter.Category.GetCategoryInfos(session, categoryID, true);

                  for(int categoryIdx=0; categoryIdx<categoryInfo.Length; categoryIdx++)
                  {
                        if(!OZString.EqualsIgnoreCase(categoryID, categoryInfo[categoryIdx].ID))
                        {
                              itemInfos = Adapter.Category.GetItemInfos(session, categoryInfo[categoryIdx].ID);
                              for(int i=0, n=itemInfos.Length; i<n; i++)
                              {
                                    fileType = itemInfos[i].ID.Substring(itemInfos[i].ID.Length - 3);

                                    // 대상 확장자인지 체크
                                    if(isCryptExt(fileType))
                                    {
                                          DecryptFile(session, itemInfos[i].ID, fileType, ozattr);
                                    }
                                    else
                                          ozattr[itemInfos[i].ID] = itemInfos[i].ID;
                              }
                        }

                  }
            }
            return ozattr;
      }

      /// <summary>
      /// Rewrites one item in place at its file path. Every exception is logged and the item ID is
      /// added to ozattr, so callers see failures only through that list.
      /// </summary>
      private void EncryptFile(object session, String itemName, String fileType, OZAttributeList ozattr)
      {
            try
            {
                  // getItem throws when the item cannot be read; the catch below turns that into a
                  // list entry.
                  System.IO.Stream tempObjFile = getItem(session, itemName);

                  // 파일의 타입을 변환한다. 
                  if(OZString.EqualsIgnoreCase(fileType, "ozr"))
                  {
                        fileType = fileType.ToUpper();
                  }
                  else
                  {
                        fileType = fileType.ToLower();
                  }

                  // 기존에 암호화 되어 있다면 헤더 정보를 읽어서 헤더정보를 입력한다.
                  zefZ fheader = new zefZ(fileType.ToUpper());
                  // Passed by ref, so afterwards the variable holds the stream that FetchHeader
                  // leaves, and every read below uses that stream.
                  fheader.FetchHeader(ref tempObjFile, true);
                  IItemInfo itemInfo = Adapter.Item.GetItemInfo(session, itemName);
                  string itemPath = null;
                  // For the RDB adapter the file path comes from the adapter; otherwise it is xoIQ
                  // joined with the item ID.
                  if(Adapter.Item is OZRDBRepositoryItem)
                  {
                        itemPath = ((OZRDBRepositoryItem)Adapter.Item).GetItemPath(session, itemName);
                  }
                  else
                  {
                        itemPath = xoIQ + "/" + itemInfo.ID;
                  }

                  // An exact, case-sensitive match on "ozR". The payload holds a 4-byte object
                  // size, a 4-byte resource size, the resource bytes, and then either an odi block
                  // plus trailing bytes or a single block.
                  if("ozR".Equals(fheader.Header))
                  {
                        // ozr파일일 경우
                        MemoryStream buffOS = new MemoryStream();
                        zskZ.Transfer(tempObjFile, buffOS);
                        Byte[] buffBytes = buffOS.ToArray();
                        buffOS.Close();
                        tempObjFile.Close();

                        int idx = 0;
                        // Both sizes are read as big-endian ints; for example, bytes 00 00 01 00
                        // give 256.
                        int objStrmSize = ((buffBytes[idx] & 0xFF) << 24) | ((buffBytes[idx + 1] & 0xFF) << 16) | ((buffBytes[idx + 2] & 0xFF) << 8) | ((buffBytes[idx + 3] & 0xFF));
                        int resStrmSize = ((buffBytes[idx + 4] & 0xFF) << 24) | ((buffBytes[idx + 5] & 0xFF) << 16) | ((buffBytes[idx + 6] & 0xFF) << 8) | ((buffBytes[idx + 7] & 0xFF));

                        idx += 8;
                        // Only the resource size is checked against the bytes that remain; a
                        // too-large value throws, and the item is reported as failed.
                        if(resStrmSize > (buffBytes.Length - idx))
                        {
                              throw new oz.framework.cp.OZCPException("Error occurred during fetching file header; ozr " + "");
                        }
                        Byte[] resStrmBytes = new byte[resStrmSize];

                        Array.Copy(buffBytes, idx, resStrmBytes, 0, resStrmSize);

                        //resStrm data load
                        buffOS = new MemoryStream();
                        // Each part is encrypted on its own with its own type; when a part is not
                        // encrypted, its original bytes are kept unchanged.
                        bool isResStrmFlag = EncryptFile(new MemoryStream(resStrmBytes), buffOS, "ozr");
                        Byte[] resStrmBytesAfterEnc;
                        if(isResStrmFlag)
                              resStrmBytesAfterEnc = buffOS.ToArray();
                        else
                              resStrmBytesAfterEnc = resStrmBytes;

                        buffOS.Close();

                        Byte[] objStrmBytesAfterEnc = null;
                        Byte[] odiBytesAfterEnc = null;

                        bool isObjStrmFlag = true;
                        bool isOdiFlag = true;

                        idx += resStrmSize;

                        // Above 2000, the remainder is read as a size-prefixed odi block followed
                        // by trailing bytes; at 2000 or less, the whole remainder is treated as
                        // one block.
                        if(objStrmSize > 2000)
                        {
                              // OdiStrm 확인
                              int odiStrmSize = ((buffBytes[idx] & 0xFF) << 24) | ((buffBytes[idx + 1] & 0xFF) << 16) | ((buffBytes[idx + 2] & 0xFF) << 8) | ((buffBytes[idx + 3] & 0xFF));
                              idx += 4;
                              // With a size of 0 the flag stays true and the bytes stay null, so a
                              // 0 length is written back below.
                              if(odiStrmSize > 0)
                              {
                                    Byte[] odiStrmBytes = new byte[odiStrmSize];

                                    Array.Copy(buffBytes, idx, odiStrmBytes, 0, odiStrmSize);

                                    //odiStrm data load
                                    buffOS = new MemoryStream();
                                    isObjStrmFlag = EncryptFile(new MemoryStream(odiStrmBytes), buffOS, "odi");
                                    if(isObjStrmFlag)
                                          objStrmBytesAfterEnc = buffOS.ToArray();
                                    else
                                          objStrmBytesAfterEnc = odiStrmBytes;

                                    buffOS.Close();
                                    idx += odiStrmSize;
                              }

                              // .res 파일
                              if(buffBytes.Length > idx)
                              {
                                    int resSize = buffBytes.Length - idx;
                                    Byte[] resBytes = new byte[resSize];
                                    Array.Copy(buffBytes, idx, resBytes, 0, resSize);
                                    buffOS = new MemoryStream();
                                    isOdiFlag = EncryptFile(new MemoryStream(resBytes), buffOS, "res");
                                    if(isOdiFlag)
                                          odiBytesAfterEnc = buffOS.ToArray();
                                    else
                                          odiBytesAfterEnc = resBytes;

                                    buffOS.Close();
                              }
                        }
                        else
                        {
                              int objStrmSize2 = buffBytes.Length - idx;
                              Byte[] buffStrmBytes = new byte[objStrmSize2];
                              Array.Copy(buffBytes, idx, buffStrmBytes, 0, objStrmSize2);
                              buffOS = new MemoryStream();
                              isObjStrmFlag = EncryptFile(new MemoryStream(buffStrmBytes), buffOS, "odi");
                              if(isObjStrmFlag)
                                    objStrmBytesAfterEnc = buffOS.ToArray();
                              else
                                    objStrmBytesAfterEnc = buffStrmBytes;

                              buffOS.Close();
                        }

                        // objStrm, resStrm 모두 암호화 안되어 있다면 암호화 대상에서 제거한다.
                        if((!isResStrmFlag) && (!isObjStrmFlag) && (!isOdiFlag))
                        {
                              ozattr[itemName] = itemName;
                              return;
                        }
                        else
                        {
                              // 파일을 만든다.
                              buffOS.Close();
                              // The item file is overwritten with the header, the original object
                              // size, the new resource length and bytes, and then the remaining
                              // parts in the same order they were read.
                              using(System.IO.Stream dstStream = oz.util.OZFile.CreateFile(OZString.MakeFilePath(itemPath)))
                              {
                                    oz.framework.cp.io.OZDataStream dstObjit = new oz.framework.cp.io.OZDataStream(dstStream);
                                    fheader.WriteHeader(dstObjit);
                                    dstObjit.WriteInt(objStrmSize);

                                    // objStream을 출력한다.
                                    dstObjit.WriteInt(resStrmBytesAfterEnc.Length);
                                    dstObjit.Write(resStrmBytesAfterEnc);
                                    if(objStrmSize > 2000)
                                    {
                                          if(objStrmBytesAfterEnc != null)
                                          {
                                                // The odi block gets its new length so that a reader
                                                // can find the trailing bytes after it.
                                                dstObjit.WriteInt(objStrmBytesAfterEnc.Length);
                                                dstObjit.Write(objStrmBytesAfterEnc);
                                          }
                                          else
                                                dstObjit.WriteInt(0);

                                          if(odiBytesAfterEnc != null)
                                                dstObjit.Write(odiBytesAfterEnc);
                                    }
                                    else
                                    {
                                          dstObjit.Write(objStrmBytesAfterEnc);
                                    }
                                    dstObjit.Flush();
                                    dstObjit.Close();
                              }
                        }
                  }
                  else
                  {
                        // ozr 파일이 아니라면
                        MemoryStream outOS = new MemoryStream();

                        // Other types are encrypted whole; on false nothing is written and the
                        // item is listed in ozattr.
                        if(!EncryptFile(tempObjFile, outOS, fileType))
                        {
                              ozattr[itemName] = itemName;
                              return;
                        }
                        else
                        {
                              // 파일을 만든다.
                              using(System.IO.Stream dstStream = oz.util.OZFile.CreateFile(OZString.MakeFilePath(itemPath)))
                              {
                                    // The inner EncryptFile leaves outOS at Position 0, so
                                    // Transfer copies it from the start.
                                    zskZ.Transfer(outOS, dstStream);
                              }
                        }

                        outOS.Close();
                  }
            }
            catch(Exception e)
            {
                  xEnQ.Error("Item Encrypt error : " + e.Message, e);
                  ozattr[itemName] = itemName;
            }
      }

      /// <summary>
      /// Writes a fresh header and then the input, gzip-compressed and then passed through
      /// PC1Stream. It returns false without writing when the description starts with '@', when no
      /// key is found, or when any step throws.
      /// </summary>
      private bool EncryptFile(System.IO.Stream input, System.IO.Stream output, String fileType)
      {
            try
            {
                  if(OZString.EqualsIgnoreCase(fileType, "ozr"))
                  {
                        fileType = fileType.ToUpper();
                  }
                  else
                  {
                        fileType = fileType.ToLower();
                  }

                  zefZ fHeader = new zefZ(fileType);

                  // Descriptions that start with '@' and are longer than one character are not
                  // encrypted.
                  if(fHeader.Description!=null && fHeader.Description.Length>1 && fHeader.Description[0]=='@')
                        return false;
                  // The key is a hex string; getBytesFromHexaString turns it into the cipher key
                  // bytes.
                  string tempKey = fHeader.getUserPassKey(11);
                  if(tempKey == null)
                  {
                        xEnQ.Warn("Encrypt the license file could not be found.");
                        return false;
                  }

                  MemoryStream outOS = new MemoryStream();

                  // 파일의 원본을 변환 시키기 전에 해당 파일의 내용을 변환 시킨다.
                  fHeader.DescriptionText = fHeader.GetDescription(tempKey);

                  // 버전정보가 0이면 3버전으로
                  if(fHeader.Xunq()[0] == 0x00 && fHeader.Xunq()[1] == 0x00 &&
                        fHeader.Xunq()[2] == 0x00 && fHeader.Xunq()[3] == 0x00)
                  {
                        fHeader.SetVersion(3, 0, 0, 0);
                  }

                  fHeader.WriteHeader(outOS);

                  // 원본 파일 읽기
                  MemoryStream tempOS = new MemoryStream();
                  // The input is read in full and closed here, so the caller's stream cannot be
                  // used afterwards.
                  zskZ.Transfer(input, tempOS);
                  input.Close();

                  Byte[] Data = tempOS.ToArray();

                  MemoryStream zout = new MemoryStream();
                  // Finish writes the gzip trailer. ToArray on a MemoryStream still works after it
                  // has been closed.
                  GZipOutputStream imi = new GZipOutputStream(zout);
                  imi.Write(Data, 0, Data.Length);
                  imi.Finish();
                  imi.Close();

                  Data = zout.ToArray();

                  MemoryStream encryOS = new MemoryStream();
                  // The compressed bytes are written through PC1Stream into encryOS and flushed
                  // before encryOS is read.
                  oz.framework.cp.io.PC1Stream fo = new oz.framework.cp.io.PC1Stream(encryOS, getBytesFromHexaString(tempKey));
                  fo.Write(Data, 0, Data.Length);
                  fo.Flush();

                  // Both buffers are rewound so that the header is copied first and the encrypted
                  // body after it.
                  outOS.Position = 0;
                  encryOS.Position = 0;

                  zskZ.Transfer(outOS, output);
                  output.Flush();

                  // 암호화 된 파일을 쓴다.
                  zskZ.Transfer(encryOS, output);
                  output.Flush();
                  // output must be seekable, because it is rewound so the caller can read it from
                  // the start.
                  output.Position = 0;

                  outOS.Close();
                  zout.Close();
                  encryOS.Close();
                  Data = null;
            }
            catch(Exception e)
            {
                  xEnQ.Error("Item Encrypt error : " + e.Message, e);
                  return false;
            }

            return true;
      }

      /// <summary>
      /// Turns each pair of hex digits into a byte: "0A1F" gives {0x0A, 0x1F}. A key of odd length
      /// throws on its last pair, and a non-hex character throws a FormatException.
      /// </summary>
      private static Byte[] getBytesFromHexaString(String key)
      {
            int len = key.Length;
            Byte[] ret = new Byte[len / 2];

            for(int i = 0; i < len; i += 2)
            {
                  ret[i / 2] = Convert.ToByte(key.Substring(i,2),16);
            }
            return ret;
      }

      /// <summary>
      /// Writes back whatever the stream holds after FetchHeader, with a fresh header or without
      /// one; no gzip or cipher step runs in this method. Errors are logged and the item is added
      /// to ozattr.
      /// </summary>
      private void DecryptFile(object session, String itemName, String fileType, OZAttributeList ozattr)
      {
            System.IO.Stream tempObjFile = null;
            try
            {
                  tempObjFile = getItem(session, itemName);

                  // 타입을 변환한다.
                  if(OZString.EqualsIgnoreCase(fileType, "ozr"))
                  {
                        fileType = fileType.ToUpper();
                  }
                  else
                  {
                        fileType = fileType.ToLower();
                  }

                  // 기존에 암호화 되어 있다면 헤더 정보를 읽어서 .Header에 설정한다.
                  zefZ fheader = new zefZ(fileType);
                  fheader.FetchHeader(ref tempObjFile, true);

                  // 원본 파일을 읽는다.
                  MemoryStream tempOS = new MemoryStream();
                  zskZ.Transfer(tempObjFile, tempOS);

                  Byte[] Data = tempOS.ToArray();
                  tempOS.Close();
                  tempObjFile.Close();

                  // 파일을 만든다.
                  IItemInfo itemInfo = Adapter.Item.GetItemInfo(session, itemName);
                  string itemPath = null;
                  if(Adapter.Item is OZRDBRepositoryItem)
                  {
                        itemPath = ((OZRDBRepositoryItem)Adapter.Item).GetItemPath(session, itemName);
                  }
                  else
                  {

                        itemPath = xoIQ + "/" + itemInfo.ID;
                  }

                  // The file is created or truncated before the header decision is made.
                  using(System.IO.Stream dstStream = oz.util.OZFile.CreateFile(OZString.MakeFilePath(itemPath)))
                  {
                        // A header described as "OZ file" is written when the type equals the
                        // fetched header type, or when the data lacks a fixed five-byte signature;
                        // anything shorter than six bytes counts as lacking it.
                        if(OZString.EqualsIgnoreCase(fileType, fheader.Header)
                              || !(Data.Length > 5 && Data[0] == 0x3c && Data[1] == 0x3f && Data[2] == 0x78 && Data[3] == 0x6d && Data[4] == 0x6c))
                        {
                              fheader.DescriptionText = "OZ file";
                              fheader.WriteHeader(dstStream);
                        }
                        dstStream.Write(Data, 0, Data.Length);
                  }
            }
            catch(Exception e)
            {
                  xEnQ.Error("Item Decrypt  error : " + e.Message, e);
                  ozattr[itemName] = itemName;
            }
      }

      internal System.IO.Stream getHistoryItemByDatetime(object session, string itemID, long datetime, bool isCompressed, bool isObjStream)
      {
            // History must be a RepositoryHistory, otherwise the cast throws.
            System.IO.Stream result = ((RepositoryHistory)Adapter.History).GetHistoryItemByDatetime(session, itemID, datetime);
            // An obj stream is rebuilt only when requested and the ID ends in odi (any case) or
            // exactly "ozR". The history stream is disposed by using once the new stream is made.
            if(isObjStream && (OZString.EqualsIgnoreCase(itemID.Substring(itemID.Length - 3), "odi") || itemID.Substring(itemID.Length - 3).Equals("ozR")))
            {

                  System.IO.Stream stream0 = null;
                  try
                  {
                        xEnQ.Debug("Rebuilding obj stream; " + itemID);
                        using(result)
                        {
                              stream0 = z1bZ.CreateObjstream(result, session, true);
                              xEnQ.Debug("New objstream file was created");
                        }
                  }
                  catch(Exception exception1)
                  {
                        // Any failure is wrapped in a repository exception that names the item.
                        throw OZRepositoryException.Create("Faield to create obj stream; " + itemID, exception1);
                  }
                  return stream0;
            }
            return result;
      }

      /// <summary>
      /// Gathers the item IDs from every category that GetCategoryInfos returns for each non-empty
      /// cID, then appends the explicit iIDs. It fetches the streams and returns false on any
      /// exception instead of throwing.
      /// </summary>
      internal bool distributeItem(object session, string[] cIDs, string[] iIDs, int version)
      {
            bool rs = true;

            ArrayList itemIDList = new ArrayList();
            ArrayList categoryList = new ArrayList();
            foreach(string categoryID in cIDs)
            {
                  // When the adapter has no category service, category IDs are ignored and only
                  // iIDs are distributed.
                  if(Adapter.Category != null) 
                        if(!categoryID.Equals(""))
                        {
                              ICategoryInfo[] max_cinfo = Adapter.Category.GetCategoryInfos(session, categoryID, true);
                              foreach(ICategoryInfo c in max_cinfo)
                              {
                                    string cid = c.ID;
                                    categoryList.Add(cid);
                                    IItemInfo[] item_cinfo = Adapter.Category.GetItemInfos(session, cid);
                                    foreach(IItemInfo item_c in item_cinfo)
                                    {
                                          itemIDList.Add(item_c.ID);
                                    }
                              }
                        }
            }

            if(iIDs != null)
            {
                  foreach(String iid in iIDs)
                  {
                        itemIDList.Add(iid);
                  }
            }

            string[] itemIDs = (String[])itemIDList.ToArray(typeof(String));
            long[] modDateTimes = new long[itemIDs.Length];
            bool[] rebuildFlags = new bool[itemIDs.Length];
            bool[] refreshFlags = new bool[itemIDs.Length];
            oz.framework.errorcode.OZErrorCode[] errorCode = new oz.framework.errorcode.OZErrorCode[itemIDs.Length];
            string[] errorMsg = new string[itemIDs.Length];
            for(int i = 0; i < itemIDs.Length; i++)
            {
                  modDateTimes[i] = 0;
                  rebuildFlags[i] = false;
                  refreshFlags[i] = false;
            }

            try
            {
                  System.IO.Stream[] is_r = new System.IO.Stream[itemIDs.Length];

                  // A negative version fetches the current copy of every item. Otherwise only the
                  // first ID is read from history, so the other slots stay null and are reported
                  // as failures; with no IDs at all, this throws and the method returns false.
                  if(version < 0)
                  {
                        is_r = Adapter.Item.GetItems(session, itemIDs, errorCode, errorMsg);
                  }
                  else
                  {
                        is_r[0] = ((RepositoryHistory)Adapter.History).GetItem(session, itemIDs[0], version);
                  }

                  rs = distributeItem(session, (String[])categoryList.ToArray(typeof(String)), itemIDs, is_r);

            }
            catch(OZRepositoryException e)
            {
                  xEnQ.Error("distributeItem  error : " + e.Message, e);
                  rs = false;
            }
            catch(Exception e)
            {
                  xEnQ.Error("distributeItem  error : " + e.Message, e);
                  rs = false;
            }

            return rs;
      }

      /// <summary>
      /// repository에 있는 파일을 원하는 서버 경로에 추출
      /// </summary>
      internal bool distributeItem(object sID, string[] cIDs, string[] iIDs, System.IO.Stream[] item_ins)
      {
            // Copies in 8 KB chunks. The result turns false on any skipped or failed target, but
            // the remaining targets are still processed.
            byte[] buf = new byte[8192];
            bool result = true;


            // A null iIDs throws here; the version-based overload catches it and returns false.
            if(iIDs == null)
            {
                  string errMsg = "ERROR : Item Name is null.";

                  throw new OZRepositoryException(errMsg);
            }
            foreach(String cID in cIDs)
            {
                  // Example: xsIQ "/srv/dist" and cID "/a" give "/srv/dist/a". A category outside
                  // the root is skipped with a warning.
                  if(!isInDistributePath(xsIQ + cID))
                  {
                        result = false;
                        xEnQ.Warn("Fail to distribute to the server path : " + cID);
                        continue;
                  }
                  if(!Directory.Exists(xsIQ + cID))
                  {
                        Directory.CreateDirectory(xsIQ + cID);
                  }
            }

            for(int i = 0; i < iIDs.Length; i++)
            {
                  // The ID is split at its last '/', and the file part keeps that slash:
                  // "/rep/a.ozr" gives folder xsIQ + "/rep" and file "/a.ozr". An ID with no '/'
                  // makes Substring throw.
                  int nIndex = iIDs[i].LastIndexOf("/");

                  string dist_path = iIDs[i].Substring(0, nIndex);
                  string s_fName = iIDs[i].Substring(nIndex);

                  string path = xsIQ + dist_path;

                  // A null stream, for example one the batch read failed to fetch, is counted as a
                  // failure and skipped.
                  if(item_ins[i] == null) {
                        result = false;
                        xEnQ.Warn("Fail to distribute to the server path : " + iIDs[i]);
                        continue;   
                  
                  }

                  if(!isInDistributePath(path + s_fName))
                  {
                        result = false;
                        xEnQ.Warn("Fail to distribute to the server path : " + iIDs[i]);
                        continue;
                  }

                  if(!Directory.Exists(path))
                        Directory.CreateDirectory(path);

                  // File.Create overwrites any existing file. A read error is logged, and the
                  // partly written file is closed and left in place.
                  FileStream fs = File.Create(path + s_fName);
                  int byteSize = 0;

                  try
                  {
                        while((byteSize = item_ins[i].Read(buf, 0, buf.Length)) > 0)
                        {
                              fs.Write(buf, 0, byteSize);
                        }


                        xEnQ.Info("Success to distribute to the server path : " + iIDs[i]);
                  }
                  catch(Exception)
                  {
                        xEnQ.Warn("Fail to distribute to the server path : " + iIDs[i]);

                        result = false;
                  }

                  fs.Close();
            }

            return result;
      }

      private bool isInDistributePath(string target)
      {
            // Both paths are resolved with GetFullPath, so ".." segments are collapsed first; an
            // empty xsIQ makes the filesystem root the base. Trailing separators are trimmed, so
            // "dist/" and "dist" compare equal.
            string basePath = Path.GetFullPath(xsIQ.Length == 0 ? "/" : xsIQ)
                  .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(target);
            // Requiring a separator after the base stops a sibling such as "dist2" from matching
            // "dist"; the comparison ignores case.
            return fullPath.Equals(basePath, StringComparison.OrdinalIgnoreCase)
                  || fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
      }

      public bool IsAllowedExtension(string fileName)
      {
            // While no allow-list is configured, every name passes, including null.
            if(!useAllowedExtensions)
                  return true;

            if(fileName == null || fileName.Trim().Length == 0)
                  return false;

            // Example: "Report.OZR" gives "ozr", which the fixed entries always allow; "archive."
            // gives an empty extension and is rejected.
            String ext = GetFileExtension(fileName);
            return ext.Length > 0 && allowedExtensionMap.ContainsKey(ext);
      }

      private string GetFileExtension(string fileName)
      {
            if(fileName == null || fileName.Length == 0)
                  return string.Empty;

            // Backslashes become forward slashes before GetFileName, so the folder part is
            // stripped on any platform: "dir.v2\file" gives "file", which has no extension.
            string normalized = System.IO.Path.GetFileName(fileName.Replace("\\", "/"));
            int dotIndex = normalized.LastIndexOf('.');
            // No dot, or a dot as the last character, yields an empty extension; for "a.tar.gz"
            // only "gz" is returned.
            if(dotIndex < 0 || dotIndex == normalized.Length - 1)
                  return string.Empty;

            return normalized.Substring(dotIndex + 1).ToLowerInvariant();
      }
}
