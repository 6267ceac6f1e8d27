using com.jaltalin.db;

namespace oz.dm
{
	/// <summary>
	/// Kinds of D'Amo (column encryption) functions, as set in DBProcedureInfo.DamoType.
	/// </summary>
	public sealed class OZDamoNames
	{
		/// <summary>decrypting functions (DEC_, ENC_, PRED_META, HASH_STR_DATA prefixes)</summary>
		public const int TYPE_DEC = DBProcedureInfo.DAMO_IN;
		/// <summary>encrypting functions (DECRYPT_, ENCRYPT_, INDEX_, DAMO_HASH_DATA prefixes)</summary>
		public const int TYPE_ENC = DBProcedureInfo.DAMO_OUT;

		private OZDamoNames()
		{
		}
	}
}
