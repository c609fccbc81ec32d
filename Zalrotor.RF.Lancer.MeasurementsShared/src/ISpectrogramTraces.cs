namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to spectrogram traces
    /// </summary>
    public interface ISpectrogramTraces
    {
        /// <summary>
        /// Gets the spectrogram trace associated with this measurement
        /// </summary>
        ISpectrogramTraceParameters Trace { get; }
    }
}
