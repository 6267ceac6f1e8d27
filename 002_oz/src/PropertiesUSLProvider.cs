/*
 * Resolves client or server USL text from a property table, given a category path and an item
 * name. Both public getters share getUSL and differ only in the key suffix they pass. The lookup
 * tries keys from the most specific category path toward shorter ones. When no category key
 * matches, it falls back to one default key.
 */
using oz.util;
using oz.framework.log;

internal class PropertiesUSLProvider : IUSLProvider
{
	private OZProperties properties;
	private OZLog log = OZLogManager.GetLogger("USL");

	public PropertiesUSLProvider(OZProperties props)
	{
		properties = props;
	}

	private string getUSL(string itemName, string categoryName, string type)
	{
		string uslPath, usl;
		uslPath = oz.util.OZString.MakeCategoryPath(categoryName, itemName);

		// Each pass reads a key such as "category.[" + uslPath + "]_SERVER", then trims uslPath on
		// its right with "/" and tries again, until the path is null or empty.
		while (!oz.util.OZString.IsNullOrEmpty(uslPath))
		{
			usl = properties["category.[" + uslPath + "]" + type];

			if (usl != null)
			{
				if (log.IsDebugEnabled)
				{
					log.Debug("got USL(" + uslPath + ") - " + usl);
				}

				return usl;
			}

			oz.util.OZString.TrimRight(ref uslPath, "/");
		}

		// Reached only when no category key matched; it can still return null when "OZDefault" +
		// type is also absent.
		usl = properties["OZDefault" + type];

		if (usl != null)
		{
			log.Info("use OZDefault" + type + " USL logic: " + usl);
		}

		return usl;
	}

	public string GetClientUSL(string itemName, string categoryName)
	{
		return getUSL(itemName, categoryName, "_CLIENT");
	}

	public string GetServerUSL(string itemName, string categoryName)
	{
		return getUSL(itemName, categoryName, "_SERVER");
	}
}
