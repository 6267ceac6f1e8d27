namespace oz.dm.meta
{
	/// <summary>
	/// Field of an XMLEx set (tag OZXMLEXFIELD): its value is selected by XPATH, relative to the
	/// record node, optionally filtered by CONDITION.
	/// </summary>
	public class OZXMLExField : OZBasicDataField
	{
		public OZXMLExField() : base()
		{
		}

		public string XPath
		{
			get { return Attribute["XPATH"]; }
		}

		public string GetCondition()
		{
			return Attribute["CONDITION"];
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.XMLExField; }
		}
	}
}
