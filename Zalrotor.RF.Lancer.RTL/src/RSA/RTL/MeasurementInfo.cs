namespace Zalrotor.RF.RSA.RTL
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// A class for managing information about a measurement.
    /// </summary>
    public class MeasurementInfo
    {
        /// <summary>
        /// Reference to the measurement interface .
        /// </summary>
        public IMeasurementInternal Measurement;

        /// <summary>
        /// Unique identitification for the measurement.
        /// </summary>
        public string MeasurementId;

        /// <summary>
        /// Status conditions for the measurement.
        /// </summary>
        public IStatusConditions MeasStatusConditions;

        /// <summary>
        /// Indicates if this measurement has been activated.
        /// </summary>
        public bool MeasurementActivated;

        /// <summary>
        /// Indicates the measurement activation is complete or not.
        /// </summary>
        private int measActivationComplete;

        /// <summary>
        /// Constructor for MeasurementInfo.
        /// </summary>
        /// <param name="measurement">Reference to measurement object of this measurementInfo.</param>
        public MeasurementInfo(IMeasurementInternal measurement)
        {
            this.Measurement = measurement;
            // The measurement must be non-null, and so must its Type and Analysis chains.
            // Otherwise the constructor throws before any field beyond Measurement is set.
            this.MeasurementId = measurement.Type.MeasurementIdentifier;
            this.MeasurementActivated = false;
            this.MeasurementActivationComplete = false;
            // Status conditions are looked up once, by the identifier just read, and cached for
            // the life of this object.
            this.MeasStatusConditions = measurement.Analysis.SystemParameters.StatusManager
                .GetInterfaceForMeasurementConditions(this.MeasurementId);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the measurement activation is complete.
        /// </summary>
        public bool MeasurementActivationComplete
        {
            get
            {
                // Any stored value other than 1 reads as false.
                if (Volatile.Read(ref this.measActivationComplete) != 1)
                {
                    return false;
                }
                return true;
            }

            set
            {
                // The flag is stored as an int because Interlocked.Exchange has no bool overload.
                // The mapping is true to 1 and false to 0.
                Interlocked.Exchange(ref this.measActivationComplete, value ? 1 : 0);
            }
        }
    }


#pragma warning disable SA1402 // File may only contain a single class
    /// <summary>
    /// A class for managing measurements waiting to be deleted after they were replaced.
    /// </summary>
    internal class MeasurementToBeRemoved
#pragma warning restore SA1402 // File may only contain a single class
    {
        /// <summary>
        /// Constructor for measurement to be removed.
        /// </summary>
        /// <param name="measInfo">Reference to measurement object of this measurementInfo.</param>
        /// <param name="removeDelegate">Reference to a delegate which destroys the measurement.</param>
        /// <param name="defaulting">Indicator of whether this is from a defaulting context.</param>
        public MeasurementToBeRemoved(MeasurementInfo measInfo, AddRemoveMeasurement removeDelegate, bool defaulting)
        {
            // The info is held until RemoveDelegate is run on it. Defaulting records only the
            // context in which the removal was queued.
            this.MeasInfo = measInfo;
            this.RemoveDelegate = removeDelegate;
            this.Defaulting = defaulting;
        }

        /// <summary>
        /// Reference to measurement info object.
        /// </summary>
        public MeasurementInfo MeasInfo;

        /// <summary>
        /// Reference to the delegate which destroys the measurement.
        /// </summary>
        public AddRemoveMeasurement RemoveDelegate;

        /// <summary>
        /// Indicator of whether this is from a defaulting context.
        /// </summary>
        public bool Defaulting;
    }
}
