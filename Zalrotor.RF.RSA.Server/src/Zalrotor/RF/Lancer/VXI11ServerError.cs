using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Represents an error encountered by the VXI11 server.
    /// </summary>
    public class VXI11ServerError : Error
    {
        #region Constructor
        /// <summary>
        /// Constructs the error.
        /// </summary>
        /// <param name="msg">additional information for the error</param>
        public VXI11ServerError(string msg)
        {
            // Every server error is reported as fatal and always logged; the caller's text goes
            // into the additional message.
            this.message = "Server failed";
            this.errorLevel = Severity.Fatal;
            this.logError = true;
            this.additionalMessage = msg;
            this.helpLink = String.Empty;
        }
        #endregion
    }
}
