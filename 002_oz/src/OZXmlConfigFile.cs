/*
 * Base for configuration files parsed from XML. The constructor locates the file, opens an
 * XmlTextReader, and passes it to the subclass's initialize, all before the subclass constructor
 * body runs. throwOnError decides whether failures are thrown or only logged.
 */
using System;
using System.IO;
using System.Xml;
using oz.framework.cp;
using oz.server;
using oz.util;
using zSjZ = ConfigurationFile;
using zskZ = IOUtil;
internal abstract class OZXmlConfigFile : zSjZ
{
	protected internal abstract void initialize(XmlTextReader reader, bool throwOnError);
	internal OZXmlConfigFile(string filePath, bool throwOnError):this(filePath, throwOnError, false)
	{
	}
	internal OZXmlConfigFile(string filePath, bool throwOnError, bool checkHomeDir):base(filePath, throwOnError)
	{
		// When checkHomeDir is set, a missing file is looked for under the home directory.
		// Otherwise, without throwOnError, initialize is never called and the subclass keeps its
		// default state.
		if (!File.Exists(filePath))
		{
			bool found = false;
			if (checkHomeDir)
			{
				string homePath = PathFinder.HOME + Path.DirectorySeparatorChar + Path.GetFileName(filePath);
				if (File.Exists(homePath))
				{
					found = true;
					filePath = homePath;
					xEnQ.Info("File was found at OZ home directory; " + filePath);
				}
			}
			// With throwOnError set, a missing file still goes on to the reader, whose failure is
			// logged and rethrown below.
			if (!found)
			{
				xEnQ.Warn("File does not exist. " + filePath);
				if (!throwOnError)
				{
					return;
				}
			}
		}
		XmlTextReader xmlTextReader = null;
		try
		{
			xmlTextReader = new XmlTextReader(filePath);
			// A null resolver keeps the reader from fetching external resources such as a DTD.
			xmlTextReader.XmlResolver = null;
			this.initialize(xmlTextReader, throwOnError);
		}
		catch (Exception e)
		{
			xEnQ.Error("Error occurred reading file. " + m_filePath, e);
			if (throwOnError)
			{
				throw;
			}
		}
		finally
		{
			// Runs in every case, including when the XmlTextReader constructor threw and the
			// reader is still null.
			zskZ.Finalize(xmlTextReader);
		}
	}
}
