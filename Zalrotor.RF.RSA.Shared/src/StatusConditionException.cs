using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Raised when a measurement or data source cannot complete a process and the cause of the failure
    /// is not a generic system error or command error. Creating and raising this exception causes the
    /// Spectrum App to display detailed information about the cause of the failure in the status bar,
    /// according to the identifier and message choose for the status condition.
    /// </summary>
    [Serializable]
    public class StatusConditionException : Exception
    {
        /// <summary>
        /// The identifier for the status condition that caused the error
        /// </summary>
        private int id;

        /// <summary>
        /// Constructor, call this constructor with the identifier of the status condition
        /// that occurred
        /// </summary>
        /// <param name="conditionIdentifier">The identifier of the status condition</param>
        public StatusConditionException(int conditionIdentifier)
        {
            // The base Exception message is left at its default. Callers are expected to read
            // ConditionIdentifier to find the status condition to show.
            id = conditionIdentifier;
        }

        /// <summary>
        /// The identifier of the status condition
        /// </summary>
        public int ConditionIdentifier
        {
            get { return id; }
        }
    }
}
