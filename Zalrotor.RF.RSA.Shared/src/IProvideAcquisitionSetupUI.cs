using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Measurements can allow user interface controls to be displayed  within the Acquisition tab of the 
	/// measurement control panel.
	/// </summary>
	public interface IProvideAcquisitionSetupUI
	{
		/// <summary>
		///  Virtual methods in which the caller wants the class to create its user interface
		/// Note that the Id will remain for the lifetime inside the method.
		/// </summary>
		/// <param name="analysisId">id of the analysis</param>
		/// <returns>A control panel to add to the acquisition tab</returns>
		Control CreateAcquisitionSetupUI(Identifier analysisId);
	};
}
