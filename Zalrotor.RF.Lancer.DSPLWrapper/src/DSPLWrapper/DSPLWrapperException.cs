using System;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// Exception Handling class DSPLWrapperException
    /// </summary>
    public class DSPLWrapperException : ApplicationException
	{
        /// <summary>
        /// File in which the exception was thrown
        /// </summary>
        public String FileName;

        /// <summary>
        /// Line number in the file where the exception was thrown
        /// </summary>
        public int LineNumber;

        /// <summary>
        /// Internal DSPL error code
        /// </summary>
        public int ErrorCode;

        /// <summary>
        /// Method creates new exceptions when a C++ exception occurs in the DSPLWrapper
        /// OutOfMemory exceptions are passed on unchanged
        /// </summary>
        /// <param name="e">The original C# exception</param>
        /// <returns>The original OutOfMemory exception or a DSPLWrapperException</returns>
        public static Exception NewException(Exception e)
        {
            // Turns any exception from the native layer into a DSPLWrapperException, except for
            // out-of-memory.
            Exception exc ;
            if (e is System.OutOfMemoryException)
            {
                // Out-of-memory is returned unchanged, so callers can still catch it by its own
                // type.
                exc = e;
            }
            else
            {
                // The message text carries over, and the constructor passes e on as the
                // inner exception, so the original stack trace is kept.
                exc = new DSPLWrapperException( e, CreateMessage(e));
            }
            return exc;
        }

        /// <summary>
        /// Builds the message for a DSPL exception
        /// </summary>
        /// <param name="e"></param>
        /// <returns>The release message of the exception</returns>
        private static string CreateMessage(DSPL.DSPLException e)
        {
            // This overload is chosen only when the static type is DSPLException. NewException
            // passes an Exception, so it always uses the general overload.
            string message = CreateReleaseMessage(e);
            return message;
        }

        /// <summary>
        /// Builds the message for a general exception
        /// </summary>
        /// <param name="e"></param>
        /// <returns>The release message of the exception</returns>
        private static string CreateMessage(Exception e)
        {
            string message = CreateReleaseMessage(e);
            return message;
        }

        /// <summary>
        /// Builds the debug message using the exception message and the stack trace
        /// </summary>
        /// <param name="e"></param>
        /// <returns>An error message that describes the exception's cause</returns>
        private static string CreateDebugMessage(Exception e)
        {
            // Adds the stack trace to the message. This is not called from NewException.
            string message = e.Message + " StackTrace:" + e.StackTrace;
            return message;
        }
        /// <summary>
        /// Builds the release message using the exception message
        /// </summary>
        /// <param name="e">the c# exception</param>
        /// <returns>A minimal exception message</returns>
        private static string CreateReleaseMessage(Exception e)
        {
            string message = e.Message;
            return message;
        }

        /// <summary>
        /// Creates the exception with the given message
        /// </summary>
        /// <param name="e"></param>
        /// <param name="message"></param>
        private DSPLWrapperException(Exception e, String message) : base(message, e)
		{
        }
    }
}
