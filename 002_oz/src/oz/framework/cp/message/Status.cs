/*
 * Two-state marker; an unassigned Status field reads as Start, which is 0.
 */
namespace oz.framework.cp.message
{
    using oz.util;

    [DenyObfuscation]
    internal enum Status
    {
        Start = 0,
        End = 1
    }
}
