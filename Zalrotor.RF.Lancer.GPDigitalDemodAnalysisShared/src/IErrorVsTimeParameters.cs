using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Configuration parameters for the Error vs Time measurement.
    /// </summary>
    public interface IErrorVsTimeParameters
        {
        /// <summary>
        /// Graph configuration
        /// </summary>
        IGraphParameters Graph { get;}

        /// <summary>
        /// The vertical offset.
        /// </summary>
        INumericParameter VerticalOffset { get; }

        /// <summary>
        /// Gets the top of the graph.
        /// </summary>
        INumericParameter TopOfGraph { get; }

        /// <summary>
        /// The vertical scale.
        /// </summary>
        INumericParameter VerticalScale { get; }

        /// <summary>
        /// The vertical autoscale.
        /// </summary>
        IBooleanParameter VerticalAutoScale { get; }

        /// <summary>
        /// Which axis window the parameters apply to
        /// </summary>
        IAxisWindow VerticalAxisWindow { get; }

        /// <summary>
        /// Error vs time specific traces
        /// </summary>
        IErrorVsTimeTraces Traces { get; }

        /// <summary>
        /// Generic traces for comparison
        /// </summary>
        ITraceParametersCollection GenericTraces { get; }
        }
    }
