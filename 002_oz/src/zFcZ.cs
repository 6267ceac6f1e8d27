/*
 * Holds a data set's raw data field and calculated field arrays, and reads or writes them through
 * IOUtil with data fields first.
 */
using oz.dm;
using oz.framework.cp.io;
using oz.dm.sdm;
using oz.dm.mid;
using zxcZ = oz.dm.mid.RawField;
using zskZ = IOUtil;

internal sealed class zFcZ
{
    /// <summary>
    /// One shared empty array stands in for null; the setters map null to it.
    /// </summary>
    private static zxcZ[] EMPTY_FIELDS = new zxcZ[0];

    private zxcZ[] dataFields = EMPTY_FIELDS;
    private zxcZ[] calcedFields = EMPTY_FIELDS;
    
    public zxcZ[] DataFields
    {
        get 
        { 
            return dataFields; 
        }
        set 
        { 
            dataFields = value == null ? EMPTY_FIELDS : value; 
        }
    }

    public zxcZ[] CalculatedFields
    {
        get
        {
            return calcedFields;
        }
        set
        {
            calcedFields = value == null ? EMPTY_FIELDS : value;
        }
    }
    
    /// <summary>
    /// Assigns IOUtil's results directly, without the null mapping that the setters apply.
    /// </summary>
    public void Read(OZDataStream @in)
    {
        dataFields = (zxcZ[])zskZ.Read(typeof(zxcZ), @in);
        calcedFields = (zxcZ[])zskZ.Read(typeof(zxcZ), @in);
    }

    public void Write(OZDataStream @out)
    {
        zskZ.Write(dataFields, @out);
        zskZ.Write(calcedFields, @out);
    }

    public void WriteCache(OZDataStream @out)
    {
        Write(@out);
    }
}
