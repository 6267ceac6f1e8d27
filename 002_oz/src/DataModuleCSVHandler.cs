/*
 * Converts a data module response into a CSV byte stream for the data service. Wrap lets the JSON
 * wrapper read the request, and during that read readOption takes the three header flags. Wrap
 * then keeps the requested output set name, so the flags and the name are fixed before Unwrap
 * runs. Unwrap hands the data module to BuildCSV, which picks the sets and writes each one through
 * writeDataSet. writeDataSet reads each record from the module body through one shared stream,
 * turns each value to text with readValue and quotes it. The finished bytes are gzipped when the
 * base wrapper asks for it.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;

using oz.dm;
using oz.dm.meta;
using oz.dm.mid;
using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.ws;
using oz.util;
using DataServiceResult = oz.framework.ws.WSResponse;
using OZCPResponse = OZMessage;
using DataServiceException = oz.framework.ws.OZWebServiceException;
using DataModule = oz.dm.mid.DataModule;
using DataSet = oz.dm.mid.DataSet;

/// <summary>
/// "OZ Dataservice" in CSV (ozds.format=csv). The request is read as for JSON, plus the options
/// CSVFIELDNAME, CSVFIELDTYPE and CSVFIELDDESC (true/false), which add a header line of field
/// names, of type names and of field kinds (DATA or CALC). The named output data set is written,
/// or else every top-level data set, each after a line with its name and a blank line between
/// sets. Values follow RFC 4180 quoting; nulls are empty fields.
/// </summary>
internal class DataModuleCSVHandler : JSONDataServiceWrapper
{
    /// <summary>
    /// Group name that is skipped when every top-level set is written by default.
    /// </summary>
    private const string FRM_DATASET_PARAM = "OZParam";

    /// <summary>
    /// The three flags are instance state set only by readOption. A missing option, or any value
    /// other than "true" in any case, leaves a flag false.
    /// </summary>
    private bool includeFieldName = false;
    private bool includeFieldType = false;
    private bool includeFieldDesc = false;
    /// <summary>
    /// Null or empty means every top-level set is written.
    /// </summary>
    private string outputSetName;

    internal override OZCPRequest[] Wrap(XmlTextReader reader)
    {
        OZCPRequest[] requests = base.Wrap(reader);
        // Only the first request is inspected. If it is not a data module request, outputSetName
        // keeps its current value.
        FrameworkRequestDataModule request = requests[0] as FrameworkRequestDataModule;
        if (request != null)
        {
            outputSetName = request.DataSetName;
        }
        return requests;
    }

    /// <summary>
    /// Returning true tells the base reader that this element was consumed. Returning false leaves
    /// the element to the base reader's own handling.
    /// </summary>
    protected override bool readOption(XmlTextReader reader)
    {
        switch (reader.LocalName)
        {
            case "CSVFIELDNAME":
                includeFieldName = OZString.EqualsIgnoreCase(reader.ReadString(), "true");
                return true;
            case "CSVFIELDTYPE":
                includeFieldType = OZString.EqualsIgnoreCase(reader.ReadString(), "true");
                return true;
            case "CSVFIELDDESC":
                includeFieldDesc = OZString.EqualsIgnoreCase(reader.ReadString(), "true");
                return true;
        }
        return false;
    }

    internal override DataServiceResult Unwrap(OZCPResponse[] responses)
    {
        // Only the first response is used.
        FrameworkResponseDataModule response = responses[0] as FrameworkResponseDataModule;
        if (response == null)
        {
            String msg = "Illegal message state. Concurrent data module is not supported";
            logger.Error(msg);
            throw new DataServiceException(OZErrorCode.WEBSERVICE_USER_ERROR, msg);
        }

        return new CSVDataModule(BuildCSV(rewind(response.DataModule)));
    }

    internal MemoryStream BuildCSV(DataModule dm)
    {
        MemoryStream buffer = new MemoryStream();
        // UTF8Encoding(false) writes no byte order mark, so the CSV starts directly with data.
        StreamWriter writer = new StreamWriter(buffer, new UTF8Encoding(false));
        // One stream over the body serves every set, and each record repositions it before its
        // values are read.
        OZDataStream input = new OZDataStream(dm.Body);

        ArrayList setNames = new ArrayList();
        if (!OZString.IsNullOrEmpty(outputSetName))
        {
            setNames.Add(outputSetName);
        }
        else
        {
            for (int i = 0, size = dm.DataSetGroupSize; i < size; i++)
            {
                DataSetGroup group = dm.GetDataSetGroup(i);
                // A group with a MasterSetName other than "" is a detail set and is skipped. A
                // null master name also fails the "" test and is skipped.
                if (FRM_DATASET_PARAM.Equals(group.DataSetName) || !"".Equals(group.MasterSetName))
                    continue;
                setNames.Add(group.DataSetName);
            }
        }

        // The name line is written only when more than one set is listed. For sets A and B the
        // output is "A", A's rows, a blank line, "B", then B's rows. A single set gets bare rows.
        bool named = setNames.Count > 1;
        for (int i = 0; i < setNames.Count; i++)
        {
            if (i > 0)
            {
                // The previous set already ended with CRLF, so this extra CRLF makes the blank
                // separator line.
                writer.Write("\r\n");
            }
            if (named)
            {
                writer.Write(quote((string)setNames[i]));
                writer.Write("\r\n");
            }
            writeDataSet(dm, (string)setNames[i], input, writer);
        }

        // Flush must come before ToArray so that buffered characters reach the stream. Close comes
        // after the copy because closing the writer also closes the MemoryStream.
        writer.Flush();
        byte[] bytes = buffer.ToArray();
        writer.Close();

        MemoryStream result = new MemoryStream(bytes);
        if (gZipFormat)
        {
            return IOUtil.CompressGZip(result);
        }
        return result;
    }

    private void writeDataSet(DataModule dm, string setName, OZDataStream input, StreamWriter writer)
    {
        // A requested name that does not exist throws a user error instead of writing an empty
        // set.
        DataSetGroup dsg = dm.GetDataSetGroup(setName);
        if (dsg == null)
        {
            String msg = "Cannot find data set; " + setName;
            logger.Error(msg);
            throw new DataServiceException(OZErrorCode.WEBSERVICE_USER_ERROR, msg);
        }
        RawField[] dataFields = dsg.MetaSet.DataFields;
        RawField[] calFields = dsg.MetaSet.CalculatedFields;

        if (includeFieldName)
        {
            writeHeader(writer, dataFields, calFields, 0);
        }
        if (includeFieldType)
        {
            writeHeader(writer, dataFields, calFields, 1);
        }
        if (includeFieldDesc)
        {
            writeHeader(writer, dataFields, calFields, 2);
        }

        DataSet ds = dsg[dsg.GetSetIDIndex()];
        foreach (RecordInfo info in ds.RecordInfos)
        {
            // Values are read from the record's stored position: data fields first, then
            // calculated fields, in the same order as the header lines.
            input.Position = info.Position;
            // The column counter spans both loops, so a comma goes before every field except the
            // first in the row.
            int column = 0;
            for (int i = 0; i < dataFields.Length; i++, column++)
            {
                if (column > 0) writer.Write(',');
                writer.Write(quote(readValue(ds.DataSetType, input, dataFields[i].DataType)));
            }
            for (int i = 0; i < calFields.Length; i++, column++)
            {
                if (column > 0) writer.Write(',');
                writer.Write(quote(readValue(ds.DataSetType, input, calFields[i].DataType)));
            }
            writer.Write("\r\n");
        }
    }

    /// <summary>
    /// kind 0: names, 1: type names, 2: DATA or CALC.
    /// </summary>
    private static void writeHeader(StreamWriter writer, RawField[] dataFields, RawField[] calFields, int kind)
    {
        int column = 0;
        // Reference comparison with dataFields later tells which array a field belongs to, and so
        // whether it is DATA or CALC.
        foreach (RawField[] fields in new RawField[][] { dataFields, calFields })
        {
            foreach (RawField field in fields)
            {
                // The post-increment skips the comma only for the very first field.
                if (column++ > 0) writer.Write(',');
                string text;
                if (kind == 0)
                    text = field.Name;
                else if (kind == 1)
                    text = DataTypeConvert.ToTypeName((int)field.DataType);
                else
                    text = (fields == dataFields) ? "DATA" : "CALC";
                writer.Write(quote(text));
            }
        }
        writer.Write("\r\n");
    }

    /// <summary>
    /// RFC 4180: a value with a comma, quote or line break is quoted, quotes doubled. Null gives an
    /// empty field.
    /// </summary>
    private static string quote(string value)
    {
        if (value == null)
            return string.Empty;
        // Examples: x,y becomes "x,y", and a"b becomes "a""b". Text without these characters is
        // returned unchanged.
        if (value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0)
            return value;
        return "\"" + value.Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// Reads one value of the row body in the layout of the set's protocol and gives its text, null
    /// for a null value. UTFSet values are read by the JSON wrapper's getUTF and taken out of their
    /// JSON form; CLOB text stays plain there, as in typed sets. Binary values become base64 data
    /// URIs, dates "yyyy-MM-dd HH:mm:ss(.fff)".
    /// </summary>
    private string readValue(ProtocolType type, OZDataStream input, DataType dataType)
    {
        if (ProtocolType.UTFSet == type && DataType.CLOB != dataType)
        {
            // Non-CLOB values of a UTFSet arrive as JSON text. The literal null becomes a null
            // value, a quoted string is decoded, and numbers or booleans pass through as written.
            string json = getUTF(input, dataType);
            if ("null".Equals(json))
                return null;
            return json.StartsWith("\"") ? (string)new oz.util.json.JSONTokener(json).nextValue() : json;
        }

        switch (dataType)
        {
            case DataType.TINYINT:
            case DataType.SMALLINT:
                // These types have no null flag, so int.MinValue marks a null value.
                int small = input.ReadInt();
                return small == int.MinValue ? null : small.ToString();
            case DataType.INTEGER:
                // The other numeric types are preceded by a null flag. When the flag is true, no
                // value is read after it.
                return input.ReadBoolean() ? null : input.ReadInt().ToString();
            case DataType.BIGINT:
                return input.ReadBoolean() ? null : input.ReadLong().ToString();
            case DataType.REAL:
                // Invariant culture keeps '.' as the decimal point, so a locale comma cannot
                // appear in the value and force quoting.
                return input.ReadBoolean() ? null : input.ReadFloat().ToString(System.Globalization.CultureInfo.InvariantCulture);
            case DataType.FLOAT:
            case DataType.DOUBLE:
                return input.ReadBoolean() ? null : input.ReadDouble().ToString(System.Globalization.CultureInfo.InvariantCulture);
            case DataType.BIT:
                // BIT has no null flag; the boolean read here is the value itself.
                return input.ReadBoolean() ? "true" : "false";
            case DataType.LONGVARBINARY:
            case DataType.VARBINARY:
            case DataType.BINARY:
            case DataType.BLOB:
                byte[] bytes;
                IOUtil.Read(out bytes, input);
                // An empty array gives an empty field, the same as a null value.
                return bytes.Length == 0 ? null : "data:;base64," + Convert.ToBase64String(bytes);
            case DataType.NUMERIC:
            case DataType.DECIMAL:
                string number = input.ReadUTF();
                return OZString.IsNullOrEmpty(number) ? null : number;
            case DataType.DATE:
            case DataType.TIME:
            case DataType.TIMESTAMP:
                long millis = input.ReadLong();
                // long.MinValue marks a null value.
                if (millis == long.MinValue)
                    return null;
                DateTime time = OZSystem.ToDateTime(millis);
                // Milliseconds are shown only when they are nonzero. For example, 12:00:00.500 is
                // written as "...12:00:00.500", while 12:00:00.000 is written as "...12:00:00".
                return time.ToString(time.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
            default:
                // All remaining types are read as a null flag followed by a string.
                return input.ReadBoolean() ? null : input.ReadUTF();
        }
    }
}
