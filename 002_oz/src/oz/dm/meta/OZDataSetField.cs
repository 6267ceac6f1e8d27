namespace oz.dm.meta
{
	/// <summary>
	/// Field whose value is the current value of a field of another data set, named by the
	/// attributes DATASET and FIELD.
	/// </summary>
	internal class OZDataSetField : OZBasicDataField
	{
		public OZDataSetField() : base()
		{
		}

		/// <summary>
		/// The referenced field's value, or this field's own value when the reference cannot be
		/// resolved.
		/// </summary>
		internal object GetDataSetValue()
		{
			OZDataModule module = DataModule;
			string setName = Attribute["DATASET"];
			string fieldName = Attribute["FIELD"];
			if (module != null && !string.IsNullOrEmpty(setName) && !string.IsNullOrEmpty(fieldName))
			{
				OZDataSet set = module.GetDataSet(setName);
				OZField field = set == null ? null : set.GetField(fieldName);
				if (field != null)
				{
					return field.Value;
				}
			}
			return Value;
		}
	}
}
