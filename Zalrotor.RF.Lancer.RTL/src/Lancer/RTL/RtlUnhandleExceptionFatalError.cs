/*
 * Defines a fatal error that is always logged, with a fixed message and the caller's text attached
 * unchanged as additional detail.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.RTL
{
    /// <summary>
    /// RTL unhandle exception fatal error.
    /// </summary>
    public class RtlUnhandleExceptionFatalError : Error
    {
#pragma warning disable SA1600 // Elements must be documented

        public RtlUnhandleExceptionFatalError(string msg)
#pragma warning restore SA1600 // Elements must be documented
        {
            message = "RtlClient unhandled exception";
            errorLevel = Severity.Fatal;
            logError = true;
            additionalMessage = msg;
        }
    }
}
