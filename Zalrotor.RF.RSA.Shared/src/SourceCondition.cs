
/*
 * Numbers each source-side status condition from 2000 to 2066 with no gaps, a range apart from
 * MeasurementCondition's 1000 block. Many conditions have a DataFrom twin one number higher, such
 * as Unaligned 2006 and DataFromUnaligned 2007, or Warmup 2056 and DataFromWarmup 2057.
 * SourcePINum carries PI numbers for only part of these; Aligning and Warmup, for example, have
 * none there.
 */
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Condition type for the Source state conditions
    /// Purpose:  To uniquely identify each state condition of type SRC
    /// </summary>
    [System.Serializable()]
    public enum SourceCondition
    {
        DataFromRFADCOverrange = 2000,
        SIM_ADCOverrange = 2001,
        DataFromSimADCOverrange = 2002,
        PreampGT3GHz = 2003,
        DataFromPreampGT3GHz = 2004,
        Aligning = 2005,
        Unaligned = 2006,
        DataFromUnaligned = 2007,
        Uncalibrated = 2008,
        DataFromUncalibrated = 2009,
        ManualDither = 2010,
        HWFailure = 2011,
        DataFromHWFailure = 2012,
        DiagnosticsHWFailure = 2013,
        DataFromRFDigitalGainOverflow = 2014,
        LockingToExternalRef = 2015,
        LockedToExternalRef = 2016,
        NoRFDeckMode = 2017,
        ManualAttenuator = 2018,
        SavingData = 2019,
        RestoringData = 2020,
        SimulatedData = 2021,
        MultiAcqInhibit = 2022,
        FreqMaskTriggerInhibit = 2023,
        RFAcqBWTooNarrow = 2024,
        RFAcqBWTooLarge = 2025,
        ManualSamplingControl = 2026,
        SweptTrigWarningRF = 2027,
        ExternalRefNotValid = 2028,
        UnableLockExternalRef = 2029,
        /// <summary>
        /// These Status members are values of their own, so a check for DataFromRFADCOverrange
        /// (2000) does not catch 2030, nor one for 2014 catch 2031.
        /// </summary>
        DataFromRFADCOverrangeStatus = 2030,
        DataFromRFDigitalGainOverflowStatus = 2031,
        SourceFactoryError = 2032,
        AlignmentFailureError = 2033,
        SourceOperationalError = 2034,
        SourceHWDriverError = 2035,
        OverTemperatureShutdownError = 2036,
        HWEventManagerError = 2037,
        DPxDisabledInNonDBm = 2038,
        RefLevGTAtten = 2039,
        DataAcqWithRefLevGTAtten = 2040,
        DataAcqFromSimulator = 2041,
        ExtCorrTableChannelAmp = 2042,
        DataExtCorrTableChannelAmp = 2043,
        ExtCorrTableOverallAmpExceeded = 2044,
        FastFrameMultiAcqInhibit = 2045,
        AttenuatorLimitExceeded = 2046,
        SettingsInhibit = 2047,
        StopFrequencyLimitExceeded = 2048,
        InsufficientDigitizerSamples = 2049,
        DecimationRateTooHigh = 2050,
        StartFrequencyLimitExceeded = 2051,
        MultiAcqNotSupported = 2052,
        TriggerPositionNotSupported = 2053,
        OutOfMemoryDownconverter = 2054,
        DownconversionFailure = 2055,
        Warmup = 2056, // If you add to this list, you must update SourceState.ConvertNum2ConditionType
        DataFromWarmup = 2057,
        /// <summary>
        /// The _FMT members, 2058 to 2062, are separate from their plain names (RFAcqBWTooNarrow is
        /// 2024, its _FMT form 2058), so a test for one never matches the other.
        /// </summary>
        RFAcqBWTooNarrow_FMT = 2058,
        RFAcqBWTooLarge_FMT = 2059,
        AcquisitionBandwidthTooSmall_FMT = 2060,
        DPxDisabledInNonDBm_FMT = 2061,
        SettingsInhibit_FMT = 2062,
        /// <summary>
        /// MultiAcqInhibit_Trigger likewise differs from MultiAcqInhibit at 2022 and
        /// FastFrameMultiAcqInhibit at 2045.
        /// </summary>
        MultiAcqInhibit_Trigger = 2063,
        DPXTriggerInhibit_NoDPX = 2064,
        PreampFreqRangeExceeded = 2065,
        DataExceedsPreampRange = 2066
    }
}
