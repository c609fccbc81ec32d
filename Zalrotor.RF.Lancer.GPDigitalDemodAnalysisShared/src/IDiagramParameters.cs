using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Parameters for the diagrams
    /// </summary>
    public interface IDiagramParameters
        {
        /// <summary>
        /// Graph configuration
        /// </summary>
        IGraphParameters Graph { get; }

        /// <summary>
        /// Gets the bottom of the graph.
        /// </summary>
        INumericParameter BottomOfGraph { get; }

        /// <summary>
        /// Gets the top of the graph.
        /// </summary>
        INumericParameter TopOfGraph { get; }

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
        /// Parameters for a specific data trace
        /// </summary>
        IDiagramTraceParameters TraceParams { get; }

        /// <summary>
        /// Generic traces.
        /// </summary>
        ITraceParametersCollection GenericTraces { get; }
        }
    }
