/// <summary>
/// Login state that ServerConnector keeps per user and endpoint: whether the login passed
/// (xDsQ), the session ID (xEsQ), the user ID (xFsQ) and the server's protocol version (xGsQ).
/// </summary>
internal sealed class zcdZ
{
	internal bool xDsQ;
	internal int xEsQ;
	internal int xFsQ;
	internal int xGsQ;

	internal zcdZ(bool checkLogin, int sessionID, int userID, int version)
	{
		xDsQ = checkLogin;
		xEsQ = sessionID;
		xFsQ = userID;
		xGsQ = version;
	}
}
