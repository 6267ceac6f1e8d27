using oz.dm;
using oz.util;

namespace oz.dm.meta
{
	/// <summary>
	/// Report parameter (tag PARAMFIELD): VALUE is the default, the request's value replaces it.
	/// </summary>
	public class ParameterField : OZBasicDataField
	{
		public ParameterField() : base()
		{
			IsParameter = true;
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.ParameterField; }
		}
	}
}
