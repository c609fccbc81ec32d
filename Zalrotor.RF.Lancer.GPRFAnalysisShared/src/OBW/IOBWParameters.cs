/*
 * Holds the OBW measurement settings: percent power and x dB level for the two bandwidth results,
 * span with resolution and video bandwidth, averaging, display scale, graph and traces, power
 * units, measurement frequency with its step size, a reset flag and an average text.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    public interface IOBWParameters : IDefaultable
    {
        INumericParameter PercentPower { get; }
        INumericParameter xDBLevel { get; }
        /// <summary>
        /// Selects one of the two bandwidth results, OBW or x dB; IOBWResults still exposes both.
        /// </summary>
        IEnumParameter<WhichBandwidthResult> SelectedBWResult { get; }
        
        // Span in Hz.
        INumericParameter MeasurementBandwidth { get; }
        INumericParameter Span { get; }
        
        INumericParameter RBW { get; }
        IBooleanParameter VideoBandwidthEnable { get; }
        INumericParameter VideoBandwidth { get; }
        IBooleanParameter MaxHoldSpectralData { get; }  // Display (vs. realtime) Spectral Data

        IBooleanParameter AverageResults { get; }
        INumericParameter AverageCount { get; }

        IOBWScaleParameters Scale { get; }
        IGraphParameters Graph { get; }
        ITraceParametersCollection Traces { get; }
        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }

        INumericParameter MeasurementFrequency { get; }
        INumericParameter MeasurementFrequencyStepsize { get; }

        IBooleanParameter Reset { get; }
        IStringParameter AverageText { get; }
    }
}
