/*
 * Loads a key=value properties file into m_props, then hands the properties to the subclass's
 * initialize before the subclass constructor body runs. A relative path is resolved under the
 * server home directory. On a bare server a missing file is not an error: the supplied fallback
 * properties are copied in instead. Saving writes every property back as key=value lines.
 */
using System;
using System.IO;


public abstract class PropertiesConfigurationFile : ConfigurationFile
{
	protected oz.util.OZProperties m_props;

    protected internal abstract void initialize(oz.util.OZProperties props, bool throwOnError);

	/// <param name="filePath"></param>
	internal PropertiesConfigurationFile(String filePath, oz.util.OZProperties bareServerProps, bool throwOnError) : base(filePath, throwOnError)
	{
		m_props = new oz.util.OZProperties();

        // True when this class or a base class carries UseConfigurationOnLocalServerAttribute,
        // since inherited attributes are included.
        bool useConfig = !oz.util.OZCollection.IsNullOrEmpty(
            GetType().GetCustomAttributes(typeof(oz.server.UseConfigurationOnLocalServerAttribute), true));

        if (!Path.IsPathRooted(filePath))
        {
            filePath = oz.server.PathFinder.HOME + Path.DirectorySeparatorChar + filePath;
        }

        if (oz.util.OZSystem.IsBareServer) //bare server
        {
            if (!useConfig) //do not use local config
            {
                // When the file is absent, m_filePath keeps the value the base constructor stored,
                // and m_props holds only a copy of bareServerProps, or nothing if that is null.
                if (!File.Exists(filePath)) //if configuration file doesn't exist
                {
                    if (bareServerProps != null)
                        oz.util.OZDictionary.Copy(bareServerProps, m_props);
                }
                else
                {
                    m_filePath = filePath;
                    m_props.Load(filePath, throwOnError);
                }
            }
            else //use local config
            {
                if (!File.Exists(filePath)) //if configuration file doesn't exist
                {
                    if (bareServerProps != null)
                        oz.util.OZDictionary.Copy(bareServerProps, m_props);
                }
                else
                {
                    m_filePath = filePath;
                    m_props.Load(filePath, throwOnError);
                }
            }
        }
        else
        {
            // Outside a bare server the file is always loaded, with throwOnError passed through to
            // Load.
            m_filePath = filePath;
            m_props.Load(filePath, throwOnError);
        }

        // Runs with the filled properties whichever branch was taken, so the set may be empty.
        initialize(m_props, throwOnError);
	}

	internal oz.util.IStringDictionary Properties
	{
		get { return m_props; }
	}    

    protected internal override void save(Stream @out)
    {
        StreamWriter sw = new StreamWriter(@out);

        foreach (oz.util.StringDictionaryEntry entry in m_props)
        {
            sw.WriteLine(entry.Key + "=" + entry.Value);
        }
        
        // Flushes without disposing the writer, because disposing it would close the stream, and
        // that stream belongs to ConfigurationFile.Save.
        sw.Flush();
    }
}
