// Stands in for the host's GPIB package (bus start-up, run and shut-down, and the package shut-down
// event that the PI client process waits on). The bus itself is the host stand-in's loopback: it
// hands program messages to PiNative.Execute.
using System.Threading;

namespace GPIB
{
    public static class MODULE1
    {
        public static bool Running;

        public static void GpibInitialize() { MODULE2.Shutdown.Reset(); }

        public static void GpibStartRunning() { Running = true; }

        public static void AppsInterfaceStartup() { GpibInitialize(); }

        public static void GpibShutdown()
        {
            Running = false;
            MODULE2.Shutdown.Set();
        }
    }

    public static class MODULE2
    {
        internal static readonly ManualResetEvent Shutdown = new ManualResetEvent(false);

        /// <summary>Handle of the package shut-down event.</summary>
        public static readonly int pkgShutdownEvent = 1;
    }
}

namespace GMULT
{
    public static class MODULE2
    {
        /// <summary>Waits for the package shut-down event: 0 when it is set, 258 (time-out) otherwise.</summary>
        public static int WaitForSingleObject(int handle, uint milliseconds)
        {
            return GPIB.MODULE2.Shutdown.WaitOne(milliseconds == uint.MaxValue ? Timeout.Infinite : (int)milliseconds) ? 0 : 258;
        }
    }
}
