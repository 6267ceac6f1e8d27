/*
 * Converts a raw data module's sets into client data sets and set lists. getDataSet copies the
 * name, row count, size and record infos. A normal raw module's infos are cloned; otherwise a new
 * array of rowCount entries is given to both the raw and the client set. Transe and
 * TranseBatchShadow also copy field metadata and attach an input stream, rethrowing any failure as
 * IOException. TranseBatch copies the address, body size and every non-hidden group into the
 * client module.
 */
using System;
using System.IO;
using oz.util;
using oz.dm;
using oz.dm.mid;
using oz.dm.sdm;
using zzbZ = oz.dm.mid.ClientDataSet;
using zGcZ = RecordInfo;
using zHbZ = DataSetList;
using zAbZ = oz.dm.mid.ClientDataSetFactory;
using zBbZ = oz.dm.mid.DataField;
using zIbZ = DataSetListFactory;
using zBcZ = FileDataModule;

internal sealed class znbZ
{
    private DataModule rawModule;
    private ClientDataModule clientModule;

    public znbZ()
    {
    }

    public znbZ(DataModule rawDataModule, ClientDataModule clientDataModule)
    {
        rawModule = rawDataModule;
        clientModule = clientDataModule;
    }

    private void copyMetaSet(ProtocolType protocolType, zFcZ rawMetaSet, SetListMetaInfo clientMetaSet)
    {
        clientMetaSet.DataFields = zBbZ.GetField(protocolType, rawMetaSet.DataFields);
        clientMetaSet.CalculatedFields = zBbZ.GetField(protocolType, rawMetaSet.CalculatedFields);
    }

    private zzbZ getDataSet(DataSet rawDataSet, String dataSetName)
    {
        // Without a client module, the set is created for the Normal type.
        zzbZ clientDataSet = zAbZ.GetInstance(clientModule == null ? DataModuleType.Normal : clientModule.Type);
        clientDataSet.ProtocolType = rawDataSet.DataSetType;

        int rowCount = rawDataSet.RowCount;
        clientDataSet.Name = dataSetName;
        clientDataSet.RowCount = rowCount;
        clientDataSet.RawDataSize = rawDataSet.RawDataSize;

        System.Collections.IList recordInfos = null;

        if (rawModule == null || DataModuleType.Normal == rawModule.Type)
        {
            recordInfos = OZCollection.Clone(rawDataSet.RecordInfos);
        }
        else
        {
            // The same list object is assigned to both sets, so infos filled in through one are
            // seen through the other.
            recordInfos = System.Collections.ArrayList.Adapter(OZCollection.CreateInstanceArray(typeof(zGcZ), rowCount));
            rawDataSet.RecordInfos = recordInfos;
        }

        clientDataSet.RecordInfos = recordInfos;
        return clientDataSet;
    }

    /// <summary>
    /// Only Normal and File modules get an input stream; Memory and other types throw. That
    /// exception, like any other, is rethrown as IOException keeping only its message.
    /// </summary>
    public zzbZ Transe(DataSet rawDataSet, DataModule module, String dataSetName)
    {
        zzbZ clientDataSet = null;
        try
        {
            clientDataSet = getDataSet(rawDataSet, dataSetName);

            SetListMetaInfo metaSet = new SetListMetaInfo();
            copyMetaSet(rawDataSet.DataSetType, rawDataSet.MetaSet, metaSet);
            clientDataSet.MetaSet = metaSet;

            switch (module.Type)
            {
                case DataModuleType.Normal:
                case DataModuleType.File:
                    clientDataSet.InputStream = rawDataSet.GetInputStream();
                    break;
                case DataModuleType.Memory:
                default:
                    throw new IOException("unsupported");
            }
        }
        catch (Exception e)
        {
            throw new IOException("Failed to transe : " + e.Message);
        }

        return clientDataSet;
    }

    public zzbZ TranseBatchShadow(bool isHidden, DataSet rawDataSet, DataModule module, String dataSetName)
    {
        zzbZ clientDataSet = null;
        try
        {
            clientDataSet = getDataSet(rawDataSet, dataSetName);

            SetListMetaInfo metaSet = new SetListMetaInfo();
            copyMetaSet(rawDataSet.DataSetType, rawDataSet.MetaSet, metaSet);
            clientDataSet.MetaSet = metaSet;

            switch (module.Type)
            {
                case DataModuleType.Normal:
                    clientDataSet.InputStream = rawDataSet.GetInputStream();
                    break;
                // A shown set reads from the FileDataModule's input stream instead of its own; a
                // hidden set keeps its own stream.
                case DataModuleType.File:
                    if (isHidden)
                    {
                        clientDataSet.InputStream = rawDataSet.GetInputStream();
                    }
                    else
                    {
                        clientDataSet.InputStream = ((zBcZ)module).GetInputStream();
                    }
                    break;
                case DataModuleType.Memory:
                default:
                    throw new IOException("unsupported");
            }
        }
        catch (Exception e)
        {
            throw new IOException("Failed to transe : " + e.Message);
        }

        return clientDataSet;
    }

    /// <summary>
    /// Needs both modules from the two-argument constructor. Hidden groups are skipped, so client
    /// list positions can differ from group indexes. Each client set shares its list's metadata
    /// object and gets no input stream here. Returns true whenever it finishes; failures such as a
    /// ProtocolName that does not parse surface as exceptions.
    /// </summary>
    public bool TranseBatch()
    {
        clientModule.Address = rawModule.Address;
        // Uses the raw module's BodySize rule: the stored size, else the raw stream length.
        // ClientDataModule later checks or writes this value.
        clientModule.BodySize = rawModule.BodySize;

        for (int k = 0; k < rawModule.DataSetGroupSize; k++)
        {
            DataSetGroup groupList = rawModule.GetDataSetGroup(k);

            if (!groupList.Hidden)
            {
                zHbZ clientSetList = zIbZ.GetInstance(BindingType.Batch, groupList.DataSetName);
                clientSetList.ProtocolType = (ProtocolType)Enum.Parse(typeof(ProtocolType), groupList.ProtocolName);
                clientSetList.MasterSetName = groupList.MasterSetName;
                copyMetaSet(clientSetList.ProtocolType, groupList.MetaSet, clientSetList.MetaSet);

                for (int j = 0; j < groupList.DataSetSize; j++)
                {
                    DataSet rawData = groupList[j];

                    zzbZ clientDataSet = getDataSet(rawData, groupList.DataSetName);
                    clientDataSet.MetaSet = clientSetList.MetaSet;

                    clientSetList.Add(clientDataSet);
                }

                clientModule.AddList(clientSetList);
            }
        }

        return true;
    }
}
