/*
 * Runs the power-on self test while the server starts its subsystems, and keeps the outcome in a
 * static flag that POSTFailed exposes to the rest of the process. Startup asks the system sources
 * for a diagnostics provider; when there is none, the test is skipped and the flag stays false.
 */
using System;
using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public class POSTSubsystem: IRSASubsystem
    {
        public int CreationOrder
        {
            // 999 is below 1000, so the system manager starts this subsystem in its pre-restore
            // pass, after any lower orders.
            get { return 999; }
        }

        public bool Shutdown(IRSASystem system)
        {
            return true;
        }

        public string Name
        {
            get { return "POST";  }
        }

        public bool Startup(IRSASystem system)
        {
            // This is a synchronous subsystem, DiagnosticsSubsystem is asynchronous
            // because Diag App can be very slow due to scheduling and hard disk

            IProvideDiagnostics diags = 
                system.Sources.GetClassSetupUIObject(typeof(IProvideDiagnostics),
                                                     null) as IProvideDiagnostics;

            if (diags != null)
            {
                // A false result from RunPOST is stored as a failure.
                LogPOSTFailed(!diags.RunPOST());
            }

            return true;
        }

        public bool StartupCompleted
        {
            // Because this is always true, the system manager removes this subsystem from its
            // waiting list as soon as Startup returns.
            get { return true; }
        }

        public event EventHandler StartupCompletedChanged;

        private static bool s_failedPOST = false;

        public static bool POSTFailed
        {
            get 
            { 
                return s_failedPOST; 
            }
        }

        private void LogPOSTFailed(bool failed)
        {
            s_failedPOST = failed;
        }

    }
}
