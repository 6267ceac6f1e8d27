using System;
using System.IO;
using System.Text;

using oz.util;
using zZfZ = SDMFileManager;
using zdfZ = oz.client.api.ODIInfo;
using zefZ = oz.framework.data.item.ItemFileHeader;

/// <summary>
/// OZReport의 Client 와 통신하기 위한 Protocol 을 만드는 class
/// </summary>
class ClientProtocolMaker{

    /// <summary>
    /// line separator
    /// </summary>
    const string LineSeparator = "\n";

    /// <summary>
    /// 문자열을 바이트 스트림으로 출력
    /// </summary>
    /// <param name="value"></param>
    /// <param name="out"></param>
    /// <param name="encoding"></param>
    private static void transfer(string value, Stream @out, Encoding encoding){
        // Rewinds to the start so the caller can read the written text straight back from this
        // stream.
        byte[] bytes = encoding.GetBytes(value);
        @out.Write(bytes, 0, bytes.Length);
        @out.Position = 0;
    }

    #region FX Path Or File Or Key Makers

    /// <summary>
    /// ozp:// 의 Base 를 만든다.
    /// ex) /OZREPORT0/@itemName
    /// </summary>
    /// <param name="itemName"></param>
    /// <returns></returns>
    public static string MakeBase(string itemName){
        return MakeBase(0, itemName);
    }

    /// <summary>
    /// ozp:// 의 Base 를 만든다.
    /// ex) /OZREPORT0/@itemName
    /// </summary>
    /// <param name="index"></param>
    /// <param name="itemName"></param>
    /// <returns></returns>
    public static string MakeBase(int index, string itemName){
        // Example: index 2 and item "sales" give "/OZREPORT2/@sales".
        return "/OZREPORT" + index + "/@" + itemName;
    }

    /// <summary>
    /// makes an application base.
    /// </summary>
    /// <param name="itemName"></param>
    /// <returns></returns>
    public static string MakeOZUBase(string itemName){
        // Application bases always use index 0.
        return "/OZAPPLICATION0/@" + itemName;
    }

    #endregion
    
    #region Report Application Protocol

    /// <summary>
    /// make a sdm key.
    /// </summary>
    /// <param name="odiKey"></param>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static string MakeSDMKey(string odiKey, OZParameter[] parameters){

        int length = OZCollection.GetLength(parameters);

        StringBuilder buffer = new StringBuilder(1024);

        buffer.Append(odiKey);
        buffer.Append("||| ");
        
        buffer.Append(length);
        buffer.Append('{');

        // Parameters are written last to first. Example: key "K" with a=1 then b=2 gives "K||| 2{b
        // = 2, a = 1} |".
        for (int i = length - 1; i >= 0; i--){
            buffer.Append(parameters[i].Key + " = " + parameters[i].Value);
            if (i != 0){
                buffer.Append(", ");
            }
        }

        // No parameters give "K||| 0{}|" with no space before the bar. Any other count gets "} |".
        // Changing this spacing changes the key text that MakeSDMFileName hashes.
        if (length == 0){
            buffer.Append("}|");
        }
        else{
            buffer.Append("} |");
        }

        return buffer.ToString();
    }

    /// <summary>
    /// makes file name from sdm key.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string MakeSDMFileName(string key){
        // Gives the same name as the two-argument overload with isFxData false.
        return zZfZ.GetHashCode(key) + ".o~j";
    }

    /// <summary>
    /// makes a file name form the key.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="isFxData"></param>
    /// <returns></returns>
    public static string MakeSDMFileName(string key, bool isFxData){
        // FX data gets .sdm and everything else .o~j. Both share the hashed stem, so only the
        // extension tells them apart.
        return zZfZ.GetHashCode(key) + (isFxData ? ".sdm" : ".o~j");
    }

    /// <summary>
    /// makes a cachetime file.
    /// </summary>
    /// <param name="categoryName"></param>
    /// <param name="itemName"></param>
    /// <param name="urlBase"></param>
    /// <param name="odis"></param>
    /// <param name="urls"></param>
    /// <param name="out"></param>
    public static void MakeRAConf(string categoryName, string itemName, string urlBase, zdfZ[] odis, string[] urls, Stream @out){

        StringBuilder buffer = new StringBuilder(2048);

        int i, j;

        // Each line maps a client URL to a path as "url@#$=path". The form itself always comes
        // first.
        buffer.Append("ozp://" + OZString.MakeCategoryPath(categoryName, itemName));
        buffer.Append("@#$=" + OZString.MakeCategoryPath(categoryName, itemName) + LineSeparator);

        for (i = 0; odis != null && i < odis.Length; i++){

            // FX data ODIs get no object stream line. MakeStartup leaves them out of OdiURL the
            // same way.
            if(!odis[i].IsFXData){

                buffer.Append("ozp://" + OZString.MakeCategoryPath(
                        odis[i].CategoryName, odis[i].ODIName) + "_obj_stream");
                // The right side puts "@" before the ODI name and the left side does not.
                buffer.Append("@#$=" + OZString.MakeCategoryPath(
                        odis[i].CategoryName, "@" + odis[i].ODIName) + "_obj_stream" + LineSeparator);
            }
        }

        for (j = 0; urls != null && j < urls.Length; j++){

            // Extra URLs are numbered from 0 in array order, e.g. the second maps to urlBase +
            // "/ra_cache/1".
            buffer.Append(urls[j] + "@#$=" + urlBase + "/ra_cache/" + j + LineSeparator);
        }

        // Written as UTF-16, unlike the argument and startup files that use Encoding.Default.
        transfer(buffer.ToString(), @out, Encoding.Unicode);
    }
    
    /// <summary>
    /// makes a argument file
    /// </summary>
    /// <param name="formParams"></param>
    /// <param name="out"></param>
    public static void MakeReportParameters(System.Collections.IDictionary formParams, Stream @out){
        
        StringBuilder buffer = new StringBuilder(2048);
        
        // pcount is the dictionary count and the args are numbered from 1, so "connection.args1"
        // is the first entry in enumeration order.
        buffer.Append("connection.pcount=" + formParams.Count + "\n");

        int i = 1;

        foreach (System.Collections.DictionaryEntry d in formParams){
            buffer.Append("connection.args" + i + "=");
            buffer.Append(d.Key + "=" + d.Value + "\n");
            i++;
        }

        // Encoding.Default is the machine's ANSI code page, so characters outside it are not kept
        // as written.
        transfer(buffer.ToString(), @out, Encoding.Default);
    }

    /// <summary>
    /// makes an arguments file.
    /// </summary>
    /// <param name="appParams"></param>
    /// <param name="out"></param>
    public static void MakeApplicationParameters(ref System.Collections.IDictionary appParams, Stream @out){
        
        StringBuilder buffer = new StringBuilder(2048);

        // odi.fetchunit is always written first with DM_PER_DATAMODULE. Entries end in "$OZ$"
        // instead of a line break.
        buffer.Append("odi.fetchunit=DM_PER_DATAMODULE$OZ$");

        foreach (System.Collections.DictionaryEntry d in appParams){

            string keyName = d.Key.ToString().Trim();

            // A caller's own odi.fetchunit is dropped (compared trimmed, ignoring case), so the
            // forced value above is the only one written.
            if (!OZString.EqualsIgnoreCase("odi.fetchunit", keyName)){

                // Any other key ending in "fetchunit" is also forced to DM_PER_DATAMODULE whatever
                // its value. The key itself is written untrimmed.
                if (OZString.EndsWith(keyName, "fetchunit", true)){
                    buffer.Append(d.Key + "=DM_PER_DATAMODULE$OZ$");
                }
                else{
                    buffer.Append(d.Key + "=" + d.Value + "$OZ$");
                }
            }
        }

        transfer(buffer.ToString(), @out, Encoding.Unicode);
    }

    /// <summary>
    /// makes an odi arguments file.
    /// </summary>
    /// <param name="odis"></param>
    /// <param name="out"></param>
    public static void MakeReportODIParameters(ref zdfZ[] odis, Stream @out){
        
        StringBuilder buffer = new StringBuilder(2048);
        int length = odis.Length;

        // Names are joined with commas and no trailing comma.
        buffer.Append("odi.odinames=");

        for (int i = 0; i < length; i++){
            buffer.Append(odis[i].Name);
            if (i != length - 1){
                buffer.Append(",");
            }
        }
        
        buffer.Append(LineSeparator);

        for(int i = 0; i < length; i++){

            // Every ODI gets the same fixed memory and batch settings.
            buffer.Append("odi." + odis[i].Name + ".clientdmtype=memory\n");
            buffer.Append("odi." + odis[i].Name + ".serverdmtype=memory\n");
            buffer.Append("odi." + odis[i].Name + ".fetchtype=batch\n");

            OZParameter[] paramters = odis[i].Parameters;

            int pLength = OZCollection.GetLength(paramters);

            buffer.Append("odi." + odis[i].Name + ".pcount=" + pLength + LineSeparator);

            // Arguments are numbered from 1, e.g. "odi.sales.args1=k=v".
            for (int j = 0; j < pLength; j++){
                buffer.Append("odi." + odis[i].Name + ".args" + (j + 1));
                buffer.Append("=" + paramters[j].Key + "=" + paramters[j].Value);
                buffer.Append(LineSeparator);
            }

        }

        transfer(buffer.ToString(), @out, Encoding.Default);
    }

    #endregion 

    #region Startup Files

    /// <summary>
    /// makes a file about report form.
    /// </summary>
    /// <param name="categoryName"></param>
    /// <param name="itemName"></param>
    /// <param name="displayName"></param>
    /// <param name="odis"></param>
    /// <param name="use_ozd_parameter"></param>
    /// <param name="nMultiScreenLic"></param>
    /// <param name="out"></param>
    public static void MakeStartup(string categoryName, string itemName, string displayName, ref zdfZ[] odis, bool use_ozd_parameter, int nMultiScreenLic, Stream @out){

        StringBuilder buffer = new StringBuilder(1024);

        buffer.Append("[REPORTINFO]\n");
        buffer.Append("FormURL=ozp://" + OZString.MakeCategoryPath(categoryName, itemName) + LineSeparator);
        
        buffer.Append("OdiURL=");
        
        // Each listed URL ends with ";". If every ODI is FX data, the line is just "OdiURL=".
        for (int i = 0; i < odis.Length; i++){
            if(!odis[i].IsFXData){
                buffer.Append("ozp://" + OZString.MakeCategoryPath(
                      odis[i].CategoryName, odis[i].ODIName) + ";");
            }
        }
        buffer.Append(LineSeparator);

        // A null or empty display name falls back to the item name.
        buffer.Append("DisplayName="
            + (OZString.IsNullOrEmpty(displayName) ? itemName : displayName) + LineSeparator);
        
        buffer.Append("FormName="
            + itemName + LineSeparator);

        // Written only when false, as "use_ozd_parameter=False", since that is how bool prints.
        if(!use_ozd_parameter){
            buffer.Append("use_ozd_parameter=" + use_ozd_parameter + LineSeparator);
        }

        // Left out when zero.
        if(nMultiScreenLic != 0){
            buffer.Append("multiscreen_lic=" + nMultiScreenLic + LineSeparator);
        }

        transfer(buffer.ToString(), @out, Encoding.Default);
    }

    /// <summary>
    /// makes a file about report form.
    /// </summary>
    /// <param name="categoryName"></param>
    /// <param name="itemName"></param>
    /// <param name="out"></param>
    public static void MakeOZUStartup(string categoryName, string itemName, Stream @out){

        StringBuilder buffer = new StringBuilder(256);

        // Application files use CRLF and UTF-16, while report files use "\n" and Encoding.Default.
        buffer.Append("[APPLICATIONINFO]\r\n");
        buffer.Append("FormURL=" + OZString.MakeCategoryPath(categoryName, itemName) + "\r\n");
        buffer.Append("Separator=$OZ$\r\n");

        transfer(buffer.ToString(), @out, Encoding.Unicode);
    }

    /// <summary>
    /// makes a root file.
    /// </summary>
    /// <param name="baseName"></param>
    /// <param name="password"></param>
    /// <param name="memoAllowed"></param>
    /// <param name="out"></param>
    public static void MakeRootStartup(string baseName, string password, bool memoAllowed, Stream @out){
        StringBuilder buffer = new StringBuilder(256);
        buffer.Append("[REPORTINFO]\n");
        buffer.Append("Category=" + baseName + "\n");
        // Only whether a password exists is written, as 1 or 0. The password text itself never
        // goes into the file.
        buffer.Append("HasPassword=" + (OZString.IsNullOrEmpty(password) ? 0 : 1) + "\n");
        buffer.Append("UseMemo=" + (memoAllowed ? 1 : 0) + "\n");
        transfer(buffer.ToString(), @out, Encoding.Default);
    }

    /// <summary>
    /// makes a root file.
    /// </summary>
    /// <param name="baseName"></param>
    /// <param name="out"></param>
    public static void MakeOZURootStartup(string baseName, Stream @out){

        StringBuilder buffer = new StringBuilder(256);

        buffer.Append("[APPLICATIONINFO]\r\n");
        buffer.Append("Category=" + baseName + "\r\n");

        transfer(buffer.ToString(), @out, Encoding.Unicode);
    }

    /// <summary>
    /// makes a form password file.
    /// </summary>
    /// <param name="out"></param>
    public static void MakeFormPassword(Stream @out){

        StringBuilder buffer = new StringBuilder(256);

        // Null or empty keys are skipped. Every written entry, including the last, is followed by
        // "$OZ$".
        foreach (string k in zefZ.userPassKeys.Keys){

            if (OZString.IsNullOrEmpty(k)){
                continue;
            }

            buffer.Append(zBeZ.Encrypt(Encoding.Default.GetBytes("FORM_KEY_PLACEHOLDER"), k));
            buffer.Append("$OZ$");
        }

        transfer(buffer.ToString(), @out, Encoding.Default);
    }
    #endregion
}
