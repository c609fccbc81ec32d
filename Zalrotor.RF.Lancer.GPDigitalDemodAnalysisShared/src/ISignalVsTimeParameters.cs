using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Signal vs time parameters.
    /// </summary>
    public interface ISignalVsTimeParameters
        {
        /// <summary>
        /// Graph configuration
        /// </summary>
        IGraphParameters Graph { get;}
        /// <summary>
        /// Gets the bottom of the graph.
        /// </summary>
        INumericParameter BottomOfGraph { get;}

        /// <summary>
        /// Gets the top of the graph.
        /// </summary>
        INumericParameter TopOfGraph { get;}

        /// <summary>
        /// The vertical scale.
        /// </summary>
        INumericParameter VerticalScale { get; }

        /// <summary>
        /// The vertical offset.
        /// </summary>
        INumericParameter VerticalOffset { get; }

        /// <summary>
        /// The vertical autoscale.
        /// </summary>
        IBooleanParameter VerticalAutoScale { get; }

        /// <summary>
        /// Which axis window the parameters apply to
        /// </summary>
        IAxisWindow VerticalAxisWindow { get; }

        /// <summary>
        /// Signal vs time specific traces
        /// </summary>
        ISignalVsTimeTraceParameters TraceParams { get;}

        /// <summary>
        /// Generic traces for comparison
        /// </summary>
        ITraceParametersCollection GenericTraces { get; }
        }
    }
