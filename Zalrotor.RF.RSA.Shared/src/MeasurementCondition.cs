/*
 * Numbers each measurement-side status condition from 1000 to 1039 with no gaps, a block apart
 * from SourceCondition's 2000 range, so a bare number tells which enum it came from.
 * MeasurementPINum reuses many of these names with its own values, and some members here, such as
 * DemodNoBurst, have no counterpart there.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Condition type for the Measurement state condtiions
    /// Purpose:  To uniquely identify each state condition of type MSMT
    /// </summary>
    [Serializable()]
    public enum MeasurementCondition
    {
        /// <summary>
        /// Most names shared with MeasurementPINum sit 1940 below it (TDBWActual 1000 vs 2940), but
        /// MaxSamplesReached (1021 vs 2974) and PulseImpulseResponseRequireChirp (1038 vs 2960) do
        /// not.
        /// </summary>
        TDBWActual = 1000,
        AvgTxNotValidForVoltsUnits = 1001,
        RBWIncreased = 1002,
        RBWDecreased = 1003,
        RBWUnachievable = 1004,
        PulseAmbiguousPulseShape = 1005,
        PulsePhaseMeasLocErr = 1006,
        PulseNoPulseFound = 1007,
        PulseNoFFT = 1008,
        DemodNoBurst = 1009,
        MeasuringNoise = 1010,
        AudioDemodDisabled = 1011,
        AudioDemodSweptMode = 1012,
        AudioDemodTriggerInUse = 1013,
        AudioDemodTunedOutOfRange = 1014,
        CalibrationError = 1015,
        OBWAcqBWTooSmallRBW = 1016,
        OBWAcqBWTooSmall = 1017,
        OBWxdBBWGreaterMeasBW = 1018,
        PulseAcqBWGTChirpBW = 1019,
        PulseFFTNotEnoughPulses = 1020,
        MaxSamplesReached = 1021,
        PulseReachedTimeLimit = 1022,
        PulseOutOfMemory = 1023,
        BWLimitedByAcqBW = 1024,
        FastFrameInUse = 1025,
        AnalysisLengthNotAuto = 1026,
        CarrierNotFound = 1027,
        CISPRProgressMessage = 1028,
        InsufficientCISPRPieces = 1029,
        AcqBWTooLargeForRBW_CISPRMode = 1030,
        CISPR_FastFrameInUseByOtherMeasurement = 1031,
        VBW_AnalysisLengthTooShort = 1032,
        VBW_AnalysisLengthTooLong = 1033,
        DisplayNotValidForSelectedModulationType = 1034,
        DemodSamplesPerSymbolTooMuch = 1035,
        DemodSamplesPerSymbolTooMuchForAllModType = 1036,
        TraceCorrectionsInUse = 1037,
        PulseImpulseResponseRequireChirp = 1038,
        /// <summary>
        /// The highest value is 1039; the enum is Serializable, so stored values rely on these
        /// numbers staying fixed.
        /// </summary>
        PulseImpulseResponseNoSidelobeFound = 1039
    }
}
