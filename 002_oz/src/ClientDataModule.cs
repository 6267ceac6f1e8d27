/*
 * Holds the ordered lists of client data sets that a binding fills, and writes them as one stream:
 * an address block, a header with the list count and each list's header, a body size integer, each
 * list's records, then the body. Write blocks until BindingCompleted or BindingPrepared sets the
 * completed flag, and BindingCompleted also wakes waiting threads through MonitorHelper. Report
 * output copies the raw body of the first data set of the first list. Application output hands the
 * module to SdmArranger.MakeFitToSDM, then walks the returned module's master/detail groups twice:
 * once to total the record sizes and once to write the bodies.
 */
using System;
using System.Collections;
using System.IO;

using oz.dm;
using oz.dm.mid;
using oz.framework.cp.io;
using oz.util;
using oz.dm.sdm;
using zHbZ = DataSetList;
using zzbZ = oz.dm.mid.ClientDataSet;
using zmkZ = OZServiceExceptions;
using zskZ = IOUtil;
using zxkZ = MonitorHelper;
using zobZ = DummyRecordBuilder;
using zsbZ = SdmArranger;

internal abstract class ClientDataModule : IDisposable
{
    /// <summary>
    /// Chooses the unit for Write(OZDataStream): true writes the report layout, false the
    /// application layout.
    /// </summary>
    protected bool isReportBinding = true;
    
    /// <summary>
    /// Marks bodySize as unset: report writing then falls back to Size, and application writing
    /// skips its size check.
    /// </summary>
    internal const int INFINITE = -1;
    /// <summary>
    /// Lists are kept in the order they are added. Order matters because index 0 is the master in
    /// report output, and nextSetList groups lists by position.
    /// </summary>
    protected ArrayList setLists = new ArrayList();
    protected int bodySize = INFINITE;

    private String msg = String.Empty;

    protected zmbZ m_addr;

    /// <summary>
    /// Scratch buffer reused by CalculateStreamSize; it is truncated on every call.
    /// </summary>
    private MemoryStream calculateStream = new MemoryStream();

    protected OZDataStream m_buffer;
    protected OZDataStream m_cache;

    /// <summary>
    /// Position in setLists where nextSetList starts the next group; each application pass resets
    /// it to 0.
    /// </summary>
    private int beginIndex = 0;
    /// <summary>
    /// Set by BindingCompleted or BindingPrepared; Write waits until it is true.
    /// </summary>
    private bool m_bindingCompleted = false;

    public ClientDataModule()
    {
        m_addr = new zmbZ();
    }

    public String ErrorMessage
    {
        get
        {
            return msg;
        }
        set
        {
            msg = value;
        }
    }
   
    /// <summary>
    /// Returns the first list whose DataSetName equals name by ordinal, case-sensitive comparison.
    /// Returns null for a null or empty name, or when no list matches.
    /// </summary>
    public zHbZ GetSetList(String name)
    {
        if (OZString.IsNullOrEmpty(name))
        {
            return null;
        }

        foreach (zHbZ list in setLists)
        {
            if (String.Equals(list.DataSetName, name))
            {
                return list;
            }
        }

        return null;
    }

    public abstract DataModuleType Type { get; }

    public abstract void InitBatchReportStream(DataModule rawDataModule);

    /// <summary>
    /// An index outside setLists throws ArgumentOutOfRangeException; unlike the name overload, this
    /// one does not return null.
    /// </summary>
    public zHbZ GetSetList(int index)
    {
        return (zHbZ)setLists[index];
    }

    public void BindingStart()
    {
        foreach (zHbZ setList in setLists)
        {
            setList.BindingState = OZBindingState.BINDING;
        }
    }

    /// <summary>
    /// The flag is set before waiters are woken, so a writer leaving Wait sees it true and leaves
    /// its loop.
    /// </summary>
    public void BindingCompleted()
    {
        m_bindingCompleted = true;
        foreach (zHbZ setList in setLists)
        {
            setList.BindingState = OZBindingState.BOUND;
        }

        zxkZ.WakeUp(this);
    }

    /// <summary>
    /// Sets the flag without changing list states and without waking waiters itself.
    /// </summary>
    public void BindingPrepared()
    {
        m_bindingCompleted = true;
    }

    public bool IsBindingCompleted
    {
        get { return m_bindingCompleted; }
    }

    public zmbZ Address
    {
        set
        {
            m_addr = value;
        }
        get
        {
            return m_addr;
        }
    }

    /// <summary>
    /// Returns false as soon as any data set in any list has no input stream; with no lists, or
    /// only empty ones, it returns true.
    /// </summary>
    private bool CheckInputStream()
    {
        foreach (zHbZ list in setLists)
        {
            foreach (zzbZ dataSet in list)
            {
                if (dataSet.InputStream == null)
                {
                    return false;
                }
            }
        }

        return true;
    }

    public OZDataStream InputStream
    {
        get
        {
            return m_buffer;
        }
    }

    public OZDataStream OutputStream
    {
        get
        {
            return m_cache;
        }
    }

    /// <summary>
    /// Sums RawDataSize over every data set of every list; for example, sets of 100, 50 and 30
    /// bytes give 180. The local variable hides the bodySize field and does not change it.
    /// </summary>
    public int Size
    {
        get
        {
            int bodySize = 0;
            foreach (zHbZ list in setLists)
            {
                foreach (zzbZ dataSet in list)
                {
                    bodySize += dataSet.RawDataSize;
                }
            }

            return bodySize;
        }
    }

    public void SetAddress(String p, int v, String t, int notHiddenListCount)
    {
        m_addr.SetAddress(p, v, t, notHiddenListCount);
    }

    public bool IsReportBinding { set { isReportBinding = value; } }

    public ArrayList SetLists
    {
        get
        {
            return setLists;
        }
    }

    private void writeAddress(OZDataStream @out)
    {
        m_addr.Write(@out);
    }

    private void writeHeader(OZDataStream @out)
    {
        @out.WriteInt(setLists.Count);
        foreach (zHbZ setList in setLists)
        {
            setList.WriteHeader(@out);
        }
    }

    private void writeRecords(OZDataStream @out)
    {
        foreach (zHbZ setList in setLists)
        {
            setList.WriteRecords(@out);
        }
    }

    /// <summary>
    /// Copies bodySize bytes from the input stream of the first data set of the first list; other
    /// lists contribute only headers and records. Nothing is written when the first list has no
    /// data sets.
    /// </summary>
    private void writeReportBody(OZDataStream @out)
    {
        zHbZ masterList = (zHbZ)setLists[0];

        if (masterList.DataSetCount <= 0)
        {
            return ;
        }

        zzbZ set = masterList[0];
        zskZ.Transfer(set.InputStream, @out, 0, bodySize);
    }

    public int BodySize
    {
        set
        {
            bodySize = value;
        }
    }

    public void AddList(zHbZ setList)
    {
        setLists.Add(setList);
    }

    /// <summary>
    /// Builds the next group starting at beginIndex. The first list with exactly one data set opens
    /// the group, lists with any other count join it, and the next single-set list ends it.
    /// Example: counts [1,3,2,1,4] give the first three lists from index 0, then the last two from
    /// index 3. A multi-set list found before any single-set list throws IOException. An empty
    /// result means beginIndex has reached the end.
    /// </summary>
    private ArrayList nextSetList()
    {
        ArrayList nextApplicationLists = new ArrayList();
        bool hadDetail = false;

        for (int i = beginIndex; i < setLists.Count; i++)
        {
            zHbZ list = (zHbZ)setLists[i];

            if (list.DataSetCount == 1)
            {
                if (hadDetail)
                {
                    break;
                }

                nextApplicationLists.Add(list);
                hadDetail = true;
            }
            else
            {
                if (!hadDetail)
                {
                    throw new IOException("The detail set appears before the master set");
                }

                nextApplicationLists.Add(list);
            }
        }

        return nextApplicationLists;
    }

    private int calculateApplicationRecords(OZDataStream @out)
    {
        int totalBodySize = 0;

        beginIndex = 0;

        // based on application <master, detail1, [detail1.1, detail1.11...1.1n], detailm ...
        while (true)
        {
            ArrayList currentZones = nextSetList();

            if (currentZones.Count == 0)
            {
                break;
            }

            // Advancing by the group's size makes the next call start at the single-set list that
            // ended this group.
            beginIndex += currentZones.Count;
            zobZ group = new zobZ(currentZones);

            // Each pass hands the running total to ProcessRecordInfo; Next gets the index of the
            // group's last list and keeps the loop going while it returns true.
            int lastIndex;
            do
            {
                lastIndex = currentZones.Count - 1;
                totalBodySize = group.ProcessRecordInfo(totalBodySize);
            } while (group.Next(lastIndex));
        }

        return totalBodySize;
    }

    /// <summary>
    /// Walks the groups in the same order as calculateApplicationRecords, so the bytes written here
    /// correspond to the size already written to the stream.
    /// </summary>
    private void writeApplicationBody(OZDataStream @out)
    {
        beginIndex = 0;

        while (true)
        {
            ArrayList currentZones = nextSetList();

            if (currentZones.Count == 0)
            {
                return;
            }

            beginIndex += currentZones.Count;
            zobZ group = new zobZ(currentZones);

            int lastIndex;
            do
            {
                lastIndex = currentZones.Count - 1;
                group.ProcessBody(@out);
            } while (group.Next(lastIndex));
        }
    }

    /// <summary>
    /// The stream is flushed after writing, even when Write returns false.
    /// </summary>
    public bool Write(OZDataStream @out)
    {
        BindingUnit unit = isReportBinding ? BindingUnit.Report : BindingUnit.Application;

        bool res = Write(@out, unit);
        @out.Flush();

        return res;
    }
    
    /// <summary>
    /// Creates or overwrites fileName; on a normal return the stream is closed.
    /// </summary>
    public bool Write(String fileName, BindingUnit unit)
    {
        FileStream fs = new FileStream(fileName, System.IO.FileMode.Create);
        OZDataStream os = new OZDataStream(fs);

        bool res = Write(os, unit);

        os.Close();

        return res;
    }

    /// <summary>
    /// Application layout: address, header, computed body size, records, then body. If BodySize was
    /// set, it must equal the computed total; otherwise IOException is thrown, after the size has
    /// already been written.
    /// </summary>
    private void writeApplication(OZDataStream @out)
    {
        writeAddress(@out);
        writeHeader(@out);

        int bodySize = calculateApplicationRecords(@out);
        @out.WriteInt(bodySize);

        if (INFINITE != this.bodySize)
        {
            if (this.bodySize != bodySize)
            {
                throw new IOException("The body size and total size are different");
            }
        }

        writeRecords(@out);
        writeApplicationBody(@out);
    }
    
    public void ReadAddress(OZDataStream @in)
    {
        m_addr.Read(@in);
    }

    /// <summary>
    /// Blocks until binding is completed, then writes in the chosen unit. Only the application unit
    /// can return false, writing nothing, when some data set has no input stream. Any unit other
    /// than Application or Report throws the service exception.
    /// </summary>
    public bool Write(OZDataStream @out, BindingUnit unit)
    {
        while (!m_bindingCompleted)
        {
            zxkZ.Wait(this);
        }

        if (BindingUnit.Application == unit)
        {
            if (!CheckInputStream())
            {
                return false;
            }
        }

        switch (unit)
        {
            case BindingUnit.Application:
                {
                    // The application layout is written from the module that the arranger returns,
                    // not from this one, and CleanUp is then called on that module.
                    zsbZ skin = new zsbZ();
                    ClientDataModule dataModule = skin.MakeFitToSDM(this);

                    dataModule.writeApplication(@out);
                    dataModule.CleanUp();
                } break;
            case BindingUnit.Report:
                {
                    writeAddress(@out);
                    writeHeader(@out);

                    // Resolves an unset size once; the field keeps the value for later writes.
                    if (INFINITE == bodySize)
                    {
                        bodySize = Size;
                    }

                    @out.WriteInt(bodySize);
                    writeRecords(@out);
                    writeReportBody(@out);
                } break;
            default:
                {
                    throw zmkZ.UnknownServiceException;
                }
        }

        return true;
    }

    /// <summary>
    /// Calculates the total size of the stream: address, header, records, body size field and body.
    /// </summary>
    public int CalculateStreamSize()
    {
        // Truncating stops bytes from earlier calls from adding to the measured length.
        calculateStream.SetLength(0);

        OZDataStream cal = new OZDataStream(calculateStream);
        
        writeAddress(cal);
        writeHeader(cal);
        writeRecords(cal);
        
        cal.Flush();
        // Adds 4 bytes for the body size integer, which is not written to the scratch stream.
        // Example: 120 bytes of address, header and records with a body of 500 give 624.
        int hb = (bodySize == -1) ? Size : bodySize;
        return (hb + (int)calculateStream.Length + 4);
    }

    public virtual void CleanUp()
    {
        // nop
    }

    /// <summary>
    /// Counts the master links from dataSetName up to a list with no MasterSetName: a top-level
    /// list gives 0, and a detail of it gives 1.
    /// </summary>
    private int GetDepth(String dataSetName)
    {
        String setName = dataSetName;
        int rt = 0;

        while (true)
        {
            zHbZ setList = GetSetList(setName);
            setName = setList.MasterSetName;

            if (OZString.IsNullOrEmpty(setName))
            {
                break;
            }
            rt++;
        }

        return rt;
    }

    /// <summary>
    /// Sets ThreadFailure on every list; the completed flag is not touched, so this does not
    /// release waiting writers.
    /// </summary>
    public void ThreadFailure()
    {
        foreach (zHbZ row in setLists)
        {
            row.ThreadFailure = true;
        }
    }

    public virtual void Dispose()
    {
        // nop
    }

}
