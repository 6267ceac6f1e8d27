/*
 * Turns an XML data-service request into one data-module request, and turns the module's response
 * into JSON text. Wrap parses the XML through readParameters, which also sets the gzip, fixed and
 * binary flags on this instance. Unwrap relies on those flags later, so they only take effect when
 * Wrap and Unwrap run on the same instance, Wrap first. BuildJSON sets up two shared fields: the
 * writer OUT and the record stream IN. The build methods write JSON tokens to OUT, while getValue
 * reads each field value from IN at a record position chosen by the dataset builders. The output
 * is either nested objects per dataset or, in fixed form, a metadata array plus value-only row
 * arrays, optionally gzip-compressed.
 */
using System;
using System.IO;
using System.Web.Services.Protocols;
using log4net;
using System.Xml;
using System.Collections;


using oz.dm;
using oz.dm.meta;
using oz.dm.mid;
using oz.framework.errorcode;
using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.framework.db;
using oz.framework.ws;
using oz.util;
using DataServiceWrapper = WebServiceWrapper;
using DataServiceResult = oz.framework.ws.WSResponse;
using OZCPResponse = OZMessage;
using DataServiceException = oz.framework.ws.OZWebServiceException;
using NameValuePair = oz.framework.ws.RequestParam;
using DataModule = oz.dm.mid.DataModule;
using CompressUtil = IOUtil;
using DataSetRecordInfo = RecordInfo;
using ICalField = oz.dm.mid.RawField;
using DataSet = oz.dm.mid.DataSet;

class JSONDataServiceWrapper : DataServiceWrapper
{
    const String COMMA = ",";
    const String DOUBLE_QUOTE = "\"";
    const String COLON = ":";
    const String OPEN_BRACE = "{";
    const String CLOSE_BRACE = "}";
    const String OPEN_BRACKET = "[";
    const String CLOSE_BRACKET = "]";
    /// <summary>
    /// Name of the dataset group that every output loop skips.
    /// </summary>
    const String FRM_DATASET_PARAM = "OZParam";

    /// <summary>
    /// Newline and tab used only for indentation of the generated JSON; AddTab repeats TAP once per
    /// level.
    /// </summary>
    const String ENTER = "\n";
    const String TAP = "\t";

    /// <summary>
    /// Indexed by a 4-bit value 0 to 15 in hex(), giving uppercase digits.
    /// </summary>
    static String[] HEX_CODE = new String[] { "0", "1", "2",
          "3", "4", "5", "6", "7", "8",
          "9", "A", "B", "C", "D", "E", "F" };

    // gzip
    protected bool gZipFormat = false;

    // data slim format
    private bool fixedFormat = false;

    // binary format
    private bool binaryFormat = false;

    /// <summary>
    /// Both streams are replaced at the start of each BuildJSON call, and every build method below
    /// writes to OUT and reads from IN, so they are only meaningful while BuildJSON runs.
    /// </summary>
    internal StreamWriter OUT;
    internal OZDataStream IN;

    /// <summary>
    /// Always yields exactly one request, built from the whole XML document.
    /// </summary>
    internal override OZCPRequest[] Wrap(XmlTextReader reader)
    {
        if (logger.IsDebugEnabled)
        {
            logger.Debug("Start to read DataModule OZ Dataservice");
        }
        FrameworkRequestDataModule request = OZFrameworkFactory
            .GetClass(typeof(FrameworkRequestDataModule).FullName) as FrameworkRequestDataModule;
        try
        {
            readParameters(request, reader);
        }
        catch (SoapException)
        {
            throw;
        }
        catch (Exception e)
        {
            throw new SoapException(e.Message, SoapException.ClientFaultCode);
        }
        OZCPRequest[] requests = new OZCPRequest[1];
        requests[0] = request;
        return requests;
    }

    internal override DataServiceResult Unwrap(OZCPResponse[] responses)
    {
        // Only the first response is read; anything that is not a FrameworkResponseDataModule,
        // including null, ends in a user-error exception.
        FrameworkResponseDataModule response = responses[0] as FrameworkResponseDataModule;
        if (response == null)
        {
            String msg = "Illegal message state. Concurrent data module is not supported";
            logger.Error(msg);
            throw new DataServiceException(OZErrorCode.WEBSERVICE_USER_ERROR, msg);
        }

        // The JSON stream, possibly gzip-compressed by BuildJSON, becomes the service result.
        return new JSONDataModule(BuildJSON(rewind(response.DataModule)));
    }

    /// <summary>
    /// Reads an element this wrapper does not know (subclasses add their own options); false if
    /// the element is not an option.
    /// </summary>
    protected virtual bool readOption(XmlTextReader reader)
    {
        return false;
    }

    /// <summary>
    /// A single forward pass over the XML that fills the request as elements appear. The local list
    /// vec holds whatever collection is being filled: OZPARAMS, INVALIDSET, MAXROWSOFSET and
    /// MASTERPARAMETERLIST start tags replace it, and their end tags copy it into the request and
    /// reset it to null.
    /// </summary>
    private void readParameters(FrameworkRequestDataModule request, XmlTextReader reader)
    {
        // refresh is always true
        request.ForceRefresh = true;
        // batch is always DSL command
        request.FetchMode = BindingType.Batch;
        // These defaults stand unless the matching element appears later in the XML.
        request.CacheDataModuleType = DataModuleType.MemoryCache;
        // there is no command type attribute. codemode is always 380
        request.MessageCode = 380;

        request.Parameters = new OZAttributeList();
        String name;

        // invalid sets and odi name and category name and output dataset name
        ArrayList vec = null;

        // ozparams
        try
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Self-closing elements carry no text and are skipped, so a self-closing
                        // PARAM adds no pair. MASTERPARAMETER is the exception, because its start
                        // tag alone opens a nested list even when written as an empty element.
                        if (reader.IsEmptyElement
                            && "MASTERPARAMETER" != reader.LocalName)
                            continue;

                        switch (reader.LocalName)
                        {
                            case "OZDATA":
                                break; // do nothing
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
                                // MEMORYCACHE
                                name = reader.ReadString();
                                // The comparison is exact and case-sensitive: "MEMORY" selects
                                // MemoryCache, while anything else, even "memory" or an empty
                                // value, selects FileCache.
                                request.CacheDataModuleType =
                                    ("MEMORY" == name ? DataModuleType.MemoryCache
                                    : DataModuleType.FileCache);
                                break;
                            case "FETCHUNIT":
                                // BATCH
                                request.MessageCode = ("PER_DATASET" == reader
                                              .ReadString() ? 383
                                              : 380);
                                break;
                            case "OZPARAMS":
                                vec = new ArrayList();
                                break;
                            case "PARAM":
                                // Inside a MASTERPARAMETER the last entry of vec is a nested list,
                                // so the new pair goes into that list; otherwise the pair is
                                // appended to vec. PARAM therefore has to appear inside one of the
                                // list-opening elements.
                                if (vec.Count == 0)
                                {
                                    vec.Add(new NameValuePair());
                                }
                                else
                                {
                                    if (vec[vec.Count - 1] is ArrayList)
                                    {
                                        ArrayList sVec = (ArrayList)vec[vec.Count - 1];
                                        sVec.Add(new NameValuePair());
                                    }
                                    else
                                    {
                                        vec.Add(new NameValuePair());
                                    }
                                }
                                break;
                            case "NAME":
                                name = reader.ReadString();
                                // Outside any list, NAME is taken as the output dataset name;
                                // inside a list it names the newest pair, nested or not.
                                if (vec == null)
                                {
                                    // for outputdataset name
                                    request.DataSetName = name;
                                }
                                else if (vec[vec.Count - 1] is NameValuePair)
                                {
                                    ((NameValuePair)vec[vec.Count - 1]).Name = name;
                                }
                                else if (vec[vec.Count - 1] is ArrayList)
                                {
                                    ArrayList vec2 = (ArrayList)vec[vec.Count - 1];
                                    ((NameValuePair)vec2[vec2.Count - 1]).Name = name;
                                }
                                break;
                            case "VALUE":
                                name = reader.ReadString();
                                if (vec[vec.Count - 1] is NameValuePair)
                                {
                                    ((NameValuePair)vec[vec.Count - 1]).Value = name;
                                }
                                else if (vec[vec.Count - 1] is ArrayList)
                                {
                                    ArrayList vec2 = (ArrayList)vec[vec.Count - 1];
                                    ((NameValuePair)vec2[vec2.Count - 1]).Value = name;
                                }
                                break;
                            case "TYPE":
                                name = reader.ReadString();
                                // TYPE is only kept for master-parameter pairs, where it later
                                // picks the field's data type; elsewhere the text is read and
                                // dropped.
                                if (vec[vec.Count - 1] is ArrayList)
                                {
                                    ArrayList vec2 = (ArrayList)vec[vec.Count - 1];
                                    ((NameValuePair)vec2[vec2.Count - 1]).Type = name;
                                }
                                break;
                            case "MAXROW":
                                // Sets the row limit on the newest pair, which inside MAXROWSOFSET
                                // is the one opened by the preceding DATASET.
                                if (vec == null)
                                {
                                    break;
                                }
                                ((NameValuePair)vec[vec.Count - 1]).Max = OZString.ParseInt(reader.ReadString());
                                break;
                            case "INVALIDSET":
                                vec = new ArrayList();
                                break;
                            case "DATASET":
                                // Inside INVALIDSET or MAXROWSOFSET each DATASET opens a pair that
                                // the following NAME and MAXROW fill.
                                if (vec == null)
                                {
                                    break;
                                }
                                vec.Add(new NameValuePair());
                                break;
                            case "MAXROWSOFSET":
                                vec = new ArrayList();
                                break;
                            case "MASTERPARAMETERLIST":
                                vec = new ArrayList();
                                break;
                            case "MASTERPARAMETER":
                                // Each MASTERPARAMETER gets its own nested list, which becomes one
                                // field collection at the end of MASTERPARAMETERLIST.
                                vec.Add(new ArrayList());
                                break;
                            case "GZIP": // gzip
                                name = reader.ReadString();
                                // Only a case-insensitive "true" turns the flag on; any other
                                // text, including empty, turns it off. FIXED and BINARYFORMAT
                                // below follow the same rule.
                                if (name != null &&
                                    OZString.EqualsIgnoreCase(name, "true"))
                                {
                                    gZipFormat = true;
                                }
                                else
                                {
                                    gZipFormat = false;
                                }
                                break;
                            case "FIXED": // data slim format
                                name = reader.ReadString();
                                if (name != null &&
                                    OZString.EqualsIgnoreCase(name, "true"))
                                {
                                    fixedFormat = true;
                                }
                                else
                                {
                                    fixedFormat = false;
                                }
                                break;
                            case "BINARYFORMAT": // binary format
                                name = reader.ReadString();
                                if (name != null &&
                                    OZString.EqualsIgnoreCase(name, "true"))
                                {
                                    binaryFormat = true;
                                }
                                else
                                {
                                    binaryFormat = false;
                                }
                                break;
                            default:
                                // Unknown elements are offered to readOption first. If it does not
                                // claim them they are only logged, and parsing goes on.
                                if (!readOption(reader)) logger.Error("Unexpected element name; " + reader.LocalName);
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        switch (reader.LocalName)
                        {
                            case "PARAM":
                                // At every PARAM end, all pairs collected so far are copied into
                                // Parameters by name, so earlier pairs are rewritten each time and
                                // a repeated name keeps its last value. For example, A=1 then A=2
                                // leaves A as 2. Nested master-parameter lists are not pairs and
                                // are passed over.
                                if (vec == null)
                                {
                                    break;
                                }
                                foreach (object item in vec)
                                {
                                    NameValuePair param = item as NameValuePair;
                                    if (param == null)
                                    {
                                        continue;
                                    }
                                    request.Parameters[param.Name] = param.Value;
                                }
                                break;
                            case "OZPARAMS":
                                // Clearing the list here lets a later NAME outside any list set
                                // the output dataset name.
                                vec = null;
                                break;
                            case "INVALIDSET":
                                if (vec != null)
                                {
                                    // Set names are stored in the order their DATASET elements
                                    // appeared.
                                    request.NotUsedSets = new String[vec.Count];
                                    for (int i = 0; i < vec.Count; i++)
                                    {
                                        request.NotUsedSets[i] = ((NameValuePair)vec[i]).Name;
                                    }
                                }
                                vec = null;
                                break;
                            case "MAXROWSOFSET":
                                if (vec != null)
                                {
                                    // Each DATASET pair becomes one limit holding its name and
                                    // MAXROW value.
                                    request.MaxRows = new OZMaxRow[vec.Count];
                                    for (int j = 0; j < vec.Count; j++)
                                    {
                                        NameValuePair param = (NameValuePair)vec[j];
                                        request.MaxRows[j] =
                                            new OZMaxRow(param.Name, param.Max);
                                    }
                                }
                                vec = null;
                                break;
                            case "MASTERPARAMETERLIST":
                                if (vec != null)
                                {
                                    // One field collection per MASTERPARAMETER, in document order,
                                    // and one field per nested PARAM, with its type converted from
                                    // the TYPE text.
                                    request.ReferencingFields = new OZFieldCollections(vec.Count);
                                    for (int i = 0; i < vec.Count; i++)
                                    {
                                        ArrayList vec2 = (ArrayList)vec[i];
                                        request.ReferencingFields.Add(new OZFieldCollection());
                                        for (int j = 0; j < vec2.Count; j++)
                                        {
                                            NameValuePair param = (NameValuePair)vec2[j];
                                            OZBasicDataField field = new OZBasicDataField();
                                            field.FieldName = param.Name;
                                            field.Value = param.Value;
                                            field
                                                .FieldType = DataTypeConvert.GetDataType(param.Type);
                                            request.ReferencingFields[i].Add(field);
                                        }
                                    }
                                }
                                vec = null;
                                break;
                        }
                        break;
                }
            }
        }
        finally
        {
            // The reader is closed on every exit, including exceptions, so the caller cannot read
            // from it afterwards.
            reader.Close();
        }
    }

    /// <summary>
    /// Writes the whole module as one JSON object into memory, then returns a fresh stream over the
    /// bytes, gzip-compressed when the GZIP flag was set.
    /// </summary>
    internal MemoryStream BuildJSON(DataModule dm)
    {
        MemoryStream baos = new MemoryStream();
        OUT = new StreamWriter(baos);
        Stream ins = dm.Body;
        // IN reads the module body, and each dataset builder moves its position to one record
        // before reading that record's values.
        IN = new OZDataStream(ins);
        OUT.Write(OPEN_BRACE);
        OUT.Write(ENTER);

        // In fixed form the metadata array is written first. BuildFixedData then opens with a
        // comma so that "datasets" follows "datasetinfo" inside the same object.
        if (fixedFormat)
        {
            BuildFixedMeta(dm);
            BuildFixedData(dm);
        }
        else
        {
            BuildData(dm);
        }

        OUT.Write(ENTER);
        OUT.Write(CLOSE_BRACE);

        // The flush must come before ToArray; otherwise characters still buffered in the writer
        // would be missing from the copied bytes.
        OUT.Flush();
        byte[] b = baos.ToArray();
        OUT.Close();
        baos.Close();
        baos = null;

        // A new stream over the copied bytes starts at position 0, so callers can read it from the
        // beginning.
        baos = new MemoryStream(b);
        if (gZipFormat)
        {
            return CompressUtil.CompressGZip(baos);

        }
        else
        {
            return baos;
        }
    }

    /// <summary>
    /// Writes each top-level dataset as a "name":[rows] member. Detail sets are emitted inside
    /// their master's rows by BuildDataRow, so only sets with an empty master name are handled
    /// here.
    /// </summary>
    internal void BuildData(DataModule dm)
    {
        // Stays true until the first set is written, so a comma goes only between sets. For
        // top-level sets A and B the output is "A":[...], a comma and newline, then "B":[...].
        bool committed = true;
        for (int i = 0, size = dm.DataSetGroupSize; i < size; i++)
        {
            DataSetGroup dsg = dm.GetDataSetGroup(i);
            String setName = dsg.DataSetName;
            String masterSet = dsg.MasterSetName;

            if (FRM_DATASET_PARAM.Equals(setName))
                continue;

            // build only top level datasets
            if ("".Equals(masterSet))
            {
                if (committed)
                {
                    committed = false;
                }
                else
                {
                    OUT.Write(COMMA);
                    OUT.Write(ENTER);
                }
                BuildDataSet(dm, setName, 1);
            }
        }
    }

    /// <summary>
    /// Adds a "datasets" array holding one object per top-level set at indent 2; nested sets appear
    /// inside each row by way of BuildFixedDataSet.
    /// </summary>
    internal void BuildFixedData(DataModule dm)
    {
        OUT.Write(COMMA);
        OUT.Write(ENTER);
        AddTab(1);
        addName("datasets", true);
        OUT.Write(OPEN_BRACKET);
        bool committed = true;
        for (int i = 0, size = dm.DataSetGroupSize; i < size; i++)
        {
            DataSetGroup dsg = dm.GetDataSetGroup(i);
            String setName = dsg.DataSetName;
            String masterSet = dsg.MasterSetName;

            if (FRM_DATASET_PARAM.Equals(setName))
                continue;

            // build only top level datasets
            if ("".Equals(masterSet))
            {
                if (committed)
                {
                    committed = false;
                }
                else
                {
                    OUT.Write(COMMA);
                    OUT.Write(ENTER);
                }
                BuildFixedDataSet(dm, setName, 2);
            }
        }
        OUT.Write(ENTER);
        AddTab(1);
        OUT.Write(CLOSE_BRACKET);
    }

    /// <summary>
    /// Emits one {name, masterset, fieldinfo} entry for every group except OZParam, detail sets
    /// included, so the client gets the field names and types in the order that the value-only rows
    /// use.
    /// </summary>
    internal void BuildFixedMeta(DataModule dm)
    {
        OUT.Write(ENTER);
        AddTab(1);
        addName("datasetinfo", true);
        OUT.Write(OPEN_BRACKET);
        bool committed = true;
        for (int i = 0, size = dm.DataSetGroupSize; i < size; i++)
        {
            DataSetGroup dsg = dm.GetDataSetGroup(i);
            String setName = dsg.DataSetName;
            String masterSet = dsg.MasterSetName;

            if (FRM_DATASET_PARAM.Equals(setName))
                continue;

            ICalField[] dataFields = dsg.MetaSet.DataFields;
            ICalField[] calFields = dsg.MetaSet.CalculatedFields;

            // A comma goes before every entry after the first, and committed is cleared at the end
            // of each pass.
            if (!committed)
            {
                OUT.Write(COMMA);
            }
            OUT.Write(ENTER);
            AddTab(2);
            OUT.Write(OPEN_BRACE);
            OUT.Write(ENTER);
            AddTab(3);
            addName("name", true);
            addName(setName, false);
            OUT.Write(COMMA);
            OUT.Write(ENTER);
            AddTab(3);
            addName("masterset", true);
            addName(masterSet, false);
            OUT.Write(COMMA);
            OUT.Write(ENTER);
            AddTab(3);
            addName("fieldinfo", true);
            OUT.Write(OPEN_BRACKET);
            // The last data field gets a trailing comma only when calculated fields follow. For
            // example, with 2 data fields and 1 calculated field, fieldSize is 3, so data fields 0
            // and 1 get commas and the single calculated field gets none.
            int fieldSize = dataFields.Length + calFields.Length;
            for (int j = 0; j < dataFields.Length; j++)
            {
                OUT.Write(ENTER);
                AddTab(4);
                OUT.Write(OPEN_BRACE);
                addName("name", true);
                addName(dataFields[j].Name, false);
                OUT.Write(COMMA);
                addName("type", true);
                addName(DataTypeConvert.ToTypeName((int)dataFields[j].DataType), false);
                OUT.Write(CLOSE_BRACE);
                if (j < fieldSize - 1)
                {
                    OUT.Write(COMMA);
                }
            }

            for (int j = 0; j < calFields.Length; j++)
            {
                OUT.Write(ENTER);
                AddTab(4);
                OUT.Write(OPEN_BRACE);
                addName("name", true);
                addName(calFields[j].Name, false);
                OUT.Write(COMMA);
                addName("type", true);
                addName(DataTypeConvert.ToTypeName((int)calFields[j].DataType), false);
                OUT.Write(CLOSE_BRACE);
                if (j < calFields.Length - 1)
                {
                    OUT.Write(COMMA);
                }
            }
            OUT.Write(ENTER);
            AddTab(3);
            OUT.Write(CLOSE_BRACKET);
            OUT.Write(ENTER);
            AddTab(2);
            OUT.Write(CLOSE_BRACE);
            committed = false;
        }

        OUT.Write(ENTER);
        AddTab(1);
        OUT.Write(CLOSE_BRACKET);
    }

    /// <summary>
    /// Unlike addName, the field name passes through ConvertString, so it is escaped and quoted
    /// before the colon.
    /// </summary>
    internal void AddField(String fieldName)
    {
        OUT.Write(ConvertString(fieldName));
        OUT.Write(COLON);
    }

    /// <summary>
    /// Writes one record as an object of name:value members, data fields first and then calculated
    /// fields. The values are read one after another from IN in that order, so the caller must have
    /// set IN to the record's start and the field order must match the stored layout.
    /// </summary>
    internal void BuildDataRow(DataModule dm, ProtocolType dataSetType,
        ICalField[] iDataFields, ICalField[] iCalFields, String[] detailSets, int tapCount)
    {
        OUT.Write(OPEN_BRACE);
        // When detail sets follow, the members start on a new indented line so the nested arrays
        // can sit below them.
        if (detailSets != null && detailSets.Length > 0)
        {
            OUT.Write(ENTER);
            AddTab(tapCount + 2);
        }

        int size = iDataFields.Length + iCalFields.Length;

        for (int i = 0; i < iDataFields.Length; i++)
        {
            AddField(iDataFields[i].Name);
            OUT.Write(getValue(dataSetType, IN, iDataFields[i].DataType));
            // The last data field gets a comma only when calculated fields follow, just as in
            // BuildFixedMeta.
            if (i < size - 1)
            {
                OUT.Write(COMMA);
            }

        }

        for (int i = 0; i < iCalFields.Length; i++)
        {
            AddField(iCalFields[i].Name);
            OUT.Write(getValue(dataSetType, IN, iCalFields[i].DataType));
            if (i < iCalFields.Length - 1)
            {
                OUT.Write(COMMA);
            }

        }


        // Detail sets come after all the fields because each nested BuildDataSet moves IN.Position
        // to detail records; the parent's values must already have been read by then.
        if (detailSets != null && detailSets.Length > 0)
        {
            for (int i = 0; i < detailSets.Length; i++)
            {
                OUT.Write(COMMA);
                OUT.Write(ENTER);
                // BuildDataSet writes its own "name": prefix, so each detail array becomes a
                // member of this row object.
                BuildDataSet(dm, detailSets[i], tapCount + 2);
            }
            OUT.Write(ENTER);
            AddTab(tapCount + 1);
        }

        OUT.Write(CLOSE_BRACE);
    }

    /// <summary>
    /// Writes only the comma-separated values of one record, in the same order as BuildDataRow,
    /// then closes the "row" array that BuildFixedDataSet opened.
    /// </summary>
    internal void BuildFixedDataRow(DataModule dm, ProtocolType dataSetType,
        ICalField[] iDataFields, ICalField[] iCalFields, String[] detailSets, int tapCount)
    {
        int size = iDataFields.Length + iCalFields.Length;

        for (int i = 0; i < iDataFields.Length; i++)
        {
            OUT.Write(getValue(dataSetType, IN, iDataFields[i].DataType));
            if (i < size - 1)
            {
                OUT.Write(COMMA);
            }

        }

        for (int i = 0; i < iCalFields.Length; i++)
        {
            OUT.Write(getValue(dataSetType, IN, iCalFields[i].DataType));
            if (i < iCalFields.Length - 1)
            {
                OUT.Write(COMMA);
            }

        }
        OUT.Write(CLOSE_BRACKET);
    }

    /// <summary>
    /// Writes "setName":[ ... ] with one object per record of the set's current DataSet, recursing
    /// into detail sets through BuildDataRow.
    /// </summary>
    internal void BuildDataSet(DataModule dm,
        String setName, int tapCount)
    {
        DataSetGroup dsg = dm.GetDataSetGroup(setName);
        ICalField[] dataFields = dsg.MetaSet.DataFields;
        ICalField[] calFields = dsg.MetaSet.CalculatedFields;
        // The OZParam set is left out only when it has no fields at all.
        if (setName.Equals(FRM_DATASET_PARAM)
            && dataFields.Length == 0 && calFields.Length == 0)
            return;

        // Rows are taken from the DataSet that the group reports through GetSetIDIndex.
        int idIndex = dsg.GetSetIDIndex();
        DataSet ds = dsg[idIndex];
        int size = ds.RowCount;
        String[] details = GetDetails(dm, setName);

        AddTab(tapCount);
        addName(setName);

        OUT.Write(ENTER);
        AddTab(tapCount);
        OUT.Write(OPEN_BRACKET);
        AddTab(tapCount);

        int count = 0;

        bool found = true;
        String[] tDetail = null;
        // Detail sets whose name matches a data field name, ignoring case, are dropped and not
        // nested; found stays true only when no field matched.
        if (details != null && details.Length > 0)
        {
            ArrayList vec = new ArrayList();
            for (int i = 0; i < details.Length; i++)
            {
                found = true;
                for (int j = 0; j < dataFields.Length; j++)
                {
                    if (OZString.EqualsIgnoreCase(dataFields[j].Name, details[i]))
                    {
                        found = false;
                    }
                }
                if (found)
                {
                    vec.Add(details[i]);
                }
            }

            tDetail = new String[vec.Count];
            vec.CopyTo(tDetail);
        }
        details = tDetail;


        foreach (DataSetRecordInfo info in ds.RecordInfos)
        {
            OUT.Write(ENTER);
            AddTab(tapCount + 1);

            // Each record is located by its stored position before its values are read.
            IN.Position = info.Position;

            BuildDataRow(dm, ds.DataSetType, dataFields, calFields, details, tapCount);
            // The comma test compares against RowCount, so it expects RecordInfos to hold exactly
            // RowCount entries.
            if (count < size - 1)
            {
                OUT.Write(COMMA);
            }
            count++;
        }
        OUT.Write(ENTER);
        AddTab(tapCount);
        OUT.Write(CLOSE_BRACKET);
    }

    /// <summary>
    /// Writes {"name":..., "rows":[ ... ]} for one set. Each row is {"row":[values]}, plus a
    /// "datasets" array of nested detail sets when the set has any.
    /// </summary>
    internal void BuildFixedDataSet(DataModule dm,
        String setName, int tapCount)
    {
        DataSetGroup dsg = dm.GetDataSetGroup(setName);
        ICalField[] dataFields = dsg.MetaSet.DataFields;
        ICalField[] calFields = dsg.MetaSet.CalculatedFields;
        if (setName.Equals(FRM_DATASET_PARAM)
            && dataFields.Length == 0 && calFields.Length == 0)
            return;

        int idIndex = dsg.GetSetIDIndex();
        DataSet ds = dsg[idIndex];
        int size = ds.RowCount;

        OUT.Write(ENTER);
        AddTab(tapCount);
        OUT.Write(OPEN_BRACE);
        OUT.Write(ENTER);

        AddTab(tapCount + 1);
        addName("name", true);
        addName(setName, false);
        OUT.Write(COMMA);

        OUT.Write(ENTER);
        AddTab(tapCount + 1);
        addName("rows", true);
        OUT.Write(OPEN_BRACKET);

        int index = 0;
        foreach (DataSetRecordInfo info in ds.RecordInfos)
        {
            if (index > 0)
            {
                OUT.Write(COMMA);
            }
            // Detail names are looked up again for every row and, unlike BuildDataSet, are not
            // checked against field names.
            String[] details = GetDetails(dm, setName);
            OUT.Write(ENTER);
            AddTab(tapCount + 2);
            OUT.Write(OPEN_BRACE);
            if (details.Length > 0)
            {
                OUT.Write(ENTER);
                AddTab(tapCount + 3);
            }
            addName("row", true);
            OUT.Write(OPEN_BRACKET);

            IN.Position = info.Position;

            // BuildFixedDataRow writes the values and the closing bracket of "row".
            BuildFixedDataRow(dm, ds.DataSetType, dataFields, calFields, details, tapCount);
            if (details.Length > 0)
            {
                OUT.Write(COMMA);

                OUT.Write(ENTER);
                AddTab(tapCount + 3);
                addName("datasets", true);
                OUT.Write(OPEN_BRACKET);
            }

            for (int i = 0; i < details.Length; i++)
            {
                if (i > 0)
                {
                    OUT.Write(COMMA);
                }
                // Nested sets are indented four levels deeper than this set's object.
                BuildFixedDataSet(dm, details[i], tapCount + 4);
            }
            if (details.Length > 0)
            {
                OUT.Write(ENTER);
                AddTab(tapCount + 3);
                OUT.Write(CLOSE_BRACKET);
                OUT.Write(ENTER);
                AddTab(tapCount + 2);
            }
            OUT.Write(CLOSE_BRACE);

            index++;
        }

        OUT.Write(ENTER);
        AddTab(tapCount + 1);
        OUT.Write(CLOSE_BRACKET);
        OUT.Write(ENTER);
        AddTab(tapCount);
        OUT.Write(CLOSE_BRACE);
    }

    /// <summary>
    /// Writes count tab characters; zero or a negative count writes nothing.
    /// </summary>
    private void AddTab(int count)
    {
        for (int i = 0; i < count; i++)
        {
            OUT.Write(TAP);
        }
    }

    /// <summary>
    /// The name is written unescaped between quotes, followed by a colon.
    /// </summary>
    private void addName(String name)
    {
        OUT.Write(DOUBLE_QUOTE);
        OUT.Write(name);
        OUT.Write(DOUBLE_QUOTE);
        OUT.Write(COLON);
    }

    /// <summary>
    /// The same as addName(name) but with an optional colon, so it also serves for writing quoted
    /// string values.
    /// </summary>
    private void addName(String name, bool isColon)
    {
        OUT.Write(DOUBLE_QUOTE);
        OUT.Write(name);
        OUT.Write(DOUBLE_QUOTE);
        if (isColon)
        {
            OUT.Write(COLON);
        }
    }

    /// <summary>
    /// Collects, in group order, the names of every group whose master set name equals setName. The
    /// result is an empty array, never null, when the set has no details.
    /// </summary>
    internal String[] GetDetails(DataModule dm, String setName)
    {
        int size = dm.DataSetGroupSize;
        ArrayList detailSets = new ArrayList();
        for (int i = 0; i < size; i++)
        {
            DataSetGroup group = dm.GetDataSetGroup(i);
            String childSetName = group.DataSetName;
            String masterSetName = group.MasterSetName;
            if (setName.Equals(masterSetName))
            {
                detailSets.Add(childSetName);
            }
        }
        String[] details = new String[detailSets.Count];
        detailSets.CopyTo(details);

        return details;
    }

    /// <summary>
    /// Builds a quoted JSON string literal. A null input gives an empty string with no quotes at
    /// all.
    /// </summary>
    internal String ConvertString(String strval)
    {
        if (strval == null)
        {
            return "";
        }

        ubjMsgWriter outBuffer = new ubjMsgWriter();
        outBuffer.writeChar('\"');

        for (int i = 0; i < strval.Length; i++)
        {
            char ch = strval[i];
            if (ch < ' ')
            {

                switch (ch)
                {
                    case '\b':
                        outBuffer.write("\\b");
                        break;
                    case '\f':
                        outBuffer.write("\\f");
                        break;
                    case '\n':
                        outBuffer.write("\\n");
                        break;
                    case '\r':
                        outBuffer.write("\\r");
                        break;
                    case '\t':
                        outBuffer.write("\\t");
                        break;
                    default:
                        String codeStr = "\\u00" + hex(strval[i]);
                        outBuffer.write(codeStr);
                        break;
                }

            }
            else
            {
                // A backslash or double quote gets a preceding backslash, so a"b is written as
                // a\"b.
                if (ch == '\\' || ch == '\"')
                {
                    outBuffer.writeChar('\\');
                }
                outBuffer.writeChar(ch);
            }
        }

        outBuffer.writeChar('"');
        return outBuffer.bodyData();
    }

    /// <summary>
    /// Returns the low 8 bits as two uppercase hex digits. For example, 31 gives HEX_CODE[1] +
    /// HEX_CODE[15], which is "1F".
    /// </summary>
    internal String hex(int b)
    {
        return HEX_CODE[(b >> 4) & 0x0F] + HEX_CODE[b & 0x0F];
    }

    /// <summary>
    /// The dataset's protocol type decides how values are stored in the body: UTFSet values are
    /// read as text, and all others in the typed binary layout.
    /// </summary>
    private String getValue(ProtocolType type, OZDataStream input, DataType dataType)
    {
        if (ProtocolType.UTFSet == type)
        {
            return getUTF(input, dataType);
        }
        else
        {
            return getByteArray(input, dataType);
        }
    }

    /// <summary>
    /// Reads one text-encoded value. Numeric, bit and date/time values are returned as the stored
    /// text without quotes, so they appear as bare JSON tokens.
    /// </summary>
    protected String getUTF(OZDataStream input, DataType dataType)
    {
        bool isNull;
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
                return input.ReadUTF();
            case DataType.LONGVARBINARY:
            case DataType.VARBINARY:
            case DataType.BINARY:
            case DataType.BLOB:
                byte[] binaryBytes;

                // Binary values become a quoted base64 data URI; there is no null flag in this
                // layout.
                CompressUtil.Read(out binaryBytes, input);
                return ConvertString("data:;base64," + Convert.ToBase64String(binaryBytes));

            case DataType.CLOB:
                // CLOB values carry a null flag first. A set flag yields the JSON literal null,
                // and otherwise the text is base64-encoded into a data URI.
                isNull = input.ReadBoolean();

                if (isNull)
                {
                    return "null";
                }
                String clob = input.ReadUTF();

                return ConvertString("data:;base64," + OZString.ToBase64String(clob));

            default:
                isNull = input.ReadBoolean();

                // Any other type is a null flag followed by text, which is quoted and escaped.
                return (isNull ? "null" : ConvertString(input.ReadUTF()));
        }

    }

    /// <summary>
    /// Reads one value in the typed binary layout and returns its JSON form. Some types mark null
    /// with a leading flag, and others with an extreme sentinel value.
    /// </summary>
    private String getByteArray(OZDataStream input, DataType dataType)
    {
        bool isNull;
        object retVal;
        switch (dataType)
        {

            case DataType.TINYINT:
            case DataType.SMALLINT:
                // There is no null flag here; int.MinValue stands for null.
                int iSmallvalue = input.ReadInt();
                if (iSmallvalue == int.MinValue)
                {
                    retVal = "null";
                }
                else
                {
                    retVal = iSmallvalue;
                }
                break;
            case DataType.INTEGER:
                isNull = input.ReadBoolean();

                // INTEGER and BIGINT are preceded by a null flag.
                retVal = isNull ? (object)"null" : input.ReadInt();
                break;
            case DataType.BIGINT:
                isNull = input.ReadBoolean();

                retVal = isNull ? (object)"null" : input.ReadLong();
                break;
            case DataType.REAL:
                isNull = input.ReadBoolean();

                // Invariant culture keeps the decimal point as a dot, so 1.5 is written as 1.5 and
                // never as 1,5 under other locales.
                retVal = isNull ? "null" : input.ReadFloat().ToString(System.Globalization.CultureInfo.InvariantCulture);
                break;
            case DataType.FLOAT:
            case DataType.DOUBLE:
                isNull = input.ReadBoolean();

                retVal = isNull ? "null" : input.ReadDouble().ToString(System.Globalization.CultureInfo.InvariantCulture);
                break;
            case DataType.BIT:
                retVal = input.ReadBoolean() ? "true" : "false";
                break;
            case DataType.LONGVARBINARY:
            case DataType.VARBINARY:
            case DataType.BINARY:
            case DataType.BLOB:
                byte[] binaryBytes;
                CompressUtil.Read(out binaryBytes, input);

                // An empty byte array is written as null.
                if (binaryBytes.Length == 0)
                {
                    return "null";
                }

                // With BINARYFORMAT set, the bytes are gzip-compressed before base64 encoding, and
                // the data URI names the gzip media type so the client can tell the two forms
                // apart.
                if (!binaryFormat)
                {
                    return ConvertString("data:;base64," + Convert.ToBase64String(binaryBytes));
                }
                else
                {
                    byte[] compressed = CompressUtil.CompressGZip(new MemoryStream(binaryBytes)).ToArray();
                    return ConvertString("data:application/x-gzip-compressed;base64," + Convert.ToBase64String(compressed));
                }

            case DataType.NUMERIC:
            case DataType.DECIMAL:
                retVal = input.ReadUTF();
                // NUMERIC and DECIMAL are stored as text and written unquoted; an empty or null
                // text becomes null.
                if (retVal == null || retVal.ToString().Length == 0)
                {
                    retVal = "null";
                }

                break;
            case DataType.DATE:
            case DataType.TIME:
            case DataType.TIMESTAMP:
                // Date and time values are a single long written as a bare number, with
                // long.MinValue standing for null.
                long longDate = input.ReadLong();
                if (longDate == long.MinValue)
                {
                    retVal = "null";
                }
                else
                {
                    retVal = longDate;
                }

                break;
            case DataType.CLOB:
                isNull = input.ReadBoolean();

                if (isNull)
                {
                    return "null";
                }
                String clob = input.ReadUTF();

                if (!binaryFormat)
                {
                    return ConvertString("data:;base64," + OZString.ToBase64String(clob));
                }
                else
                {
                    // The CLOB text is turned into UTF-8 bytes before compression.
                    byte[] compressed = CompressUtil.CompressGZip(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(clob))).ToArray();
                    return ConvertString("data:application/x-gzip-compressed;base64," + Convert.ToBase64String(compressed));
                }
            default:
                isNull = input.ReadBoolean();

                retVal = (isNull ? (object)("null") : ConvertString(input.ReadUTF()));
                break;
        }
        // Concatenating with an empty string turns the boxed number or text into its string form.
        return (string.Empty + retVal);
    }

}
