using System;
using oz.framework.db;
using oz.util;
using oz.script.js;

namespace oz.dm.meta {
	/// <summary>
	/// 
	/// Represents a Stored Procedure parameter
	/// 
	/// </summary>
	
	[JScriptMember]
	public class OZProcedureParameter : OZComponent {
		
			/// <summary>
	/// Returns stored procedure parameter direction
	/// </summary>
		[JScriptMember]
		public enum ProcedureDirection {
			/// <summary>
			/// These values match the integers accepted by GetDirectionConvert; any other Direction
			/// throws there.
			/// </summary>
			Input = 1,
			Output = 2,
			InputOutput = 3,			
			ReturnValue = 4
		};
#region member variables		

		private DataType _type;
		private string _typeName;
		private int _direction;
		private bool _isNull;
		private bool _isSelected;
		private bool _isValidParam;
		private string _value;
		private OZProcedureDataSet _dataSet;

#endregion member variables

#region property
		/// <summary>
		/// Gets or sets the value of a ProcedureParameter 
		/// </summary>
		[JScriptProperty("DataType")]
		public DataType Type {
			get {
				return _type;
			}
			set {
				_type = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of a ProcedureParameter 
		/// </summary>
		[JScriptProperty("DataTypeName")]
		public string TypeName {
			get {
				return _typeName;
			}
			set {
				_typeName = value;
			}
		}

		/// <summary>
		/// Gets or sets the direction of a ProcedureParameter 
		/// </summary>
		[JScriptProperty("Direction")]
		public int Direction
		{
			get {
				return _direction;
			}
			set {
				_direction = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of a ProcedureParameter
		/// </summary>
		[JScriptProperty("IsNull")]
		public bool IsNull
		{
			get {
				return _isNull;
			}
			set {
				_isNull = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of a ProcedureParameter
		/// </summary>
		[JScriptProperty("Selected")]
		public bool Selected {
			get {
				return _isSelected;
			}
			set {
				_isSelected = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of a ProcedureParameter
		/// </summary>
		[JScriptProperty("Value")]
		public string Value {
			get {
				return _value;
			}
			set {
				_value = value;
			}
		}
#endregion property
	
		/// <summary>
		/// Maps 1 to 4 onto the ADO.NET directions, so 3 becomes InputOutput; anything else,
		/// including 0 from an unset or unparsable attribute, throws InvalidOperationException.
		/// </summary>
		internal System.Data.ParameterDirection GetDirectionConvert() {
			switch(_direction) {
				case 1:
					return System.Data.ParameterDirection.Input;
				case 2:
					return System.Data.ParameterDirection.Output;
				case 3:
					return System.Data.ParameterDirection.InputOutput;
				case 4:
					return System.Data.ParameterDirection.ReturnValue;
				default:
					throw new System.InvalidOperationException("Procedure parameter direction is invalid value :" + _direction);
			}
		}
		
		#region Index and Declaration
		
		/// <summary>
		/// Holds the parameter's registeration index in the Dataset DbDataAdapter
		/// </summary>
		private int _registerIndex = -1;

		/// <summary>
		/// Gets the parameter's registeration index in the Dataset DbDataAdapter
		/// </summary>
		internal int RegisterIndex
		{
			get {
				return _registerIndex;
			}
			set {
				_registerIndex = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the parameter is valid
		/// </summary>
		internal bool ValidParam
		{
			get {
				return _isValidParam;
			}
			set {
				_isValidParam = value;
			}
		}

		#endregion Index and Declaration

		#region Process Internal XXXXXX
		/// <summary>
		/// default constructor. do not use for initial state 
		/// </summary>
		public OZProcedureParameter() {
		}		

		/// <summary>
		/// ID value to identify a component
		/// </summary>
		internal override OZClassID ClassID
		{
			get{
				return OZClassID.ProcParam;
			}
		}

		internal override oz.util.OZAttributeList Attribute 
		{
			set 
			{
				// The base list is stored first; the fields below are then parsed from it. ISNULL
				// and ISSELECTED fall back to false.
				base.Attribute = value;
				
				_type = (DataType) OZString.ParseInt(value["TYPE"]);
				_typeName = value["TYPENAME"];
				int direction = OZString.ParseInt(value["DIRECTION"]);
				
				_direction = direction;
				_isNull = OZString.ParseBool(value["ISNULL"], false);
				_isSelected = OZString.ParseBool(value["ISSELECTED"], false);
				_value = value["VALUE"];
			}
		}		

		internal override OZDataModule DataModule
		{
			get 
			{
				// Delegates to the parent dataset, so Parent must be assigned before this is read.
				return _dataSet.DataModule;
			}
		}

		internal override OZComponent Parent
		{
			get 
			{
				return _dataSet;
			}
			set 
			{
				// Only an OZProcedureDataSet is accepted. Every successful assignment also calls
				// AddParameter, so assigning the same parent twice registers the parameter twice.
				_dataSet = value as OZProcedureDataSet;
				if(_dataSet==null) 
				{
					throw new System.InvalidOperationException("Procedure parameter should be a child of procedure data set. ");
				}
				_dataSet.AddParameter(this);
			}
		}
#endregion Process Internal XXXXXX
	}
}
