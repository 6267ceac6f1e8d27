/*
 * Reads a data action request from an XML stream into a FrameworkRequestDAC and turns the DAC
 * response into an OZData holding one message per result entry. readParameters makes a single
 * forward pass and keeps one shared list, paramStack. Container elements (OZPARAMS, SOURCE,
 * DESTINATION, MASTERPARAMETERLIST) start a fresh list, child elements append entries to it, and
 * NAME, TYPE and VALUE fill in the newest entry. The matching end element then turns the collected
 * entries into transaction parameters, typed field arrays or referencing fields on the last data
 * action item. When an optional data module request is given, the item name, category and
 * parameters are also copied onto it as they are read.
 */
using System;
using System.Collections;
using System.Web.Services.Protocols;
using System.Xml;

using oz.framework.cp.message;
using oz.framework.dac;
using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.ws;
using oz.dm;
using oz.dm.meta;
using oz.util;
using zwgZ = oz.framework.ws.WSResponse;
using zseZ = OZMessage;
using zugZ = oz.framework.ws.RequestParam;
using zskZ = IOUtil;
using zEeZ = DACCategoryRequest;

class DataActionWrapper : WebServiceWrapper {
    
    /// <summary>
    /// Produces exactly one request. A SoapException from parsing passes through unchanged, so its
    /// fault code is kept. Any other exception becomes a client fault that carries the original
    /// message.
    /// </summary>
    internal override OZCPRequest[] Wrap(XmlTextReader reader) {
        if (logger.IsDebugEnabled) {
            logger.Debug("Start to fetch DataAction web service");
        }
        FrameworkRequestDAC request = OZFrameworkFactory.GetClass(typeof(FrameworkRequestDAC).FullName) as FrameworkRequestDAC;

        try {
            readParameters(request, null, reader);
        } catch (SoapException) {
            throw;
        }
        catch (Exception e) {
            throw new SoapException(e.Message, SoapException.ClientFaultCode);
        }

        return new OZCPRequest[] {request};
    }

    /// <summary>
    /// Reads only the first response, and the cast throws if that response is not a
    /// FrameworkResponseDAC.
    /// </summary>
    internal override zwgZ Unwrap(zseZ[] responses) {
        FrameworkResponseDAC response = (FrameworkResponseDAC)responses[0];
        return new DataAction(buildResult(response.Result));
    }

    /// <summary>
    /// dmRequest may be null. When it is given, it is set to a forced-refresh, memory-cached, batch
    /// fetch with message code 380, and it receives the same item name, category and parameters
    /// that the transaction gets.
    /// </summary>
    protected internal static void readParameters(
        FrameworkRequestDAC request,
        FrameworkRequestDataModule dmRequest, XmlTextReader reader) {

        zEeZ transaction = new zEeZ();
        request.Transaction = transaction;
        // paramStack is null whenever no parameter container is open, and TYPE depends on that
        // null state to tell an action type apart from a parameter type. Each container replaces
        // the list with a new one, and its end element sets it back to null.
        ArrayList paramStack = null;
        // Holds one item for each DATAACTIONINFO. SETNAME, TYPE, EXTARG and the ends of SOURCE,
        // DESTINATION and MASTERPARAMETERLIST all write to the last item, so those elements must
        // come after the DATAACTIONINFO they belong to.
        ArrayList dacList = new ArrayList();
        if (dmRequest != null) {
            dmRequest.ForceRefresh = true;
            dmRequest.CacheDataModuleType = DataModuleType.MemoryCache;
            dmRequest.MessageCode = 380;
            dmRequest.FetchMode = BindingType.Batch;
        }

        try {
            while(reader.Read()) {
                switch(reader.NodeType) {
                    case XmlNodeType.Element :
                        // Self-closing elements are skipped entirely. An empty PARAM, S, D or
                        // DATAACTIONINFO therefore adds no entry, and an empty NAME or VALUE
                        // leaves the field unchanged.
                        if (!reader.IsEmptyElement) {
                            switch(reader.LocalName) {
                                // OZDataAction transaction fields
                                case "ODINAME" :
                                    transaction.ODIName = reader.ReadString();
                                    if (dmRequest != null) {
                                        dmRequest.ItemName = transaction.ODIName;
                                    }
                                    break;
                                case "CATEGORY" :
                                    transaction.CategoryName = reader.ReadString();
                                    if (dmRequest != null) {
                                        dmRequest.CategoryName = transaction.CategoryName;
                                    }
                                    break;
                                // OZParameter fields
                                case "OZPARAMS" :
                                    paramStack = new ArrayList();
                                    break;
                                // When the newest stack entry is an inner ArrayList from
                                // MASTERPARAMETER, the parameter goes into that inner list.
                                // Otherwise it is appended at the top level.
                                case "PARAM":
                                    if (paramStack.Count == 0) {
                                        paramStack.Add(new zugZ());
                                    } else if (paramStack[paramStack.Count -1] is ArrayList) {
                                        ((ArrayList)paramStack[paramStack.Count -1]).Add(new zugZ());
                                    } else {
                                        paramStack.Add(new zugZ());
                                    }
                                    break;
                                case "NAME" :
                                    {
                                        string text = reader.ReadString();
                                        // Sets the newest parameter, going down one level when the
                                        // newest entry is a master-parameter list. For example,
                                        // after MASTERPARAMETER and then PARAM the stack is [[p]],
                                        // and this sets p.Name.
                                        if (paramStack[paramStack.Count -1] is zugZ) {
                                            ((zugZ)paramStack[paramStack.Count -1]).Name = text;
                                        }
                                        else if (paramStack[paramStack.Count -1] is ArrayList) {
                                            ArrayList arrayList = (ArrayList)paramStack[paramStack.Count -1];
                                            ((zugZ)arrayList[arrayList.Count -1]).Name = text;
                                        }
                                        break;
                                    }
                                case "TYPE":
                                    {											
                                        string text = reader.ReadString();
                                        // With no open container, the text is the action type of
                                        // the current item. Only the three listed strings are
                                        // accepted, compared case-sensitively; any other text is
                                        // logged and fails as a client fault.
                                        if (paramStack == null) {
                                            switch(text) {
                                                case "Insert" :
                                                    ((OZDACItem)dacList[dacList.Count -1]).Type = zDeZ.xwAQ;
                                                    break;
                                                case "Delete" :
                                                    ((OZDACItem)dacList[dacList.Count -1]).Type = zDeZ.xxAQ;
                                                    break;
                                                case "RowUpdate" :
                                                    ((OZDACItem)dacList[dacList.Count -1]).Type = zDeZ.xzAQ;
                                                    break;
                                                default :
                                                    string message = "Unknown data action type; " + text;
                                                    logger.Error(message);
                                                    throw new SoapException(message, SoapException.ClientFaultCode);							
                                                }
                                                break;
                                        } else {									
                                            if (paramStack[paramStack.Count -1] is zugZ) {
                                                ((zugZ)paramStack[paramStack.Count -1]).Type = text;
                                            }
                                            else if (paramStack[paramStack.Count -1] is ArrayList) {
                                                ArrayList arrayList = (ArrayList)paramStack[paramStack.Count -1];
                                                ((zugZ)arrayList[arrayList.Count -1]).Type = text;
                                            }
                                        }
                                        break;
                                    }
                                case "EXTARG":
                                    ((OZDACItem)dacList[dacList.Count -1]).ExtraArgument = reader.ReadString();
                                    break;
                                case "VALUE" :
                                    {
                                        string text = reader.ReadString();
                                        if (paramStack[paramStack.Count -1] is zugZ) {
                                            ((zugZ)paramStack[paramStack.Count -1]).Value = text;
                                        }
                                        else if (paramStack[paramStack.Count -1] is ArrayList) {
                                            ArrayList arrayList = (ArrayList)paramStack[paramStack.Count -1];
                                            ((zugZ)arrayList[arrayList.Count -1]).Value = text;						
                                        }
                                        break;									
                                    }
                                    // MasterParamter field.
                                case "MASTERPARAMETERLIST":
                                    // Master parameters are gathered as a list of lists: each
                                    // MASTERPARAMETER adds an inner list, and the PARAM elements
                                    // inside it fill that list.
                                    paramStack = new ArrayList();
                                    break;
                                case "MASTERPARAMETER":
                                    paramStack.Add(new ArrayList());
                                    break;
                                // OZDataAction fields
                                case "DATAACTIONINFO" :
                                    dacList.Add(new OZDACItem());
                                    break;
                                case "SETNAME" :
                                    ((OZDACItem)dacList[dacList.Count -1]).DataSetName = reader.ReadString();
                                    break;
                                case "SOURCE" :
                                    // S entries inside SOURCE, and D entries inside DESTINATION,
                                    // are plain parameters kept at the top level of the stack.
                                    paramStack = new ArrayList();
                                    break;
                                case "S" :
                                    paramStack.Add(new zugZ());
                                    break;
                                case "DESTINATION" :
                                    paramStack = new ArrayList();
                                    break;
                                case "D" :
                                    paramStack.Add(new zugZ());
                                    break;
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        switch(reader.LocalName) {
                            case "OZPARAMS" :
                                // A new list replaces ParamSource even when no PARAM was read.
                                // Because entries are keyed by name, a repeated name keeps its
                                // last value.
                                transaction.ParamSource = new OZAttributeList();
                                if (paramStack != null) {
                                    foreach(zugZ p in paramStack) transaction.ParamSource[p.Name] = p.Value;
                                }
                                if (dmRequest != null) {
                                    // The data module request gets a Clone of the list rather than
                                    // the transaction's own instance.
                                    dmRequest.Parameters = (OZAttributeList)transaction.ParamSource.Clone();
                                }
                                paramStack = null;
                                break;
                            case "SOURCE" :
                                if (paramStack != null) {
                                    // Each entry becomes an OZDACData whose type comes from its
                                    // TYPE text and whose value is converted to that type. A
                                    // failed conversion, such as non-numeric text for an integer
                                    // type, leaves readParameters and is reported by Wrap as a
                                    // client fault.
                                    OZDACData[] results = new OZDACData[paramStack.Count];
                                    for(int i=0; i<paramStack.Count; i++) {
                                        zugZ p = (zugZ)paramStack[i];
                                        results[i] = new OZDACData();
                                        results[i].FieldName = p.Name;
                                        results[i].FieldType = DataTypeConvert.GetDataType(p.Type);								
                                        results[i].FieldData = convert(p.Value, results[i].FieldType);
                                    }
                                    ((OZDACItem)dacList[dacList.Count-1]).Source = results;
                                }
                                paramStack = null;
                                break;
                            case "DESTINATION" :								
                                if (paramStack != null) {
                                    // Works the same way as SOURCE, but fills Destination.
                                    OZDACData[] results = new OZDACData[paramStack.Count];
                                    for(int i=0; i<paramStack.Count; i++) {
                                        zugZ p = (zugZ)paramStack[i];
                                        results[i] = new OZDACData();
                                        results[i].FieldName = p.Name;
                                        results[i].FieldType = DataTypeConvert.GetDataType(p.Type);
                                        results[i].FieldData = convert(p.Value, results[i].FieldType);
                                    }
                                    ((OZDACItem)dacList[dacList.Count-1]).Destination = results;
                                }
                                paramStack = null;
                                break;
                                // MasterParamter.
                            case "MASTERPARAMETERLIST":
                                if (paramStack != null) {
                                    OZDACItem oDAC = (OZDACItem)dacList[dacList.Count-1];
                                    // Adds one OZFieldCollection for each MASTERPARAMETER, in
                                    // document order. Unlike source and destination data, these
                                    // field values are kept as the raw strings.
                                    oDAC.ReferencingFields = new OZFieldCollections(paramStack.Count);
                                    for(int i=0; i<paramStack.Count; i++) {
                                        ArrayList masterLink = (ArrayList)paramStack[i];
                                        oDAC.ReferencingFields.Add(new OZFieldCollection());
                                        for(int j=0; j<masterLink.Count; j++) {
                                            zugZ p = (zugZ)masterLink[j];
                                            OZBasicDataField field = new OZBasicDataField();
                                            field.FieldName = p.Name;
                                            field.Value = p.Value;
                                            field.FieldType = DataTypeConvert.GetDataType(p.Type);
                                            oDAC.ReferencingFields[i].Add(field);
                                        }									
                                    }
                                }
                                paramStack = null;
                                break;								
                            case "OZDATAACTIONS" :
                                // Items reach transaction.Requests only when OZDATAACTIONS ends;
                                // if that end element never comes, Requests is not set here.
                                transaction.Requests = (OZDACItem[])dacList.ToArray(typeof(OZDACItem));
                                break;
                        }
                        break;
                }
            }
        } finally {
            // Runs even when parsing throws, so the reader is always closed once this method
            // returns.
            reader.Close();
        }
    }

    /// <summary>
    /// TINYINT is read as Int16. BIT accepts "0" and "1" as well as the strings Convert.ToBoolean
    /// takes, such as "true". Any type not listed falls through and comes back as a string.
    /// </summary>
    private static object convert(string data, DataType type) {
        switch(type) {
            case DataType.TINYINT :
            case DataType.SMALLINT :
                return Convert.ToInt16(data);
            case DataType.INTEGER :
                return Convert.ToInt32(data);
            case DataType.BIGINT :
                return Convert.ToInt64(data);
            case DataType.REAL :
                return Convert.ToSingle(data);
            case DataType.FLOAT :
            case DataType.DOUBLE :
                return Convert.ToDouble(data);
            case DataType.BIT :
                if ("0".Equals(data)) return false;
                else if ("1".Equals(data)) return true;
                return Convert.ToBoolean(data);
            case DataType.NUMERIC :
            case DataType.DECIMAL :
                return Convert.ToDecimal(data);
            case DataType.DATE :
            case DataType.TIME :
            case DataType.TIMESTAMP :
                return oz.util.OZData.ParseDate(data);
            case DataType.LONGVARBINARY :
            case DataType.VARBINARY :
            case DataType.BINARY :
            case DataType.BLOB :
            case DataType.CLOB :
                #region .NET binary data
                // Text with the gzip data-URI prefix is base64-decoded and then decompressed. A
                // bare "data:;base64," prefix is only stripped. Any other text is decoded as plain
                // base64.
                if (data.StartsWith("data:application/x-gzip-compressed;base64,")) {
                    data = data.Substring("data:application/x-gzip-compressed;base64,".Length);
                    byte[] rsc = Convert.FromBase64String(data);
                    return zskZ.DecompressGZip(new System.IO.MemoryStream(rsc)).ToArray();
                } else if (data.StartsWith("data:;base64,")) {
                    data = data.Substring("data:;base64,".Length);
                }
                return Convert.FromBase64String(data);
            #endregion
        }
        return Convert.ToString(data);
    }

    /// <summary>
    /// Creates one DataActionInfo for each result entry. An entry that is not a string leaves that
    /// Message null.
    /// </summary>
    private static oz.framework.ws.OZData buildResult(IList dacResult) {
        oz.framework.ws.OZData data = new oz.framework.ws.OZData();

        int length = OZCollection.GetLength(dacResult);
        data.DataActionInformations = new DataActionInfo[length];	
        for(int i=0; i<length; i++) {		
            data.DataActionInformations[i] = new DataActionInfo();
            data.DataActionInformations[i].Message = dacResult[i] as string;
        }
        return data;
    }
}
