/*
 * Turns a data-module web service call into a framework request, and turns the bound data module
 * that comes back into an XML document. Wrap reads the request XML with readParameters, filling a
 * FrameworkRequestDataModule and setting the GZIP, FIXED and BINARYFORMAT flags on this instance.
 * Unwrap later takes the first response, rewinds its set counters and passes the module to
 * BuildXML. BuildXML wraps the module body in the shared x8MQ stream, and the builders seek that
 * stream to each record's position and decode fields in metadata order through getValue. Only root
 * data sets are written at the top level, each record carrying its detail sets nested by
 * recursion, and the finished document may be gzip-compressed.
 */
using System;
using System.Text;
using System.Collections;
using System.Xml;
using System.IO;
using System.Web.Services.Protocols;
using System.Text.RegularExpressions;
using oz.framework.cp.message;
using oz.dm.mid;
using oz.dm.meta;
using oz.dm;
using oz.framework.cp.io;
using oz.framework.ws;
using oz.framework.db;
using oz.util;
using zwgZ = oz.framework.ws.WSResponse;
using zseZ = OZMessage;
using zCgZ = oz.framework.ws.OZWebServiceException;
using zugZ = oz.framework.ws.RequestParam;
using DataModule = oz.dm.mid.DataModule;
using zskZ = IOUtil;
using zGcZ = RecordInfo;
using zxcZ = oz.dm.mid.RawField;
using DataSet = oz.dm.mid.DataSet;

/// <summary>
/// Keeps per-call state in fields: xmlDocument, x8MQ, the three output flags and the field-name
/// cache. The flags are set only in readParameters, so they reach BuildXML only when Wrap and
/// Unwrap run on the same instance.
/// </summary>
internal sealed class zNgZ : WebServiceWrapper
{
    /// <summary>
    /// Every builder creates its nodes from this document. Unwrap replaces it with a fresh one
    /// before each build, because BuildXML appends a root element and a document can hold only one.
    /// </summary>
    private XmlDocument xmlDocument;

    /// <summary>
    /// Always returns a single request. A SoapException from parsing passes through unchanged,
    /// while any other exception becomes a client-fault SoapException that carries only the
    /// original message.
    /// </summary>
    internal override OZCPRequest[] Wrap(XmlTextReader reader)
    {
        if (logger.IsDebugEnabled) {
            logger.Debug("Start to read DataModule OZ Dataservice");
        }
        FrameworkRequestDataModule req = OZFrameworkFactory.GetClass(typeof(FrameworkRequestDataModule).FullName) as FrameworkRequestDataModule;

        try
        {
            readParameters(req, reader);
        }
        catch (SoapException) {
            throw;
        }
        catch (Exception e)
        {
            throw new SoapException(e.Message, SoapException.ClientFaultCode);
        }

        OZCPRequest[] requests = new OZCPRequest[1];
        requests[0] = req;
        return requests;
    }

    internal override zwgZ Unwrap(zseZ[] responses)
    {
        // Only the first response is read. A null entry, or any message other than
        // FrameworkResponseDataModule, makes the cast give null and ends in the user-error
        // exception below.
        FrameworkResponseDataModule response = responses[0] as FrameworkResponseDataModule;

        if (response == null)
        {
            String msg = "Illegal message state. Concurrent data module is not supported";
            logger.Error(msg);
            throw new zCgZ(oz.framework.errorcode.OZErrorCode.WEBSERVICE_USER_ERROR, msg);
        }
        xmlDocument = new XmlDocument();
		// rewind must run before BuildXML so that GetSetIDIndex in the builders starts from each
		// group's first set. The resulting stream is then wrapped in an XMLDataModule.
		return new XMLDataModule(BuildXML(rewind(response.DataModule)));
    }

    /// <summary>
    /// Streams through the request XML once, acting on element names without checking how they
    /// nest. ParamList is the scratch list shared by the list sections (OZPARAMS, MAXROWSOFSET,
    /// INVALIDSET, MASTERPARAMETERLIST); it is created when a section opens and turned into request
    /// fields when a PARAM or the section closes. The reader is closed on exit whether parsing
    /// succeeded or threw.
    /// </summary>
    private void readParameters(FrameworkRequestDataModule request, XmlTextReader reader)
    {
        // These defaults hold unless the matching element appears: refresh on, batch fetch, memory
        // cache and message code 380.
        request.ForceRefresh = true;
        request.FetchMode = BindingType.Batch;
        request.CacheDataModuleType = DataModuleType.MemoryCache;
        request.MessageCode = 380;

        request.Parameters = new OZAttributeList();
        String text;
        ArrayList ParamList = null;

        try
        {
            while (reader.Read())
            {
                XmlNodeType nType = reader.NodeType;
                switch (nType)
                {
                    case XmlNodeType.Element:
                        // Empty elements carry no text and are skipped. MASTERPARAMETER is the
                        // exception: it must still add its group, so an empty one yields an empty
                        // field collection in ReferencingFields.
                        if (reader.IsEmptyElement && !"MASTERPARAMETER".Equals(reader.LocalName))
                        {
                            break;
                        }
                        switch (reader.LocalName)
                        {
                            case "OZDATA":
                                // continue goes straight to the next Read, which has the same
                                // outcome as the break after the inner switch.
                                continue;
                            case "ODINAME":
                                request.ItemName = reader.ReadString();
                                break;
                            case "CATEGORY":
                                request.CategoryName = reader.ReadString();
                                break;
                            case "REFRESH":
                                request.ForceRefresh = OZString.ParseBool(reader.ReadString(), true);
                                break;
                            case "CACHEDMTYPE":
                                text = reader.ReadString();
                                // The match is exact and case-sensitive: "MEMORY" selects the
                                // memory cache, and any other text, such as "memory", selects the
                                // file cache.
                                request.CacheDataModuleType = ("MEMORY" == text) ? DataModuleType.MemoryCache : DataModuleType.FileCache;
                                break;
                            case "FETCHUNIT":
                                // PER_DATASET gives message code 383 and any other text gives 380,
                                // so a later FETCHUNIT element can also undo an earlier 383.
                                request.MessageCode = ("PER_DATASET" == reader.ReadString()) ? 383 : 380;
                                break;
                            case "OZPARAMS":
                                // OZPARAMS starts a fresh flat list of name/value entries.
                                ParamList = new ArrayList();
                                break;
                            // Under OZPARAMS each PARAM creates an entry; the closing PARAM copies
                            // the names and values out. Inside MASTERPARAMETER each PARAM appends
                            // a new entry to that group.
                            case "PARAM":
                                // Decides where a new entry goes. The first entry always goes into
                                // ParamList itself. After that, if the last item is a nested list
                                // (an open MASTERPARAMETER group), the entry joins that group;
                                // otherwise it is appended to ParamList.
                                if (ParamList.Count != 0)
                                {
                                    if (ParamList[ParamList.Count - 1] is ArrayList)
                                    {
                                        ((ArrayList)ParamList[ParamList.Count - 1]).Add(new zugZ());
                                    }
                                    else
                                    {
                                        ParamList.Add(new zugZ());
                                    }
                                }
                                else
                                {
                                    ParamList.Add(new zugZ());
                                }
                                break;
                            case "NAME":
                                text = reader.ReadString();
                                // With no open list, NAME names the requested data set. Otherwise
                                // it names the newest entry, either directly in ParamList or at
                                // the end of the newest master-parameter group.
                                if (ParamList != null)
                                {
                                    if (ParamList[ParamList.Count - 1] is zugZ)
                                    {
                                        ((zugZ)ParamList[ParamList.Count - 1]).Name = text;
                                    }
                                    else if (ParamList[ParamList.Count - 1] is ArrayList)
                                    {
                                        ArrayList list = (ArrayList)ParamList[ParamList.Count - 1];
                                        ((zugZ)list[list.Count - 1]).Name = text;
                                    }
                                }
                                else
                                {
                                    request.DataSetName = text;
                                }
                                break;
                            case "VALUE":
                                text = reader.ReadString();
                                // Sets the value of the same newest entry that NAME would name,
                                // using the same flat-or-group placement.
                                if (ParamList[ParamList.Count - 1] is zugZ)
                                {
                                    ((zugZ)ParamList[ParamList.Count - 1]).Value = text;
                                }
                                else if (ParamList[ParamList.Count - 1] is ArrayList)
                                {
                                    ArrayList list = (ArrayList)ParamList[ParamList.Count - 1];
                                    ((zugZ)list[list.Count - 1]).Value = text;
                                }
                                break;
                            case "TYPE":
                                text = reader.ReadString();
                                // A type is recorded only for master-parameter fields, where it
                                // later chooses the field's data type. Under OZPARAMS the last
                                // item is a plain entry, so the text is read and dropped.
                                if (ParamList[ParamList.Count - 1] is ArrayList)
                                {
                                    ArrayList list = (ArrayList)ParamList[ParamList.Count - 1];
                                    ((zugZ)list[list.Count - 1]).Type = text;
                                }
                                break;
                            case "MAXROW":
                                {
                                    // Sets the row limit on the newest entry. Inside MAXROWSOFSET
                                    // that is the entry added by the preceding DATASET element.
                                    if (ParamList != null)
                                    {
                                        ((zugZ)ParamList[ParamList.Count - 1]).Max = OZString.ParseInt(reader.ReadString());
                                    }
                                }
                                break;
                            case "INVALIDSET":
                                // INVALIDSET, MAXROWSOFSET and MASTERPARAMETERLIST each replace
                                // ParamList with a new list, discarding any entries still in it.
                                ParamList = new ArrayList();
                                break;
                            case "DATASET":
                                // Adds an empty entry whose NAME and MAXROW elements follow. With
                                // no open list, the element does nothing here.
                                if (ParamList != null)
                                {
                                    ParamList.Add(new zugZ());
                                }
                                break;
                            case "MAXROWSOFSET":
                                ParamList = new ArrayList();
                                break;
                            case "MASTERPARAMETERLIST":
                                ParamList = new ArrayList();
                                break;
                            case "MASTERPARAMETER":
                                // Opens a new group as a nested list. Later PARAM, NAME, VALUE and
                                // TYPE elements go into it until the next MASTERPARAMETER.
                                ParamList.Add(new ArrayList());
                                break;
                            case "GZIP":
                                text = reader.ReadString();
                                // Only "true", in any letter case, turns gzip on; any other text
                                // turns it off. The flag stays on this instance until BuildXML
                                // reads it.
                                if ((text != null) && OZString.EqualsIgnoreCase(text, "true"))
                                {
                                    isGzip = true;
                                }
                                else {
                                    isGzip = false;
                                }
                                break;
                            case "FIXED":
                                text = reader.ReadString();
                                if ((text != null) && OZString.EqualsIgnoreCase(text, "true"))
                                {
                                    // FIXED selects the positional COL layout in BuildXML, with a
                                    // separate DATASETINFOS block.
                                    isFixed = true;
                                }
                                else {
                                    isFixed = false;
                                }
                                break;
                            case "BINARYFORMAT":
                                text = reader.ReadString();
                                if ((text != null) && OZString.EqualsIgnoreCase(text, "true"))
                                {
                                    // BINARYFORMAT makes getByteArray gzip binary and CLOB values
                                    // before base64 encoding them.
                                    isBinaryFormat = true;
                                }
                                else {
                                    isBinaryFormat = false;
                                }
                                break;
                            default:
                                logger.Error("Unexpected element name; " + reader.LocalName);
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        switch (reader.LocalName)
                        {
                            case "PARAM":
                                // Runs at every PARAM close and copies every flat entry gathered
                                // so far into the request parameters, keyed by the entry's name.
                                // Group entries are nested lists, so the as-cast skips them.
                                if (ParamList != null)
                                {
                                    // Master parameter groups are nested lists, taken when
                                    // MASTERPARAMETERLIST closes.
                                    foreach (object item in ParamList)
                                    {
                                        zugZ para = item as zugZ;
                                        if (para != null) request.Parameters[para.Name] = para.Value;
                                    }
                                }
                                break;
                            case "OZPARAMS":
                                // Once the list is cleared, a later NAME outside any section sets
                                // DataSetName again.
                                ParamList = null;
                                break;
                            case "MAXROWSOFSET":
                                if (ParamList != null)
                                {
                                    // Creates one OZMaxRow per DATASET entry, in document order,
                                    // pairing the set name with its MAXROW value. An entry with no
                                    // MAXROW keeps zugZ's initial Max.
                                    request.MaxRows = new OZMaxRow[ParamList.Count];

                                    for (int i = 0; i < ParamList.Count; i++)
                                    {
                                        zugZ zugZ = (zugZ)ParamList[i];
                                        request.MaxRows[i] = new OZMaxRow(zugZ.Name, zugZ.Max);
                                    }
                                    ParamList = null;
                                }
                                break;
                            case "INVALIDSET":
                                if (ParamList != null)
                                {
                                    // Collects only the names of the DATASET entries; each one
                                    // names a set listed as not used.
                                    request.NotUsedSets = new String[ParamList.Count];
                                    for (int i = 0; i < ParamList.Count; i++)
                                    {
                                        request.NotUsedSets[i] = ((zugZ)ParamList[i]).Name;
                                    }
                                }
                                // The list is cleared even when it was already null, so later
                                // elements are no longer taken as part of this section.
                                ParamList = null;
                                break;
                            case "MASTERPARAMETERLIST":
                                if (ParamList != null)
                                {
                                    // Builds one OZFieldCollection per MASTERPARAMETER group, in
                                    // document order. Each PARAM in a group becomes an
                                    // OZBasicDataField with its name, its value and the data type
                                    // mapped from its TYPE text.
                                    request.ReferencingFields = new OZFieldCollections(ParamList.Count);
                                    for (int i = 0; i < ParamList.Count; i++)
                                    {   // OZFieldCollection
                                        ArrayList tmp = (ArrayList)ParamList[i];
                                        request.ReferencingFields.Add(new OZFieldCollection());
                                        for (int j = 0; j < tmp.Count; j++)
                                        {
                                            zugZ p = (zugZ)tmp[j];
                                            OZBasicDataField OZBasicDataField = new OZBasicDataField();
                                            OZBasicDataField.FieldName = p.Name;
                                            OZBasicDataField.Value = p.Value;
                                            OZBasicDataField.FieldType = DataTypeConvert.GetDataType(p.Type);
                                            request.ReferencingFields[i].Add(OZBasicDataField);
                                        }
                                    }
                                    ParamList = null;
                                }
                                break;
                        }
                        break;
                }
            }
        }
        finally
        {
            reader.Close();
        }
    }

    /// <summary>
    /// Expects an empty xmlDocument, which Unwrap creates first. x8MQ is set here, and every
    /// builder relies on it being set. Save writes the whole document, and Position is reset to 0
    /// so the returned or compressed stream is read from its start.
    /// </summary>
    internal MemoryStream BuildXML(DataModule dm)
    {
        Stream dataStream = dm.Body;
        x8MQ = new OZDataStream(dataStream);
        MemoryStream mStream = new MemoryStream();
        XmlElement ele = xmlDocument.CreateElement("OZDATASERVICE");

        // Fixed mode writes the field metadata before the data, because its COL elements carry no
        // names or types of their own.
        if (isFixed)
        {
            ele.AppendChild(BuildFixedMeta(dm));
            ele.AppendChild(BuildFixedData(dm));
        }
        else
        {
            ele.AppendChild(BuildData(dm));
        }

        xmlDocument.AppendChild(ele);
        xmlDocument.Save(mStream);
        mStream.Position = 0;

        // When gzip is requested, the caller gets the compressed copy from zskZ.CompressGZip
        // instead of the plain XML stream.
        if (isGzip)
        {
            return zskZ.CompressGZip(mStream);
        }
        return mStream;
    }

    /// <summary>
    /// Writes only root sets. The OZParam group is skipped, and a set whose master name is not the
    /// empty string is written inside its master's records by BuildFixedDataSet. A set whose master
    /// name is null matches neither rule and is not written at all.
    /// </summary>
    internal XmlElement BuildFixedData(DataModule dm)
    {
        XmlElement ele = xmlDocument.CreateElement("DATASETS");

        int count = dm.DataSetGroupSize;
        for (int i = 0; i < count; i++)
        {
            DataSetGroup set = dm.GetDataSetGroup(i);
            String setName = set.DataSetName;
            String masterSetName = set.MasterSetName;

            if (!"OZParam".Equals(setName))
            {
                if ("".Equals(masterSetName))
                {
                    ele.AppendChild(BuildFixedDataSet(dm, setName));
                }
            }
        }
        return ele;
    }

    /// <summary>
    /// Uses the same root-set selection as BuildFixedData, but produces named-field output through
    /// BuildDataSet.
    /// </summary>
    internal XmlElement BuildData(DataModule dm)
    {
        XmlElement ele = xmlDocument.CreateElement("DATASETS");

        int count = dm.DataSetGroupSize;
        for (int i = 0; i < count; i++)
        {
            DataSetGroup set = dm.GetDataSetGroup(i);
            String setName = set.DataSetName;
            String masterSetName = set.MasterSetName;

            if (!"OZParam".Equals(setName))
            {
                if ("".Equals(masterSetName))
                {
                    ele.AppendChild(BuildDataSet(dm, setName));
                }
            }
        }
        return ele;
    }

    /// <summary>
    /// Writes one RECORD per record of the group's current set. Each record holds one text-only COL
    /// per data field, then one per calculated field, then the nested DATASET of every detail set.
    /// Column order is the only link to the names and types listed in DATASETINFOS.
    /// </summary>
    internal XmlElement BuildFixedDataSet(DataModule dm, String setName)
    {
        DataSetGroup cacheGrp = dm.GetDataSetGroup(setName);

        zxcZ[] dataF = cacheGrp.MetaSet.DataFields;
        zxcZ[] calF = cacheGrp.MetaSet.CalculatedFields;

        XmlElement ele = xmlDocument.CreateElement("DATASET");
        ele.SetAttribute("NAME", setName);

        // The set within the group is chosen by the group's set counter, which rewind reset before
        // the build.
        int cacheDataSetIndex = cacheGrp.GetSetIDIndex();
        DataSet cacheDataSet = cacheGrp[cacheDataSetIndex];

        XmlElement rel = null;

        foreach (zGcZ recInfo in cacheDataSet.RecordInfos)
        {
            // Detail sets are looked up again for every record. The list is the same each time,
            // and unlike in BuildDataSet it is not filtered against field names.
            String[] deSets = GetDetails(dm, setName);
            // Values are read back to back from this offset. Data fields must be read before
            // calculated fields, each in metadata order, or every later value in the record would
            // be decoded from the wrong bytes.
            x8MQ.Position = recInfo.Position;
            rel = xmlDocument.CreateElement("RECORD");
            XmlElement field = null;

            for (int i = 0; i < dataF.Length; i++)
            {
                field = xmlDocument.CreateElement("COL");

                String value = getValue(cacheDataSet.DataSetType, x8MQ, dataF[i].DataType);
                // getValue returns null for a null field, which leaves the COL without text. An
                // empty string is replaced by SP so it still gets a text node and stays distinct
                // from null.
                if (value != null)
                {
                    if (value.Length == 0)
                    {
                        // Space일 경우 Empty가 되는 현상을 막기 위해서...
                        value = SP;
                    }
                    field.AppendChild(xmlDocument.CreateTextNode(value));
                }
                rel.AppendChild(field);
            }

            for (int i = 0; i < calF.Length; i++)
            {
                field = xmlDocument.CreateElement("COL");

                String value = getValue(cacheDataSet.DataSetType, x8MQ, calF[i].DataType);
                if (value != null)
                {
                    if (value.Length == 0)
                    {
                        // Space일 경우 Empty가 되는 현상을 막기 위해서...
                        value = SP;
                    }
                    field.AppendChild(xmlDocument.CreateTextNode(value));
                }
                rel.AppendChild(field);
            }

            for (int i = 0; i < deSets.Length; i++)
            {
                rel.AppendChild(BuildFixedDataSet(dm, deSets[i]));
            }
            ele.AppendChild(rel);
        }

        return ele;
    }

    /// <summary>
    /// Replaces the space and the listed ASCII punctuation with an underscore so that a field name
    /// can serve as an element name. Letters, digits, '-', '.', ':', '_' and non-ASCII characters
    /// pass through unchanged; for example, "unit price(%)" becomes "unit_price___".
    /// </summary>
    private String EscapeText(String t)
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < t.Length; i++)
        {
            char ch = t[i];

            if (ch == ' ' || ch == '!' || ch == '"' || ch == '#' || ch == '$' || ch == '%' ||
                ch == '&' || ch == '\'' || ch == '(' || ch == ')' || ch == '*' || ch == '+' ||
                ch == ',' || ch == '/' || ch == ';' || ch == '<' ||
                ch == '=' || ch == '>' || ch == '?' || ch == '@' || ch == '[' || ch == '\\' ||
                ch == ']' || ch == '^' || ch == '`' || ch == '{' || ch == '|' || ch == '}' ||
                ch == '~')
            {
                sb.Append('_');
            }
            else
            {
                sb.Append(ch);
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Returns name2 if no field currently maps to it; otherwise it tries name plus "_" and the
    /// next counter value until one is free. For example, if "a_b" and "a_b_1" are both taken, the
    /// call returns "a_b_2". Only mapped values are checked, so an original name that has not yet
    /// been remapped also counts as taken.
    /// </summary>
    private String UniqueFieldName(Hashtable fieldInfo, String name, String name2, int index)
    {
        if (fieldInfo.ContainsValue(name2))
        {
            return UniqueFieldName(fieldInfo, name, name + "_" + (++index), index);
        }

        return name2;
    }

    /// <summary>
    /// Caches, per data set on this instance, the map from field name to element name. The names
    /// are then worked out once, even though BuildDataSet recurses into the same detail set for
    /// every master record.
    /// </summary>
    private Hashtable fieldNameTable = new Hashtable();

    internal XmlElement BuildDataSet(DataModule dm, String setName)
    {
        DataSetGroup cacheGrp = dm.GetDataSetGroup(setName);

        zxcZ[] dataF = cacheGrp.MetaSet.DataFields;
        zxcZ[] calF = cacheGrp.MetaSet.CalculatedFields;

        XmlElement ele = xmlDocument.CreateElement("DATASET");
        ele.SetAttribute("NAME", setName);

        // The map is keyed by original field name and starts as the identity. Only names that need
        // escaping, or a new first character, get a different value.
        Hashtable fieldInfo = (Hashtable)fieldNameTable[setName];
        if (fieldInfo == null)
        {
            fieldInfo = new Hashtable();
            ArrayList sortFieldName = new ArrayList();

            for (int x = 0; x < dataF.Length; x++)
            {
                // Data and calculated field names share one table, so a name that appears twice
                // makes Hashtable.Add throw ArgumentException.
                fieldInfo.Add(dataF[x].Name, dataF[x].Name);
            }

            for (int x = 0; x < calF.Length; x++)
            {
                fieldInfo.Add(calF[x].Name, calF[x].Name);
            }

            // The keys are copied into a list first because the loop below assigns into fieldInfo,
            // which would invalidate an enumeration of its Keys. Hashtable order is unspecified,
            // so when two names escape to the same text, which one gets the "_1" suffix does not
            // follow field order.
            foreach (String key in fieldInfo.Keys)
            {
                sortFieldName.Add(key);
            }

            Match match = null;
            for (int x = 0; x < fieldInfo.Count; x++)
            {
                String f = (String)fieldInfo[sortFieldName[x]];
                String ef = EscapeText(f);
                if (!f.Equals(ef))
                {
                    ef = UniqueFieldName(fieldInfo, ef, ef, 0);
                    fieldInfo[f] = ef;
                }
                // The first character must match [A-Za-z_]; otherwise it is replaced, not
                // prefixed, so "9col" becomes "_col". A non-ASCII first letter also fails this
                // test and is replaced, and the result is then made unique again.
                match = Regex.Match(ef.Substring(0, 1), "[A-Za-z_]+");
                if (!match.Success)
                {
                    ef = "_" + ef.Substring(1);
                    ef = UniqueFieldName(fieldInfo, ef, ef, 0);
                    fieldInfo[f] = ef;
                }
            }
            fieldNameTable.Add(setName, fieldInfo);
        }

        bool isExposeAllField = true;
        // A detail set whose name equals one of this set's data field names, ignoring case, is
        // left out of the nesting. For example, with a data field ORDERS, a detail set named
        // orders is not written inside these records.
        String[] deSets = GetDetails(dm, setName);

        String[] test = null;
        if (deSets != null && deSets.Length > 0)
        {
            ArrayList sets = new ArrayList();
            for (int i = 0; i < deSets.Length; i++)
            {
                // The flag is reset for each detail name because it alone decides whether that
                // name is kept.
                isExposeAllField = true;
                for (int j = 0; j < dataF.Length; j++)
                {
                    if (OZString.EqualsIgnoreCase(dataF[j].Name, deSets[i]))
                    {
                        isExposeAllField = false;
                        break;
                    }
                }
                if (isExposeAllField) sets.Add(deSets[i]);
            }
            test = new String[sets.Count];
            sets.CopyTo(test);
            deSets = test;
        }

        // Uses the same set-counter lookup as BuildFixedDataSet.
        int cacheDataSetIndex = cacheGrp.GetSetIDIndex();
        DataSet cacheDataSet = cacheGrp[cacheDataSetIndex];

        XmlElement rel = null;

        foreach (zGcZ recInfo in cacheDataSet.RecordInfos)
        {
            x8MQ.Position=recInfo.Position;
            rel = xmlDocument.CreateElement("RECORD");
            XmlElement field = null;

            for (int i = 0; i < dataF.Length; i++)
            {
                // Data-field elements are named by the mapped name and carry only a TYPE
                // attribute. Calculated fields below also keep their original name in a NAME
                // attribute.
                field = xmlDocument.CreateElement((String)fieldInfo[dataF[i].Name]);
                field.SetAttribute("TYPE", DataTypeConvert.ToTypeName((int)dataF[i].DataType));

                String value = getValue(cacheDataSet.DataSetType, x8MQ, dataF[i].DataType);
                if (value != null)
                {
                    if (value.Length == 0)
                    {
                        // Space일 경우 Empty가 되는 현상을 막기 위해서...
                        value = SP;
                    }
                    field.AppendChild(xmlDocument.CreateTextNode(value));
                }
                rel.AppendChild(field);
            }

            for (int i = 0; i < calF.Length; i++)
            {
                field = xmlDocument.CreateElement((String)fieldInfo[calF[i].Name]);
                field.SetAttribute("NAME", calF[i].Name);
                field.SetAttribute("TYPE", DataTypeConvert.ToTypeName((int)calF[i].DataType));

                String value = getValue(cacheDataSet.DataSetType, x8MQ, calF[i].DataType);
                if (value != null)
                {
                    if (value.Length == 0)
                    {
                        // Space일 경우 Empty가 되는 현상을 막기 위해서...
                        value = SP;
                    }
                    field.AppendChild(xmlDocument.CreateTextNode(value));
                }

                rel.AppendChild(field);
            }

            // Each detail set is built again for every master record, and it reads that detail
            // group's set counter on each call.
            if (deSets != null && deSets.Length > 0)
            {
                for (int i = 0; i < deSets.Length; i++)
                {
                    rel.AppendChild(BuildDataSet(dm, deSets[i]));
                }
            }
            ele.AppendChild(rel);
        }

        return ele;
    }

    /// <summary>
    /// Returns the names of all sets whose master name equals setName, in group order, or an empty
    /// array when there are none.
    /// </summary>
    internal String[] GetDetails(DataModule dm, String setName)
    {
        int count = dm.DataSetGroupSize;
        ArrayList deSetL = new ArrayList();
        for (int i = 0; i < count; i++)
        {
            DataSetGroup set = dm.GetDataSetGroup(i);
            String deSetName = set.DataSetName;
            String deMasterSetName = set.MasterSetName;

            if (setName.Equals(deMasterSetName))
            {
                deSetL.Add(deSetName);
            }
        }

        String[] deSets = new String[deSetL.Count];
        deSetL.CopyTo(deSets);

        return deSets;
    }

    /// <summary>
    /// Lists every set except OZParam, detail sets included, with its master name (empty for a root
    /// set). Each set's data fields come first, then its calculated fields, each with name and
    /// type, in the same order the COL elements use.
    /// </summary>
    internal XmlElement BuildFixedMeta(DataModule dm)
    {
        XmlElement ele = xmlDocument.CreateElement("DATASETINFOS");
        XmlElement info = null;

        int count = dm.DataSetGroupSize;
        for (int i = 0; i < count; i++)
        {
            DataSetGroup set = dm.GetDataSetGroup(i);
            String setName = set.DataSetName;
            String masterSetName = set.MasterSetName;

            if (!"OZParam".Equals(setName))
            {
                info = xmlDocument.CreateElement("DATASETINFO");
                info.SetAttribute("NAME", setName);
                info.SetAttribute("MASTERSET", masterSetName);

                zxcZ[] dataF = set.MetaSet.DataFields;
                zxcZ[] calF = set.MetaSet.CalculatedFields;

                XmlElement fInfo = xmlDocument.CreateElement("FIELDINFO");
                XmlElement field = null;

                for (int j = 0; j < dataF.Length; j++)
                {
                    field = xmlDocument.CreateElement("FIELD");
                    field.SetAttribute("NAME", dataF[j].Name);
                    field.SetAttribute("TYPE", DataTypeConvert.ToTypeName((int)dataF[j].DataType));
                    fInfo.AppendChild(field);
                }

                for (int j = 0; j < calF.Length; j++)
                {
                    field = xmlDocument.CreateElement("FIELD");
                    field.SetAttribute("NAME", calF[j].Name);
                    field.SetAttribute("TYPE", DataTypeConvert.ToTypeName((int)calF[j].DataType));
                    fInfo.AppendChild(field);
                }

                info.AppendChild(fInfo);
                ele.AppendChild(info);
            }
        }

        return ele;
    }

    /// <summary>
    /// Set by readParameters from the GZIP, FIXED and BINARYFORMAT elements. Each stays false
    /// unless its element reads true.
    /// </summary>
    private bool isGzip = false;
    private bool isFixed = false;
    private bool isBinaryFormat = false;

    /// <summary>
    /// Reader over the module body, created in BuildXML. The builders seek it to each record, and
    /// getValue advances it field by field.
    /// </summary>
    internal OZDataStream x8MQ;

    /// <summary>
    /// UTFSet streams hold values as text and go to getUTF; every other protocol type goes to the
    /// typed decoder getByteArray.
    /// </summary>
    private String getValue(ProtocolType type, OZDataStream @in, DataType dataType)
    {
        if (ProtocolType.UTFSet == type)
        {
            return getUTF(@in, dataType);
        }
        else
        {
            return getByteArray(@in, dataType);
        }
    }

    /// <summary>
    /// In UTF sets, the numeric, bit and date types are read as a bare string with no null flag.
    /// Binary values always come back gzip-compressed and base64-encoded, whatever BINARYFORMAT
    /// says. CLOB text is base64-encoded without compression, and every other type reads a null
    /// flag before its string.
    /// </summary>
    private String getUTF(OZDataStream @in, DataType dataType)
    {
        switch (dataType)
        {
            case DataType.BIT:
            case DataType.TINYINT:
            case DataType.BIGINT:
            case DataType.NUMERIC:
            case DataType.DECIMAL:
            case DataType.INTEGER:
            case DataType.SMALLINT:
            case DataType.FLOAT:
            case DataType.REAL:
            case DataType.DOUBLE:
            case DataType.DATE:
            case DataType.TIME:
            case DataType.TIMESTAMP:
                {
                    return @in.ReadUTF();
                }
            case DataType.LONGVARBINARY:
            case DataType.VARBINARY:
            case DataType.BINARY:
            case DataType.BLOB:
                {
                    byte[] t;
                    zskZ.Read(out t ,@in);
                    return "data:application/x-gzip-compressed;base64," + Convert.ToBase64String((zskZ.CompressGZip(new MemoryStream(t))).ToArray());
                }
            case DataType.CLOB:
                {
                    // A true flag means null; the string follows only when the flag is false.
                    bool isNull = @in.ReadBoolean();

                    if (isNull)
                    {
                        return null;
                    }

                    String t = isNull ? null : @in.ReadUTF();
                    return "data:;base64," + OZString.ToBase64String(t);
                }
            case DataType.VARCHAR:
            default:
                {
                    bool isNull = @in.ReadBoolean();
                    if (isNull)
                    {
                        return null;
                    }
                    return @in.ReadUTF();
                }
        }
    }

    /// <summary>
    /// Puts a literal T between date and time, uses a 24-hour clock, and writes no fractions and no
    /// offset.
    /// </summary>
    public String FormatTimeStamp(DateTime value)
    {
        return value.ToString("yyyy-MM-dd'T'HH:mm:ss");
    }

    /// <summary>
    /// Keeps only the date part; FormatTime below keeps only the time of day.
    /// </summary>
    public String FormatDate(DateTime value)
    {
        return value.ToString("yyyy-MM-dd");
    }

    public String FormatTime(DateTime value)
    {
        return value.ToString("HH:mm:ss");
    }

    /// <summary>
    /// Decodes one field from binary form and leaves the stream just after it. TINYINT, SMALLINT,
    /// DATE, TIME and TIMESTAMP mark null with the minimum value of the type they read. INTEGER,
    /// BIGINT, REAL, FLOAT, DOUBLE, CLOB and VARCHAR read a null flag first, and BIT, NUMERIC and
    /// DECIMAL have no null marker.
    /// </summary>
    private String getByteArray(OZDataStream @in, DataType dataType)
    {
        Object value = null;
        switch (dataType)
        {
            case DataType.TINYINT:
                {
                    // TINYINT and SMALLINT are both read as a full int, so a stored 7 is rendered
                    // as "7" either way.
                    int t = @in.ReadInt();
                    if (t == Int32.MinValue)
                    {
                        value = null;
                    }
                    else
                    {
                        value = t;
                    }
                    break;
                }
            case DataType.SMALLINT:
                {
                    int t = @in.ReadInt();
                    if (t == Int32.MinValue)
                    {
                        value = null;
                    }
                    else
                    {
                        value = t;
                    }
                    break;
                }
            case DataType.INTEGER:
                {
                    bool isNull = @in.ReadBoolean();

                    if (isNull)
                    {
                        value = null;
                    }
                    else
                    {
                        value = @in.ReadInt();
                    }
                    break;
                }
            case DataType.BIGINT:
                {
                    bool isNull = @in.ReadBoolean();

                    if (isNull)
                    {
                        value = null;
                    }
                    else
                    {
                        value = @in.ReadLong();
                    }
                    break;
                }
            case DataType.REAL:
                {
                    bool isNull = @in.ReadBoolean();

                    if (isNull)
                    {
                        value = null;
                    }
                    else
                    {
                        value = @in.ReadFloat();
                    }
                    break;
                }
            case DataType.FLOAT:
            case DataType.DOUBLE:
                {
                    bool isNull = @in.ReadBoolean();

                    if (isNull)
                    {
                        value = null;
                    }
                    else
                    {
                        value = @in.ReadDouble();
                    }
                    break;
                }
            case DataType.BIT:
                {
                    // BIT has no null form and renders through Boolean.ToString as "True" or
                    // "False".
                    value = @in.ReadBoolean();
                    break;
                }
            case DataType.LONGVARBINARY:
            case DataType.VARBINARY:
            case DataType.BINARY:
            case DataType.BLOB:
                {
                    byte[] t;
                    zskZ.Read(out t, @in);

                    // An empty array is treated as null, so the element gets no text instead of a
                    // bare prefix.
                    if (t.Length == 0)
                    {
                        return null;
                    }

                    StringBuilder builder = new StringBuilder();
                    // Without BINARYFORMAT the bytes are base64-encoded as they are; for example,
                    // bytes 1, 2, 3 give "data:;base64,AQID". With it, they are gzip-compressed
                    // first and the prefix names the gzip type.
                    if (!isBinaryFormat)
                    {
                        builder.Append("data:;base64,");
                        builder.Append(Convert.ToBase64String(t));
                    }
                    else
                    {
                        builder.Append("data:application/x-gzip-compressed;base64,");
                        byte[] tt = (zskZ.CompressGZip(new MemoryStream(t))).ToArray();
                        builder.Append(Convert.ToBase64String(tt));
                    }
                    return builder.ToString();
                }
            case DataType.NUMERIC:
            case DataType.DECIMAL:
                {
                    // Decimal values arrive as text, so their digits are passed on without numeric
                    // conversion.
                    value = @in.ReadUTF();
                    break;
                }
            case DataType.DATE:
                {
                    long t = @in.ReadLong();

                    if (Int64.MinValue == t)
                    {
                        value = null;
                    }
                    else
                    {
                        // The long is converted by OZSystem.ToDateTime and then formatted; only
                        // the date part is kept here.
                        DateTime v = OZSystem.ToDateTime(t);
                        value = FormatDate(v);
                    }
                    break;
                }
            case DataType.TIME:
                {
                    long t = @in.ReadLong();

                    if (Int64.MinValue == t)
                    {
                        value = null;
                    }
                    else
                    {
                        DateTime v = OZSystem.ToDateTime(t);
                        value = FormatTime(v);
                    }
                    break;
                }
            case DataType.TIMESTAMP:
                {
                    long t = @in.ReadLong();
                    if (Int64.MinValue == t)
                    {
                        value = null;
                    }
                    else
                    {
                        DateTime v = OZSystem.ToDateTime(t);
                        value = FormatTimeStamp(v);
                    }
                    break;
                }
            case DataType.CLOB:
                {
                    bool isNull = @in.ReadBoolean();
                    if (isNull)
                    {
                        return null;
                    }

                    String t = @in.ReadUTF();
                    StringBuilder builder = new StringBuilder();
                    if (!isBinaryFormat)
                    {
                        builder.Append("data:;base64,");
                        builder.Append(OZString.ToBase64String(t));
                    }
                    else
                    {
                        // The compressed bytes are the text in UTF-8.
                        byte[] tt = (zskZ.CompressGZip(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(t)))).ToArray();
                        builder.Append("data:application/x-gzip-compressed;base64,");
                        builder.Append(Convert.ToBase64String(tt));
                    }

                    return builder.ToString();
                }
            case DataType.VARCHAR:
            default:
                {
                    bool isNull = @in.ReadBoolean();

                    // A true flag gives null and skips the string read.
                    value = isNull ? null : @in.ReadUTF();
                    break;
                }
        }

        // Every non-null value except binary and CLOB ends here as its ToString text; for example,
        // an INTEGER 42 becomes "42".
        if (value == null)
        {
            return null;
        }
        return value.ToString();
    }

    /// <summary>
    /// A zero-width space used in place of an empty string so that the field element still gets a
    /// text node, while a null value leaves the element empty.
    /// </summary>
    static String SP = "\u200b";
}
