/*
 * Wraps Monitor wait and pulse calls so that acquiring the lock gives up after 30 seconds with
 * InvalidOperationException. DataSetList uses WakeUp when its binding state becomes BOUND.
 */
using System;
using System.Threading;

internal class MonitorHelper {
    public const int LockTimeout = 30000;

    private MonitorHelper() {
    }

    /// <summary>
    /// Waits up to timeOut milliseconds for a pulse, then returns. Exceptions thrown by the wait
    /// are swallowed.
    /// </summary>
    public static void Wait(object obj, int timeOut) {
        try {
            if (!Monitor.TryEnter(obj, LockTimeout)) {
                throw new InvalidOperationException("Failed to get lock " + obj.ToString());
            }
            try {
                Monitor.Wait(obj, timeOut);
            } catch (Exception) {
            }
        } finally {
            Monitor.Exit(obj);
        }
    }

    /// <summary>
    /// Uses a default wait of 100 milliseconds.
    /// </summary>
    public static void Wait(object obj) {
        Wait(obj, 100);
    }

    public static void WakeUp(object obj) {
        try {
            if (!Monitor.TryEnter(obj, LockTimeout)) {
                throw new InvalidOperationException("Failed to get lock " + obj.ToString());
            }
            Monitor.PulseAll(obj);
        } finally {
            Monitor.Exit(obj);
        }
    }
}
