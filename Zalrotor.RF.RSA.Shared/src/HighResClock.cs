using System;
using System.Diagnostics;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Current time with sub-millisecond resolution: the wall clock at start-up plus a stopwatch.
    /// </summary>
    public static class HighResClock
    {
        private static readonly DateTime s_start = DateTime.Now;
        private static readonly Stopwatch s_watch = Stopwatch.StartNew();

        public static DateTime Now
        {
            get { return s_start + s_watch.Elapsed; }
        }
    }
}
