using System;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// An analysis which diagnoses an instruments performance 
	/// </summary>
	public interface IProvideDiagnostics
	{
		// If a power-on self test is provided by the analysis, this method should return 'true' if the test passes
		bool RunPOST();

		/// <summary>
		/// The type selects which diagnostic to run; the result is false if it did not start.
		/// </summary>
		bool RequestStart(DiagnosticsType type);

		// True if diagnostics is running 
		bool Running{get;}

		// Stop diagnostics
		bool RequestEnd();

		// Provide a diagnostics user interface control
		Control CreateControl();

		// Event that the entity firing directly via this class ( i.e. not via an analysis ) will use to inform as to state change
		event EventHandler ShowControl;
	};
}
