using System;
using System.Text;
using Microsoft.JScript;
using oz.script.js.builtin;
using oz.framework.validation;
using Microsoft.JScript.Vsa;
using System.Runtime.InteropServices;
using System.Reflection;
using oz.framework.repositoryex;
using oz.framework.errorcode;
using oz.util;

namespace oz.script.js.builtin.db
{
	/// <summary>
	/// OZJSON
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class OZJSON : IBuiltinObject
	{
		#region 属性

		private const string COMMA= ",";
		private const string QUOTATIONMARK="\"";
		private const string COLON=":";
		private const string BRACE1="{";
		private const string BRACE2="}";
		private const string SQUAREBRACKET1="[";
		private const string SQUAREBRACKET2="]";
		
		//在函数调用的过程中重复的创建VsaEngine需要紧张大量的时间，所以缓存下对象
		static VsaEngine Engine = VsaEngine.CreateEngine();
		static readonly object EngineLock = new object();

		#endregion

		public OZJSON()
		{

		}

		/// <summary>
		/// 这个是js对象用来释放资源
		/// </summary>
		public void Release()
		{

		}
		/// <summary>
		/// 创建一个JSON数据(最多52个参数,或26个值对参数)
		/// </summary>
		/// <param name="key1"></param>
		/// <param name="val1"></param>
		/// <param name="key2"></param>
		/// <param name="val2"></param>
		/// <param name="key3"></param>
		/// <param name="val3"></param>
		/// <param name="key4"></param>
		/// <param name="val4"></param>
		/// <param name="key5"></param>
		/// <param name="val5"></param>
		/// <param name="key6"></param>
		/// <param name="val6"></param>
		/// <param name="key7"></param>
		/// <param name="val7"></param>
		/// <param name="key8"></param>
		/// <param name="val8"></param>
		/// <param name="key9"></param>
		/// <param name="val9"></param>
		/// <param name="key10"></param>
		/// <param name="val10"></param>
		/// <param name="key11"></param>
		/// <param name="val11"></param>
		/// <param name="key12"></param>
		/// <param name="val12"></param>
		/// <param name="key13"></param>
		/// <param name="val13"></param>
		/// <param name="key14"></param>
		/// <param name="val14"></param>
		/// <param name="key15"></param>
		/// <param name="val15"></param>
		/// <param name="key16"></param>
		/// <param name="val16"></param>
		/// <param name="key17"></param>
		/// <param name="val17"></param>
		/// <param name="key18"></param>
		/// <param name="val18"></param>
		/// <param name="key19"></param>
		/// <param name="val19"></param>
		/// <param name="key20"></param>
		/// <param name="val20"></param>
		/// <param name="key21"></param>
		/// <param name="val21"></param>
		/// <param name="key22"></param>
		/// <param name="val22"></param>
		/// <param name="key23"></param>
		/// <param name="val23"></param>
		/// <param name="key24"></param>
		/// <param name="val24"></param>
		/// <param name="key25"></param>
		/// <param name="val25"></param>
		/// <param name="key26"></param>
		/// <param name="val26"></param>
		/// <param name="key27"></param>
		/// <param name="val27"></param>
		/// <param name="key28"></param>
		/// <param name="val28"></param>
		/// <param name="key29"></param>
		/// <param name="val29"></param>
		/// <param name="key30"></param>
		/// <param name="val30"></param>
		/// <param name="key31"></param>
		/// <param name="val31"></param>
		/// <param name="key32"></param>
		/// <param name="val32"></param>
		/// <param name="key33"></param>
		/// <param name="val33"></param>
		/// <param name="key34"></param>
		/// <param name="val34"></param>
		/// <param name="key35"></param>
		/// <param name="val35"></param>
		/// <param name="key36"></param>
		/// <param name="val36"></param>
		/// <param name="key37"></param>
		/// <param name="val37"></param>
		/// <param name="key38"></param>
		/// <param name="val38"></param>
		/// <param name="key39"></param>
		/// <param name="val39"></param>
		/// <param name="key40"></param>
		/// <param name="val40"></param>
		/// <param name="key41"></param>
		/// <param name="val41"></param>
		/// <param name="key42"></param>
		/// <param name="val42"></param>
		/// <param name="key43"></param>
		/// <param name="val43"></param>
		/// <param name="key44"></param>
		/// <param name="val44"></param>
		/// <param name="key45"></param>
		/// <param name="val45"></param>
		/// <param name="key46"></param>
		/// <param name="val46"></param>
		/// <param name="key47"></param>
		/// <param name="val47"></param>
		/// <param name="key48"></param>
		/// <param name="val48"></param>
		/// <param name="key49"></param>
		/// <param name="val49"></param>
		/// <param name="key50"></param>
		/// <param name="val50"></param>
		/// <param name="key51"></param>
		/// <param name="val51"></param>
		/// <param name="key52"></param>
		/// <param name="val52"></param>
		/// <returns></returns>
		public Object GetJSON([Optional]Object key1, [Optional]Object val1, [Optional]Object key2, [Optional]Object val2, [Optional]Object key3, [Optional]Object val3, [Optional]Object key4, [Optional]Object val4, [Optional]Object key5, [Optional]Object val5, [Optional]Object key6, [Optional]Object val6, [Optional]Object key7, [Optional]Object val7, [Optional]Object key8, [Optional]Object val8, [Optional]Object key9, [Optional]Object val9, [Optional]Object key10, [Optional]Object val10, [Optional]Object key11, [Optional]Object val11, [Optional]Object key12, [Optional]Object val12, [Optional]Object key13, [Optional]Object val13, [Optional]Object key14, [Optional]Object val14, [Optional]Object key15, [Optional]Object val15, [Optional]Object key16, [Optional]Object val16, [Optional]Object key17, [Optional]Object val17, [Optional]Object key18, [Optional]Object val18, [Optional]Object key19, [Optional]Object val19, [Optional]Object key20, [Optional]Object val20, [Optional]Object key21, [Optional]Object val21, [Optional]Object key22, [Optional]Object val22, [Optional]Object key23, [Optional]Object val23, [Optional]Object key24, [Optional]Object val24, [Optional]Object key25, [Optional]Object val25, [Optional]Object key26, [Optional]Object val26, [Optional]Object key27, [Optional]Object val27, [Optional]Object key28, [Optional]Object val28, [Optional]Object key29, [Optional]Object val29, [Optional]Object key30, [Optional]Object val30, [Optional]Object key31, [Optional]Object val31, [Optional]Object key32, [Optional]Object val32, [Optional]Object key33, [Optional]Object val33, [Optional]Object key34, [Optional]Object val34, [Optional]Object key35, [Optional]Object val35, [Optional]Object key36, [Optional]Object val36, [Optional]Object key37, [Optional]Object val37, [Optional]Object key38, [Optional]Object val38, [Optional]Object key39, [Optional]Object val39, [Optional]Object key40, [Optional]Object val40, [Optional]Object key41, [Optional]Object val41, [Optional]Object key42, [Optional]Object val42, [Optional]Object key43, [Optional]Object val43, [Optional]Object key44, [Optional]Object val44, [Optional]Object key45, [Optional]Object val45, [Optional]Object key46, [Optional]Object val46, [Optional]Object key47, [Optional]Object val47, [Optional]Object key48, [Optional]Object val48, [Optional]Object key49, [Optional]Object val49, [Optional]Object key50, [Optional]Object val50, [Optional]Object key51, [Optional]Object val51, [Optional]Object key52, [Optional]Object val52)
		{
			// The 52 key/value pairs go into 104 slots: key n at index 2n-2 and value n at 2n-1,
			// so key3 goes to 4 and val3 to 5. Omitted arguments arrive as
			// System.Reflection.Missing.
			Object[] _args = new Object[104];
			_args[0] = key1;
			_args[1] = val1;
			_args[2] = key2;
			_args[3] = val2;
			_args[4] = key3;
			_args[5] = val3;
			_args[6] = key4;
			_args[7] = val4;
			_args[8] = key5;
			_args[9] = val5;
			_args[10] = key6;
			_args[11] = val6;
			_args[12] = key7;
			_args[13] = val7;
			_args[14] = key8;
			_args[15] = val8;
			_args[16] = key9;
			_args[17] = val9;
			_args[18] = key10;
			_args[19] = val10;
			_args[20] = key11;
			_args[21] = val11;
			_args[22] = key12;
			_args[23] = val12;
			_args[24] = key13;
			_args[25] = val13;
			_args[26] = key14;
			_args[27] = val14;
			_args[28] = key15;
			_args[29] = val15;
			_args[30] = key16;
			_args[31] = val16;
			_args[32] = key17;
			_args[33] = val17;
			_args[34] = key18;
			_args[35] = val18;
			_args[36] = key19;
			_args[37] = val19;
			_args[38] = key20;
			_args[39] = val20;
			_args[40] = key21;
			_args[41] = val21;
			_args[42] = key22;
			_args[43] = val22;
			_args[44] = key23;
			_args[45] = val23;
			_args[46] = key24;
			_args[47] = val24;
			_args[48] = key25;
			_args[49] = val25;
			_args[50] = key26;
			_args[51] = val26;
			_args[52] = key27;
			_args[53] = val27;
			_args[54] = key28;
			_args[55] = val28;
			_args[56] = key29;
			_args[57] = val29;
			_args[58] = key30;
			_args[59] = val30;
			_args[60] = key31;
			_args[61] = val31;
			_args[62] = key32;
			_args[63] = val32;
			_args[64] = key33;
			_args[65] = val33;
			_args[66] = key34;
			_args[67] = val34;
			_args[68] = key35;
			_args[69] = val35;
			_args[70] = key36;
			_args[71] = val36;
			_args[72] = key37;
			_args[73] = val37;
			_args[74] = key38;
			_args[75] = val38;
			_args[76] = key39;
			_args[77] = val39;
			_args[78] = key40;
			_args[79] = val40;
			_args[80] = key41;
			_args[81] = val41;
			_args[82] = key42;
			_args[83] = val42;
			_args[84] = key43;
			_args[85] = val43;
			_args[86] = key44;
			_args[87] = val44;
			_args[88] = key45;
			_args[89] = val45;
			_args[90] = key46;
			_args[91] = val46;
			_args[92] = key47;
			_args[93] = val47;
			_args[94] = key48;
			_args[95] = val48;
			_args[96] = key49;
			_args[97] = val49;
			_args[98] = key50;
			_args[99] = val50;
			_args[100] = key51;
			_args[101] = val51;
			_args[102] = key52;
			_args[103] = val52;
			return this.GetJSON(_args);
		}

		/// <summary>
		/// 将JSON对象转换成字符串
		/// </summary>
		/// <param name="json"></param>
		/// <returns></returns>
		public String GetJSONToString(JSObject json)
		{
			// Writes a top-level object. A nested JSObject value is written as "key":{...} through
			// the builder overload. Any other value becomes a quoted string, so 5 is written as
			// "5" and null as "".
			StringBuilder sb = new StringBuilder();
			sb.Append(BRACE1);
			//一次级节点
			foreach (String key in json)
			{
				Object value = json[key];
				if (value is JSObject)
				{
					if (sb.Length > 2) sb.Append(COMMA);
					//多次节点
					sb.Append(QUOTATIONMARK);
					sb.Append(EscapeValue(key));
					sb.Append(QUOTATIONMARK);
					sb.Append(COLON);
					sb.Append(BRACE1);
					GetJSONToString((JSObject)value, sb);
					sb.Append(BRACE2);
				}
				else
				{
					// After the opening brace sb.Length is 1, and any written member leaves it
					// above 2. So a comma precedes every member except the one written first.
					if (sb.Length > 2) sb.Append(COMMA);
					//最终节点
					sb.Append(QUOTATIONMARK);
					sb.Append(EscapeValue(key));
					sb.Append(QUOTATIONMARK);
					sb.Append(COLON);
					sb.Append(QUOTATIONMARK);
					sb.Append(EscapeValue(value));
					sb.Append(QUOTATIONMARK);
				}
			}
			sb.Append(BRACE2);
			return sb.ToString();
		}

		//把JSON中的对象转换成字符串
		public void GetJSONToString(JSObject json, StringBuilder builder)
		{
			// Set once a member is written, so within one level a comma goes before every member
			// but the first.
			bool ison = false;
			foreach (String key in json)
			{
				Object value = json[key];
				// Arrays are handled only in this overload. Elements are separated by commas. A
				// JSObject element is wrapped in braces with its members written inside, and any
				// other element is written as a quoted string, as other values are.
				if (value is ArrayObject)
				{
					ArrayObject ao = (ArrayObject)value;
					if (ison) builder.Append(COMMA);
					//多次节点
					builder.Append(QUOTATIONMARK);
					builder.Append(EscapeValue(key));
					builder.Append(QUOTATIONMARK);
					builder.Append(COLON);
					builder.Append(SQUAREBRACKET1);
					bool comma = false;
					foreach (String aokey in ao)
					{
						if (comma)
						{
							builder.Append(COMMA);
						}
						Object anyValue = ao[aokey];
						if (anyValue is JSObject)
						{
							builder.Append(BRACE1);
							GetJSONToString((JSObject)anyValue, builder);
							builder.Append(BRACE2);
						}
						else
						{
							builder.Append(QUOTATIONMARK);
							builder.Append(EscapeValue(anyValue));
							builder.Append(QUOTATIONMARK);
						}
						comma = true;
					}
					builder.Append(SQUAREBRACKET2);
					ison = true;
				}
				else
				{
					// This test comes after the ArrayObject test because ArrayObject derives from
					// JSObject. Reversed, arrays would be written as plain objects.
					if (value is JSObject)
					{
						if (ison) builder.Append(COMMA);
						//多次节点
						builder.Append(QUOTATIONMARK);
						builder.Append(EscapeValue(key));
						builder.Append(QUOTATIONMARK);
						builder.Append(COLON);
						builder.Append(BRACE1);
						GetJSONToString((JSObject)value, builder);
						builder.Append(BRACE2);
						ison = true;
					}
					else
					{
						if (ison) builder.Append(COMMA);
						//最终节点
						builder.Append(QUOTATIONMARK);
						builder.Append(EscapeValue(key));
						builder.Append(QUOTATIONMARK);
						builder.Append(COLON);
						builder.Append(QUOTATIONMARK);
						builder.Append(EscapeValue(value));
						builder.Append(QUOTATIONMARK);
						ison = true;
					}
				}
			}
		}

		//转义字符串值中的特殊字符
		private static String EscapeValue(Object value)
		{
			// Backslashes are doubled first so the backslashes added for quotes and line breaks
			// are not doubled again: a"b\c becomes a\"b\\c. Other control characters such as tabs
			// pass through unchanged. Null gives an empty string.
			if (value == null) return String.Empty;
			return value.ToString().Replace("\\", "\\\\").Replace(QUOTATIONMARK, "\\\"").Replace("\r", "\\r").Replace("\n", "\\n");
		}

		/// <summary>
		/// Builds JScript source text from the entries and evaluates it. Entries alternate key and
		/// value: a key is written as a quoted key followed by a colon, a JSObject value as an object
		/// literal, and any other value as a quoted string. Example: ("a", objA, "b", "x") gives
		/// ` eval( {"a":{...} , "b":"x"});`.
		/// </summary>
		public Object GetJSON(params Object[] entries)
		{
			StringBuilder builder=new StringBuilder();
			builder.Append(" eval( {");
			for(int i=0;i<entries.Length;i++)
			{
				// Missing marks the first omitted optional argument. Everything after it is
				// ignored, even if later slots hold values.
				if (entries[i] is System.Reflection.Missing) break;
				Object obj=entries[i];
				if (obj == null)
				{
					//如果对象是null，则把这个对象包装成{null:null}
					obj = new JSObject();
					((JSObject)obj)["null"]="null";
					// Written back because the else branch below reads entries[i], not obj.
					// Without it a null would reach GetJSONToString.
					entries[i] = obj;
				}
				// Entries alternate key, value: a String at an even index is a key.
				if(obj is String && i % 2 == 0)
				{
					// Only key entries get a separator, and never the one at index 0, so a comma
					// always sits between a previous value and the next key.
					if(i!=0)
					{
						builder.Append(" , ");
					}
					builder.Append(QUOTATIONMARK);
					builder.Append(EscapeValue(obj));
					builder.Append(QUOTATIONMARK);
					builder.Append(":");
				}
				else if(obj is JSObject)
				{
					builder.Append(this.GetJSONToString((JSObject)entries[i]));
				}
				else
				{
					// Any other value is written as a quoted string, as GetJSONToString does.
					builder.Append(QUOTATIONMARK);
					builder.Append(EscapeValue(obj));
					builder.Append(QUOTATIONMARK);
				}
			}

			builder.Append("});");
			// Keys pass through EscapeValue because this text is run as script, and an unescaped
			// quote or line break would end the string literal. The cast throws if the evaluated
			// result is not an object.
			lock (EngineLock)
			{
				return (JSObject)Eval.JScriptEvaluate(builder.ToString(), Engine);
			}
		}

		
	}
}
