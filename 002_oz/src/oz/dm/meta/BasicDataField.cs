using System.Text;
using InternalString = oz.dm.meta.ICDATAHoldable;

namespace oz.dm.meta 
{
	/// <summary>
	/// Basic data field which collects its internal text.
	/// </summary>
	internal class BasicDataField : OZBasicDataField, InternalString {
		#region process text
		/// <summary>
		/// Text is appended as-is and CompleteText does nothing, so GetText returns the raw
		/// concatenation.
		/// </summary>
		private StringBuilder _strBuf = new StringBuilder(256);
		
		public void AddString(string str) {
			_strBuf.Append(str);
		}

		public void CompleteText() {
			return;
		}
		
		public string GetText() {
			return _strBuf.ToString();
		}
		#endregion process text
	}
}
