namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// This interface defines the methods used to extract data from the
    /// TimeData source.
    /// </summary>
    public interface ITimeDataRecord
    {
        /// <summary>
        /// this allows access to the data.
        /// </summary>
        /// <param name="index">Index to the record</param>
        double this[long index] { get; }

        /// <summary>
        /// Gets the record's sampling interval.
        /// </summary>
        double SamplingInterval { get; }

        /// <summary>
        /// Gets the TriggerPosition of this IQ truncated record
        /// </summary>
        double TriggerPosition { get; }

        /// <summary>
        /// Gets the record's IQ sample count.
        /// </summary>
        long Count { get; }
    }
}
