using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A status condition that a data source or measurement plugin child, warning, or error
    /// </summary>
    [Serializable]
    public partial class StatusCondition : IStatusCondition
    {
        /// <summary>
        /// The basic elements that define the status condition
        /// </summary>
        private StatusConditionInformation m_info;

        /// <summary>
        /// The instance-specific information for the status condition; 
        /// will be null if no information passed in when the
        /// condition was created.
        /// </summary>
        private string m_message;

        /// <summary>
        /// Data source plugin or measurement plugin instance that generated the status condition;
        /// will be <see cref="SourceOfStatusCondition.SourcePlugin"/>
        /// or <see cref="SourceOfStatusCondition.Measurement"/> (respectively)
        /// </summary>
        private SourceOfStatusCondition m_source;

        /// <summary>
        /// If the condition came from a specific measurement, this is the measurement guid
        /// </summary>
        private string m_measurementId;

        /// <summary>
        /// If the condition came from the data source, it is the data source GUID
        /// </summary>
        private Identifier m_sourceId;

        /// <summary>
        /// The number of Analyze calls that this condition should be published after
        /// Set to zero for events that occur outside of Analyze
        /// This parameter will be decremented by the measurement manager 
        /// every time Analyze is completed before being added to the first point of the trace.
        /// </summary>
        public int MultiAcqCount;

        /// <summary>
        /// Used internally by measurement manager on the old condition.  It is the value
        /// passed into IMeasurement:AddStatusConditions that tells the measurement
        /// that this one should be removed.
        /// </summary>
        public bool m_toBeRemoved;

        /// <summary>
        /// The condition has been changed and needs to be pushed to the matching condition
        /// on the other side when the current call is done
        /// </summary>
        private bool m_changed;

        /// <summary>
        /// The error structure with the description, recommended action, and related keywords; 
        /// will be null if condition isn't part of the Performance Info database
        /// </summary>
        private PIErrorInformation m_piInfo;

        /// <summary>
        /// The master list of all Performance Info errors, will be null unless
        /// the master set exists and is passed to the static function on start up
        /// </summary>
        private static IPIErrorCollection s_piErrors;

        public StatusCondition()
        {
        }

        /// <summary>
        /// Copy conditional constructor
        /// </summary>
        /// <param name="c">StatusCondition object to copy from</param>
        public StatusCondition(StatusCondition c)
        {
            // The info object is copied from the source condition, so the Group setter and the PI
            // lookup do not change the original's info.
            m_info = new StatusConditionInformation(c.m_info);
            m_source = c.m_source;
            m_measurementId = c.m_measurementId;
            m_sourceId = c.m_sourceId;
            m_message = c.m_message;
            Group = c.Group;
            // The PI information is looked up again rather than shared, but MultiAcqCount,
            // m_toBeRemoved and Changed are not carried over.
            SetupPIErrorInfo(m_info);
        }

        /// <summary>
        /// The unique condition identifier
        /// </summary>
        public int ConditionIdentifier
        {
            // This throws NullReferenceException until one of the Set...Condition methods or the
            // copy constructor has set m_info.
            get { return m_info.Identifier; }
        }

        /// <summary>
        /// The basic condition information
        /// </summary>
        public StatusConditionInformation ConditionInformation
        {
            get { return m_info; }
        }

        /// <summary>
        /// The information from the condition information constructor, useful to customize
        /// the basic generic message
        /// </summary>
        public string AdditionalMessage
        {
            get
            {
                return m_message;
            }
            set
            {
                m_message = value;
                if (null != m_piInfo)
                {
                    // The PI secondary description is kept in step with the instance message, so
                    // both views show the same detail.
                    m_piInfo.SecondaryDescription = value;
                }
            }
        }

        /// <summary>
        /// When a condition is status condition is updated after the first time
        /// the new on should be marked with this flag so it gets passed to the other
        /// side.
        /// </summary>
        public bool Changed
        {
            get { return m_changed; }
            set { m_changed = value; }
        }

        /// <summary>
        /// Set the parameters when the source of the status
        /// condition is a data source or code related to a plugin above the measurements
        /// </summary>
        /// <param name="info">The basic information</param>
        /// <param name="dataSourceId">GUID for the plugin</param>
        /// <param name="additionalMessage">Optional instance message info</param>
        public void SetSourceCondition(StatusConditionInformation info, Identifier dataSourceId, string additionalMessage)
        {
            // A copy is stored so that the PI lookup can overwrite Priority and Group without
            // changing the caller's shared definition.
            m_info = new StatusConditionInformation(info);
            // A null or empty message leaves any earlier message in place, so calling this again
            // on the same object does not clear it.
            if (null != additionalMessage && additionalMessage != String.Empty)
            {
                m_message = String.Copy(additionalMessage);
            }
            m_source = SourceOfStatusCondition.SourcePlugin;
            m_sourceId = dataSourceId;
            // The measurement id is set to empty rather than null, so matching by measurement id
            // never succeeds for a plugin-sourced condition.
            m_measurementId = String.Empty;
            SetupPIErrorInfo(m_info);
        }

        /// <summary>
        /// Set the parameters when the source of the status
        /// condition is a measurement plugin
        /// </summary>
        /// <param name="info">The basic information</param>
        /// <param name="measurementId">GUID for the measurement</param>
        /// <param name="additionalMessage">Optional instance message info</param>
        public void SetMeasurementCondition(StatusConditionInformation info, string measurementId, string additionalMessage)
        {
            m_info = new StatusConditionInformation(info);
            if (null != additionalMessage && additionalMessage != String.Empty)
            {
                m_message = String.Copy(additionalMessage);
            }
            m_source = SourceOfStatusCondition.Measurement;
            m_sourceId = Identifier.Empty;
            m_measurementId = measurementId;
            SetupPIErrorInfo(m_info);

        }

        /// <summary>
        /// Set the parameters for a data condition.  This is like the measurement condition,
        /// but is for a condition that is persistent for any measurement, and is used by
        /// every measurement that uses the same data source.
        /// </summary>
        /// <param name="info">The basic information</param>
        /// <param name="measurementId">GUID for the measurement</param>
        /// <param name="additionalMessage">Optional instance message info</param>
        public void SetDataCondition(StatusConditionInformation info, string measurementId, string additionalMessage)
        {
            m_info = new StatusConditionInformation(info);
            if (null != additionalMessage && additionalMessage != String.Empty)
            {
                m_message = String.Copy(additionalMessage);
            }
            m_source = SourceOfStatusCondition.AcquisitionData;
            m_sourceId = Identifier.Empty;
            m_measurementId = measurementId;
            SetupPIErrorInfo(m_info);
        }

        /// Testing whether two status conditions are the same or "equal."  First checking there is
        /// valid object in the parameters, then calling the condition version of this function
        /// to compare the other items.
        /// 
        /// <param name="s1">One of the condition to compare.  It is acceptable to pass null</param>
        /// <param name="s2">The other condition to compare.  It is acceptable to pass null</param>
        /// <returns>If the two conditions are the same, true is returned.  If not, false is returned</returns>
        public static bool Match(StatusCondition s1, StatusCondition s2)
        {
            if (null == s1 || null == s2)
                return false;

            // Two null conditions do not match each other either.
            return Match(s1.SourceOfCondition, s1.SourceIdentifier, s1.MeasurementIdentifier, s1.ConditionIdentifier, s2);
        }

        /// <summary>
        /// Compares the parameters of a status condition with another and returns true
        /// if they match and false if they don't.
        /// </summary>
        /// <param name="conditionSource">The err source</param>
        /// <param name="dataSourceId">The data source's Id</param>
        /// <param name="measurementId">The measurement Id, if from measurement source</param>
        /// <param name="conditionId">The ID of the status condition</param>
        /// <param name="condition">The other condition to compare</param>
        /// <returns></returns>
        public static bool Match(SourceOfStatusCondition conditionSource, Identifier dataSourceId, string measurementId, int conditionId, StatusCondition condition)
        {
            bool match = false;
            if (condition != null && condition.SourceOfCondition == conditionSource)
            {
                // A negative conditionId matches every condition identifier, which allows matching
                // on the source alone.
                if (conditionId < 0 || condition.ConditionIdentifier == conditionId)
                {
                    switch (condition.SourceOfCondition)
                    {
                        // data source or data source free measurement
                        case SourceOfStatusCondition.SourcePlugin:
                            // For plugin conditions the measurement id is ignored, and only the
                            // data source identifier matters.
                            match = condition.SourceIdentifier == dataSourceId;
                            break;
                        // condition from measurement should match the measurementId, regardless of source
                        case SourceOfStatusCondition.Measurement:
                        case SourceOfStatusCondition.AcquisitionData:
                            match = condition.MeasurementIdentifier == measurementId;
                            break;
                        default:
                            // Any other source never matches, even for the same condition.
                            break;
                    }
                }
            }
            return match;
        }

        /// <summary>
        /// Check if a status condition is actually a Performance Info Error
        /// </summary>
        /// <param name="errorNumber">The Performance Info error number</param>
        /// <returns>true if the error is related to Performance Info</returns>
        public static bool IsPIError(int errorNumber)
        {
            bool isPIerror = false;
            if(s_piErrors != null)
            {
                if(s_piErrors.GetError(errorNumber) != null)
                {
                    isPIerror = true;
                }
            }
            return isPIerror;
        }


        /// <summary>
        /// The message about the condition, initially set by the definition in the DLL,
        /// but can be changed at runtime when very specific information about the instance
        /// should be conveyed.
        /// </summary>
        public string Message
        {
            get
            {
                string msg;
                if (null == m_piInfo)
                {
                    // A PI description, when present, replaces the definition's message. The
                    // instance message is then added after it with a single space.
                    msg = m_info.Message;
                }
                else
                {
                    msg = m_piInfo.Description;
                }
                if (null != AdditionalMessage)
                {
                    if (null != msg)
                    {
                        return msg + " " + AdditionalMessage;
                    }
                    else
                    {
                        return AdditionalMessage;
                    }
                }
                return msg;
            }
        }

        /// <summary>
        /// The priority of the condition
        /// </summary>
        public int Priority
        {
            get
            {
                return m_info.Priority;
            }
        }

        /// <summary>
        /// The thing/iobject that the condition is from
        /// </summary>
        public SourceOfStatusCondition SourceOfCondition
        {
            get { return m_source; }
        }

        /// <summary>
        /// If the message is from a measurement, this is the GUID of the specific
        /// measurement's instance.
        /// </summary>
        public string MeasurementIdentifier
        {
            get
            {
                return m_measurementId;
            }
            set { m_measurementId = value; }
        }

        /// <summary>
        /// If the condition is from the data source, this is the GUID of the VI type for the data
        /// source
        /// </summary>
        public Identifier SourceIdentifier
        {
            get
            {
                return m_sourceId;
            }
        }

        /// <summary>
        /// If this error number was defined by the Performance Info system, it will be available here
        /// </summary>
        public PIErrorInformation ErrorInformation
        {
            get
            {
                return m_piInfo;
            }
        }

        /// <summary>
        /// The precedence group for the status condition
        /// </summary>
        public int Group
        {
            get
            {
                return m_info.Group;
            }
            set
            {
                m_info.Group = value;
            }
        }

        /// <summary>
        /// Check if there is a match in the database and if so details about the message, recommended action, and
        /// related keywords can be obtained.
        /// </summary>
        /// <param name="info">the basic information</param>
        private void SetupPIErrorInfo(StatusConditionInformation info)
        {
            // PI error number 0 means "not a PI error", and nothing is looked up until
            // SetPIErrorCollection has been called.
            if (info.PIErrorNumber != 0 && null != s_piErrors)
            {
                PIErrorAttribute error = s_piErrors.GetError(info.PIErrorNumber);
                if (null != error)
                {
                    m_piInfo = new PIErrorInformation(info.PIErrorNumber, error);
                    // A PI entry overrides the priority and group that were set in the info
                    // object.
                    m_piInfo.SecondaryDescription = AdditionalMessage;
                    //
                    // priority, is from the PI system
                    //
                    m_info.Priority = error.Priority;
                    //
                    // group used for specifying precedence
                    m_info.Group = error.Group;
                }
            }
        }

        /// <summary>
        /// At startup the Spectrum App needs to pass in the list of errors if the
        /// customer is using Performance Info
        /// </summary>
        /// <param name="errors">The set interface, is null if no PI Errors</param>
        public static void SetPIErrorCollection(IPIErrorCollection errors)
        {
            // Conditions built before this call keep a null PI info. The collection is static and
            // shared by every condition in the process.
            s_piErrors = errors;
        }
    }
}
