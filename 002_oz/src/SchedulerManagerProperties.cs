/*
 * Configuration section registered as "SDM". It reads use_scheduled_data and datamodule_path from
 * the scheduler config and opens a zZfZ storage on that path. Writes run under the per-file
 * DataModuleSync's AcquireAll and reads under Acquire, so within this process a file is not read
 * while it is written. Lookup by category, item and parameters first checks a cache from generated
 * key to file name. On a miss it reads similar files until one passes the parameter check, then
 * caches that name. save writes the two settings back as key=value lines under a header.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;

using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.server;
using oz.util;
using zRjZ = PropertiesConfigurationFile;
using zZfZ = SDMFileManager;
using zLjZ = LogManagerException;

sealed class SchedulerManagerProperties : zRjZ {

    bool m_useScheduledData;
    string m_dataModulePath;
    zZfZ m_storage;
    /// <summary>
    /// Maps keys from m_storage.GenerateKey to matched file names, and is also the lock object for
    /// that lookup.
    /// </summary>
    System.Collections.Hashtable m_fileNameCache = new System.Collections.Hashtable();

    public bool UseScheduledDataModule { get { return m_useScheduledData; } }
    public string DataModulePath { get { return m_dataModulePath; } }

    // 登録名
    internal override String Name { get { return "SDM"; } }

    // オブジェクト

    internal SchedulerManagerProperties() : base(PathFinder.SchedulerConfigFileName, OZBareServerConfiguration.SDM, false) {
    }

    /// <summary>
    /// Must run before any read or write, since this is where m_storage is created.
    /// </summary>
    protected internal override void initialize(OZProperties props, bool throwOnError) {
        // use_scheduled_data => true | false
        m_useScheduledData = props.GetBoolProperty("use_scheduled_data", false);
        if (xEnQ.IsDebugEnabled) {
            xEnQ.Debug("use_scheduled_data is " + m_useScheduledData);
        }
        // datamodule_path => path
        m_dataModulePath = props.GetProperty("datamodule_path", "%OZ_HOME%/scheduled_data");
        PathFinder.ReplaceOZHOME(ref m_dataModulePath);
        if (xEnQ.IsDebugEnabled) {
            xEnQ.Debug("datamodule_path is " + m_dataModulePath);
        }
        string err;
        // On a bare server the directory is not created; elsewhere a creation failure aborts
        // configuration with zLjZ.
        if (!OZSystem.IsBareServer && !OZFile.CreateDirectory(m_dataModulePath, out err)) {
            string msg = "Error occurred during creating directory; " + err;
            xEnQ.Error(msg);
            throw new zLjZ(msg);
        }
        m_storage = new zZfZ(m_dataModulePath);
    }

    public bool WriteScheduledDataModule(string categoryName, string itemName, OZAttributeList parameterList, global::oz.dm.mid.DataModule rawDataModule) {
        // The storage derives the file name from category, item and parameters, so the same inputs
        // target the same file.
        string fn = m_storage.GetFileName(categoryName, itemName, parameterList);
        return WriteScheduledDataModule(fn, rawDataModule);
    }

    public bool WriteScheduledDataModule(string fileName, oz.dm.mid.DataModule rawDataModule) {
        // Readers and writers both normalize with MakeFilePath before GetInstance, so they meet on
        // the same gate for the same path.
        fileName = OZString.MakeFilePath(fileName);
        DataModuleSync sync = DataModuleSync.GetInstance(fileName);
        bool result = false;
        // AcquireAll waits for current readers of this file to finish and keeps new ones out until
        // ReleaseAll.
        sync.AcquireAll();
        try {
            result = m_storage.Write(fileName, rawDataModule);
        }
        finally {
            sync.ReleaseAll();
        }
        if (xEnQ.IsDebugEnabled) {
            xEnQ.Debug("Wrote SDM; " + fileName);
        }
        return result;
    }

    public oz.dm.mid.DataModule ReadScheduledDataModule(string categoryName, string itemName, OZAttributeList parameterList) {

        string matchedFileName = null;
        oz.dm.mid.DataModule matchedRawDataModule = null;
        long modifiedTime = 0;

        // The parameter string is computed once and used both for the cache key and the
        // similar-files search.
        string pstr = m_storage.ToString(parameterList);

        string schManageKey = m_storage.GenerateKey(categoryName, itemName, pstr);
        // Waits up to 30 seconds for the cache lock, then fails with MNGR_DATAMODULE_IO_ERROR.
        if (!Monitor.TryEnter(this.m_fileNameCache, 30000)) {
            if (xEnQ.IsDebugEnabled) {
                xEnQ.Debug("Timed out at ReadScheduledDataModule()");
            }
            throw new DataModuleManagerException(OZErrorCode.MNGR_DATAMODULE_IO_ERROR, "Time out");
        }
        try {
            matchedFileName = (string)m_fileNameCache[schManageKey];
            if (matchedFileName != null) {
                if (xEnQ.IsDebugEnabled) {
                    xEnQ.Debug("Found SDM file name; " + matchedFileName);
                }
            }
            else {
                // Each candidate is read in full under its file gate; the first that passes
                // CheckParameters is taken and later candidates are not read.
                ArrayList similarFiles = m_storage.GetSimilarFiles(categoryName, itemName, pstr);
                foreach (string fileName in similarFiles) {
                    if (xEnQ.IsDebugEnabled) {
                        xEnQ.Debug("Reading " + fileName);
                    }
                    oz.dm.mid.DataModule rawDataModule = ReadScheduledDataModule(fileName, ref modifiedTime);
                    if (rawDataModule != null && m_storage.CheckParameters(rawDataModule, parameterList)) {
                        matchedFileName = fileName;
                        matchedRawDataModule = rawDataModule;
                        m_fileNameCache[schManageKey] = matchedFileName;
                        if (xEnQ.IsDebugEnabled) {
                            xEnQ.Debug("Found SDM file; " + matchedFileName);
                        }
                        break;
                    }
                    rawDataModule = null;
                }
            }
        }
        finally {
            Monitor.PulseAll(m_fileNameCache);
            Monitor.Exit(m_fileNameCache);
        }
        // Null or empty means no file matched, and the method returns null.
        if (OZString.IsNullOrEmpty(matchedFileName)) {
            if (xEnQ.IsDebugEnabled) {
                xEnQ.Debug("Couldn't find SDM file of " + categoryName + "," + itemName);
            }
        }
        else {
            // The module is still null only after a cache hit; it is then read here, outside the
            // cache lock.
            if (matchedRawDataModule == null) {
                matchedRawDataModule = ReadScheduledDataModule(matchedFileName, ref modifiedTime);
            }
            if (xEnQ.IsDebugEnabled) {
                xEnQ.Debug("Hit scheduled data module");
            }
        }
        return matchedRawDataModule;
    }

    public oz.dm.mid.DataModule ReadScheduledDataModule(string fileName, ref long modifiedTime) {
        fileName = OZString.MakeFilePath(fileName);
        DataModuleSync sync = DataModuleSync.GetInstance(fileName);
        oz.dm.mid.DataModule rv = null;
        // Several readers may hold the same file's gate at once, up to the gate's capacity.
        sync.Acquire();
        try {
            rv = m_storage.Read(fileName, ref modifiedTime);
        }
        finally {
            sync.Release();
        }
        return rv;
    }

    protected internal override void save(Stream @out) {
        // Disposing the writer also closes the caller's stream.
        using (StreamWriter @w = new StreamWriter(@out)) {
            if (xEnQ.IsDebugEnabled) {
                xEnQ.Debug("Start to save scheduler manager properties");
            }
            // header
            @w.WriteLine("###");
            @w.WriteLine("###    Scheduler Manager Properties");
            @w.WriteLine("###    Last Modified : " + DateTime.Now.ToString("yyyy.MM.dd.hh.mm.ss"));
            @w.WriteLine("###");
            // detail
            @w.WriteLine("use_scheduled_data=" + m_useScheduledData);
            @w.WriteLine("datamodule_path=" + m_dataModulePath);
            // end
            @w.WriteLine("###    End.");
            @w.Flush();
        }
    }
}
