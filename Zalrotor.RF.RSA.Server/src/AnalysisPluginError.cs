using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// Error reported by an analysis plugin.
	/// </summary>
	internal class AnalysisPluginError : Error
	{
		/// <summary>
		/// Always reported at error severity and never logged from here; the caller decides what to
		/// show.
		/// </summary>
		public AnalysisPluginError( string _message, string _addnlMessage)
		{
			message = _message;
			errorLevel = Shared.Severity.High;
			logError = false;

			additionalMessage = _addnlMessage;
		}//AnalysisPluginError
	} // class AnalysisPluginError
}
