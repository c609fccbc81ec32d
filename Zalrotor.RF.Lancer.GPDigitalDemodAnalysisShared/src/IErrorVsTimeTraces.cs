namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Collection of traces for error vs time.
    /// </summary>
    public interface IErrorVsTimeTraces
        {
        /// <summary>
        /// The Error vs Time trace.
        /// </summary>
        IErrorVsTimeTraceParameters Trace { get; }
        }
    }
