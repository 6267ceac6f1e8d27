/*
 * DataSet collects its text from repeated AddString calls into one buffer and returns it through
 * GetText. It reports the DataSet class ID, and Init does nothing.
 */
using System;
using System.Text;
using oz.util;
using InternalString = oz.dm.meta.ICDATAHoldable;

namespace oz.dm.meta 
{
	/// <summary>
	/// Dataset component for OZ2 Report
	/// </summary>
	public sealed class DataSet : OZDataSet, InternalString
	{
		#region constructor
		public DataSet()
		{
		}	
		#endregion constructor
	
		#region OZComponent Implements
		
		public override void Init()
		{
			//do nothing.
			return;
		}
		#endregion OZComponent Implements

		#region OZComponent abstract
		internal override OZClassID ClassID
		{
			get
			{
				return OZClassID.DataSet;
			}
		}
		#endregion OZComponent abstract

		#region process text
		private StringBuilder _strBuf = new StringBuilder(256);
		
		public void AddString(string str) {
			_strBuf.Append(str);
		}

		public void CompleteText() {
			string sqlText = _strBuf.ToString().Trim();
			OZString.IsNullOrEmpty(sqlText);
		}
		
		/// <summary>
		/// Returns the buffer exactly as appended, untrimmed, so any leading or trailing whitespace
		/// passed to AddString is kept.
		/// </summary>
		public string GetText() {
			return _strBuf.ToString();
		}		
		#endregion process text
	}

}
