using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// An error of the system. Fire reports it to the clients of the error system (the UI shows it),
    /// Log writes it to the error log only.
    /// </summary>
    [Serializable]
    public partial class Error
    {
        protected string message = string.Empty;
        protected Severity errorLevel = Severity.High;
        protected bool logError = true;
        protected string additionalMessage = string.Empty;
        protected string helpLink = string.Empty;
        protected int errorCode;

        public Error()
        {
        }

        public Error(Exception e)
            : this(e, 0)
        {
        }

        public Error(int code)
            : this(null, code)
        {
        }

        public Error(Exception e, int code)
            : this(e, code, null)
        {
        }

        public Error(Exception e, int code, string msg)
        {
            errorCode = code;
            // With neither a message nor an exception, the code's own text says what failed.
            PIErrorInformation info = msg == null && e == null ? ErrorInformation : null;
            message = msg ?? (e != null ? e.Message : info != null ? info.Description : "Error " + code);
            if (e != null)
            {
                additionalMessage = e.ToString();
            }
        }

        public Error(string msg, Severity level)
        {
            message = msg;
            errorLevel = level;
        }

        public string Message
        {
            get { return message; }
        }

        public string AdditionalMessage
        {
            get { return additionalMessage; }
            set { additionalMessage = value; }
        }

        public Severity ErrorLevel
        {
            get { return errorLevel; }
        }

        public int ErrorCode
        {
            get { return errorCode; }
        }

        public string HelpLink
        {
            get { return helpLink; }
        }

        public bool LogError
        {
            get { return logError; }
        }

        public void Fire()
        {
            Fire(null);
        }

        /// <summary>
        /// Reports the error to every client of the system's error system.
        /// </summary>
        public void Fire(object errorContext)
        {
            IRSASystem system = RSASystem.System;
            if (system != null && system.ErrorClient != null)
            {
                system.ErrorClient.ProcessError(this, true, errorContext);
            }
            else
            {
                Log();
            }
        }

        /// <summary>
        /// Writes the error to the error log without showing it.
        /// </summary>
        public void Log()
        {
            IRSASystem system = RSASystem.System;
            if (system != null && system.Error != null)
            {
                system.Error.LogError(this);
            }
            else
            {
                ErrorLog.LogError(message + "\n" + additionalMessage, errorLevel, "RSA");
            }
        }

        public override string ToString()
        {
            return message + (string.IsNullOrEmpty(additionalMessage) ? string.Empty : "\n" + additionalMessage);
        }
    }
}
