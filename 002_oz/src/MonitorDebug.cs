/// <summary>
/// Holds a single compile-time boolean flag, fixed at false.
/// </summary>
internal sealed class MonitorDebug
{
	internal const bool Enabled = false;
}
