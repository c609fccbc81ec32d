using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface for deriving class to provide a user interface for the trigger tab 
	///  of the measurement control panel
	/// </summary>
	public interface IProvideTriggerSetupUI
	{
		/// <summary>
		///  Virtual methods in which the caller wants the class to create its user interface
		/// Note that the Id will remain for the lifetime inside the method.
		/// </summary>
		/// <param name="analysisId">Id of the analysis to create user interface for.</param>

		/// <param name="analysisWindow">The measurement window in which this UI is beeing hosted.</param>

		/// <returns>The controls to be placed in the analysis trigger tab.</returns>
		ControlPanel CreateTriggerSetupUI(Identifier analysisId, Object analysisWindow);

	}
}
