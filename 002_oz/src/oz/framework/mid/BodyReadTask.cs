/*
 * Base for body-reading tasks. Set stores the stream and both data modules that subclasses use in
 * Run and close, so Set must come first.
 */
using oz.framework.cp.io;
using oz.dm.mid;

namespace oz.framework.mid
{
	/// <summary>
	/// Summary description for BodyReadTask.
	/// </summary>
	internal abstract class BodyReadTask
	{
		#region abstract methods
		
		internal abstract void Run();
		protected internal abstract void close();
		
		#endregion
		
		#region methods

		/// <summary>
		/// Keeps reading until length bytes have arrived or a read returns nothing, then returns
		/// the bytes actually read: asking for 100 and getting 60 and then 0 returns 60.
		/// </summary>
		protected int read(byte[] buffer, int length)
		{
			int totalRead = 0;
			int offset = 0;
			
			do
			{
				totalRead = dataStream.Read(buffer, offset, length);
				length -= totalRead;
				offset += totalRead;
			}
			while(length != 0 && 0 < totalRead);

			return offset;
		}
		
		internal void Set(OZDataStream @in, DataModule rawDataModule, ClientDataModule clientDataModule)
		{
			this.dataStream = @in; 
			this.rawDataModule = rawDataModule; 
			this.clientDataModule = clientDataModule;
		}
		
		#endregion

		#region fields

		protected OZDataStream dataStream;
		protected DataModule rawDataModule;
		protected ClientDataModule clientDataModule;
		protected string transferFileName;

		#endregion
	}
}
