/// <summary>
/// A repository whose session objects hold resources (an RDB command and transaction) that must
/// be finished after each request: committed, or rolled back when an error occurred.
/// </summary>
internal interface IOZServerSessionFactory
{
	void DestroySession(ref object session, bool errorOccurred);
}
