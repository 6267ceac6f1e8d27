/*
 * Maps a ProtocolType to a new data set. UTFSet gives a UTFDataSet, while ByteArraySet and any
 * other value give a Base64DataSet, so an unknown type never fails here.
 */
using oz.dm.mid;
using oz.dm;
using DataSet4ByteArrayTransfer = oz.dm.mid.Base64DataSet;
using DataSet4UTFTransfer = oz.dm.mid.UTFDataSet;

namespace oz.framework.mid
{
	/// <summary>
	/// Summary description for DataSetFactory.
	/// </summary>
	internal sealed class DataSetFactory 
	{
		#region GetInstance
		
		public static DataSet GetInstance(ProtocolType t)         
		{            
			switch(t)			
			{                
				case ProtocolType.ByteArraySet:					
					return new DataSet4ByteArrayTransfer();                
				case ProtocolType.UTFSet:					
					return new DataSet4UTFTransfer();                
				default:					
					return new DataSet4ByteArrayTransfer();			
			}        
		}
		
		#endregion    
	}
}
