/*
 * Base for a configuration file that owns a logger and a file path. Subclasses supply Name, which
 * picks the logger, and override save to write their contents. Save opens the stored path for
 * exclusive writing, replacing any existing file, and passes the stream to save, closing it
 * afterwards.
 */
using System;
using System.IO;

using oz.util;

public abstract class ConfigurationFile
{
	protected oz.framework.log.OZLog m_log;
	protected String m_filePath;

	// The subclasses read the logger under these names too; each is m_log.
	protected oz.framework.log.OZLog xEnQ { get { return m_log; } }
	protected oz.framework.log.OZLog Logger { get { return m_log; } }
	protected oz.framework.log.OZLog logger { get { return m_log; } }
	protected oz.framework.log.OZLog log { get { return m_log; } }
	protected oz.framework.log.OZLog _logger { get { return m_log; } }

	abstract internal String Name { get; }    

    internal ConfigurationFile()
    {
    	// Name is abstract and is read here, before any subclass constructor body runs, so it must
    	// not depend on fields that the subclass sets.
    	m_log = oz.framework.log.OZLogManager.GetLogger(Name);
    }
    
	/// <param name="filePath"></param>
	/// <param name="throwOnError"></param>
	public ConfigurationFile(String filePath, bool throwOnError) : this()
	{
        m_filePath = filePath;

        if (m_log.IsDebugEnabled)
        {
            m_log.Debug("Loading " + filePath);
        }
	}

	internal void Save()
	{
		if (OZString.IsNullOrEmpty(m_filePath))
		{
			// Save needs a non-empty path; a subclass may leave m_filePath unset when no file was
			// loaded.
			throw new NotSupportedException("File name is null. ");
		}

		using (Stream file = new FileStream(m_filePath, FileMode.Create,
			FileAccess.Write, FileShare.None))
		{
			save(file);
		}
	}

	internal virtual void Release()
	{
	}

    protected internal virtual void save(Stream @out)
    {
    }
}
