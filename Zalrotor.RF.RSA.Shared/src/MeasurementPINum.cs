/*
 * Gives the numeric PI for measurement status conditions and fills every value from 2940 to 2974.
 * Names match MeasurementCondition where a PI exists, and the other slots hold UnusedN members
 * whose suffix is the value minus 2940, so Unused5 is 2945.
 */
using System;
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Returned from the PI info in 3gp pdf.
    /// Purpose:  To identify the specific numeric PI of this Status Condition
    /// </summary>
    [Serializable()]
    public enum MeasurementPINum
    {
        TDBWActual = 2940,
        Unused1 = 2941,
        RBWIncreased = 2942,
        RBWDecreased = 2943,
        RBWUnachievable = 2944,
        Unused5 = 2945,
        Unused6 = 2946,
        Unused7 = 2947,
        Unused8 = 2948,
        Unused9 = 2949,
        Unused10 = 2950,
        AudioDemodDisabled = 2951,
        AudioDemodSweptMode = 2952,
        AudioDemodTriggerInUse = 2953,
        AudioDemodTunedOutOfRange = 2954,
        CalibrationError = 2955,
        OBWAcqBWTooSmallRBW = 2956,
        OBWAcqBWTooSmall = 2957,
        OBWxdBBWGreaterMeasBW = 2958,
        PulseAcqBWGTChirpBW = 2959,
        PulseImpulseResponseRequireChirp = 2960,
        Unused21 = 2961,
        Unused22 = 2962,
        PulseOutOfMemory = 2963,
        BWLimitedByAcqBW = 2964,
        FastFrameInUse = 2965,
        AnalysisLengthNotAuto = 2966,
        CarrierNotFound = 2967,
        Unused28 = 2968,
        InsufficientCISPRPieces = 2969,
        AcqBWTooLargeForRBW_CISPRMode = 2970,
        CISPR_FastFrameInUseByOtherMeasurement = 2971,
        VBW_AnalysisLengthTooShort = 2972,
        VBW_AnalysisLengthTooLong = 2973,
        /// <summary>
        /// MaxSamplesReached takes the last slot, 2974, out of step with where its
        /// MeasurementCondition neighbours land.
        /// </summary>
        MaxSamplesReached = 2974
    }
}
