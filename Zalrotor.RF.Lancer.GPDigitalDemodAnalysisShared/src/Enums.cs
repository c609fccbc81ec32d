using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{      
    /// <summary>
    /// Specifies the format of displayed symbols.
    /// </summary>
    [Serializable]
    public enum GPSymbolReadout
    {
        /// <summary>
        /// Symbols appear as binary numbers/
        /// </summary>
        Binary,
        /// <summary>
        /// Symbols appear as hexidecimal.
        /// </summary>
        Hex
    }

    /// <summary>
    /// Defines format of symbol coding
    /// </summary>
    [Serializable]
    public enum GPSymbolCoding
    {
        /// <summary>
        /// Differential encoded
        /// </summary>
        Differential,

        /// <summary>
        /// No symbol coding
        /// </summary>
        None
    }

    // The GP enums inside #if GP_ENUMS_SECOND_COPY duplicate the wrapper's (Zalrotor.RF.Lancer.DSPLWrapperShared, namespace Zalrotor.RF.Lancer.DSPLWrapper), the copy that is built.
#if GP_ENUMS_SECOND_COPY
    /// <summary>
    /// Determines whether burst mode is on or off.
    /// </summary>
    [Serializable]
    public enum GPBurstMode
    {
        /// <summary>
        /// On
        /// </summary>
        On,
        /// <summary>
        /// Off
        /// </summary>
        Off
    }

    /// <summary>
    /// Specify the type of filter. Specifies the shape of the transmit pulse.
    /// </summary>
	[Serializable]
	public enum GPFilterType
	{
        /// <summary>
        /// None Filter
        /// </summary>
        None,

        /// <summary>
        /// Root raised cosine filter
        /// </summary>
		[ValueDescriptionAttribute("Root raised cosine")]
        RootRaisedCosine,

        /// <summary>
        /// Raised cosine filter
        /// </summary>
		[ValueDescriptionAttribute("Raised cosine")]
		RaisedCosine,
        
        /// <summary>
        /// Gaussian filter
        /// </summary>
        Gaussian,

        /// <summary>
        /// Half-sine filter
        /// </summary>
		[ValueDescriptionAttribute("Half sine")]
        HalfSine,

        /// <summary>
        /// Rectangular filter
        /// </summary>
        Rectangular,
        
        /// <summary>
        /// SOQPSK MIL filter
        /// </summary>
		[ValueDescriptionAttribute("SOQPSK-MIL")]
        SOQPSK_MIL,

        /// <summary>
        /// SOQPSK ARTM filter
        /// </summary>
		[ValueDescriptionAttribute("SOQPSK-ARTM")]
        SOQPSK_ARTM,

        /// <summary>
        /// IS95 TX MEA filter
        /// </summary>
		[ValueDescriptionAttribute("IS95 TX_MEA")]
        IS95TX_MEA,

        /// <summary>
        /// IS95 TXEQ TX_MEA filter
        /// </summary>
		[ValueDescriptionAttribute("IS95 TXEQ_MEA")]
        IS95TXEQ_MEA,

        /// <summary>
        /// IS95 Ref filter
        /// </summary>
		[ValueDescriptionAttribute("IS95 REF")]
        IS95Ref,

        /// <summary>
        /// SBPSK filter
        /// </summary>
		[ValueDescriptionAttribute("SBPSK-MIL")]
        SBPSK_MIL,

        /// <summary>
        /// C4FM P25 filter
        /// </summary>
		[ValueDescriptionAttribute("C4FM-P25")]
        C4FM_P25,

        /// <summary>
        /// User-defined filter 1
        /// </summary>
        User1,

        /// <summary>
        /// User-defined filter 2
        /// </summary>
        User2,

        /// <summary>
        /// User-defined filter 3
        /// </summary>
        User3,

        /// <summary>
        /// Any user-defined filter
        /// </summary>
        UserOther,
        
        /// <summary>
        /// Special value used to access the manage user filters dialog.
        /// </summary>
		[ValueDescriptionAttribute("Manage user filters...")]
		ManageUserFilters = int.MaxValue

	}

    /// <summary>
    /// Specifies the modulation types/scheme.
    /// </summary>
    [Serializable]
    public enum GPModulationType : int
    {
        // Data Types
        /// <summary>
        /// QPSK modulation scheme.
        /// </summary>
        QPSK,

        /// <summary>
        /// 8-PSK modulation scheme.
        /// </summary>	
        [ValueDescriptionAttribute("8PSK")]
        EightPSK,

        /// <summary>
        /// Differential 8-PSK (D8-PSK) modulation scheme.
        /// </summary>
        D8PSK,

        /// <summary>
        /// Differential BPSK (PI/2-DBPSK) modulation scheme.
        /// </summary>
        [ValueDescriptionAttribute("PI/2DBPSK")]
        PIOverTwoDBPSK,

        /// <summary>
        /// Differential QPSK (DQPSK) modulation scheme.
        /// </summary>
        DQPSK,
        
        /// <summary>
        /// PI/4 DQPSK modulation scheme.
        /// </summary>
        [ValueDescriptionAttribute("PI/4DQPSK")]
        PIOverFourDQPSK, 
        
        /// <summary>
        /// BPSK modulation
        /// </summary>
        BPSK,
        
        /// <summary>
        /// OQPSK modulation scheme.
        /// </summary>
        OQPSK,
        
        /// <summary>
        /// 16-QAM modulation.
        /// </summary>
        [ValueDescriptionAttribute("16QAM")]
        QAM16,

        /// <summary>
        /// 32-QAM modulation.
        /// </summary>
        [ValueDescriptionAttribute("32QAM")]
        QAM32,
        
        /// <summary>
        /// 64-QAM modulation.
        /// </summary>
        [ValueDescriptionAttribute("64QAM")]
        QAM64,

        /// <summary>
        /// 128-QAM modulation.
        /// </summary>
        [ValueDescriptionAttribute("128QAM")]
        QAM128,

        /// <summary>
        /// 256-QAM modulation.
        /// </summary>
        [ValueDescriptionAttribute("256QAM")]
        QAM256,

        /// <summary>
        /// MSK modulation.
        /// </summary>
        [ValueDescriptionAttribute("MSK")]
        MSK_HP,

        /// <summary>
        /// FSK2 modulation.
        /// </summary>
        [ValueDescriptionAttribute("2FSK")]
        FSK2,

        /// <summary>
        /// FSK4 modulation.
        /// </summary>
        [ValueDescriptionAttribute("4FSK")]
        FSK4,

        /// <summary>
        /// FSK8 modulation.
        /// </summary>
        [ValueDescriptionAttribute("8FSK")]
        FSK8,

        /// <summary>
        /// FSK16 modulation.
        /// </summary>
        [ValueDescriptionAttribute("16FSK")]
        FSK16,

        /// <summary>
        /// CPM modulation.
        /// </summary>
        CPM,

        /// <summary>
        /// SOQPSK modulation.
        /// </summary>
        SOQPSK,

        /// <summary>
        /// SBPSK modulation.
        /// </summary>
        SBPSK, 

        /// <summary>
        /// C4FM modulation.
        /// </summary>
        C4FM
    }
#endif

    /// <summary>
    /// Controls the sampling rate of symbols in the TDOM result.
    /// </summary>
    [Serializable]
    public enum GPPointsPerSymbol
    {
        /// <summary>
        /// One sample per symbol.
        /// </summary>
        [ValueDescriptionAttribute("1")]
        One = 1,

        /// <summary>
        /// Two samples per symbol.
        /// </summary>
        [ValueDescriptionAttribute("2")]
        Two = 2,

        /// <summary>
        /// Four samples per symbol.
        /// </summary>
        [ValueDescriptionAttribute("4")]
        Four = 4,

        /// <summary>
        /// Eight samples per symbol.
        /// </summary> 
        [ValueDescriptionAttribute("8")]
        Eight = 8
    }

    /// <summary>
    /// Trace drawing styles.
    /// </summary>
    [Serializable]
    public enum ConstellationTraceDrawing
    {
        /// <summary>
        /// Traces are drawn in colored vectors.
        /// </summary>
        Vectors,
        /// <summary>
        /// Traces are drawn in colored points.
        /// </summary>
        Points
    }

    /// <summary>
    /// Enables the user to multiply the constellation phase by a factor.
    /// </summary>
    [Serializable]
    public enum GPConstellationPhaseMultiplier
    {
        /// <summary>
        /// Multiply the Constellation Phase by 1.
        /// </summary>
        [ValueDescriptionAttribute("1")]
        X1 = 1,

        /// <summary>
        /// Multiply the Constellation Phase by 2.
        /// </summary>
        [ValueDescriptionAttribute("2")]
        X2 = 2,

        /// <summary>
        /// Multiply the Constellation Phase by 4.
        /// </summary>
        [ValueDescriptionAttribute("4")]
        X4 = 4,

        /// <summary>
        /// Multiply the Constellation Phase by 8.
        /// </summary>
        [ValueDescriptionAttribute("8")]
        X8 = 8,

        /// <summary>
        /// Multiply the Constellation Phase by 16.
        /// </summary>
        [ValueDescriptionAttribute("16")]
        X16 = 16,

        /// <summary>
        /// Multiply the Constellation Phase by 32.
        /// </summary>
        [ValueDescriptionAttribute("32")]
        X32 = 32,
    }

#if GP_ENUMS_SECOND_COPY
    /// <summary>
    /// Provides options for identifying the frequency error of the constellation
    /// </summary>
    [Serializable]
    public enum GPFrequencyErrorType
    {
        /// <summary>
        /// Frequency error is determined automatically.
        /// </summary>
        Auto,

        /// <summary>
        /// Frequency error is entered manually.
        /// </summary>
        Manual
    }
#endif

    /// <summary>
    /// Symbol position.
    /// </summary>
    [Serializable]
    public enum GPSymbolPositionType
    {
        /// <summary>
        /// Symbol (IQ point) at symbol period edge.
        /// </summary>
        [ValueDescriptionAttribute("Edge")]
        PulseEnd = 0,
        /// <summary>
        /// Symbol (IQ point) at symbol period center.
        /// </summary>
        [ValueDescriptionAttribute("Center")]
        PulseCenter = 1
    }

#if GP_ENUMS_SECOND_COPY
    /// <summary>
    /// Each value names a pair of CPM modulation indices as sixteenths, as shown in its
    /// description.
    /// </summary>
    [Serializable]
    public enum GPCPMModulationIndex
    {
        [ValueDescriptionAttribute("4/16,5/16")]
        INDEX_4_16_5_16 = 0,
        [ValueDescriptionAttribute("5/16,6/16")]
        INDEX_5_16_6_16 = 1,
        [ValueDescriptionAttribute("6/16,7/16")]
        INDEX_6_16_7_16 = 2,
        [ValueDescriptionAttribute("7/16,10/16")]
        INDEX_7_16_10_16 = 3,
        [ValueDescriptionAttribute("12/16,13/16")]
        INDEX_12_16_13_16 = 4,
        [ValueDescriptionAttribute("8/16,8/16")]
        INDEX_8_16_8_16 = 5
    }

    /// <summary>
    /// Bit decoding formats applied to FSK symbols.
    /// </summary>
    [Serializable]
    public enum GPFSKDecodingFormat
    {
        NRZ,
        Manchester,
        Miller
    }

		/// <summary>
	/// This Enumerator is for specifying the result normalization 
	/// in GP TX Quality measurements.
	/// </summary>
	[Serializable]
	public enum GPEVMNormalization
	{
		/// <summary>
		/// Maximum magnitude for the entire constellation.
		/// </summary>
		[ValueDescriptionAttribute("Max Symbol Magnitude")]
		MaxSymbolMagnitude = 0,
		
		/// <summary>
		/// RMS value for the entire constellation.
		/// </summary>
		[ValueDescriptionAttribute("RMS Symbol Magnitude")]
		RMSSymbolMagnitude = 1
	}
#endif
}
