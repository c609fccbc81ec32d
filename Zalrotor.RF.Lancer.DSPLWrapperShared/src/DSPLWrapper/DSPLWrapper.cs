/*
 * Maps each modulation type to its bits per symbol, declares the enumerations for standards,
 * modulation, filters and result settings, and defines holders for CCDF results and a Gaussian
 * reference curve. The CCDF results holder stores its six tabular points in the order of
 * CCDFSixFactoryPointInPercent, and reads one back by using that enum value as an index. Several
 * enums set explicit numbers that differ from the order in which their members are declared, so
 * code that stores or compares these values must go by the numbers.
 */
using System;
using System.Security.Cryptography;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    // <summary>
    // Class to contain information for the various modulation types.
    // </summary>
    public class ModulationInfo
    {
          /// <summary>
          /// Returns the number of bits each symbol carries, so QAM64 gives 6, since its 64 points
          /// need 2^6. Gfsk, ArbLibrary and any integer cast to this type that isn't listed fall to
          /// the default and get 8, the same as QAM256.
          /// </summary>
          public static Int32 BitsPerSymbol(GPModulationType modulation)
          {
            switch (modulation)
            {
                case GPModulationType.QPSK:
                return 2;

                case GPModulationType.EightPSK:
                    return 3;

                case GPModulationType.D8PSK:
                    return 3;

                case GPModulationType.PIOverTwoDBPSK:
                    return 1;

                case GPModulationType.DQPSK:
                    return 2;

                case GPModulationType.PIOverFourDQPSK:
                    return 2;

                case GPModulationType.BPSK:
                    return 1;

                case GPModulationType.OQPSK:
                    return 2;

                case GPModulationType.QAM16:
                    return 4;

                case GPModulationType.QAM32:
                    return 5;

                case GPModulationType.QAM64:
                    return 6;

                case GPModulationType.QAM128:
                    return 7;

                case GPModulationType.QAM256:
                    return 8;

                case GPModulationType.MSK_HP:
                    return 1;

                case GPModulationType.FSK2:
                    return 1;

                case GPModulationType.FSK4:
                    return 2;

                case GPModulationType.FSK8:
                    return 3;

                case GPModulationType.FSK16:
                    return 4;

                case GPModulationType.CPM:
                    return 2;

                case GPModulationType.SOQPSK:
                    return 2;

                case GPModulationType.SBPSK:
                    return 1;

                case GPModulationType.C4FM:
                    return 2;

                default:
                    return 8;
            }          
          }
    }

    #region Enumerations
    public enum WirelessStandardType
    {
        IS95_FWD = 0,
        IS95_REV,
        WCDMA,
        GSM,
        PHS,
        Bluetooth,
        APCO,
        TETRA,
        VDL_3,
        DVB_C_16,
        DVB_C_32,
        DVB_C_64,
        NoStd
    }

    /// <summary>
    /// Numbers don't follow declaration order: EightPSK is 1 and DQPSK is 4. Where a
    /// ValueDescription is given it supplies the display text, so EightPSK shows as "8PSK".
    /// </summary>
    public enum GPModulationType
    {
        [ValueDescription("QPSK")]
        QPSK = 0,

        [ValueDescription("DQPSK")]
        DQPSK = 4,

        [ValueDescription("D8PSK")]
        D8PSK = 2,

        [ValueDescription("8PSK")]
        EightPSK = 1,

        [ValueDescription("PI/2DBPSK")]
        PIOverTwoDBPSK = 3,

        [ValueDescription("PI/4DQPSK")]
        PIOverFourDQPSK = 5,

        BPSK = 6,

        OQPSK = 7,

        [ValueDescription("16QAM")]
        QAM16 = 8,

        [ValueDescription("32QAM")]
        QAM32 = 9,

        [ValueDescription("64QAM")]
        QAM64 = 10,

        [ValueDescription("128QAM")]
        QAM128 = 11,

        [ValueDescription("256QAM")]
        QAM256 = 12,

        [ValueDescription("MSK")]
        MSK_HP = 13,

        [ValueDescription("2FSK")]
        FSK2 = 14,

        [ValueDescription("4FSK")]
        FSK4 = 15,

        [ValueDescription("8FSK")]
        FSK8 = 16,

        [ValueDescription("16FSK")]
        FSK16 = 17,

        CPM = 18,
        SOQPSK = 19,
        SBPSK = 20,
        C4FM = 21,
        /// <summary>
        /// Gaussian FSK.
        /// </summary>
        Gfsk = 22,
        /// <summary>
        /// No modulation chosen yet: the demodulator's starting state.
        /// </summary>
        ArbLibrary = 23
    }

    public enum GPBurstMode
    {
        On = 0,
        Off = 1
    }

    /// <summary>
    /// None through Rectangular count 0 to 5, and the explicit values fill 6 to 12. User1 through
    /// UserOther then continue implicitly from C4FM_P25 as 13 to 16. ManageUserFilters sits at
    /// int.MaxValue, out of that range.
    /// </summary>
    public enum GPFilterType
    {
        None = 0,
        RootRaisedCosine,
        RaisedCosine,
        Gaussian,
        HalfSine,
        Rectangular,
        IS95TX_MEA = 8,
        IS95TXEQ_MEA = 9,
        IS95Ref = 10,
        SOQPSK_MIL = 6,
        SOQPSK_TG = 7,
        SBPSK_MIL = 11,
        C4FM_P25 = 12,
        User1,
        User2,
        User3,
        UserOther,
        /// <summary>
        /// Not a filter: the choice that opens the manage user filters dialog.
        /// </summary>
        [ValueDescription("Manage user filters...")]
        ManageUserFilters = int.MaxValue
    }

    public enum GPFrequencyErrorType
    {
        Auto = 0,
        Manual = 1
    }
    public enum GPCPMModulationIndex
    {
        INDEX_4_16_5_16 = 0,
        INDEX_5_16_6_16 = 1,
        INDEX_6_16_7_16 = 2,
        INDEX_7_16_10_16 = 3,
        INDEX_12_16_13_16 = 4,
        INDEX_8_16_8_16 = 5
    }

    public enum SymbolPositionType
    {
        PulseEnd = 0,
        PulseCenter = 1,
    }

    public enum GPFSKDecodingFormat
    {
        NRZ = 0,
        Manchester = 1,
        Miller = 2,
    }

    public enum GPDDErrorCode
    {
        DSPLSuccess = 0,
        DSPLAbort = 1,
        ErrorInputDataTooShort=8007,
	    ErrorInputDataTooLong=8008,
	    ErrorBurstNotDetected=8009,
        ErrorBurstIncomplete=8011

    }

    /// <summary>
    /// MaxSymbolMagnitude is 0 and so is the default value of any unset field of this type, even
    /// though RMSSymbolMagnitude is declared first.
    /// </summary>
    public enum GPEVMNormalization
    {
        [ValueDescription("RMS Symbol Magnitude")]
        RMSSymbolMagnitude = 1,

        [ValueDescription("Max Symbol Magnitude")]
        MaxSymbolMagnitude = 0
    }   
  
    /// <summary>
    /// Values 0 to 5 are positions in CCDFResultsBlk.tabularResults, read through
    /// SixFactoryPointIndB.
    /// </summary>
    public enum CCDFSixFactoryPointInPercent
    {
        Pct10f = 0,
        Pct1f = 1,
        Pct0point1f = 2,
        Pct0point01f = 3,
        Pct0point001f = 4,
        Pct0point0001f = 5
    }

    #endregion Enumerations

    public class CCDFResultsBlk
    {
        /// <summary>
        /// The three scalar fields start at 999 before any results are stored. The arrays are
        /// created empty so callers can use them without a null check.
        /// </summary>
        public CCDFResultsBlk()
        {
            avePwr = 999;
            avePwrProb = 999;
            peak2AveRatio = 999;
            xData = new FloatArray();
            yData = new FloatArray();
            tabularResults = new FloatArray();
        }
        public float avePwr;
        public float avePwrProb;
        public float peak2AveRatio;
        public FloatArray xData;
        public FloatArray yData;
        public FloatArray tabularResults;

        /// <summary>
        /// Casts the enum to Int32 and indexes tabularResults, so Pct0point01f reads element 3. The
        /// result depends on the table having been filled in that same order. A table holding fewer
        /// than six values gets whatever FloatArray's indexer does for that position.
        /// </summary>
        public float SixFactoryPointIndB(CCDFSixFactoryPointInPercent point)
        {
            return tabularResults[(Int32)point];
        }
    }

    /// <summary>
    /// Holds the x and y data of the Gaussian reference curve. Both arrays start empty, so they are
    /// never null when first read.
    /// </summary>
    public class CCDFGaussRefBlk
    {
        public CCDFGaussRefBlk()
        {
            xData = new FloatArray();
            yData = new FloatArray();
        }
        public FloatArray xData;
        public FloatArray yData;
    }
}
