/*
 * Gathers every setting of an ACPR measurement as parameter objects: frequency and span,
 * horizontal and vertical display scaling, resolution and video bandwidth, reference level and
 * power units, the channel list and reference channel, averaging and filter choices, and the
 * spectrum trace. Every member is get-only, so callers read and change values through the returned
 * parameter objects rather than through setters here. Implementations also supply defaulting
 * through IDefaultable.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public interface IACPRParameters : IDefaultable
    {
        INumericParameter CenterFrequency { get; }
        INumericParameterEx Span { get; }

        INumericParameter StartFrequency { get; }
        INumericParameter StopFrequency { get; }
        INumericParameter StepSize { get; }
        INumericParameter FrequencyOffset { get; }

        INumericParameterEx FrequencyScale { get; }
        IBooleanParameter FrequencyAutoScale { get; }
        IBooleanParameter FrequencyResetScale { get; }
        IBooleanParameter FrequencyZoomed { get; }
        IAxisWindow HorizontalAxisWindow { get; }

        INumericParameter RBW { get; }
        IBooleanParameter VideoBandwidthEnable { get; }
        INumericParameter VideoBandwidth { get; }

        INumericParameter ReferenceLevel { get; }
        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }
        
        IBooleanParameter VerticalAutoScale { get; }
        IBooleanParameter VerticalResetScale { get; }
        INumericParameter TopOfGraph { get; }
        INumericParameter BottomOfGraph { get; }
        INumericParameter dBPerDiv { get; }
        INumericParameter VerticalScale { get; }
        IAxisWindow VerticalAxisWindow { get; }

        IACPRChannelParametersCollection ChannelParametersCollection { get; }
        /// <summary>
        /// The reference channel is a numeric setting; IsReferenceChannel below lets callers ask
        /// about a given channel object directly.
        /// </summary>
        INumericParameter ReferenceChannel { get; }
        bool IsReferenceChannel(IACPRChannelParameters channel);
        
        IEnumParameter<ACPRAverageMode> AverageMode { get; }
        INumericParameter Averages { get; }
        IEnumParameter<ACPROptimization> Optimization { get; }
        IBooleanParameter CorrectForNoiseFloor { get; }
        IEnumParameter<ACPRFilterType> ChannelFilter { get; }
        INumericParameter RRCRolloff { get; }
        INumericParameter ChipRate { get; }

        IACPRTraceParameters SpectrumTrace { get; }
        /// <summary>
        /// Trace length is chosen from the fixed ACPRTracePoints list rather than entered as a free
        /// number.
        /// </summary>
        IEnumParameter<ACPRTracePoints> NumberTracePoints { get; }
        IACPRGraphParameters Graph { get; }
        ITraceParametersCollection GenericTraces { get; }
    }
}
