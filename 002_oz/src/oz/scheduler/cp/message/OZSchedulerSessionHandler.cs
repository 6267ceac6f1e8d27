/*
 * Wraps one OZSchedulerSession and computes its progress fraction.
 */
using System;

namespace oz.scheduler.cp.message
{
    class OZSchedulerSessionHandler
    {
        OZSchedulerSession _session;
        internal OZSchedulerSessionHandler(String ip, int port, String alias, String serverURL)
        {
            _session = new OZSchedulerSession(ip, port, alias, serverURL);
        }

        internal OZSchedulerSession GetSession()
        {
            return this._session;
        }

        /// <summary>
        /// Returns (Current + inc) / Total in float arithmetic. For example, Current 3, inc 1 and
        /// Total 8 gives 0.5.
        /// </summary>
        internal float getValue(int inc)
        {
            return (float)(this._session.Current + inc) / (float)this._session.Total;
        }
    }
}
