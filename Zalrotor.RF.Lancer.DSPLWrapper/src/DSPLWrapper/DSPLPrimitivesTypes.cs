using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// Error code returned by DSPL
    /// </summary>
    public enum DSPLErrorCode
    {
        /// <summary>
        /// Indicates success
        /// </summary>
        DSPLSuccess = 0,

        /// <summary>
        /// Indicates successful termination due to a request to abort.
        /// </summary>
        DSPLAbort = 1,

        /// <summary>
        /// Indicates early termination for a binary search.
        /// </summary>
        DSPLEarlyTermination = 2,

        /// <summary>
        /// The input length of the data is too short.
        /// </summary>
        ErrorInputDataTooShort = 8007,

        /// <summary>
        /// The input length of the data is too long.
        /// </summary>
        ErrorInputDataTooLong = 8008,

        /// <summary>
        /// The difference between Ping and Pong paths in Wide BW Normalization is large.
        /// </summary>
        ErrorNormWBPingPongLargeMismatch = 8015,

        /// <summary>
        /// Source Calibration failed
        /// </summary>
        ErrorCalSrc = 8018,

        /// <summary>
        /// RF Calibration failed
        /// </summary>
        ErrorCalRFAmp = 8019,

        /// <summary>
        /// High Band calibration failed due to IF Gain too low
        /// </summary>
        ErrorCalHighBandIF = 8020,

        /// <summary>
        /// Wide Band Normalization failed due to IF Gain too low
        /// </summary>
        ErrorNormWBIF = 8021,

        /// <summary>
        /// Narrow Band Normalization failed due to IF Gain too low
        /// </summary>
        ErrorNormNBIF = 8022,

        /// <summary>
        /// High Band Normalization failed due to out-of-limit amplitude correction
        /// </summary>
        ErrorNormHighBandCalAmpExceedLimit = 8023,

        /// <summary>
        /// External correction error: The overall amplitude correction exceeds the limit.
        /// </summary>
        ErrorExternalCorrectionOverallAmpExceedLimit = 8025,

        /// <summary>
        /// External correction error: The amplitude correction for a specific channel exceeds the limit.
        /// </summary>
        ErrorExternalCorrectionChannelAmpExceedLimit = 8026,

        /// <summary>
        /// When calculating the CCDF, the 3dB BW for searching the autoscale level is too small and expanded 3dB BW is not sufficient for the acquisition BW.
        /// </summary>
        ErrorCCDFNotSufficientAcqBW = 8036,

        /// <summary>
        /// Ambiguous pulse train, unable to detect a unique pulse train
        /// </summary>
        ErrorPulseAmbiguousPulseTrain = 8037,

        /// <summary>
        /// Error to indicate that spurious carrier detection failed.
        /// </summary>
        ErrorSpuriousCarrierDetection = 8042,

        /// <summary>
        /// Input Parameters is NULL
        /// </summary>
        ErrorInputParameters = 8046,

        /// <summary>
        /// The window type is invalid during RF channel power calculation with spectral combining
        /// </summary>
        ErrorOBWInvalidWindowType = 8049,

        /// <summary>
        /// The number of spectrum combinings is less or equal to 0, invalid request for RF Channel power calculation with spectrum combining
        /// </summary>
        ErrorOBWInvalidSpectralCombining = 8050,

        /// <summary>
        /// Error code to indicate that xdB BW calculation failed due to Left Right search
        /// </summary>
        ErrorXdBBWLeftRightSearch = 8051,

        /// <summary>
        /// Error code to indicate that xdB BW calculation failed due to Right Left search
        /// </summary>
        ErrorXdBBWRightLeftSearch = 8052,
    }

    /// <summary>
    /// SpanSelectMode
    /// </summary>
    public enum SpanSelectMode
    {
        /// <summary>
        /// Only these two values are defined, so any other integer cast to this type falls outside
        /// the named modes.
        /// </summary>
        SPAN = 0,
        TDBW = 1
    }

    /// <summary>
    /// specify measured power average over RBW, spectral density, or calculated using equivalent resistance or access impedance
    /// </summary>
    public enum PowerUnit
    {
        /// <summary>
        /// Unit of powerdBm based on equivalent resistance
        /// </summary>
        PowerUnitIndB = 0,
        /// <summary>
        /// Unit of power-dBm (@501) where power is calculated using 50ohms termination
        /// </summary>
        PowerUnitIndBm = 1,
        /// <summary>
        /// Unit of power-Watts based on equivalent resistance
        /// </summary>
        PowerUnitInLinear = 2
    }

    /// <summary>
    /// list of DSPL frequency band numbers
    /// Add Low Band 0 Preamp for pre-amp control
    /// LowBand0_Preamp and LowBand0_LNA corresponds to baseband AMC control
    /// Middle bit = 0 for AMC control and = 1 for LNA control
    /// </summary>
    public enum FreqBandNo
    {
        /// <summary>
        /// The values are passed on as numbers, so renumbering an entry changes which band is
        /// selected.
        /// </summary>
        LowBand0 = 0,
        HighBand0 = 1,
        HighBand1 = 2,
        HighBand2 = 3,
        HighBand3 = 4, 
        /// <summary>
        /// Values from 101 upward follow the Gaia numbering, where band N is stored as 101 + N, so
        /// GaiaHighBand15 is 116.
        /// </summary>
        GaiaHighBand0  = 101,
        GaiaHighBand1  = 102,
        GaiaHighBand2  = 103,
        GaiaHighBand3  = 104,
        GaiaHighBand4  = 105,
        GaiaHighBand5  = 106,
        GaiaHighBand6  = 107,
        GaiaHighBand7  = 108,
        GaiaHighBand8  = 109,
        GaiaHighBand9  = 110,
        GaiaHighBand10 = 111,
        GaiaHighBand11 = 112,
        GaiaHighBand12 = 113,
        GaiaHighBand13 = 114,
        GaiaHighBand14 = 115,
        GaiaHighBand15 = 116,
        /// <summary>
        /// The preamp and LNA variants sit in the thousands range, apart from the plain bands. For
        /// example, GaiaHighBand3 at 104 becomes GaiaHighBand3_Preamp at 1104, which adds 1000.
        /// </summary>
        LowBand0_Preamp = 1000,
        /// <summary>
        /// LowBand0 alone has LNA and combined Preamp_LNA entries at 1001 and 1002; no Gaia band
        /// has them.
        /// </summary>
        LowBand0_LNA = 1001,
        LowBand0_Preamp_LNA = 1002,
        GaiaHighBand0_Preamp  = 1101,
        GaiaHighBand1_Preamp  = 1102,
        GaiaHighBand2_Preamp  = 1103,
        GaiaHighBand3_Preamp  = 1104,
        GaiaHighBand4_Preamp  = 1105,
        GaiaHighBand5_Preamp  = 1106,
        GaiaHighBand6_Preamp  = 1107,
        GaiaHighBand7_Preamp  = 1108,
        GaiaHighBand8_Preamp  = 1109,
        GaiaHighBand9_Preamp  = 1110,
        GaiaHighBand10_Preamp = 1111,
        GaiaHighBand11_Preamp = 1112,
        GaiaHighBand12_Preamp = 1113,
        GaiaHighBand13_Preamp = 1114,
        GaiaHighBand14_Preamp = 1115,
        GaiaHighBand15_Preamp = 1116,
    }

    /// <summary>
    /// specify how timing, frequency error vs. time, and  PhaseError vs. time are computed. Timing error is always computed with respect to symbol timing searched where max EVM occurs.
    /// </summary>
    /// <remarks>
    /// for frequency and phase vs. time, enumeration value specifies which of the result points MFSK, EVM vs. time, and reference IQ vs. time occur each  of the result points for frequency and phaseIf true, a frequency error and phase  error is computed for each result point. value computed ignoring the first, and middle. Symbols are averaged to determine the average block phase. 
    /// </remarks>
    public enum FreqPhaseErrDetect
    {
        /// <summary>
        /// specify manual frequency and manual phase error
        /// </summary>
        ManualBoth = 3,

        /// <summary>
        /// specify manual frequency and auto phase error
        /// </summary>
        ManualFreqErrAutoPhaseErr = 2,

        /// <summary>
        /// specify auto frequency and manual phase error
        /// </summary>
        AutoFreqErrManualPhaseErr = 1,

        /// <summary>
        /// specify auto frequency and auto phase error
        /// </summary>
        AutoBoth = 0
    }

    /// <summary>
    /// AvByDetectorType
    /// </summary>
    public enum DetectorType
    {
        /// <summary>
        /// The values are passed on as numbers. CISPRQPk, CISPRAvg and CISPRPk take 6 to 8, after
        /// the general detectors numbered 0 to 5.
        /// </summary>
        Average = 0,
        Max = 1,
        Min = 2,
        MaxMin = 3,
        RMS = 4,
        Sample = 5,
        CISPRQPk = 6,
        CISPRAvg = 7,
        CISPRPk = 8,
        /// <summary>
        /// Normal (Rosenfell) detector: alternately the largest and the smallest value in each point.
        /// </summary>
        Rosenfell = 9
    }

    /// <summary>
    /// The explicit values run from 0 to 15 with no gaps, so a new window type needs a new number
    /// above 15.
    /// </summary>
    public enum WindowType
    {
        Rectangle = 0,
        BlackmanHarris = 1,
        Flattop = 2,
        Hann = 3,
        Gaussian = 4,
        /// <summary>
        /// The numbers do not follow declaration order. CISPR is 5 and is declared near the end,
        /// and Mil6dB is 6. Keep each explicit value when reordering or adding entries.
        /// </summary>
        Mil6dB = 6,
        Kaiser = 7,
        Hamming = 8,
        Blackman = 9,
        Barlett = 10,
        Triangular = 11,
        Tukey = 12,
        Chebyshev = 13,
        UserDefined = 14,
        /// <summary>
        /// Declared out of sequence, but its value of 5 fills the gap between Gaussian at 4 and
        /// Mil6dB at 6.
        /// </summary>
        CISPR = 5,
        /// <summary>
        /// The highest value, after UserDefined at 14.
        /// </summary>
        None = 15,
        /// <summary>
        /// Four-term Blackman-Harris window with minimum side lobes (-92 dB).
        /// </summary>
        FourTermMinimumSidelobe = 16,
    }   
}
