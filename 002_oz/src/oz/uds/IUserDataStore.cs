/*
 * Base store lifecycle with Init and Close, extended by the reader and table store interfaces.
 */
namespace oz.uds
{
	public interface IUserDataStore {
		void Init();
		void Close();
	}
}
