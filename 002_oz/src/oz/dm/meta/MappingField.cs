/*
 * MappingField reports the ProcParam class ID and always returns null for DataModule and Parent.
 * Any value assigned to Parent is discarded.
 */
namespace oz.dm.meta
{
	public class MappingField : OZComponent
	{
		#region constructor

		public MappingField() : base(){}

		#endregion constructor

		#region OZComponent impl
		internal override OZClassID ClassID
		{
			get
			{
				return OZClassID.ProcParam;
			}
		}

		internal override OZDataModule DataModule
		{
			get
			{
				return null;
			}
		}

		internal override OZComponent Parent
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		#endregion OZComponent impl		
	}
}
