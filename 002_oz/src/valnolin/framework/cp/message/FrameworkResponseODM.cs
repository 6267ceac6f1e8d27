/*
 * Encodes and decodes ODM query results by message code, each code with its own layout. ODI items
 * are a count, then category, name, file name and parameters per item. Parameters are a count,
 * then name, type, value and description each. Data set infos are a count, then six fields each.
 * writeItems/readItems and writeParameters/readParameters are paired and must stay in step field
 * for field. For GET_OZQ_PARAMETERS the reader turns each item back into an ODIInfo through
 * toODIInfo, because OZReportParameter is built from those infos plus the form parameters.
 */
using System;

using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.framework.odm;
using oz.util;
using OZParameter = oz.framework.odm.OZParameter;
using zdfZ = oz.client.api.ODIInfo;
using zseZ = OZMessage;

namespace valnolin.framework.cp.message
{
	/// <summary>
	/// Reply to FrameworkRequestODM: the report parameters (ODIs and form parameters), the
	/// parameters of one ODI, the ODIs of an OZQ, or the data set infos, by message code.
	/// </summary>
	internal sealed class FrameworkResponseODM : zseZ
	{
		internal OZReportParameter OZReportParameter;
		internal OZParameter[] ODIParameter;
		internal OZODIItem[] ODIItemArray;
		internal OZDataSetInfo[] ODIItemInfoArray;

		internal override void WriteInternal(OZDataStream @out)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_OZQ_PARAMETERS:
					// Items are written before form parameters, the order ReadInternal reads them
					// in; a null OZReportParameter passes null to both helpers.
					writeItems(OZReportParameter == null ? null : OZReportParameter.GetODIList(), @out);
					writeParameters(OZReportParameter == null ? null : OZReportParameter.GetFormParameters(), @out);
					break;
				case OZFrameworkConst.GET_ODI_PARAMETERS:
					writeParameters(ODIParameter, @out);
					break;
				case OZFrameworkConst.GET_ODI_ITEM_ARRAY:
					writeItems(ODIItemArray, @out);
					break;
				case OZFrameworkConst.GET_ODI_ITEM_REQUIRED:
					// The loop uses the same count that was written, so the reader gets exactly
					// that many entries.
					int count = OZCollection.GetLength(ODIItemInfoArray);
					@out.WriteInt(count);
					for (int i = 0; i < count; i++)
					{
						OZDataSetInfo info = ODIItemInfoArray[i];
						@out.WriteString(info.GetDataSetName());
						@out.WriteString(info.GetDataSetServiceType());
						@out.WriteBoolean(info.GetUse());
						@out.WriteBoolean(info.GetExportable());
						// Fields are written through OZDictionary and read back by
						// OZDictionary.Read into an OZAttributeList.
						OZDictionary.Write(info.GetDataSetFields(), @out);
						@out.WriteInt(info.GetMaxRowCount());
					}
					break;
			}
		}

		internal override void ReadInternal(OZDataStream @in)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_OZQ_PARAMETERS:
					OZODIItem[] items = readItems(@in);
					zdfZ[] infos = new zdfZ[items.Length];
					for (int i = 0; i < items.Length; i++)
					{
						infos[i] = toODIInfo(items[i]);
					}
					// Form parameters follow the items in the stream, so readParameters must run
					// only after the item loop.
					OZReportParameter = new OZReportParameter(infos, readParameters(@in));
					break;
				case OZFrameworkConst.GET_ODI_PARAMETERS:
					ODIParameter = readParameters(@in);
					break;
				case OZFrameworkConst.GET_ODI_ITEM_ARRAY:
					ODIItemArray = readItems(@in);
					break;
				case OZFrameworkConst.GET_ODI_ITEM_REQUIRED:
					// A negative count is clamped to zero, so -1 reads as an empty array.
					ODIItemInfoArray = new OZDataSetInfo[Math.Max(0, @in.ReadInt())];
					for (int i = 0; i < ODIItemInfoArray.Length; i++)
					{
						string name = @in.ReadString();
						string type = @in.ReadString();
						bool used = @in.ReadBoolean();
						bool exportable = @in.ReadBoolean();
						OZAttributeList fields = new OZAttributeList();
						OZDictionary.Read(fields, @in);
						int maxRow = @in.ReadInt();
						ODIItemInfoArray[i] = new OZDataSetInfo(name, type, used, exportable, fields, maxRow);
					}
					break;
			}
		}

		/// <summary>
		/// Rebuilds the ODI entry that OZReportParameter.GetODIList turns back into the item: the
		/// name, the category, the file name unchanged (hence IncludedInOZR for names without
		/// ".odi", which keeps ODIName from adding the extension) and the parameters.
		/// </summary>
		private static zdfZ toODIInfo(OZODIItem item)
		{
			zdfZ info = new zdfZ();
			info.Name = item.GetODIName();
			// A null file name becomes empty, so the EndsWith check below works on a string; an
			// empty name gives IncludedInOZR true.
			string fileName = item.GetODIFileName() == null ? string.Empty : item.GetODIFileName();
			info.setFile(item.GetCategory(), fileName);
			// e.g. "sales.odi" gives false and "sales" gives true.
			info.IncludedInOZR = !fileName.EndsWith(".odi");
			foreach (OZParameter p in item.GetODIParameters())
			{
				OZAttributeList attrs = new OZAttributeList();
				attrs["FIELDNAME"] = p.GetName();
				attrs["TYPE"] = p.GetType().ToString();
				attrs["VALUE"] = p.GetValue();
				attrs["DESCRIPTION"] = p.GetDescription();
				info.ODIAttributes = attrs;
			}
			return info;
		}

		private static void writeItems(OZODIItem[] items, OZDataStream @out)
		{
			int count = OZCollection.GetLength(items);
			@out.WriteInt(count);
			for (int i = 0; i < count; i++)
			{
				// Per item: category, name, file name, then that item's parameters; readItems
				// reads the same order.
				@out.WriteString(items[i].GetCategory());
				@out.WriteString(items[i].GetODIName());
				@out.WriteString(items[i].GetODIFileName());
				writeParameters(items[i].GetODIParameters(), @out);
			}
		}

		private static OZODIItem[] readItems(OZDataStream @in)
		{
			// Clamped like the other counts, so a negative count yields an empty array.
			OZODIItem[] items = new OZODIItem[Math.Max(0, @in.ReadInt())];
			for (int i = 0; i < items.Length; i++)
			{
				string category = @in.ReadString();
				string odiName = @in.ReadString();
				string fileName = @in.ReadString();
				items[i] = new OZODIItem(category, odiName, fileName, readParameters(@in));
			}
			return items;
		}

		/// <summary>Per parameter: name, type, value, description.</summary>
		private static void writeParameters(OZParameter[] parameters, OZDataStream @out)
		{
			int count = OZCollection.GetLength(parameters);
			@out.WriteInt(count);
			for (int i = 0; i < count; i++)
			{
				@out.WriteString(parameters[i].GetName());
				// The type travels as an int, and readParameters passes it straight to the
				// OZParameter constructor.
				@out.WriteInt(parameters[i].GetType());
				@out.WriteString(parameters[i].GetValue());
				@out.WriteString(parameters[i].GetDescription());
			}
		}

		private static OZParameter[] readParameters(OZDataStream @in)
		{
			OZParameter[] parameters = new OZParameter[Math.Max(0, @in.ReadInt())];
			for (int i = 0; i < parameters.Length; i++)
			{
				string name = @in.ReadString();
				int type = @in.ReadInt();
				string value = @in.ReadString();
				string desc = @in.ReadString();
				parameters[i] = new OZParameter(name, type, value, desc);
			}
			return parameters;
		}
	}
}
