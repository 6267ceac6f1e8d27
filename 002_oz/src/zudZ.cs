using oz.usl;

/// <summary>
/// USL state that ServerConnector keeps per endpoint: the USL version (xArQ, 0 for none), the
/// loaded client plug-in (xBtQ) and the server plug-in class name (xCtQ).
/// </summary>
internal sealed class zudZ
{
	internal int xArQ;
	internal OZUSLClient xBtQ;
	internal string xCtQ;
}
