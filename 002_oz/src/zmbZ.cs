/*
 * Reads, writes and checks the address block at the start of a data module stream: prefix string,
 * stream version, tag string and shown list count, in that order. Reading rejects a wrong prefix,
 * or a version not in SupportedStreamings, with IOException. SetAddress replaces a null or
 * non-positive argument with the default the constructor uses.
 */
using System;
using System.IO;
using oz.framework.cp.io;
using oz.dm;
using oz.dm.mid;
using oz.dm.sdm;

internal class zmbZ
{
    private const String MSG_INVALID_VERSION = "[VALNOLIN Error Code : {0} Invalid version of VALNOLIN Data Module Streaming. Expected {1}, but read {2}";
    /// <summary>
    /// This is captured once when the type loads, so later changes to OZDSProtocolVersion.Streaming do not change
    /// the version given to new headers.
    /// </summary>
    private static readonly int CURRENT_STREAMING = OZDSProtocolVersion.Streaming;
    private static readonly String DEF_TAG = String.Empty;

    private const String PREFIX = "OZBINDEDDATAMODULE";
    private const int ERR_CODE00 = 15010;

    public String Prefix
    {
        get { return prefix; }
        set { prefix = value; }
    }

    public int Version
    {
        get { return version; }
        set { version = value; }
    }

    public String Tag
    {
        get { return tag; }
        set { tag = value; }
    }

    public int ShownListCount
    {
        get { return shownListCount; }
        set { shownListCount = value; }
    }

    private String prefix = String.Empty;
    private int version = -1;
    private String tag = String.Empty;
    private int shownListCount = -1;

    public zmbZ()
    {
        prefix = PREFIX;
        version = CURRENT_STREAMING;
        tag = DEF_TAG;
        shownListCount = 0;
    }

    public void Reset()
    {
        prefix = PREFIX;
        version = CURRENT_STREAMING;
        tag = DEF_TAG;
        shownListCount = 0;
    }

    public void Read(OZDataStream @in)
    {
        // The prefix is checked before anything else is read, so a non-matching stream fails after
        // reading a single string.
        prefix = @in.ReadUTF();

        if (!String.Equals(prefix, PREFIX))
        {
            String msg = String.Format("[VALNOLIN Error Code : {0} It's not SDM file.", 15011);
            throw new IOException(msg);
        }

        version = @in.ReadInt();

        if (!isValidVersion(version))
        {
            // The expected value reported is CURRENT_STREAMING, although any supported version
            // would have passed.
            String msg = String.Format(MSG_INVALID_VERSION, 15012, CURRENT_STREAMING, version);
            throw new IOException(msg);
        }

        tag = @in.ReadUTF();
        shownListCount = @in.ReadInt();
    }

    /// <summary>
    /// Any value in SupportedStreamings is accepted, not only the version that new blocks are
    /// given.
    /// </summary>
    private bool isValidVersion(int version)
    {
        int[] versions = OZDSProtocolVersion.SupportedStreamings;

        foreach (int streaming in versions)
        {
            if (streaming == version)
            {
                return true;
            }
        }

        return false;
    }

    public void Write(OZDataStream @out)
    {
        @out.WriteUTF(prefix);
        @out.WriteInt(version);
        @out.WriteUTF(tag);
        @out.WriteInt(shownListCount);
    }

    public void WriteRealTimeCache(OZDataStream @out)
    {
        Write(@out);
    }

    /// <summary>
    /// Example: SetAddress(null, 0, null, 3) gives the default prefix, the current streaming
    /// version, the default tag and a count of 3. The count is stored as given.
    /// </summary>
    public void SetAddress(String prefix, int version, String tag, int shownListCount)
    {
        this.prefix = prefix == null ? PREFIX : prefix;
        this.version = version <= 0 ? CURRENT_STREAMING : version;
        this.tag = tag == null ? DEF_TAG : tag;
        this.shownListCount = shownListCount;
    }

    /// <summary>
    /// Compares with the stored version only; the supported list is not consulted.
    /// </summary>
    public bool VersionMatches(int v)
    {
        return v == version;
    }
}
