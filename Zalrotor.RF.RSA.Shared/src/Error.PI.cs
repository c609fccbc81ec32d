using System;

namespace Zalrotor.RF.RSA.Shared
{
    public partial class Error
    {
        public Error(string msg, Severity level, string additional)
            : this(msg, level)
        {
            additionalMessage = additional;
        }

        /// <summary>An exception of a companion process, named as such in the message.</summary>
        public Error(Exception e, ErrorSource source)
            : this(e, 0, source + ": " + e.Message)
        {
        }

        /// <summary>The PI error information when the error code is a PI error number, else null.</summary>
        public PIErrorInformation ErrorInformation
        {
            get
            {
                PIErrorAttribute info = Enum.IsDefined(typeof(LancerPIErrors), errorCode) ? AttributedPIError.ErrorInformation((LancerPIErrors)errorCode) : null;
                return info == null ? null : new PIErrorInformation(errorCode, info);
            }
        }
    }
}
