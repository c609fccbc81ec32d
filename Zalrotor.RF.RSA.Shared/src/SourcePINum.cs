
/*
 * Gives the numeric PI for source status conditions and fills every value from 2980 to 3027. Slots
 * between named PIs hold UnusedN members whose suffix is the value minus 2980, such as Unused17 at
 * 2997. Names match SourceCondition members, but not every SourceCondition has an entry here.
 */
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Returned from the PI info in 3gp pdf.
    /// Purpose:  To identify the specific numeric PI of this Status Condition
    /// </summary>
    [System.Serializable()]
    public enum SourcePINum
    {
        /// <summary>
        /// Below 3004 no single offset from SourceCondition holds: StopFrequencyLimitExceeded is
        /// 2048 + 932, Uncalibrated is 2008 + 980 and RFAcqBWTooNarrow_FMT is 2058 + 931.
        /// </summary>
        StopFrequencyLimitExceeded = 2980,
        InsufficientDigitizerSamples = 2981,
        DecimationRateTooHigh = 2982,
        StartFrequencyLimitExceeded = 2983,
        MultiAcqNotSupported = 2984,
        TriggerPositionNotSupported = 2985,
        OutOfMemoryDownconverter = 2986,
        DownconversionFailure = 2987,
        Uncalibrated = 2988,
        RFAcqBWTooNarrow_FMT = 2989,
        RFAcqBWTooLarge_FMT = 2990,
        HWFailure = 2991,
        AcquisitionBandwidthTooSmall_FMT = 2992,
        DiagnosticsHWFailure = 2993,
        DPxDisabledInNonDBm_FMT = 2994,
        SettingsInhibit_FMT = 2995,
        PreampFreqRangeExceeded = 2996,
        Unused17 = 2997,
        Unused18 = 2998,
        Unused19 = 2999,
        Unused20 = 3000,
        Unused21 = 3001,
        Unused22 = 3002,
        Unused23 = 3003,
        /// <summary>
        /// From here up, each named PI is its SourceCondition value plus 980: RFAcqBWTooNarrow 2024
        /// becomes 3004 and SettingsInhibit 2047 becomes 3027.
        /// </summary>
        RFAcqBWTooNarrow = 3004,
        RFAcqBWTooLarge = 3005,
        Unused26 = 3006,
        Unused27 = 3007,
        ExternalRefNotValid = 3008,
        UnableLockExternalRef = 3009,
        Unused30 = 3010,
        Unused31 = 3011,
        SourceFactoryError = 3012,
        AlignmentFailureError = 3013,
        SourceOperationalError = 3014,
        SourceHWDriverError = 3015,
        OverTemperatureShutdownError = 3016,
        HWEventManagerError = 3017,
        DPxDisabledInNonDBm = 3018,
        Unused39 = 3019,
        Unused40 = 3020,
        Unused41 = 3021,
        ExtCorrTableChannelAmp = 3022,
        Unused43 = 3023,
        ExtCorrTableOverallAmpExceeded = 3024,
        FastFrameMultiAcqInhibit = 3025,
        AttenuatorLimitExceeded = 3026,
        SettingsInhibit = 3027
    }
}
