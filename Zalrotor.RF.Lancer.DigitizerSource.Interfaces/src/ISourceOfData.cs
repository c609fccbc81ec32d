namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Interface for a source of data to be analyzed.
    /// </summary>
    public interface ISourceOfData
    {
        /// <summary>
        /// Gets a localized description of the source.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets a unique string identifier of the source.
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Gets a value indicating whether the source corresponds to hardware.
        /// </summary>
        bool IsHardwareSource { get; }
    }
}
