/*
 * Declares serializable data types for pulse measurement results. One struct holds a field for
 * each scalar pulse quantity, and the enumerations name vector kinds, statistics kinds, signal
 * types, statistics plot and histogram axis choices, and value validity. No methods are declared.
 * Every enum uses implicit numbering from zero, so member order fixes each integer value.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    #region Structures
    /// <summary>
    /// Each quantity is a separate PulseScalarValue field, so the V, W and DB variants of ripple
    /// and overshoot are stored independently and not derived from one another here.
    /// </summary>
    [Serializable]
    public struct PulseScalars
    {
        // scalar single value quantities
        public PulseScalarValue OnAmplitude;
        public PulseScalarValue PeakAmplitude;
        public PulseScalarValue AverageTXAmplitude;
        public PulseScalarValue DutyCycle;
        public PulseScalarValue DutyCyclePct;
        public PulseScalarValue PulseWidthTime;
        public PulseScalarValue RepetitionRate;
        public PulseScalarValue RepetitionInt;
        public PulseScalarValue RiseTime;
        public PulseScalarValue FallTime;
        public PulseScalarValue TopRippleV;
        public PulseScalarValue TopRippleW;
        public PulseScalarValue TopRippleDB;
        public PulseScalarValue Droop;
        public PulseScalarValue DroopDB;
        public PulseScalarValue OvershootV;
        public PulseScalarValue OvershootW;
        public PulseScalarValue OvershootDB;
        public PulseScalarValue PulseToPulseCarrierPhase;
        public PulseScalarValue PulseToPulseCarrierFreq;
        public PulseScalarValue RMSFreqErr;
        public PulseScalarValue PkFreqErr;
        public PulseScalarValue RMSPhaseErr;
        public PulseScalarValue PkPhaseErr;
        public PulseScalarValue FreqDeviation;
        public PulseScalarValue PhaseDeviation;
        public PulseScalarValue Time;
        public PulseScalarValue SidelobeLevel;
        public PulseScalarValue SidelobeOffsetTime;
    }
    #endregion
    #region Enumerations

    [Serializable()]
    public enum PulseVectors : int//this defines what can be retrieved and their element index, please append at the end.
    {
        /// <summary>
        /// FreqDeviation is 0 and ImpulseResponse is 4, so inserting a member anywhere but the end
        /// shifts the index of every later member.
        /// </summary>
        FreqDeviation,
        PhaseDeviation,
        FreqError,
        PhaseError,
        ImpulseResponse
    }

    [Serializable()]
    public enum StatisticsType : int
    {
        /// <summary>
        /// None is 0, so a default-initialized StatisticsType means no statistic.
        /// </summary>
        None,
        Avg,//Mean
        Min,
        Max
    }

    [Serializable()]
    public enum PulseSignalType : int
    {
        [ValueDescriptionAttribute("CW (constant phase)")]
        CWConstantPhase,
        [ValueDescriptionAttribute("CW (changing phase)")]
        CWChangingPhase,
        [ValueDescriptionAttribute("Linear Chirp")]
        LinearChirp,
        /// <summary>
        /// Other has no description attribute, unlike the members above.
        /// </summary>
        Other
    }

    [Serializable()]
    public enum PulseStatisticsPlotType : int
    {
        Trend,
        FFT,
        [ValueDescriptionAttribute("Time Trend")]
        TimeTrend,
        Histogram
    }

    [Serializable()]
    public enum PulseStatisticsHistogramVerticalType : int
    {
        /// <summary>
        /// Count is 0, so it is the default vertical type.
        /// </summary>
        Count,
        [ValueDescriptionAttribute("%")]
        Percent
    }

    /// <summary>
    /// Value validity status
    /// </summary>
    [Serializable()]
    public enum PulseValueStatus : int
    {
        /// <summary>
        /// Incomplete is 0, so a default PulseValueStatus reads as Incomplete rather than Valid or
        /// Invalid.
        /// </summary>
        Incomplete,
        Valid,
        Invalid
    }

    #endregion
}
