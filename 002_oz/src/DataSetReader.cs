/*
 * Adapts a client data set to IDataReader. Read advances it with Next, the name indexer returns a
 * field's value, and Close closes it. The base class's Dispose also ends up in Close.
 */
using System.Data;
using System.Data.OracleClient;

using oz.framework.cp.protocol.report;
using oz.framework.db;
using zzbZ = oz.dm.mid.ClientDataSet;

class DataSetReader : DataReader
{
    private zzbZ m_dataSet;

    public DataSetReader(zzbZ dataSet)
    {
        this.m_dataSet = dataSet;
    }

    public override object this[string name]
    {
        get
        {
            return m_dataSet.GetField(name).Value;
        }
    }


    public override void Close()
    {
        m_dataSet.Close();
    }

    public override bool Read()
    {
        try
        {
            return m_dataSet.Next();
        }
        catch (OZBindException ex)
        {
            throw new System.Data.DataException(ex.Message);
        }
    }
}
