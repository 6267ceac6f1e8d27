/*
 * Reads ODI data module definitions into an in-memory component tree. ParseODI strips the stream
 * header, then parseODI walks the XML, creating one component per element and linking it to its
 * parent. Included fields are resolved by loading the referenced ODI from the repository and
 * parsing it through ParseODI again. CreateObjstream parses an ODI and writes the result to a
 * binary object stream: parameter set, include set, data stores with their data sets and fields,
 * and module attributes. ExtractIncludedODINames reads a binary stream and returns the repository
 * paths of its included ODI files.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections;

using oz.dm;
using oz.dm.meta;
using oz.util;
using oz.framework.cp;
using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.framework.log;
using oz.framework.repositoryex;
using oz.framework.repositoryex.adapter;
using OZEditServer = zWjZ;
using StreamHeader = oz.framework.data.item.ItemFileHeader;
using PersistFactory = oz.dm.meta.ZFactory;
using JavaScript = oz.dm.meta.OZScriptEventScript;
using OZRepositoryException = RepositoryException;
using ClassID = oz.dm.meta.OZClassID;
using IncludedField = oz.dm.meta.OZDataFormField;

namespace oz.server
{
	internal sealed class ODILoader
	{
		private ODILoader(){}

		private static readonly OZLog logger = OZLogManager.GetLogger("ODILoader");

		private const string XML_ELEMENT_QUERYDESIGNERINFO		= "OZQUERYDESIGNERINFO";
		private const string XML_ELEMENT_DATAINFO				= "OZDATAINFO";
		private const string XML_ELEMENT_MAPPINGINFO			= "OZMAPPINGINFO";
		private const string XML_ELEMENT_TRANSACTION_SET_FIELD  = "OZTRANSACTIONSETFIELD";

		private static StreamHeader header = new StreamHeader("ODI");


		/// <summary>
		/// Errors from reading the header escape unchanged, because FetchHeader runs outside the
		/// try. Any failure while parsing is logged and rethrown as a bind exception that carries
		/// only its message.
		/// </summary>
		public static OZDataModule ParseODI(Stream @in, object session, bool isObjStream)
		{
			header.FetchHeader(ref @in);

			try
			{
				return parseODI(new XmlTextReader(@in), session, isObjStream);
			}
			catch(Exception e)
			{
				logger.Error("Error reading ODI file. ", e);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.OZTRANSACTION_ITEM_NOT_FOUND,"",e.Message);
			}
		}

		private static OZDataModule parseODI(XmlTextReader reader, object session, bool isObjStream)
		{
			Stack									stack = new Stack();
			OZDataModule							dm    = null;

			bool									skipped = false;
			// Skip already leaves the reader on the node after the skipped subtree, so the next
			// pass must not call Read again or that node would be lost.
			while(skipped || reader.Read())
			{
				skipped = false;
				// Element.
				if(XmlNodeType.Element == reader.NodeType)
				{
					string							name = reader.Name;
					OZComponent						comp = PersistFactory.CreateComponent(name);

					if(null == comp)
					{
						// A DATAINFO element has no component of its own and is passed over, but
						// its children are still parsed. The designer, mapping and
						// transaction-set-field elements are skipped together with their whole
						// subtree. Any other unknown name is rejected.
						if(XML_ELEMENT_DATAINFO == name)
						{
							// Do nothing;
							continue;
						}
						else if(XML_ELEMENT_QUERYDESIGNERINFO == name ||
							    XML_ELEMENT_MAPPINGINFO	== name ||
							    XML_ELEMENT_TRANSACTION_SET_FIELD == name)
						{
							reader.Skip();
							skipped = true;
							continue;
						}
						throw new OZCPException(OZErrorCode.COMMON_PROTOCOL_UNKNOWN_SERVICE, 
							"Not supported element name; " + name);
					}

					// The last data module seen becomes the result and is the module that included
					// fields are merged into, so it has to come before any included field.
					if(comp is OZDataModule)
						dm = comp as OZDataModule;

					// Add attribute.
					OZAttributeList				attrs = new OZAttributeList();
					if(reader.HasAttributes)
					{
						while(reader.MoveToNextAttribute())
							attrs[reader.Name] = reader.Value;
						comp.Attribute = attrs;
						reader.MoveToElement();	// To get back to the element
					}

					// Link parent
					if(stack.Count != 0)
						comp.Parent = stack.Peek() as OZComponent;

					// Check if the element is closed itself.
					if(!reader.IsEmptyElement)
						// Add to stack.
						stack.Push(comp);

					// construct included odi.
					constructIncludedField(session, dm, comp as IncludedField, isObjStream);
				}
					// End Element.
				else if(XmlNodeType.EndElement == reader.NodeType)
				{
					// Pops the component pushed at its start tag; self-closing elements were never
					// pushed because they produce no end tag.
					if(stack.Count != 0)
					{
						ICDATAHoldable				top = stack.Pop() as ICDATAHoldable;

						if(top!=null )
						{
							top.CompleteText();
							// A finished script is also appended, prefixed with ozjs:, to the text
							// of an enclosing calculated field.
							if(top is JavaScript)
							{
								ICDATAHoldable parent = stack.Peek() as ICDATAHoldable;
								if(parent != null && parent is OZCalculatedFieldEx)
									((OZCalculatedFieldEx)parent).AddString("ozjs:" + ((JavaScript)top).GetText());

								// Scripts for the transaction execute event are split at each
								// ExecuteTransaction and left unchanged when there is no split.
								// Otherwise each call's {key:value} block is wrapped in
								// ozjson.GetJSON behind the ozjson declaration. Example:
								// This.ExecuteTransaction("t1",{a:1,b:x}); splits into This. and
								// ("t1",{a:1,b:x}); and becomes the declaration followed by
								// This.ExecuteTransaction("t1",ozjson.GetJSON("a",1,"b",x));.
								if(((JavaScript)top).EventTime == EventID.TR_OnExecute)
								{
									StringBuilder sb	= new StringBuilder();
									sb.Append("var ozjson = OZCreator.GetBuiltInObject(OZBuiltInObject.OZJSON);");
									string sp			= "ExecuteTransaction";
									string[] items		= OZTokenizer.split(((JavaScript)top).GetText(),sp);
									if(items.Length > 1)
									{
										int indx = 0;
										int indx2 = 0;
										for(int i=0;i<items.Length;i++)
										{
											// A piece ending in This. is followed by another call,
											// so the separator is appended back after it; the
											// first such piece holds no arguments and is copied as
											// is.
											if(i==0 && items[i].EndsWith("This."))
											{
												sb.Append(items[i]);
												sb.Append(sp);
											}
											else if(items[i].EndsWith("This."))
											{
												// Keeps the text up to and including the first
												// comma, wraps the contents of the first brace pair
												// in ozjson.GetJSON, and keeps the rest from the
												// first closing parenthesis on; the branch below
												// does the same without re-adding the separator.
												indx	= items[i].IndexOf("{") + 1;
												indx2	= items[i].IndexOf("}") - 1;
												sb.Append(items[i].Substring(0,items[i].IndexOf(",")+1));
												sb.Append("ozjson.GetJSON(");
												sb.Append(GetScriptCode(items[i].Substring(indx, indx2-indx+1)));
												sb.Append(")");
												sb.Append(items[i].Substring(items[i].IndexOf(")")));
												sb.Append(sp);
											}
											else
											{
												indx	= items[i].IndexOf("{") + 1;
												indx2	= items[i].IndexOf("}");
												sb.Append(items[i].Substring(0,items[i].IndexOf(",")+1));
												sb.Append("ozjson.GetJSON(");
												sb.Append(GetScriptCode(items[i].Substring(indx, indx2-indx)));
												sb.Append(")");
												sb.Append(items[i].Substring(items[i].IndexOf(")")));
											}
										}
										((JavaScript)top).SetText(sb.ToString());
									}
								}
							}
						}
					}
				}
				else if((XmlNodeType.Text == reader.NodeType || XmlNodeType.CDATA == reader.NodeType) && stack.Count != 0 )
				{
					ICDATAHoldable cdatahold = stack.Peek() as ICDATAHoldable;
					if(cdatahold != null) 
						cdatahold.AddString(reader.Value);
				}
			}
			// These run only after the whole tree has been read, finishing the loading of the
			// module and, if it has one, of its include set.
			dm.IsCreateObjStream = isObjStream;
			dm.EndLoading();
			if(dm.IncludeSet != null)dm.IncludeSet.EndLoading();
			return dm;

		}
		/// <summary>
		/// Turns a key:value list into alternating quoted keys and raw values, so a:1,b:x becomes
		/// "a",1,"b",x.
		/// </summary>
		private static string GetScriptCode(string str)
		{
			StringBuilder sb	= new StringBuilder();
			string[] items		= OZTokenizer.split(str,",");
			if(items.Length > 0)
			{
				bool needAdd	= false;
				for(int i=0;i<items.Length;i++)
				{
					string[] str2	= OZTokenizer.split(items[i],":");
					if(needAdd)sb.Append(",");
					sb.Append("\"");
					sb.Append(str2[0]);
					sb.Append("\"");
					sb.Append(",");
					sb.Append(str2[1]);
					needAdd			= true;
				}
			}

			return sb.ToString();
		}
		private static void constructIncludedField(object session,
			OZDataModule dataModule, IncludedField field, bool isObjStream)
		{
			if(field == null) return;

			OZRepositoryAdapter repo = OZEditServer.Repository2;
			Stream stream = null;
			string path			= null;
			
			try
			{

				if (OZString.IsNullOrEmpty(field.OZURL))
				{
					path = OZString.MakeCategoryPath(field.Category, field.ServerFileName);
				}
				else
				{
					path = OZString.MakeCategoryPath(OZString.ExtractRight(field.OZURL, "ozp://"));
				}

				stream = repo.GetItem(session,path,true);
			}
			catch(Exception e)
			{
                // The resolved path goes into the message of any lookup failure.
                throw OZRepositoryException.Create("Cannot resolve included odi; " + path, e);
			}

			OZDataModule include  = null;
			try
			{
				include = ODILoader.ParseODI(stream, session,isObjStream);
				dataModule.IncludeODI(include, field.FieldName);
			}
			finally
			{
                // The repository stream is disposed even when parsing or merging fails.
                if (stream != null)
                {
                    stream.Dispose();
                }
			}

			return;
		}


		/// <summary>
		/// Writes the combined count of data and calculated fields, then for each field a class id
		/// and its attributes; data fields get 301 and calculated fields get 303.
		/// </summary>
		private static void writeFields(OZDataStream @out, OZDataSet dataSet)
		{
			OZFieldCollection df = dataSet.DataFields;
			OZFieldCollection cf = dataSet.CalculatedFields;

			// write the field count
			int count = OZCollection.GetLength(df) + OZCollection.GetLength(cf);
			@out.WriteInt(count);

			if(df != null)
			{
				foreach(OZField f in df.Values)
				{
					// write class id
					@out.WriteInt(301);

					// write attribute only
					OZDictionary.Write(f.Attribute, @out);
				}
			}

			if(cf != null)
			{
				foreach(OZField f in cf.Values)
				{
					// write class id
					@out.WriteInt(303);

					// write attribute only
					OZDictionary.Write(f.Attribute, @out);
				}
			}
		}

		public static string[] ExtractIncludedODINames(Stream objstream)
		{
			OZDataStream dis = new OZDataStream(objstream);

			int count = 0;
			OZAttributeList[] attrs = null;
			try
			{
				// 1. Header.
				dis.ReadBoolean();
				dis.ReadInt();
				OZDictionary.ReadDummy(dis);

				// 2. DataStores except LocalDataStore.
				count = dis.ReadInt();
				int i;
				for(i = count; i > 0; --i)
				{
					dis.ReadInt();
					OZDictionary.ReadDummy(dis);
				}

				// skip dataset part
				// 3. DataSets
				dis.ReadInt();
				OZDictionary.ReadDummy(dis);

				// 4. Include part
				count = dis.ReadInt();
				// The loop below reads into each element in place, so the array is expected to
				// hold instances, not nulls.
				attrs = (OZAttributeList[])OZCollection.CreateInstanceArray(typeof(OZAttributeList), count);
				for (int index=0; index < attrs.Length; index++)
				{
					dis.ReadInt();
					OZDictionary.Read(attrs[index], dis);
				}
			}
			catch(Exception e)
			{
				string msg = "Error occurred during reading obj stream;" + e.Message; 
				logger.Error(msg);
				throw SecureLevelFactory.GetOZBindException(msg);
			}

			// Each attribute list is wrapped in an included field only to read its URL.
			IncludedField[] fields = (IncludedField[])OZCollection.CreateInstanceArray(typeof(IncludedField), attrs.Length);
			string[] paths = new string[fields.Length];
			for (int j = fields.Length - 1; j >= 0 ; j--)
			{
				fields[j].Attribute = attrs[j];
				paths[j] = OZString.MakeCategoryPath(OZString.TrimLeft(fields[j].OZURL, "ozp://"));
			}

			return paths;
		}

		/// <summary>
		/// Output order: a true flag, the parameter set, then the include set or a placeholder of
		/// its class id, null attributes and zero fields. After that come the data stores with
		/// their data sets, the module attributes and a closing false flag. The stream is rewound
		/// to its start before it is returned.
		/// </summary>
		public static MemoryStream CreateObjstream(Stream odi, object session, bool distribute)
		{
			OZDataModule											dm  = ParseODI(odi, session, true);

			// Create object stream.
			MemoryStream											mem = new MemoryStream();
			OZDataStream											os  = new OZDataStream(mem);

			// 0. Is Object Stream.
			os.WriteBoolean(true);

			// 1. Header.
			os.WriteInt(dm.ParameterSet.ClassID);
			OZDictionary.Write(dm.ParameterSet.Attribute, os);
			writeFields(os, dm.ParameterSet);

			if (dm.IncludeSet != null)
			{
				os.WriteInt(dm.IncludeSet.ClassID);
				OZDictionary.Write(dm.IncludeSet.Attribute, os);
				writeFields(os, dm.IncludeSet);
			}
			else
			{
				os.WriteInt(ClassID.IncludedField);
				OZDictionary.WriteNull(os);
				os.WriteInt(0);
			}

			// 2. DataStores.
			OZDataStoreCollection dsc    = dm.DataStores;
			OZDataSetCollection   sc     = dm.DataSets;
			os.WriteInt(dsc.Count - 1);	// LocalDataStore is excluded.
			OZDataStore			  ds;
			long				  dssp;
			long				  epsns;	// Current postion of the stream.
			int					  count;

			foreach(object entry in dsc)
			{
				ds = (OZDataStore)entry;
				if(ds is OZLocalDataStore)
					continue;

				os.WriteInt(ds.ClassID);
				OZDictionary.Write(ds.Attribute, os);
				// The number of data sets is not known until they have been walked, so a zero is
				// written here and its position remembered.
				dssp  = os.Position;
				os.WriteInt(0);
				count = 0;
				foreach(OZDataSet tempDs in sc)
				{
				    if(tempDs.Parent != ds)
				        continue;

				    count++;
                    os.WriteInt(tempDs.ClassID);
				    // Relational data sets write the attributes chosen by the distribute flag
				    // instead of their plain attributes.
				    if(tempDs is OZRDBDataSet)
				    {
                        OZDictionary.Write(((OZRDBDataSet)tempDs).getAttribute(distribute), os);
				    }
				    else
				    {
                        OZDictionary.Write(tempDs.Attribute, os);
				    }
					writeFields(os, tempDs); 				    
				}

				// Goes back to overwrite the placeholder with the real count, such as 2 for a
				// store that owns two data sets, then returns to the end and writes a zero after
				// the store.
				epsns = os.Position;
				os.Position = dssp;
				os.WriteInt(count);
				os.Position = epsns;
				os.WriteInt(0);
			}

			// 3. DataSets.
			OZDictionary.Write(dm.Attribute, os);

			// Not Used yet.
			os.WriteBoolean(false);

			os.Flush();
			mem.Seek(0, SeekOrigin.Begin);

			return mem;
		}
	}
}
