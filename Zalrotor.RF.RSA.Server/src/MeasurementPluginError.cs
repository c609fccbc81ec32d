using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Handles MeasurementPluginsErrors
    /// </summary>
	internal class MeasurementPluginError : Error
    {
        /// <summary>
        /// MeasurementPluginsError Class.
        /// </summary>
        /// <param name="_message">
        /// Error Message
        /// </param>
        /// <param name="_addnlMessage">
        /// Additional Messages that can be supplied for
        /// logging or displaying by the APIServer
        /// </param>
		public MeasurementPluginError(string _message, string _addnlMessage)
        {
            message = _message;
            errorLevel = Severity.Severe;
            logError = false;
            additionalMessage = _addnlMessage;
        }
    }
}
