/*
 * Evaluates one script node by pushing a value onto xyOQ.x4PQ. When xIOQ is false, Interpret
 * pushes the xYOQ of the z1hZ registered under xpQ. Otherwise a "#@" name resolves an argument
 * from arrays held by xyOQ, and any other name reads field xHOQ from the current dataset xyOQ.xIPQ
 * or from the dataset named by xKhQ. Field text becomes a typed value through GetData. Calculated
 * fields go through GetCalFieldDataString, which compiles the field's script once per dataset and
 * caches one result per row.
 */
using oz.dm.meta;
using oz.framework.db;
using oz.framework.errorcode;
using oz.util;
using System;
using System.Collections;
using System.Text;
using zzbZ = oz.dm.mid.ClientDataSet;
using zBbZ = oz.dm.mid.DataField;
using zqjZ = oz.framework.cp.OZParseException;
using zsjZ = Error;
using zjhZ = SimpleNode;
using zpjZ = OZNull;
using zrjZ = oz.dm.meta.script.ODIScript;
using zJcZ = OZFieldException;
internal class z1hZ : zjhZ
{
	/// <summary>
	/// Kept in a dataset's CalcFieldsForScript table under the field name: the compiled script plus
	/// one result slot per row, sized to RowCount.
	/// </summary>
	private sealed class CalFieldState
	{
		public object[] m_calFieldData;
		public zrjZ m_ozScript;
	}
    private int GetIndexFromField(string _field)
    {
        try
        {
            return int.Parse(_field);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.StackTrace);
            throw new zsjZ(base.xANQ, x1dQ, 3, "no identical field name for '" + _field + "'");
        }
    }
	/// <summary>
	/// Returns the 0-based position of the first exact, case-sensitive match, so with duplicates
	/// the earliest wins; no match throws.
	/// </summary>
	private int GetIndexFromField(string _field, string[] _fields)
	{
		for (int i = 0; i < _fields.Length; i++)
		{
			if (_fields[i].Equals(_field))
			{
				return i;
			}
		}
		throw new zsjZ(base.xANQ, x1dQ, 3, "no identical field name for '" + _field + "'");
	}
	private const string ArgExt = "ARG_EXT";
	public object xYOQ;
	public int xHQ;
	public string xKhQ;
	public string xHOQ;
	/// <summary>
	/// Selects the Interpret path: false means a symbol lookup by xpQ, true means an argument or
	/// field read.
	/// </summary>
	public bool xIOQ;
	public string xpQ;
	public string xAOQ;
	/// <summary>
	/// Returns the calculated value for the current row, first filling any earlier uncached rows so
	/// that results are produced in row order.
	/// </summary>
	public static object GetCalFieldDataString(OZDataModule _ozdm, string _parserName, zzbZ _hcDataSet, zBbZ _hcField, string _fieldName, int _line, int _column)
	{
		Hashtable calcFieldsForScript = _hcDataSet.CalcFieldsForScript;
		// The table is created lazily and stored on the dataset, so all calculated fields of that
		// dataset share it.
		if (calcFieldsForScript == null)
		{
			calcFieldsForScript = new Hashtable();
			_hcDataSet.CalcFieldsForScript = calcFieldsForScript;
		}
		z1hZ.CalFieldState calFieldState = null;
		// CurrentRowIndex is read as 1-based: row 3 uses slot 2.
		int num = _hcDataSet.CurrentRowIndex - 1;
		// On the first request for this field name, the state is built, its script text is checked
		// and compiled, and the state is stored so later rows reuse the compiled script.
		if ((calFieldState = (z1hZ.CalFieldState)calcFieldsForScript[_fieldName]) == null)
		{
			string text = null;
			calFieldState = new z1hZ.CalFieldState();
			calFieldState.m_calFieldData = new object[_hcDataSet.RowCount];
			if (calFieldState.m_calFieldData[num] != null)
			{
				return calFieldState.m_calFieldData[num];
			}
			text = _hcField.GetString();
			// The field's text must start with '!'; that text, marker included, becomes the script
			// source.
			if (text[0] != '!')
			{
                throw new zsjZ(_line, _column, 3, string.Concat(new string[]
				{
					"the scripting code is insane field : '",
					_fieldName,
					"' : code [",
					text,
					"]"
				}));
			}
			calFieldState.m_ozScript = new zrjZ(_ozdm, _hcDataSet, "CalculatedField:" + _parserName + ":" + _fieldName, text);
			// Compile errors surface at the caller's line and column, with the script text and the
			// parse error appended.
			try
			{
				calFieldState.m_ozScript.Compile();
			}
			catch (zqjZ e)
			{
                Console.WriteLine(e.StackTrace);
				throw new zsjZ(_line, _column, 3, "fail to init calculated field script : '" + _fieldName + "' : code [" + text + "]:" + e);
			}
			calcFieldsForScript.Add(_fieldName, calFieldState);
		}
		// When the previous slot is empty, the leading filled slots are skipped and the script is
		// interpreted once per slot up to num - 1. Example: num 4 with slots 0 and 1 filled
		// computes slots 2 and 3.
		if (num > 0 && calFieldState.m_calFieldData[num - 1] == null)
		{
			int num2 = 0;
			while (num2 < num && calFieldState.m_calFieldData[num2] != null)
			{
				num2++;
			}
			while (num2 < num)
			{
				calFieldState.m_ozScript.Interpret();
				calFieldState.m_calFieldData[num2] = calFieldState.m_ozScript.GetResult();
				num2++;
			}
		}
		// The current slot is always recomputed, even when it already holds a value.
		calFieldState.m_ozScript.Interpret();
		calFieldState.m_calFieldData[num] = calFieldState.m_ozScript.GetResult();
		return calFieldState.m_calFieldData[num];
	}
	/// <summary>
	/// Converts text by DataType: BIT via bool.Parse, INTEGER via int.Parse, character types copied
	/// with null as "", and numeric types parsed as double with null or empty as 0.0. DATE, TIME
	/// and TIMESTAMP ignore the text and read _ozField when given, otherwise _hcField.
	/// </summary>
	public static object GetData(string _parserName, string _fieldName, string _dataString, oz.framework.db.DataType _type, int _line, int _column, zBbZ _hcField, OZField _ozField)
	{
		object result = null;
		try
		{
			oz.framework.db.DataType type = _type;
			switch (type)
			{
			case oz.framework.db.DataType.BIT:
				result = bool.Parse(_dataString);
				break;
			case oz.framework.db.DataType.INTEGER:
				// Only null maps to 0; an empty string fails int.Parse and ends in the generic
				// error below.
				if (_dataString == null)
				{
					result = 0;
				}
				else
				{
					result = int.Parse(_dataString);
				}
				break;
			case oz.framework.db.DataType.LONGVARCHAR:
			case oz.framework.db.DataType.CHAR:
			case oz.framework.db.DataType.VARCHAR:
				if (_dataString != null)
				{
					result = string.Copy(_dataString);
				}
				else
				{
					result = "";
				}
				break;
			case oz.framework.db.DataType.DATE:
				if (_ozField != null)
				{
					result = _ozField.GetDateTime();
				}
				else
				{
					result = _hcField.GetDateTime();
				}
				break;
			case oz.framework.db.DataType.TIME:
				if (_ozField != null)
				{
					result = _ozField.GetDateTime();
				}
				else
				{
					result = _hcField.GetDateTime();
				}
				break;
			case oz.framework.db.DataType.TIMESTAMP:
				if (_ozField != null)
				{
					result = _ozField.GetDateTime();
				}
				else
				{
					result = _hcField.GetDateTime();
				}
				break;
			case oz.framework.db.DataType.TINYINT:
			case oz.framework.db.DataType.BIGINT:
			case oz.framework.db.DataType.NUMERIC:
			case oz.framework.db.DataType.DECIMAL:
			case oz.framework.db.DataType.SMALLINT:
			case oz.framework.db.DataType.FLOAT:
			case oz.framework.db.DataType.REAL:
			case oz.framework.db.DataType.DOUBLE:
				if (oz.util.OZString.IsNullOrEmpty(_dataString))
				{
					result = 0.0;
				}
				else
				{
					result = double.Parse(_dataString);
				}
				break;
			default:
				throw new zsjZ(_line, _column, 3, _parserName + "unsupported data type: " + _fieldName);
			}
		}
		catch (Exception e)
		{
            // Every exception, including the unsupported-type zsjZ from the default case, is
            // replaced by a generic "failed to get data" zsjZ.
            Console.WriteLine(e.StackTrace);
			throw new zsjZ(_line, _column, 3, _parserName + "failed to get data");
		}
		return result;
	}
	public z1hZ(int _id) : base(_id)
	{
		this.xIOQ = false;
	}
	public z1hZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}
	/// <summary>
	/// Each successful path pushes exactly one value onto xyOQ.x4PQ and returns.
	/// </summary>
	public override void Interpret()
	{
		if (!this.xIOQ)
		{
			// The entry is cast to z1hZ; a null entry raises the undefined-symbol error.
			z1hZ symbol = (z1hZ)this.xyOQ.x6PQ[this.xpQ];
			if (symbol == null)
			{
				throw new zsjZ(this.xANQ, this.x1dQ, 2, this.xyOQ.xpQ + ": undefied symbol: '" + this.xpQ + "'");
			}
			this.xyOQ.x4PQ.Push(symbol.xYOQ);
			return;
		}
		else
		{
			if (this.xpQ.StartsWith("#@"))
			{
				// A name containing ARG_EXT anywhere pushes xyOQ.xLPQ whole, before any prefix
				// form is tried.
				if (this.xpQ.IndexOf(ArgExt) == -1)
				{
					if (this.xpQ.StartsWith("#@ARG_SV"))
					{
						// Drops "#@ARG_SV", then the last character. Example: "#@ARG_SV2#" gives
						// index 2 and pushes x5PQ[1], since these indexes are 1-based.
						string text = this.xpQ.Substring("ARG_SV".Length + 2);
						int indexFromField = this.GetIndexFromField(text.Substring(0, text.Length - 1));
						// Rejects indexes past the end: with x5PQ of length 2, index 3 fails.
						if (this.xyOQ.x5PQ.Length - 1 < indexFromField - 1)
						{
							throw new zsjZ(this.xANQ, x1dQ, 3, "number of source values(#@ARG_SVN#) is less than required.");
						}
						this.xyOQ.x4PQ.Push(this.xyOQ.x5PQ[indexFromField - 1]);
						return;
					}
					else
					{
						if (this.xpQ.StartsWith("#@ARG_SF"))
						{
							string text = this.xpQ.Substring("ARG_SF".Length + 2);
							int indexFromField2 = this.GetIndexFromField(text.Substring(0, text.Length - 1));
							if (this.xyOQ.x3PQ.Length - 1 < indexFromField2 - 1)
							{
								throw new zsjZ(this.xANQ, x1dQ, 3, "number of source fields(#@ARG_SFN#) is less than required.");
							}
							this.xyOQ.x4PQ.Push(this.xyOQ.x3PQ[indexFromField2 - 1]);
							return;
						}
						else
						{
							if (this.xpQ.StartsWith("#@ARG_DV"))
							{
								string text = this.xpQ.Substring("ARG_DV".Length + 2);
								int indexFromField3 = this.GetIndexFromField(text.Substring(0, text.Length - 1));
								if (this.xyOQ.xKPQ.Length - 1 < indexFromField3 - 1)
								{
									throw new zsjZ(this.xANQ, x1dQ, 3, "number of destination values(#@ARG_DVN#) is less than required.");
								}
								this.xyOQ.x4PQ.Push(this.xyOQ.xKPQ[indexFromField3 - 1]);
								return;
							}
							else
							{
								if (this.xpQ.StartsWith("#@ARG_DF"))
								{
									string text = this.xpQ.Substring("ARG_DF".Length + 2);
									int indexFromField4 = this.GetIndexFromField(text.Substring(0, text.Length - 1));
									if (this.xyOQ.xHPQ.Length - 1 < indexFromField4 - 1)
									{
										throw new zsjZ(this.xANQ, x1dQ, 3, "number of destination fields(#@ARG_DFN#) is less than required.");
									}
									this.xyOQ.x4PQ.Push(this.xyOQ.xHPQ[indexFromField4 - 1]);
									return;
								}
								else
								{
									// Name form: the text after "#@ARG_S_", minus its last
									// character, is matched in x3PQ, and that 0-based position
									// indexes x5PQ. Example: x3PQ {"ID","NAME"} with
									// "#@ARG_S_NAME#" pushes x5PQ[1].
									if (this.xpQ.StartsWith("#@ARG_S_"))
									{
										string text = this.xpQ.Substring("ARG_S_".Length + 2);
										int indexFromField5 = this.GetIndexFromField(text.Substring(0, text.Length - 1), this.xyOQ.x3PQ);
										if (this.xyOQ.x5PQ.Length - 1 < indexFromField5)
										{
											throw new zsjZ(this.xANQ, x1dQ, 3, "number of source values(#@ARG_SVN#) is less than required.");
										}
										this.xyOQ.x4PQ.Push(this.xyOQ.x5PQ[indexFromField5]);
										return;
									}
									else
									{
										// The same name form for destinations: names are matched
										// in xHPQ and values are read from xKPQ.
										if (this.xpQ.StartsWith("#@ARG_D_"))
										{
											string text = this.xpQ.Substring("ARG_D_".Length + 2);
											int indexFromField6 = this.GetIndexFromField(text.Substring(0, text.Length - 1), this.xyOQ.xHPQ);
											if (this.xyOQ.xKPQ.Length - 1 < indexFromField6)
											{
												throw new zsjZ(this.xANQ, x1dQ, 3, "number of destination values(#@ARG_DVN#) is less than required.");
											}
											this.xyOQ.x4PQ.Push(this.xyOQ.xKPQ[indexFromField6]);
											return;
										}
										throw new zsjZ(this.xANQ, x1dQ, 3, "unknown argument name: '" + this.xpQ + "'");
									}
								}
							}
						}
					}
				}
				else
				{
					this.xyOQ.x4PQ.Push(this.xyOQ.xLPQ);
					return;
				}
			}
			else
			{
				oz.framework.db.DataType type = oz.framework.db.DataType.NULL;
				// xyOQ.xIPQ is used when xKhQ is null or equals its Name ignoring case; any other
				// name is looked up through xyOQ.xWPQ below.
				if (this.xKhQ == null || (this.xKhQ != null && this.xyOQ.xIPQ != null && string.Compare(this.xKhQ, this.xyOQ.xIPQ.Name, true) == 0))
				{
					if (this.xyOQ.xIPQ == null)
					{
						throw new zsjZ(this.xANQ, x1dQ, 3, "hc.DataSet is null. you must select a dataset: ");
					}
					zBbZ field = this.xyOQ.xIPQ.GetField(this.xHOQ);
					if (field == null)
					{
						throw new zsjZ(this.xANQ, x1dQ, 3, "unknown field name [hc.Field]: " + this.xHOQ);
					}
					type = field.DataType;
					// Calculated fields skip type conversion; any failure inside
					// GetCalFieldDataString, including its own zsjZ errors, is replaced by a
					// single message naming the field.
					if (field.FieldType == oz.dm.OZFieldType.CALCULEATED)
					{
						try
						{
							this.xyOQ.x4PQ.Push(z1hZ.GetCalFieldDataString(this.xyOQ.xWPQ, this.xyOQ.xpQ, this.xyOQ.xIPQ, field, this.xHOQ, this.xANQ, x1dQ));
							return;
						}
						catch (Exception e)
						{
                            Console.WriteLine(e.StackTrace);
							throw new zsjZ(this.xANQ, x1dQ, 3, "Value of CalculatedField value is null !" + this.xHOQ);
						}
					}
					object obj = null;
					// Date and time fields push GetDateTime, or a new zpjZ when field.Value is
					// null.
					switch (type)
					{
					case oz.framework.db.DataType.DATE:
						if (field.Value == null)
						{
							obj = null;
						}
						else
						{
							obj = field.GetDateTime();
						}
						this.xyOQ.x4PQ.Push((obj == null) ? new zpjZ() : obj);
						return;
					case oz.framework.db.DataType.TIME:
						if (field.Value == null)
						{
							obj = null;
						}
						else
						{
							obj = field.GetDateTime();
						}
						this.xyOQ.x4PQ.Push((obj == null) ? new zpjZ() : obj);
						return;
					case oz.framework.db.DataType.TIMESTAMP:
						if (field.Value == null)
						{
							obj = null;
						}
						else
						{
							obj = field.GetDateTime();
						}
						this.xyOQ.x4PQ.Push((obj == null) ? new zpjZ() : obj);
						return;
					default:
					{
						// All other types are converted from GetString text by GetData, with this
						// field passed as _hcField.
						string @string = field.GetString();
						this.xyOQ.x4PQ.Push(z1hZ.GetData(this.xyOQ.xpQ, this.xHOQ, @string, type, this.xANQ, x1dQ, field, null));
						return;
					}
					}
				}
				else
				{
					OZDataSet dataSet = this.xyOQ.xWPQ.GetDataSet(this.xKhQ);
					if (dataSet == null)
					{
						throw new zsjZ(this.xANQ, x1dQ, 3, "unknown table or table is null: " + this.xKhQ);
					}
					OZField field2 = dataSet.GetField(this.xHOQ);
					if (field2 == null)
					{
						// A missing field in the dataset named "OZParam" gets its own message
						// about an absent ODI parameter.
						if (dataSet.Name.Equals("OZParam"))
						{
							throw new zsjZ(this.xANQ, x1dQ, 3, "ODI Parameter '" + this.xHOQ + "' is missing. \nplease check that the client sent ALL of ODI Parameter");
						}
						throw new zsjZ(this.xANQ, x1dQ, 3, "unknown field or field is null[OZField]: " + this.xHOQ);
					}
					else
					{
						try
						{
							type = field2.FieldType;
							string @string = field2.GetString();
							object obj = null;
							switch (type)
							{
							case oz.framework.db.DataType.DATE:
							case oz.framework.db.DataType.TIME:
							case oz.framework.db.DataType.TIMESTAMP:
								if (field2.IsNull)
								{
									obj = null;
								}
								else
								{
									obj = field2.GetDateTime();
								}
								this.xyOQ.x4PQ.Push((obj == null) ? new zpjZ() : obj);
								break;
							default:
								@string = field2.GetString();
								this.xyOQ.x4PQ.Push(z1hZ.GetData(this.xyOQ.xpQ, this.xHOQ, @string, type, this.xANQ, x1dQ, null, field2));
								break;
							}
						}
						catch (zJcZ ex)
						{
							// Only zJcZ is translated here, keeping its message; other exceptions
							// propagate unchanged.
							throw new zsjZ(this.xANQ, x1dQ, 3, ex.Message);
						}
					}
				}
			}
		}
	}
}
