/*
 * Holds a set list's data field and calculated field arrays, and reads or writes them as two
 * sequences, data first. Each field is decoded according to the protocol type of its data set.
 */
using oz.dm;
using oz.framework.cp.io;
using oz.dm.sdm;
using zBbZ = oz.dm.mid.DataField;
using zskZ = IOUtil;

class SetListMetaInfo
{
    private zBbZ[] dataFields;
    private zBbZ[] calcedFields;

    public SetListMetaInfo()
    {
        dataFields = new zBbZ[0];
        calcedFields = new zBbZ[0];
    }

    public zBbZ[] DataFields
    {
        get 
        { 
            return dataFields; 
        }
        set 
        { 
            dataFields = value; 
        }
    }

    public zBbZ[] CalculatedFields
    {
        get
        {
            return calcedFields;
        }
        set
        {
            calcedFields = value;
        }
    }

    /// <summary>
    /// Both arrays are replaced on every read and are never left null: a count of 0 gives an empty
    /// array. Fields are read data first and calculated second, the same order Write uses.
    /// </summary>
    public void Read(OZDataStream @in, ProtocolType dataSetType)
    {
        int length = @in.ReadInt();

        if (length == 0)
        {
            dataFields = new zBbZ[0];
        }
        else
        {
            dataFields = new zBbZ[length];

            for (int i = 0; i < length; i++)
            {
                dataFields[i] = zBbZ.GetField(dataSetType, @in);
            }
        }
        
        int calcedLength = @in.ReadInt();
        if (calcedLength != 0)
        {
            calcedFields = new zBbZ[calcedLength];

            for (int i = 0; i < calcedLength; i++)
            {
                calcedFields[i] = zBbZ.GetField(dataSetType, @in);
            }
        }
        else
        {
            calcedFields = new zBbZ[0];
        }
    }

    public void Write(OZDataStream @out)
    {
        zskZ.Write(dataFields, @out);
        zskZ.Write(calcedFields, @out);
    }
}
