// Stand-in for oz.sap.net.OZSAPDataFactory of the OZSAPConnector assembly (the query designer's SAP
// metadata). There is no SAP repository here: the functions are those the data module's SAP sets
// call on the store, their input parameters and tables are the ones those sets pass, and their
// output is what OZSAPNCO answers (FUNCTION, PARAMETER, VALUE; an input table's detail has the same
// columns).
using System;
using oz.dm.meta;
using oz.framework.db;
using oz.framework.sap;
using oz.util;

namespace oz.sap.net
{
	/// <summary>Function, parameter and table metadata of the stand-in connector.</summary>
	public class OZSAPDataFactory : SAPDataFactory
	{
		private const string Separator = "#%$oz*&^";
		private static readonly string[] Columns = { "FUNCTION", "PARAMETER", "VALUE" };

		/// <summary>Function name -> function type of every function the store's sets call whose name contains the keyword.</summary>
		public override OZAttributeList GetFunctions(OZDataModule dataModule, string storeName, string keyword)
		{
			OZAttributeList functions = new OZAttributeList();
			foreach (OZSAPDataSet set in SetsOf(dataModule, storeName))
			{
				if (String.IsNullOrEmpty(keyword) || set.FunctionName.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
					functions[set.FunctionName] = set.FunctionType ?? "";
			}
			return functions;
		}

		/// <summary>
		/// Input parameter name -> value, and the output fields under the function's name; with
		/// isTable, also one field collection per input table.
		/// </summary>
		public override void GetFunctionParameters(OZDataModule dataModule, string storeName, string functionName, out OZAttributeList parameters, out OZFieldCollections fieldInfos, bool isTable)
		{
			OZSAPDataSet set = FindFunction(dataModule, storeName, functionName);
			parameters = Pairs(set, "INPUTPARAMETERNAME", "INPUTPARAMETERVALUE");
			fieldInfos = new OZFieldCollections();
			fieldInfos[functionName] = Output();
			if (isTable)
			{
				foreach (string table in Split(set, "INPUTTABLENAME"))
					fieldInfos[table] = Output();
			}
		}

		/// <summary>The value passed for one input table of the function, under the table's name.</summary>
		public override OZAttributeList GetTableParameters(OZDataModule dataModule, string storeName, string functionName, string tableName)
		{
			OZAttributeList all = Pairs(FindFunction(dataModule, storeName, functionName), "INPUTTABLENAME", "INPUTTABLEVALUE");
			if (all[tableName] == null)
				throw new ArgumentException("Function " + functionName + " has no input table " + tableName);
			OZAttributeList table = new OZAttributeList();
			table[tableName] = all[tableName];
			return table;
		}

		private static System.Collections.Generic.List<OZSAPDataSet> SetsOf(OZDataModule dataModule, string storeName)
		{
			if (!(dataModule.GetDataStore(storeName) is OZSAPDataStore))
				throw new ArgumentException("No SAP store " + storeName);
			System.Collections.Generic.List<OZSAPDataSet> sets = new System.Collections.Generic.List<OZSAPDataSet>();
			foreach (OZDataSet set in dataModule.DataSets.Values)
			{
				OZSAPDataSet sap = set as OZSAPDataSet;
				if (sap != null && sap.DataStore != null && sap.DataStore.Name == storeName && sap.FunctionName != null)
					sets.Add(sap);
			}
			return sets;
		}

		private static OZSAPDataSet FindFunction(OZDataModule dataModule, string storeName, string functionName)
		{
			foreach (OZSAPDataSet set in SetsOf(dataModule, storeName))
			{
				if (set.FunctionName == functionName)
					return set;
			}
			throw new ArgumentException("Unknown function " + functionName);
		}

		private static string[] Split(OZSAPDataSet set, string key)
		{
			return OZString.Split(set.Attribute[key], Separator) ?? new string[0];
		}

		private static OZAttributeList Pairs(OZSAPDataSet set, string names, string values)
		{
			string[] n = Split(set, names);
			string[] v = Split(set, values);
			OZAttributeList pairs = new OZAttributeList();
			for (int i = 0; i < n.Length; i++)
				pairs[n[i]] = i < v.Length ? v[i] : "";
			return pairs;
		}

		private static OZFieldCollection Output()
		{
			OZFieldCollection fields = new OZFieldCollection();
			foreach (string column in Columns)
				fields.Add(new OZBasicDataField { FieldName = column, FieldType = DataType.VARCHAR });
			return fields;
		}
	}
}
