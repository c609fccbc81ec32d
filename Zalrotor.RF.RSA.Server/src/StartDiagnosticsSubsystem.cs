/*
 * Requests a diagnostics run from an IProvideDiagnostics provider at startup: RTC when a startup
 * RTC name is set, otherwise POST if POST failed, otherwise nothing. Startup finishes
 * synchronously, and Shutdown does no work.
 */
using System;
using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	public class StartDiagnosticsSubsystem: IRSASubsystem
	{
		public int CreationOrder
		{
            // At 1000, this subsystem starts only in the pass that runs after saved settings are
            // restored.
            get { return 1000; }
		}

		public bool Shutdown(IRSASystem system)
		{
            return true;
		}

		public string Name
		{
			get { return "StartDiagnostics";  }
		}

		public bool Startup(IRSASystem system)
		{
            IProvideDiagnostics diags =
                system.Sources.GetClassSetupUIObject(typeof(IProvideDiagnostics),
                                                     null) as IProvideDiagnostics;
            
            // Without a provider, startup still succeeds and nothing is requested.
            if (diags != null)
            {
                DiagnosticsType diagsToRun = DiagnosticsType.None;

                // Call StartRTC here.
                // See FogBugz[3850]
                string rtcResult = StartRTC();
                // A non-empty startup RTC name requests startup diagnostics; this takes precedence
                // over a failed POST.
                if (rtcResult != null && !rtcResult.Equals(String.Empty))
                {
                    diagsToRun = DiagnosticsType.RTC;
                }
                else if (POSTSubsystem.POSTFailed)
                {
                    diagsToRun = DiagnosticsType.POST;
                }

                if (diagsToRun != DiagnosticsType.None)
                {
                    diags.RequestStart(diagsToRun);
                }
            }
			return true;
		}

		public bool StartupCompleted
		{
			// Always true, so the subsystem counts as finished as soon as Startup returns.
			get { return true; }
		}

		public event EventHandler StartupCompletedChanged;

		private string StartRTC()
		{
			return StartupRTC.Name;
		}
	}
}
