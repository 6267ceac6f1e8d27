using oz.db;

namespace oz.dm.meta 
{
	/// <summary>
	/// OZDataStore의 다는 기능보다는 dataset들을 구조화하는데 목적을 두고있으나
	/// 다른 시스템과의 차이점을 위해서 생성한 Component이다.
	/// </summary>
	public sealed class DataStore : OZDataStore
	{
		/// <summary>
		/// Constructs an empty store; Init does nothing, so no setup happens at construction or
		/// initialisation.
		/// </summary>
		public DataStore()
		{
		}	
	
		#region OZComponent Implements
		
		public sealed override void Init()
		{
			return;
		}

		internal override OZClassID ClassID
		{
			get
			{
				return OZClassID.Store;
			}
		}
		#endregion OZComponent Implements


		#region OZDataStore Implements

		/// <summary>
		/// Deliberately skips the base Dispose, so no base cleanup ever runs for this store.
		/// </summary>
		public sealed override void Dispose(){
			// do nothing.
			// No need to run base class method...
		}
		#endregion OZDataStore Implements
	}
}
