/*
 * Abstract contract for reading a data module store's metadata: the functions it offers, a
 * function's parameters together with their field descriptions returned through out arguments, and
 * a table's parameters.
 */
using oz.util;
using oz.dm;
using oz.dm.meta;

namespace oz.framework.sap
{
	public abstract class SAPDataFactory
	{
		public abstract OZAttributeList GetFunctions(OZDataModule dataModule, string storeName, string functionName);
		public abstract void GetFunctionParameters(OZDataModule dataModule, string storeName, string functionName,out OZAttributeList parameters, out OZFieldCollections fieldInfos, bool isTable);
		public abstract OZAttributeList GetTableParameters(OZDataModule dataModule, string storeName, string functionName, string tableName);
	}
}
