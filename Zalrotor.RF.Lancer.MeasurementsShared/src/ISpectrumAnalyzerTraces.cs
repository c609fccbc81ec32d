namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to instruments' Spectrum Analyzer traces
    /// </summary>
    public interface ISpectrumAnalyzerTraces
    {
        /// <summary>
        /// Gets the first spectrum analyzer measurement trace
        /// </summary>
        ISpectrumAnalyzerTraceParameters Trace1 { get; }

        /// <summary>
        /// Gets the second spectrum analyzer measurement trace
        /// </summary>
        ISpectrumAnalyzerTraceParameters Trace2 { get; }

        /// <summary>
        /// Gets the third spectrum analyzer measurement trace
        /// </summary>
        ISpectrumAnalyzerTraceParameters Trace3 { get; }

        /// <summary>
        /// Gets the spectrum analyzer measurement math trace
        /// </summary>
        IMathTraceParameters Trace4 { get; }

        /// <summary>
        /// Gets the multi-unit save trace
        /// </summary>
        ISavableTraceParameters Trace5 { get; }

        /// <summary>
        /// Gets the number of spectrum trace points parameter
        /// </summary>
        IEnumParameter<SpectrumTracePoints> NumberTracePoints { get; }
    }
}
