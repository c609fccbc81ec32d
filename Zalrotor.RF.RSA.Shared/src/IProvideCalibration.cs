using System;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// An analysis which characterizes an instruments performance 
	/// </summary>
	public interface IProvideCalibration
	{
		// True if the analysis supports calibration.
		bool Enabled{get;}

		// Fire up calibration
		bool RequestStart();

		// Terminate calibration 
		bool RequestEnd();

		// True if calibration is in progress. 
		bool Running{get;}

		// The calibration analysis to run. Should return null is Running == false
		object CalibrationAnalysis{get;}

		// Provide a calibration control
		Control CreateControl();

		// Event that the calibration analysis will fire changes state using
		event EventHandler ShowControl;
	};
}
