using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Specify the unique identifier and the priority of a status condition that a data source or
    /// measurement plugin can generate.
    /// </summary>
    [Serializable]
    public class StatusConditionInformation
    {
        /// <summary>
        /// The unique identifier for the status condition (the identifier's values are specific
        /// to the data source or measurement where they are defined). For example, to show that
        /// a data source or measurement plugin can't complete its primary function, choose an
        /// identifier that is greater than or equal to the value of the predefined constant
        /// <see cref="StatusCondition.CantComplete"/> but less than the value of
        /// <see cref="StatusCondition.CouldComplete"/> .
        /// </summary>
        public int Identifier;

        /// <summary>
        /// The priority of the status condition, evaluated relative to all other status conditions
        /// that a data source or measurement plugin can generate. The Spectrum App will show only
        /// status conditions with a priority greater than the current minimum priority (which is
        /// set by the user). <see cref="StatusCondition.PriorityLow"/> is lower priority than
        /// <see cref="StatusCondition.PriorityMedium"/>, and <see cref="StatusCondition.PriorityMedium"/>
        /// is lower priority than <see cref="StatusCondition.PriorityHigh"/> .
        /// </summary>
        public int Priority;

        /// <summary>
        /// The description of the status condition, which the Spectrum App will display.
        /// Keep the description short--no more than 50 characters. By default the Spectrum
        /// App displays only 3 lines' worth of ThreeLineViews in the users interface.
        /// </summary>
        public string Message;

        /// <summary>
        /// Set the Performance Info errors number for the status condition
        /// </summary>
        public int PIErrorNumber;

        /// <summary>
        /// Indicate whether the status condition is currently true
        /// </summary>
        public bool Flag;

        /// <summary>
        /// Status Conditions in this Group take precedence over
        /// previous Status Conditions. The lower the value the higher its precedence. 0 is the highest.
        /// The beginning index decreases anywhere a new Status Condition takes precedence at its priority level.
        /// Same priority will typically use a default value of 100.
        /// Does not need to be consecutive.
        /// </summary>
        public int Group;

        /// <summary>
        /// Set whether or not the status condition should be retained at the beginning of the next
        /// acquisition for multiple acquisition measurements or for a data source collecting measurement
        /// data.
        /// </summary>
        public bool RetainForMultiAcq;

        /// <summary>
        /// Constructs a StatusConditionInformation object from a Performance Info error
        /// </summary>
        /// <param name="piErrorNumber">The Performance Info error number</param>
        public StatusConditionInformation(int piErrorNumber)
        {
            // With this constructor the identifier equals the PI number, and the priority and
            // group come from the PI database when a matching entry is found.
            this.Identifier = piErrorNumber;
            // A priority of -1 stands until SetupPIErrorInfo finds the number in the PI
            // collection. Group is left at 0.
            this.Priority = -1;
            this.Message = null;
            this.PIErrorNumber = piErrorNumber;
            this.Flag = false;
            this.RetainForMultiAcq = true;
        }

        /// <summary>
        /// Constructs a StatusConditionInformation object. Values for <see cref="Flag"/>
        /// and <see cref="RetainForMultiAcq"/> are set to be applicable for most use cases.
        /// </summary>
        /// <param name="identifier">The condition identifier</param>
        /// <param name="priority">The condition priority</param>
        /// <param name="message">A useful error message</param>
        public StatusConditionInformation(int identifier, int priority, string message)
        {
            this.Identifier = identifier;
            this.Priority = priority;
            this.Message = message;
            this.Flag = false;
            // This constructor leaves PIErrorNumber at 0, so SetupPIErrorInfo never looks it up in
            // PI.
            this.RetainForMultiAcq = true;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="info">The object to copy from</param>
        public StatusConditionInformation(StatusConditionInformation info)
        {
            this.Identifier = info.Identifier;
            this.Priority = info.Priority;
            this.Message = info.Message;
            this.PIErrorNumber = info.PIErrorNumber;
            this.Flag = info.Flag;
            this.RetainForMultiAcq = info.RetainForMultiAcq;
            // This makes a full field copy, so changing Group or Priority on the copy leaves the
            // caller's info unchanged.
            this.Group = info.Group;
        }
    }
}
