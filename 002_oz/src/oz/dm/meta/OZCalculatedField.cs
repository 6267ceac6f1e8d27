/*
 * Computes a field's value instead of storing it. Script text is appended through AddString while
 * loading, and CompleteText then fixes it as the expression. Each read of Value either raises the
 * DF_GetFieldData script event (JavaScript mode) or compiles the expression once and interprets it
 * on every read. The typed getters each read Value once and convert the result, so every getter
 * call may run the script again. Script failures are logged and rethrown as bind exceptions naming
 * the field.
 */
using System;
using System.Text;

using oz.framework.policy;
using oz.util;
using FieldClassID = oz.dm.meta.OZClassID;
using IScriptText = oz.dm.meta.ICDATAHoldable;
using RawField = oz.dm.mid.RawField;
using OZScriptException = oz.script.js.OZScriptException;
using OZAviator1 = oz.dm.meta.script.ODIScript;

namespace oz.dm.meta {

	/// <summary>
	/// 스크립트 실행 결과를 저장하기 위한 필드
	/// </summary>
	public class OZCalculatedField : OZField, IScriptText{
		/// <summary>
		/// Accumulates raw script text across AddString calls until CompleteText runs.
		/// </summary>
		private System.Text.StringBuilder m_buff = new System.Text.StringBuilder(1024);

		bool _isJavaScript = false;
		/// <summary>
		/// Starts at -1 so the first JavaScript-mode read of Value makes it 0, and it advances on
		/// every such read.
		/// </summary>
		internal int _rowIndex = -1;

		private string m_expression;
		private OZAviator1 m_script;
  
		internal bool IsJavaScript{
			get{ return _isJavaScript; }
			set{ _isJavaScript = value; }
		}

		public void CompleteText() {
			// Trims the buffered text and strips carriage returns, so "\r\n" line ends become
			// "\n", then publishes the result as the PARSINGCODE attribute; Expression stays unset
			// until this runs unless it is set directly.
			m_expression = m_buff.ToString().Trim();
			OZString.Replace(ref m_expression, "\r", "");
			Attribute["PARSINGCODE"] = (String) m_expression;
		}

		/// <summary>
		/// Gets type.
		/// </summary>
		public override OZFieldType Type => OZFieldType.CALCULEATED;

		/// <summary>
		/// Gets or sets Javascript expression
		/// </summary>
		public string Expression{
			get{ return m_expression; }
			set{ m_expression = value; }
		}

		/// <summary>
		/// Gets text of script.
		/// </summary>
		public string Text => m_buff.ToString();

		/// <summary>
		/// 스크립트를 Append한다.
		/// </summary>
		/// <param name="str"></param>
		public void AddString(String str){
			m_buff.Append(str);
		}

		/// <summary>
		/// 텍스트를 반환한다.
		/// </summary>
		/// <returns></returns>
		public String GetText() {
			return m_buff.ToString();
		}

		internal override FieldClassID ClassID => FieldClassID.CalculatedField;

		/// <summary>
		/// isNullError 체크해서 respond
		/// </summary>
		internal bool isNullError = false;
        public override bool IsNull{
            get{
                // The flag is one-shot: the read that finds it set clears it and throws, and later
                // reads return false again.
                if(isNullError){
                    isNullError = false;
                    throw new ScriptFunctionNotFoundException("Cannot find function IsNull");
                }
                return false;
            }
        }

		/// <summary>
		/// Goes through Value, so it runs the script or event on each call.
		/// </summary>
		public override string GetString()	      { return Value.ToString(); }
		
		public override DateTime GetDateTime(){ 
			Object value = Value; 
			// Strings are parsed; any other result is cast, which throws when the script returned
			// neither a string nor a DateTime.
			if(value is String) return OZData.ParseDate((string) value);
			else return (DateTime) value;
		}

		public override byte   GetByte(){
			Object value = Value;
			if(value is String) return Byte.Parse((string) value);
			else return Convert.ToByte(value);
		}

		public override short  GetShort(){ 
			Object value = Value; 
			if(value is String) return Int16.Parse((string) value);
			else return Convert.ToInt16(value);
		}

		public override int GetInt(){ 
			Object value = Value; 
			if(value is String) return Int32.Parse((string) value);
			else return Convert.ToInt32(value);
		}
		public override long GetLong(){ 
			Object value = Value; 
			if(value is String) return Int64.Parse((string) value);
			else return Convert.ToInt64(value);
		}

		public override float GetFloat(){ 
			Object value = Value; 
			if(value is String) return Single.Parse((string) value);
			else return Convert.ToSingle(value);
		}

		public override double GetDouble(){ 
			Object value = Value; 
			if(value is String) return Double.Parse((string) value);
			else return Convert.ToDouble(value);
		}

		public override bool GetBoolean(){ 
			return false;
		}

		public override object Value {
            get {
				// While the data module reports IsQDExecute, JavaScript mode is bypassed and the
				// field falls through to the stored value or the compiled expression.
				if(IsJavaScript && !DataModule.IsQDExecute){
					_rowIndex ++;

					// When a handler runs, its EventResult is the value; otherwise the stored
					// m_value is returned, which may be null.
					bool executed = DataModule.ScriptModule.ExecuteScriptEvent(EventID.DF_GetFieldData, Name, this);
					if(executed){
						return DataModule.ScriptModule.EventResult;
					}else{
						return m_value;
					}
				}

				// A stored value takes precedence, and the expression is not evaluated.
				if(m_value != null) return m_value;
								
				try {
					// Compiled lazily on first use and kept, so later reads only interpret.
					if(m_script == null) {
						m_script = new OZAviator1(DataModule, null, "CalculatedField", m_expression);
						m_script.Compile();
					}

					m_script.Interpret();
					Object result = m_script.GetResult();
					// This exception is thrown inside the try, so the general catch below logs it
					// and replaces it with a script-error bind exception.
					if(result == null) throw SecureLevelFactory.GetOZBindException("Calculated value is null");

					return result;
				} catch(OZScriptException ex) {
					String message = "[Script : "+m_expression+"] Script error. ";
					OZComponent.log.Error(zikZ.CreateMessage(DataModule.ODIFileName, Name, message), ex);
					throw SecureLevelFactory.GetOZBindException(Name, message);
				} catch(Exception ex) {
					String errorMessage = "[Script : "+m_expression+"] Script error. ";
					OZComponent.log.Error(zikZ.CreateMessage(DataModule.ODIFileName, Name, errorMessage), ex);
					throw SecureLevelFactory.GetOZBindException(Name, errorMessage);
				}
            }
        }

		internal override RawField GetRawField() {
			RawField rawField = base.GetRawField();
			// Adds the expression to the raw form built by the base class.
			rawField.Expression = m_expression;
			return rawField;
		}
	}
}
