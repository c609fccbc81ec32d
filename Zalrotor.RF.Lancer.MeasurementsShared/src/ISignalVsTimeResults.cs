namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the results for the MagVsTime measurement
    /// </summary>
    public interface ISignalVsTimeResults
    {
        /// <summary>
        /// Gets the maximum value
        /// </summary>
        IScalarResult Max { get; }

        /// <summary>
        /// Gets the maximum location
        /// </summary>
        IScalarResult MaxLocation { get; }

        /// <summary>
        /// Gets the minimum value
        /// </summary>
        IScalarResult Min { get; }

        /// <summary>
        /// Gets the minimum location
        /// </summary>
        IScalarResult MinLocation { get; }

        /// <summary>
        /// Gets the  result trace
        /// </summary>
        IWaveformResult ResultTrace { get; }

        /// <summary>
        /// Gets the trigger position
        /// </summary>
        IScalarResult TriggerPosition { get; }
    }
}
