using System;
using oz.dm.mid;
using oz.util;
using OZPool = BufPool;

namespace oz.framework.mid
{
	/// <summary>
	/// Summary description for FullBodyReadTask.
	/// </summary>
	internal class FullBodyReadTask : BodyReadTask
	{
		public FullBodyReadTask()
		{
		}

		#region overriding methods
		
		protected internal override void close()
		{
			dataStream.Close();
			rawDataModule.Close();
			clientDataModule.BindingCompleted();
		}
		
		#endregion
		
		#region overriding methods
		
		/// <summary>
		/// Reads the records and then exactly BodySize bytes in chunks no larger than the pooled
		/// buffer. A zero or negative read or any exception marks the client module failed without calling
		/// close. The buffer is always returned to the pool.
		/// </summary>
		internal override void Run()
		{
			int n = 0;
			int total = 0;
			int bodySize = rawDataModule.BodySize;
			byte[] buffer = OZPool.XtAq();
			try
			{
				// The checking Success has already carried out by a caller.
				// Skip a problem
				rawDataModule.ReadRecords(dataStream, oz.dm.BindingUnit.Report);
				total = 0;
				while(total != bodySize)
				{
					// We should do careful not to reach at OutOfMemory exception
					if((bodySize - total) > buffer.Length)
					{
						n = dataStream.Read(buffer, 0, buffer.Length);
					}
					else 
					{
						n = dataStream.Read(buffer, 0, (bodySize - total));
					}

					if(n <= 0)
					{
						clientDataModule.ThreadFailure();
						return;
					}

					rawDataModule.Write(buffer, n);	

					total += n;
				}

				// close runs only after the whole body is copied, and it marks the client module
				// completed.
				close();
			}
			catch(Exception)
			{
				clientDataModule.ThreadFailure();
			}
			finally
			{
				OZPool.ReleaseBuffer(buffer);
			}
		}

		#endregion
	}
}
