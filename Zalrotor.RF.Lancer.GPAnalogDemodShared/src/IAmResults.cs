namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    using Zalrotor.RF.RSA.Shared;
    /// <summary>
    /// AM results extend the shared readouts with four separate AM waveform traces.
    /// </summary>
    public interface IAmResults : IAnalogDemodVsTimeResults
    {
        /// <summary>
        /// Gets the trace1 AM trace.
        /// </summary>       
        IWaveformResult Trace1 { get; }

        /// <summary>
        /// Gets the trace2 AM trace.
        /// </summary> 
        IWaveformResult Trace2 { get; }

        /// <summary>
        /// Gets the trace3 AM trace.
        /// </summary>
        IWaveformResult Trace3 { get; }

        /// <summary>
        /// Gets the trace4 AM trace.
        /// </summary>
        IWaveformResult Trace4 { get; }
    }
}
