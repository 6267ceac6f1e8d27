/// <summary>
/// Holds a single compile-time boolean flag, fixed at false.
/// </summary>
internal sealed class UDLManagerDebug
{
	internal const bool Enabled = false;
}
