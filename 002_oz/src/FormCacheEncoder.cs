/*
 * Collects named files in memory and writes them out as one password-protected form cache. PutFile
 * gzips each input into its own MemoryStream and appends a table entry holding the path, its
 * length, the compressed size and an offset equal to the sum of the sizes already held. RemoveFile
 * drops an entry and its stream at the same index and shifts later offsets down. Save lays out a
 * little-endian header, every table entry and then all streams in entry order, passes that block
 * through a PC1Stream keyed by the password, and writes it after an item file header.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using oz.framework.cp.io;
using oz.util;
using zefZ = oz.framework.data.item.ItemFileHeader;
using zskZ = IOUtil;

/// <summary>
/// Form Cache file PC1(TV1 1.x 형식)을 생성하는 Encoder
/// </summary>
class FormCacheEncoder{
    private const int IntSize = 4;
    private const int MaxPathLength = 260;
    private const int HeaderSize = 8;
    private const int EntrySize = 272;
    private const string DefaultPassword = "DEFAULT_PASSWORD_PLACEHOLDER";
    private const string NoPasswordText = "NoPassword_Entered";
    private const string UserPasswordText = "UserPassword_Entered";
    private const string CheckPhrase = "CHECK_PHRASE_PLACEHOLDER";

    /// <summary>
    /// Kept across Save calls: a non-empty password replaces it, while an empty or null one leaves
    /// whatever an earlier Save set.
    /// </summary>
    private string m_password = DefaultPassword;

    /// <summary>
    /// m_entries and m_streams are parallel lists, so the entry at index k describes the stream at
    /// index k, and every add and remove must touch both at the same index.
    /// </summary>
    private IList m_entries;
    private zqdZ m_header;
    private IList m_streams;

    /// <summary>
    /// 기본 생성자
    /// </summary>
    public FormCacheEncoder(){
        m_header = new zqdZ();
        m_entries = new ArrayList();
        m_streams = new ArrayList();
    }

    /// <summary>
    /// 주어진 스트림으로 Cache file 을 쓴다.
    /// </summary>
    /// <param name="output"></param>
    /// <param name="password"></param>
    public void Save(Stream output, string password){

        if (!OZString.IsNullOrEmpty(password)){
            m_password = password;
        }

        MemoryStream tempo = new MemoryStream();
        OZDataStream out1 = new OZDataStream(tempo);

        m_header.xhtQ = m_entries.Count;
        // Header size plus one fixed-size table record per entry; with 3 entries this is 8 + 272 *
        // 3 = 824.
        m_header.xgtQ = HeaderSize + (EntrySize * m_header.xhtQ);

        out1.WriteIntLE(m_header.xgtQ);
        out1.WriteIntLE(m_header.xhtQ);

        // writes FormTable 1st stage
        int i = m_entries.Count;
        for(int j = 0; j < i; j++){
            zpdZ tbl = (zpdZ) m_entries[j];
            out1.WriteIntLE(tbl.xctQ);
            out1.Write(Encoding.Unicode.GetBytes(tbl.xdtQ));
            // Pads the path out to MaxPathLength UTF-16 characters, so a 20-character path is
            // followed by (260 - 20) * 2 = 480 bytes taken from zpdZ.xbtQ.
            out1.Write(zpdZ.xbtQ, 0, (MaxPathLength - tbl.xctQ) * 2);
            out1.WriteIntLE(tbl.xetQ);
            out1.WriteIntLE(tbl.xftQ);
        }

        // writes rest FormTable 2nd stage
        i = m_streams.Count;
        // Streams follow in list order, which matches the stored offsets because each offset was
        // the running total of sizes when its entry was appended.
        for(int j=0; j < i; j++){
            MemoryStream ms = (MemoryStream) m_streams[j];
            out1.Write(ms.GetBuffer(), 0, (int) ms.Length);
        }
        out1.Flush();

        MemoryStream tempo2 = new MemoryStream();
        PC1Stream out2 = new PC1Stream(tempo2, OZString.ToByteArray(m_password));

        // The check phrase is written between two Clear calls, under the same password key, before
        // any cache data.
        out2.Clear();
        out2.Write(OZString.ToByteArray(CheckPhrase));
        out2.Clear();
        
        out2.Write(tempo.GetBuffer(), 0, (int)tempo.Length);
        out2.Flush();
        
        zefZ head = new zefZ("OZP");
        head.SetVersion(3, 0, 0, 1);
        // The description only records whether the default password was kept; the password itself
        // is not written into the header.
        head.DescriptionText = DefaultPassword.Equals(m_password) ? NoPasswordText : UserPasswordText;
        head.WriteHeader(output);
        output.Write(tempo2.GetBuffer(), 0, (int)tempo2.Length);
        output.Flush();
        out2.Close();
    }

    /// <summary>
    /// Looks first for the full category path, then for "/" plus the item name alone, and returns
    /// the index of the first match or -1.
    /// </summary>
    private int findItemPosition(string categoryName, string itemName){
        char[] path = OZString.MakeCategoryPath(categoryName, itemName).ToCharArray();
        int j = m_entries.Count;
        
        for(int k = 0; k < j; k++){
            if(OZString.Equals(path, ((zpdZ) m_entries[k]).xdtQ))
            {
                return k;
            }
        }
        path = ("/" + itemName).ToCharArray();
        for(int k=0; k < j; k++){
            if(OZString.Equals(path, ((zpdZ) m_entries[k]).xdtQ)){
                return k;
            }
        }
        return -1;
    }

    /// <summary>
    /// 주어진 파일을 이 Cache file 에서 삭제한다.
    /// </summary>
    /// <param name="categoryName"></param>
    /// <param name="itemName"></param>
    public void RemoveFile(string categoryName, string itemName){

        int i = findItemPosition(categoryName, itemName);
        if(i < 0) {
            return;
        }

        zpdZ h = (zpdZ) m_entries[i];
        int m = h.xftQ;
        
        m_streams.RemoveAt(i);
        m_entries.RemoveAt(i);
        
        int j = m_entries.Count;
        // Only entries after the removed one move: with sizes 10, 20, 30 at offsets 0, 10, 30,
        // removing the second leaves the third at 30 - 20 = 10. Offsets are clamped at zero.
        for(int k = i; k < j; k++){

            h = (zpdZ) m_entries[k];
            h.xetQ -= m;

            if(h.xetQ < 0)
                h.xetQ = 0;
        }
    }

    /// <summary>
    /// 주어진 스트림을 이 Cache file 에 추가한다.
    /// </summary>
    /// <param name="categoryName"></param>
    /// <param name="itemName"></param>
    /// <param name="input"></param>
    public void PutFile(string categoryName, string itemName, Stream input){

        int i = findItemPosition(categoryName, itemName);
        // An existing entry is removed first, so a re-put item moves to the end of the table; the
        // match may be an entry stored under the bare "/" + itemName path.
        if(i >= 0){
            RemoveFile(categoryName, itemName);
        }

        string path = OZString.MakeCategoryPath(categoryName, itemName);
        MemoryStream ms = zskZ.CompressGZip(input);

        // The offset is computed before the new entry is added, so it counts only the sizes of
        // earlier entries.
        zpdZ tbl = makeHeaderDetail(path, (int)ms.Length);
        
        m_streams.Add(ms);
        m_entries.Add(tbl);
    }

    private zpdZ makeHeaderDetail(string path, int size){
        zpdZ th = new zpdZ();
        th.xdtQ = path.ToCharArray();
        th.xctQ = th.xdtQ.Length;
        
        // With a zero size, the offset and size of the new entry are left unset.
        if(size > 0){
            int i = getTotalDataSize();
            th.xetQ = i;
            th.xftQ = size;
        }

        return th;
    }

    private int getTotalDataSize(){
        int total = 0;
        int count = m_entries.Count;
        for(int k = 0; k < count; k++){
            total += ((zpdZ) m_entries[k]).xftQ;
        }
        return total;
    }
}
