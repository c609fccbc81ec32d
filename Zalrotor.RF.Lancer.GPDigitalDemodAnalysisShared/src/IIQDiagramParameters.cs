using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Configuration parameters for the IQ constellation diagram measurement.
    /// </summary>
    public interface IIQDiagramParameters : IDiagramParameters
        {
        /// <summary>
        /// Parameters for the I trace.
        /// </summary>
        IDiagramTraceParameters ITrace { get; }

        /// <summary>
        /// Parameters for the Q trace.
        /// </summary>
        IDiagramTraceParameters QTrace { get; }

        /// <summary>
        /// Parameters for the frequency deviation trace.
        /// </summary>
        IDiagramTraceParameters FreqDevTrace { get; }

        /// <summary>
        /// Scale unit deviation of the FSK instantaneous frequency trace
        /// </summary>
        INumericParameter FSKScaleUnitDeviation { get; }
        }
    }
