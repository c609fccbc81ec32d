namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the Spectrum Analyzer Measurement Results
    /// </summary>
    public interface ISpectrumAnalyzerResults
    {
        /// <summary>
        /// Gets measurement trace 1
        /// </summary>
        IWaveformResult Trace1 { get; }

        /// <summary>
        /// Gets measurement trace 2
        /// </summary>
        IWaveformResult Trace2 { get; }

        /// <summary>
        /// Gets measurement trace 3
        /// </summary>
        IWaveformResult Trace3 { get; }

        /// <summary>
        /// Gets measurement trace 4
        /// </summary>
        IWaveformResult Trace4 { get; }

        /// <summary>
        /// Gets the measurement trace 5
        /// </summary>
        IWaveformResult Trace5 { get; }

        /// <summary>
        /// Gets the noise marker correction applied to all traces.
        /// To obtain external e.g. Normalized Noise Density, applied to
        /// a single trace, use the Scalar result from MarkerNoiseDensity
        /// </summary>
        IScalarResult NoiseMarkerCorrection { get; }

        /// <summary>
        /// Gets the actual resolution bandwidth
        /// </summary>
        IScalarResult ActualResolutionBandwidth { get; }

        /// <summary>
        /// Gets or sets the segment start
        /// </summary>
        long SegmentStart { get; set; }

        /// <summary>
        /// Gets or sets the segment stop
        /// </summary>
        long SegmentStop { get; set; }
    }
}
