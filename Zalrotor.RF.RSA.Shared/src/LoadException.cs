/*
 * An exception for a failed file load that can carry the line number where the failure was found,
 * and adds that number to its message.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Represents an error loading a file
    /// </summary>
    public class LoadException : Exception
    {
        public int? LineNumber;

        public LoadException(string message, int lineNumber) : base(message)
        {
            this.LineNumber = lineNumber;
        }

        public LoadException(string message) : base(message)
        {
            this.LineNumber = null;
        }

        public override string Message
        {
            get
            {
                if (null != LineNumber)
                {
                    return base.Message + ", at line number " + LineNumber.Value;
                }
                else
                {
                    return base.Message;
                }
            }
        }
    }
}
