using System;
using System.Collections;
using System.Data;

using oz.dm;
using oz.framework.db;
using oz.uds.dr;
using oz.util;

namespace oz.dm.meta
{
	/// <summary>
	/// The report parameters as a one-row data set (tag OZPARAMETERSET, default name OZParam).
	/// A field takes the request parameter of its name, or keeps its default VALUE.
	/// </summary>
	public class OZParameterSet : OZDataSet
	{
		internal const string DEFAULT_NAME = "OZParam";

		public OZParameterSet() : base()
		{
		}

		public override string Name
		{
			get
			{
				string name = base.Name;
				return OZString.IsNullOrEmpty(name) ? DEFAULT_NAME : name;
			}
			set { base.Name = value; }
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.ParameterSet; }
		}

		/// <summary>
		/// Copies the request parameters into the fields of the same names.
		/// </summary>
		public override void Init()
		{
			IDictionary parameters = DataModule == null ? null : DataModule.Parameters;
			if (parameters == null)
			{
				return;
			}
			foreach (OZField field in DataFields.Values)
			{
				if (parameters.Contains(field.FieldName))
				{
					field.Value = parameters[field.FieldName];
				}
			}
		}

		/// <summary>
		/// One row holding the current field values.
		/// </summary>
		public override IDataReader GetDataReader()
		{
			int count = DataFields.Count;
			string[] names = new string[count];
			Type[] types = new Type[count];
			string[,] values = new string[1, count];
			for (int i = 0; i < count; i++)
			{
				OZField field = DataFields[i];
				names[i] = field.FieldName;
				types[i] = typeof(string);
				values[0, i] = field.Value == null ? null : field.Value.ToString();
			}
			return new ArrayDataReader(names, types, values);
		}
	}
}
