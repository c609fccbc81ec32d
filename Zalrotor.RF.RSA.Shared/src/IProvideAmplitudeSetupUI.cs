namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Derivable interface into which the user has the opportunity to create the user interface for 
	/// this measurement which is displayed in the amplitude tab of the measurement control panel
	/// </summary>
	public interface IProvideAmplitudeSetupUI
	{
		/// <summary>
		///  Virtual methods in which the caller wants the class to create its user interface
		/// Note that the Id will remain for the lifetime inside the method.
		/// </summary>
		/// <param name="analysisId">id of the analysis</param>
		/// <param name="reflev">the reference level parameter of the view</param>
		/// <returns>An array of source tabs to put in the source area of the amplitude tab</returns>
		SourceTabPage[] CreateAmplitudeSetupUI(Identifier analysisId, INumericParameter reflev);
	};
}
