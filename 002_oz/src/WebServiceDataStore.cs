/*
 * Web-service data store with empty setup and disposal; it reports the web-service data source
 * class ID and keeps its parent only when that parent is a data module.
 */
using ObjectID = oz.dm.meta.OZClassID;
internal class WebServiceDataStore : oz.dm.meta.OZDataStore 
{
    public WebServiceDataStore()
    {
    }

    public override void Init()
    {
    }

    public override void Dispose()
    {
    }

    internal override oz.dm.meta.OZComponent Parent
    {
        set
        {
            this.m_module = value as oz.dm.meta.OZDataModule;
        }
    }

    internal override ObjectID ClassID
    {
        get
        {
            return ObjectID.WebServiceDataSource;
        }
    }
}
