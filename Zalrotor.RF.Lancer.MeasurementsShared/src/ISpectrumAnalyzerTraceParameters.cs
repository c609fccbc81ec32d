namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to spectrum analyzer spectrum trace parameters
    /// </summary>
    public interface ISpectrumAnalyzerTraceParameters : 
        IProcessedTraceParameters, 
        ISavableTraceParameters
    {
        /// <summary>
        /// Gets the Multi Trace Processing parameter for this trace
        /// </summary>
        IEnumParameter<TraceProcessing> MultiTraceProcessing { get; }

        /// <summary>
        /// Gets the detection parameters for this trace
        /// </summary>
        IEnumParameter<TraceDetection> Detection { get; }
    }
}
