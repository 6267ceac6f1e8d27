/*
 * Reads report (OZR) and query (OZQ) XML element by element and turns the ODI declarations inside
 * them into ODIInfo objects. The OZR parsers first pass the stream through the item header check
 * and then keep one current ODIInfo. Each OZODIITEM, OZFXITEM or OZDATASERVICE element starts a
 * new entry, and the set, field and parameter elements that follow attach to it, so document order
 * alone decides which entry they belong to. The overloads differ in which elements they recognize:
 * a basic list, a list with data set, export and row limit details, or the list plus form
 * parameters wrapped in OZReportParameter. XML errors are logged and rethrown as a bind exception.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using oz.framework.log;
using oz.util;
using oz.framework.odm;
using oz.framework.exception;
using oz.framework.policy;
using oz.framework.repository;
using zedZ = ReportExporter;
using zefZ = oz.framework.data.item.ItemFileHeader;

namespace oz.client.api
{
	/// <summary>
	/// OZR화일에서 포함된 odi 정보를 XML 파싱을 통해 얻어내기 위한 class
	/// </summary>
	internal class ODILoader
    {
        /// <summary>
        /// Builds the basic list: entries and their unused sets, with FX entries only when
        /// includeFxData is true. Data set fields, export flags and row limits are not read here.
        /// </summary>
        public static ODIInfo[] ParseOZR(Stream stream, bool includeFxData, string ozrCategory, string ozrFileName)
        {
            zefZ stateChecker = new zefZ(OZItemType.OZR.ToString());
            // FetchHeader takes the stream by reference and may return a different stream, so the
            // reader is built from stream only after this call.
            stateChecker.FetchHeader(ref stream);

            Stream ozrStream = stream;
            XmlTextReader xmlReader = null;
            ArrayList list = new ArrayList();

            try {
                xmlReader = new XmlTextReader(ozrStream);
                // With no resolver, the reader does not fetch external resources, such as DTDs,
                // that the document references.
                xmlReader.XmlResolver = null;
                ODIInfo info = null;
                while (xmlReader.Read()) {
                    XmlNodeType nType = xmlReader.NodeType;

                    if (nType == XmlNodeType.Element) {
                        // Only element starts are examined; end tags and text are skipped, so
                        // nesting is inferred from element order alone.
                        switch (xmlReader.Name) {
                            case "OZODILIST":
                                break;
                            case "OZODIITEM": {
                                    info = new ODIInfo();

                                    OZAttributeList attrs = new OZAttributeList();
                                    if (xmlReader.HasAttributes) {
                                        // All attributes are copied into a list before the
                                        // Attributes setter reads them. An element without
                                        // attributes leaves the new ODIInfo empty, but it is still
                                        // added.
                                        for (int i = 0; i < xmlReader.AttributeCount; i++) {
                                            xmlReader.MoveToAttribute(i);
                                            attrs[xmlReader.Name] = xmlReader.Value;
                                        }
                                        info.Attributes = attrs;
                                    }
                                    
                                    // An entry embedded in the report gets the report's own
                                    // category and file name in place of the OZR marker.
                                    if (info.IncludedInOZR) {
                                        info.setFile(ozrCategory, ozrFileName);
                                    }

                                    list.Add(info);
                                    break;
                                }
                            case "OZFXITEM":
                                // When FX data is excluded, a fresh ODIInfo is created but never
                                // added, so any OZFORMSET that follows attaches to that detached
                                // object and is dropped with it.
                                if (!includeFxData && xmlReader.Name == "OZFXITEM") {
                                    info = new ODIInfo();
                                    break;
                                }
                                info = new ODIInfo();
                

                                OZAttributeList fxAttrs = new OZAttributeList();
                                if (xmlReader.HasAttributes) {
                                    for (int i = 0; i < xmlReader.AttributeCount; i++) {
                                        xmlReader.MoveToAttribute(i);
                                        fxAttrs[xmlReader.Name] = xmlReader.Value;
                                    }
                                    info.Attributes = fxAttrs;
                                }
                                
                                if (info.IncludedInOZR) {
                                    info.setFile(ozrCategory, ozrFileName);
                                }

                                list.Add(info);
                                break;
                            case "OZFORMSET":
                                // A USED attribute with any non-empty value marks the set as
                                // unused; it is recorded against the most recent entry.
                                string notUsed = xmlReader.GetAttribute("USED");
                                if (!OZString.IsNullOrEmpty(notUsed)) {
                                    info.AddUnusedSetName(xmlReader.GetAttribute("NAME"));
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            } catch( XmlException e ) {
                // Only XmlException is translated here; exceptions from the header check, which
                // runs before the try, propagate unchanged.
                log.Error("error occurred : " + e.Message);
                throw SecureLevelFactory.GetOZBindException("ODI List Loader", e.Message);
            }
            // Entries keep their document order.
            return ODIInfo.ToArray(list);
        }

        /// <summary>
        /// Extended list for callers that need data set details. FX items are always collected,
        /// data service elements are recognized, and each set records its export flag, row limit
        /// and field types.
        /// </summary>
        public static ODIInfo[] ParseOZR(Stream stream, bool includeFxData, bool inDataServcie, string ozrCategory, string ozrFileName)
        {
            zefZ stateChecker = new zefZ(OZItemType.OZR.ToString());
            stateChecker.FetchHeader(ref stream);

            Stream ozrStream = stream;
            XmlTextReader xmlReader = null;
            ArrayList list = new ArrayList();

            try {
                xmlReader = new XmlTextReader(ozrStream);
                xmlReader.XmlResolver = null;
                ODIInfo info = null;
                while (xmlReader.Read()) {
                    XmlNodeType nType = xmlReader.NodeType;

                    if (nType == XmlNodeType.Element) {
                        switch (xmlReader.Name) {
                            case "OZODILIST":
                                break;
                            case "OZODIITEM": {
                                    info = new ODIInfo();

                                    OZAttributeList attrs = new OZAttributeList();
                                    if (xmlReader.HasAttributes) {
                                        for (int i = 0; i < xmlReader.AttributeCount; i++) {
                                            xmlReader.MoveToAttribute(i);
                                            attrs[xmlReader.Name] = xmlReader.Value;
                                        }
                                        info.Attributes = attrs;
                                    }
                                    
                                    if (info.IncludedInOZR) {
                                        info.setFile(ozrCategory, ozrFileName);
                                    }

                                    list.Add(info);
                                    break;
                                }
                            case "OZFXITEM":
                                info = new ODIInfo();
                

                                OZAttributeList fxAttrs = new OZAttributeList();
                                if (xmlReader.HasAttributes) {
                                    for (int i = 0; i < xmlReader.AttributeCount; i++) {
                                        xmlReader.MoveToAttribute(i);
                                        fxAttrs[xmlReader.Name] = xmlReader.Value;
                                    }
                                    info.Attributes = fxAttrs;
                                }
                                
                                if (info.IncludedInOZR) {
                                    info.setFile(ozrCategory, ozrFileName);
                                }

                                list.Add(info);
                                break;
                            // A data service element is read like an ODI entry; its Attributes
                            // call sets IsDataService when ODINAME is DataService.
                            case "OZDATASERVICE": {
                                    info = new ODIInfo();

                                    OZAttributeList attrs = new OZAttributeList();
                                    if (xmlReader.HasAttributes) {
                                        for (int i = 0; i < xmlReader.AttributeCount; i++) {
                                            xmlReader.MoveToAttribute(i);
                                            attrs[xmlReader.Name] = xmlReader.Value;
                                        }
                                        info.Attributes = attrs;
                                    }

                                    if (info.IncludedInOZR) {
                                        info.setFile(ozrCategory, ozrFileName);
                                    }
                                    list.Add(info);
                                    break;
                                }

                            case "OZFORMSET":
                                string notUsed = xmlReader.GetAttribute("USED");
                                if (!OZString.IsNullOrEmpty(notUsed)) {
                                    info.AddUnusedSetName(xmlReader.GetAttribute("NAME"));
                                }
                                // EXPORTABLE with any non-empty value is stored as "false", so
                                // only its presence matters.
                                string export = xmlReader.GetAttribute("EXPORTABLE");
                                if (!OZString.IsNullOrEmpty(export)) {
                                    info.AddExportable(xmlReader.GetAttribute("NAME"), "false");
                                }

                                // The row limit is kept as the attribute string and is not parsed
                                // here.
                                string maxr = xmlReader.GetAttribute("MAXROW");
                                if (!OZString.IsNullOrEmpty(maxr)) {
                                    info.AddMaxRowCount(xmlReader.GetAttribute("NAME"), xmlReader.GetAttribute("MAXROW"));
                                }

                                // The set is registered after its flags are recorded, so the field
                                // elements that follow go to this set.
                                if (info != null) {
                                    info.AddDataSet(xmlReader.GetAttribute("NAME"));
                                }
                                break;
                            case "OZFXSET":
                                // FX and CSV sets register themselves first and record only the
                                // export flag; unused and row limit attributes are not read for
                                // them.
                                info.AddDataSet(xmlReader.GetAttribute("NAME"));
                                if (!OZString.IsNullOrEmpty(xmlReader.GetAttribute("EXPORTABLE"))) {
                                    info.AddExportable(xmlReader.GetAttribute("NAME"), "false");
                                }
                                break;
                            case "DATAFIELD":
                                // Field elements of every kind append to the last data set of the
                                // current entry; a missing TYPE becomes "12" inside
                                // AddDataSetField.
                                info.AddDataSetField(xmlReader.GetAttribute("FIELDNAME"), xmlReader.GetAttribute("TYPE"));
                                break;
                            case "OZCSVSET":
                                info.AddDataSet(xmlReader.GetAttribute("NAME"));
                                if (!OZString.IsNullOrEmpty(xmlReader.GetAttribute("EXPORTABLE"))) {
                                    info.AddExportable(xmlReader.GetAttribute("NAME"), "false");
                                }
                                break;
                            case "CSVDATAFIELD":
                                info.AddDataSetField(xmlReader.GetAttribute("FIELDNAME"), xmlReader.GetAttribute("TYPE"));
                                break;
                            case "FORMCALCULATEFIELD":
                                // Calculated form fields are recorded in the current set the same
                                // way as stored fields, with their declared type.
                                info.AddDataSetField(xmlReader.GetAttribute("FIELDNAME"), xmlReader.GetAttribute("TYPE"));
                                break;
                            default:
                                break;
                        }
                    }
                }
            } catch( XmlException e ) {
                log.Error("error occurred : " + e.Message);
                throw SecureLevelFactory.GetOZBindException("ODI List Loader", e.Message);
            }
            return ODIInfo.ToArray(list);
	    }

        /// <summary>
        /// Same as GetOZReportParameter with FX items excluded.
        /// </summary>
        public static OZReportParameter ParseOZR(Stream stream, string ozrCategory, string ozrFileName)
        {
            return GetOZReportParameter(stream, false, ozrCategory, ozrFileName);
        }

        /// <summary>
        /// Collects the ODI list as the basic parser does, plus each entry's PARAMFIELD parameters
        /// and the report's own OZFORMPARAM parameters, and returns both together.
        /// </summary>
        public static OZReportParameter GetOZReportParameter(Stream stream, bool includeFxData, string ozrCategory, string ozrFileName)
        {
            zefZ stateChecker = new zefZ(OZItemType.OZR.ToString());
            stateChecker.FetchHeader(ref stream);

            Stream ozrStream = stream;
            XmlTextReader xmlReader = null;
            ArrayList list = new ArrayList();
            ArrayList formParams = new ArrayList();

            try {
                xmlReader = new XmlTextReader(ozrStream);
                xmlReader.XmlResolver = null;
                ODIInfo info = null;
                while (xmlReader.Read()) {
                    XmlNodeType nType = xmlReader.NodeType;
                    if (nType == XmlNodeType.Element) {
                        switch (xmlReader.Name) {
                            case "OZODILIST":
                                break;
                            case "OZODIITEM":
                                info = new ODIInfo();

                                OZAttributeList odiAttrs = new OZAttributeList();
                                if (xmlReader.HasAttributes) {
                                    for (int i = 0; i < xmlReader.AttributeCount; i++) {
                                        xmlReader.MoveToAttribute(i);
                                        odiAttrs[xmlReader.Name] = xmlReader.Value;
                                    }
                                    info.Attributes = odiAttrs;
                                }

                                if (info.IncludedInOZR) {
                                    info.setFile(ozrCategory, ozrFileName);        
                                }

                                list.Add(info);
                                break;
                            case "OZFXITEM":
                                // As in ParseOZR, a skipped FX item still replaces the current
                                // entry with a detached ODIInfo, so its sets and parameters are
                                // discarded.
                                if (!includeFxData && xmlReader.Name == "OZFXITEM") {
                                    info = new ODIInfo();
                                    break;
                                }
                                info = new ODIInfo();
                                OZAttributeList fxAttrs = new OZAttributeList();
                                if (xmlReader.HasAttributes) {
                                    for (int i = 0; i < xmlReader.AttributeCount; i++) {
                                        xmlReader.MoveToAttribute(i);
                                        fxAttrs[xmlReader.Name] = xmlReader.Value;
                                    }
                                    info.Attributes = fxAttrs;
                                }

                                if (info.IncludedInOZR) {
                                    info.setFile(ozrCategory, ozrFileName);        
                                }

                                list.Add(info);
                                break;
                            case "OZFORMSET":
                                string notUsed = xmlReader.GetAttribute("USED");
                                if (!OZString.IsNullOrEmpty(notUsed)) { 
                                    info.AddUnusedSetName(xmlReader.GetAttribute("NAME"));
                                }
                                break;
                            case "PARAMFIELD":
                                OZAttributeList odiParamAttrs = new OZAttributeList();
                                if (xmlReader.HasAttributes) {
                                    for (int i = 0; i < xmlReader.AttributeCount; i++) {
                                        xmlReader.MoveToAttribute(i);
                                        odiParamAttrs[xmlReader.Name] = xmlReader.Value;
                                    }
                                    // Each PARAMFIELD adds one parameter to the current entry, and
                                    // only when the element carries attributes.
                                    info.ODIAttributes = odiParamAttrs;
                                }
                                
                                break;
                            case "OZFORMPARAM":
                                OZAttributeList formAttrs = new OZAttributeList();
                                if (xmlReader.HasAttributes) {
                                    for (int i = 0; i < xmlReader.AttributeCount; i++) {
                                        xmlReader.MoveToAttribute(i);
                                        formAttrs[xmlReader.Name] = xmlReader.Value;
                                    }

                                    // Form parameters belong to the report rather than to an
                                    // entry, and are collected only from elements that carry
                                    // attributes.
                                    formParams.Add(FORMAttributes(formAttrs));
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            } catch (XmlException e) {
                log.Error("error occurred : " + e.Message);
                throw SecureLevelFactory.GetOZBindException("ODI List Loader", e.Message);
            }

            // Form parameters keep their document order in the array.
            oz.framework.odm.OZParameter[] formParamArr = new oz.framework.odm.OZParameter[formParams.Count];
            formParams.CopyTo(formParamArr, 0);

            OZReportParameter repParam = new OZReportParameter(ODIInfo.ToArray(list), formParamArr);
            return repParam;
        }

        /// <summary>
        /// Parses query XML without the header check. Each DATASETINFO becomes an entry through
        /// EQAttributes, which asks maker for the ODI's parameters, and the entries are then
        /// converted to OZODIItem. A DATASETINFO without attributes yields an item with null
        /// category and name and an empty ODI name.
        /// </summary>
        public static OZODIItem[] ParseOZQ(Stream stream, zedZ maker)
        {
            XmlTextReader xmlReader = null;
            ArrayList list = new ArrayList();

            try
            {
                xmlReader = new XmlTextReader(stream);
                xmlReader.XmlResolver = null;
                ODIInfo info = null;
                while (xmlReader.Read())
                {
                    XmlNodeType nType = xmlReader.NodeType;

                    if (nType == XmlNodeType.Element)
                    {
                        switch (xmlReader.Name)
                        {
                            // DATAINFO is the container element and carries nothing to record.
                            case "DATAINFO": break;
                            case "DATASETINFO":
                                {
                                    info = new ODIInfo(); 

                                    OZAttributeList attrs = new OZAttributeList();

                                    if (xmlReader.HasAttributes)
                                    {
                                        for (int i = 0; i < xmlReader.AttributeCount; i++)
                                        {
                                            xmlReader.MoveToAttribute(i);
                                            attrs[xmlReader.Name] = xmlReader.Value;
                                        }

                                        info.EQAttributes(attrs, maker);
                                    }

                                    list.Add(info);
                                    
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }
            }
            catch (XmlException e)
            {
                log.Error("error occurred : " + e.Message);
                throw SecureLevelFactory.GetOZBindException("ODI List Loader", e.Message);
            }

            ODIInfo[] odis = ODIInfo.ToArray(list);
            OZODIItem[] odiItems = new OZODIItem[odis.Length];

            for (int i = 0; i < odis.Length; i++)
            {
                // ODIName attaches the .odi extension through OZString.AttachExtension to the name
                // EQAttributes has already normalized, and GetODIParameters supplies the
                // parameters gathered from maker.
                odiItems[i] = new OZODIItem(odis[i].CategoryName, odis[i].Name, odis[i].ODIName, odis[i].GetODIParameters());
            }

            return odiItems;
        }

        private static readonly OZLog log = OZLogManager.GetLogger("ODILoader");

        private static string BUILD_TIME = string.Empty;
        private static string BUILD_VERSION = string.Empty;

        /// <summary>
        /// Same mapping as ODIInfo.ODIAttributes: TYPE falls back to 12 through ParseInt's default,
        /// and a missing DESCRIPTION becomes an empty string.
        /// </summary>
        private static oz.framework.odm.OZParameter FORMAttributes(OZAttributeList attrs)
        {
            string fieldName = attrs["FIELDNAME"];
            int type = OZString.ParseInt(attrs["TYPE"], 12);
            string val = attrs["VALUE"];
            string desc = attrs["DESCRIPTION"];
            return new oz.framework.odm.OZParameter(fieldName, type, val, desc == null ? "" : desc);
        }
    
    }
}
