using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Pulse Trace Measurement Interface
    /// </summary>
    public interface IPulseTraceMeasurement : IMeasurement, IDisposable
    {
        /// <summary>
        /// Gets a reference to the Pulse Trace measurement parameters
        /// </summary>
        new IPulseTraceParameters Parameters { get; }

        /// <summary>
        /// Gets a reference to the Pulse Trace measurement results
        /// </summary>
        new IPulseTraceResults Results { get; }
    }

    /// <summary>
    /// Pulse Trace Results Interface
    /// </summary>
    public interface IPulseTraceResults
    {
        /// <summary>
        /// Gets a reference to the Pulse Train results
        /// </summary>
        IPulseTrainResults TrainResults { get; }

        /// <summary>
        /// Gets reference to Individual Pulse Results
        /// </summary>
        ISinglePulseResultCollection SinglePulseResultsArray { get; }

        /// <summary>
        /// Gets the total number of pulses available
        /// </summary>
        INumericParameter TotalNumOfPulses { get; }

        /// <summary>
        /// Gets whether the results were reprocessed
        /// </summary>
        IBooleanParameter ResultsReprocessed { get; }

        /// <summary>
        /// Gets the Pulse Trace result of the specified result type
        /// </summary>
        IWaveformResult Trace { get; }

        /// <summary>
        /// Gets the Pulse Trace result type
        /// </summary>
        IEnumParameter<PulseResultType> TraceResultType { get; }

        /// <summary>
        /// Gets the current pulse number shown for the Pulse Trace
        /// </summary>
        INumericParameter ZeroBasedTracePulseNumber { get; }

        /// <summary>
        /// Gets the trigger position within the Pulse Trace
        /// </summary>
        IScalarResult TriggerPosition { get; }

        /// <summary>
        /// Gets whether the trace contains only a pulse gap(s).
        /// </summary>
        IBooleanParameter SelectedPulseGap { get; }
    }

    /// <summary>
    /// Provides functionality to model multiple traces within Pulse Trace
    /// </summary>
    public interface IPulseTraceTraces
    {
        /// <summary>
        /// Gets a reference to a Trace
        /// </summary>
        IPulseTraceTraceParameters Trace { get; }
    }
}
