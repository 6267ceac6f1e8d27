/*
 * Implements a data module whose raw record body lives in a file. The main file is either opened
 * by name or created under the cache manager's data module directory. Concurrent mode adds a
 * separate real-time file, and hidden or shadow data sets each get a side file named after the
 * main file plus "_" and the set name. Writing emits the address, the header, the body length, the
 * record infos, then the body. Reading loads only the address, the header and the body size.
 * Several read paths throw IOException as unsupported, and CleanUp closes the streams and deletes
 * the files.
 */
using System;
using System.IO;
using oz.dm;
using oz.dm.mid;
using oz.framework.cp.io;
using oz.util;
using ServerContext = zWjZ;
using StreamUtility = IOUtil;

internal class FileDataModule : DataModule {
    /// <summary>
    /// Makes Close run only once, even when it is called repeatedly.
    /// </summary>
    private bool m_closed;
    private string m_fileName = string.Empty;
    private string m_realTimeFileName = string.Empty;

    public string FileName {
        get { return m_fileName; }
    }

    public string RealTimeFileName {
        get { return m_realTimeFileName; }
    }

    /// <summary>
    /// A new reader over the module file, for client sets of shown groups. The file stays open for
    /// writing by the module.
    /// </summary>
    public OZDataStream GetInputStream() {
        return new OZDataStream(new FileStream(m_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
    }

    /// <summary>
    /// In concurrent mode this first closes the module streams and deletes the main file, then
    /// returns the real-time file name. An IOException from that cleanup is ignored. In
    /// non-concurrent mode it returns the main file name unchanged.
    /// </summary>
    public string CachedFileName {
        get {
            if (!m_concurrentFlag) {
                return m_fileName;
            }
            try {
                CleanUp(m_fileName);
            } catch (IOException) {
            }
            return m_realTimeFileName;
        }
    }

    public FileDataModule() {
    }

    /// <summary>
    /// A given name opens the existing file, and a null name creates a new generated file. With
    /// createOutputStream false, or when m_rawData is already set, no stream is opened here.
    /// </summary>
    public FileDataModule(string fileName, bool createOutputStream) {
        if (fileName != null) {
            m_fileName = fileName;
            if (createOutputStream && m_rawData == null) {
                m_rawData = new OZDataStream(new BufferedStream(OZFile.OpenFile(m_fileName)));
            }
        } else {
            m_fileName = DataModuleFileName.CreateFileName(ServerContext.CacheManager.DataModuleFilePath);
            if (createOutputStream && m_rawData == null) {
                m_rawData = new OZDataStream(new BufferedStream(OZFile.CreateFile(m_fileName)));
            }
        }
    }

    public override void WriteCachedDataToOutputStream(OZDataStream @out) {
        StreamUtility.Transfer(m_cachedInputStream, @out);
        @out.Flush();
    }

    /// <summary>
    /// Batch mode writes the full frame but no body, and it takes the body length from the file
    /// size on disk. The other modes only flush. In concurrent mode the real-time stream is also
    /// closed, which ends that stream.
    /// </summary>
    public override void WriteCachedData(OZDataStream @out, BindingType fetchMode) {
        if (fetchMode == BindingType.Batch) {
            WriteAddress(@out);
            WriteHeader(@out);
            @out.WriteInt((int)new FileInfo(m_fileName).Length);
            WriteRecords(@out);
            return;
        }
        if (m_concurrentFlag) {
            m_rawRealTimeData.Flush();
            m_rawRealTimeData.Close();
        } else {
            m_rawData.Flush();
        }
    }

    public override void ReadBody(OZDataStream @in) {
        throw new IOException("unsupported");
    }

    public override void WriteBody(OZDataStream @out) {
        // Copies the raw stream from offset 0 to its current length, regardless of the stream's
        // current position.
        Stream raw = m_rawData.BaseStream;
        StreamUtility.Transfer(raw, @out, 0, raw.Length);
    }

    public override DataModuleType Type {
        get { return DataModuleType.File; }
    }

    public override void Read(string fileName) {
        throw new IOException("unsupported");
    }

    public override void Read(FileStream fileInput) {
        throw new IOException("unsupported");
    }

    /// <summary>
    /// Throws only after the address and header have already gone to the output. The body length
    /// comes from the raw stream's length, and the output wrapper is closed at the end.
    /// </summary>
    public override void Write(FileStream fileOutput) {
        OZDataStream output = new OZDataStream(fileOutput);
        WriteAddress(output);
        WriteHeader(output);
        if (m_rawData == null) {
            throw new IOException("raw data is null");
        }
        output.WriteInt((int)m_rawData.Length);
        WriteRecords(output);
        WriteBody(output);
        output.Close();
    }

    public override void Read(OZDataStream @in) {
        // Only the address and header are parsed. The body bytes stay in the input, and m_bodySize
        // records how many there are.
        ReadAddress(@in);
        ReadHeader(@in);
        m_bodySize = @in.ReadInt();
    }

    public override void Write(OZDataStream @out) {
        WriteAddress(@out);
        WriteHeader(@out);
        // The flush must come before the file's length is read from disk, so that buffered bytes
        // are counted in the body length written next.
        m_rawData.Flush();
        @out.WriteInt((int)new FileInfo(m_fileName).Length);
        @out.Flush();
        WriteRecords(@out);
        WriteBody(@out);
    }

    public override void Write(OZDataStream @out, string dataSetName, int index) {
        throw new IOException("unsupported");
    }

    public override void Write(byte[] data, int length) {
        m_rawData.Write(data, 0, length);
    }

    public override void Close() {
        if (m_rawData == null || m_closed) {
            return;
        }
        m_rawData.Flush();
        m_rawData.Close();
        m_closed = true;
    }

    public override OZDataStream OutputStream {
        set { m_rawData = value; }
    }

    /// <summary>
    /// Closes and then deletes the shadow file for the set. Failures are only logged at debug level
    /// and are never rethrown.
    /// </summary>
    public override void CleanShadowSourceStream(string dataSetName) {
        string key = getShadowStreamKey(dataSetName);
        OZDataStream stream = (OZDataStream)m_hiddenSetStream[key];
        try {
            StreamUtility.Finalize(stream);
        } catch (Exception e) {
            if (DataModule.log.IsDebugEnabled) {
                DataModule.log.Debug("Can't close " + key, e);
            }
        }
        try {
            new FileInfo(key).Delete();
        } catch (Exception e) {
            if (DataModule.log.IsDebugEnabled) {
                DataModule.log.Debug("Failed to delete " + key, e);
            }
        }
    }

    /// <summary>
    /// A hidden set gets a new or truncated side file that is registered under its path. If
    /// creating it raises IOException, the shared raw stream is returned instead. Non-hidden sets
    /// always share m_rawData.
    /// </summary>
    public override OZDataStream GetOutputStream(bool hidden, string dataSetName) {
        if (hidden) {
            OZDataStream stream = null;
            try {
                string key = string.Format("{0}_{1}", m_fileName, dataSetName);
                stream = new OZDataStream(new FileStream(key, FileMode.Create));
                m_hiddenSetStream[key] = stream;
                return stream;
            } catch (IOException) {
                m_hiddenSetStream.Remove(dataSetName);
                StreamUtility.Finalize(stream);
            }
        }
        return m_rawData;
    }

    /// <summary>
    /// Works the same way as the hidden branch of GetOutputStream, except that an IOException is
    /// rethrown after the partial stream is finalized.
    /// </summary>
    public override OZDataStream GetShadowSourceStream(string dataSetName) {
        OZDataStream stream = null;
        try {
            string key = getShadowStreamKey(dataSetName);
            stream = new OZDataStream(new FileStream(key, FileMode.Create));
            m_hiddenSetStream[key] = stream;
            return stream;
        } catch (IOException) {
            m_hiddenSetStream.Remove(dataSetName);
            StreamUtility.Finalize(stream);
            throw;
        }
    }

    /// <summary>
    /// For example, a file "a.sdm" and a set "emp" give the key "a.sdm_emp".
    /// </summary>
    protected override string getShadowStreamKey(string dataSetName) {
        return m_fileName + "_" + dataSetName;
    }

    /// <summary>
    /// The new wrapper shares the raw data's underlying stream, so both see the same position and
    /// contents.
    /// </summary>
    public OZDataStream CreateRawDataStream() {
        return new OZDataStream(m_rawData.BaseStream);
    }

    public override Stream InputStream {
        get { return null; }
    }

    /// <summary>
    /// For the Application unit, record positions are rebased to follow the bytes already in the
    /// raw stream. With a raw length of 100 and sets of 40 and 60 bytes, the sets start at 100 and
    /// 140. Other units read positions as stored.
    /// </summary>
    public override void ReadRecords(OZDataStream @in, BindingUnit unit) {
        if (unit == BindingUnit.Application) {
            int offset = (int)m_rawData.Length;
            foreach (DataSetGroup group in m_dataSetGroupList) {
                offset = group.ReadRecords(@in, offset);
            }
            return;
        }
        foreach (DataSetGroup group in m_dataSetGroupList) {
            group.ReadRecords(@in);
        }
    }

    /// <summary>
    /// Creates the real-time file in the cache directory. The stream is opened only when none
    /// exists yet.
    /// </summary>
    public override void SetConcurrentFlag() {
        base.SetConcurrentFlag();
        m_realTimeFileName = DataModuleFileName.CreateFileName(ServerContext.CacheManager.DataModuleFilePath);
        if (m_rawRealTimeData == null) {
            m_rawRealTimeData = new OZDataStream(new FileStream(m_realTimeFileName, FileMode.Create));
        }
    }

    public override void CleanUp() {
        cleanUp(m_fileName, m_rawData);
        cleanUp(m_realTimeFileName, m_rawRealTimeData);
    }

    /// <summary>
    /// As long as the named file exists, both module streams are finalized before the file is
    /// deleted, whichever file the name refers to.
    /// </summary>
    public void CleanUp(string fileName) {
        cleanUp(fileName, m_rawData);
        cleanUp(fileName, m_rawRealTimeData);
    }

    /// <summary>
    /// Empty names and missing files are skipped without touching the stream. The stream is
    /// finalized before deletion so that this module no longer holds the file open, and a failed
    /// delete is only logged as a warning.
    /// </summary>
    private void cleanUp(string fileName, Stream relatedStream) {
        if (OZString.IsNullOrEmpty(fileName)) {
            return;
        }
        FileInfo file = new FileInfo(fileName);
        if (!file.Exists) {
            return;
        }
        StreamUtility.Finalize(relatedStream);
        try {
            file.Delete();
        } catch (Exception e) {
            DataModule.log.Warn("Failed to delete " + fileName, e);
        }
    }
}
