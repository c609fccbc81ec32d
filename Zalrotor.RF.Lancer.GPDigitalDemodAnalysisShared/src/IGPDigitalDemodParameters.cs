using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Set of parameters for digital demodulation, which are shared amongst individual parameters
    /// </summary>
    public interface IGPDigitalDemodParameters
        {
        #region Shared Parameters
        /// <summary>
        /// Symbol rate for the measurement in MHz. Varying this will also vary the sample rate
        /// to match the desired number of points per symbol.
        /// </summary>
        INumericParameter SymbolRate { get;}

        /// <summary>
        /// The time units.
        /// </summary>
        IEnumParameter<AnalysisTimeUnits> TimeUnits { get;}

        /// <summary>
        /// The analysis length (requested)
        /// </summary>
        INumericParameter AnalysisLengthRequested { get;}

        /// <summary>
        /// The analysis length (actual). 
        /// </summary>
        INumericParameter AnalysisLengthActual { get;}

        /// <summary>
        /// Points per symbol for analysis.
        /// </summary>
        IEnumParameter<GPPointsPerSymbol> PointsPerSymbol { get;}

        /// <summary>
        /// Type of the modulation.
        /// </summary>
        IEnumParameter<GPModulationType> ModulationType { get;}

        /// <summary>
        /// Coding of the symbol mapping
        /// </summary>
        IEnumParameter<GPSymbolCoding> SymbolCoding { get;}

        /// <summary>
        /// Sync Word
        /// </summary>
        IArrayParameter<short> SyncWord { get;}

        /// <summary>
        /// Symbol/SyncWord entry mode switch
        /// </summary>
        IBooleanParameter SyncWordEntry { get;}

        /// <summary>
        /// Channelization filter bandwidth.  
        /// </summary>
        INumericParameter ChannelizationFilterBandwidth { get; }

        /// <summary>
        /// User setting for enabling the channelization filter 
        /// </summary>
        IBooleanParameter EnableChannelFilterBandwidth { get; }

        /// <summary>
        /// Measurement Filter (requested filter--may not be what's actually being used, such as if it is too narrow).
        /// </summary>
        IEnumParameter<GPFilterType> MeasurementFilter { get; }

        /// <summary>
        /// The filter type.
        /// </summary>
        IEnumParameter<GPFilterType> MeasurementFilterForUI { get; }

        /// <summary>
        /// This reference filter should be used to modify a reference time signal.
        /// Example could be specified even if it is not actually being used to modulate the reference signal, 
        /// but simply is chosen for equalization of some kind.
        /// </summary>
        IEnumParameter<GPFilterType> ReferenceFilter { get; }

        /// <summary>
        /// ReferenceFilter for UI
        /// </summary>
        IEnumParameter<GPFilterType> ReferenceFilterForUI { get; }

        /// <summary>
        /// Filter parameter (eg Alpha or BT for raised cosine and gaussian filters).
        /// </summary>
        INumericParameter FilterParameter { get; }

        /// <summary>
        /// Visible
        /// </summary>
        IBooleanParameter VisibleFilterParameter { get; }

        /// <summary>
        /// Measurement Bandwidth.  Value is same as maximum span/4 reproduced here
        /// for convienence in writing new apps with automatic Bandwidth setting
        /// </summary>
        INumericParameter MeasurementBW { get; }

        /// <summary>
        /// Used for measurement Bandwidth selection.  
        /// </summary>
        IEnumParameter<MeasurementBWType> MeasurementBWSelection { get; }

        /// <summary>
        /// RF burst threshold
        /// </summary>
        INumericParameter BurstThreshold { get; }

        /// <summary>
        /// RF burst mode
        /// </summary>
        IEnumParameter<GPBurstMode> BurstMode { get; }

        /// <summary>
        /// Frequency error type
        /// </summary>
        IEnumParameter<GPFrequencyErrorType> FrequencyErrorType { get; }

        /// <summary>
        /// Frequency error available when "Manual" is selected as the Frequency Error Type
        /// </summary>
        INumericParameter ManualFrequencyError { get; }

        /// <summary>
        /// EVM Normalization Basis
        /// </summary>
        IEnumParameter<GPEVMNormalization> EVMNormalization { get; }

        /// <summary>
        /// Enables trace averaging for the processed trace
        /// </summary>
        IBooleanParameter EnableTraceAveraging { get; }

        /// <summary>
        /// Processed trace parameters
        /// </summary>
        IProcessedTraceParameters TraceParameters { get; }

        /// <summary>
        /// Array of wireless standards.  "Custom" is the default, and will be the preferred entry if the setting is not recognized.
        /// </summary>
        IArrayParameter<string> WirelessStandards { get; }

        /// <summary>
        /// Sets wireless standard parameters
        /// </summary>
        void PresetWirelessStandard(string wirelessStandard);

        /// <summary>
        /// Sets wireless standard parameters without firing
        /// </summary>
        bool PresetWirelessStandardWithoutFire(string wirelessStandard);

        /// <summary>
        /// Test wireless standard file reading
        /// </summary>
        void TestWirelessStandardFile();

        /// <summary>
        /// Symbol and symbol point (time/magnitude) readout on eye diagram
        /// </summary>
        IEnumParameter<GPSymbolReadout> SymbolReadout { get;}

        /// <summary>
        /// The time scale (0 to indicate full span), which is the time covered by a single symbol.
        /// </summary>
        INumericParameter TimeScale { get; }

        /// <summary>
        /// The time offset, the amount of time that an eye diagram trace (eye opening) will be
        /// indexed to the right, in symbols.
        /// </summary>
        INumericParameter TimeOffset { get; }

        /// <summary>
        /// Resets the time scale.
        /// </summary>
        IBooleanParameter ResetTimeScale { get;}

        /// <summary>
        /// The axis window to which the time scale, time offset, and reset scale time parameters 
        /// belongs ("diagram horizontal" for UI purposes)
        /// </summary>
        IAxisWindow TimeAxisWindow { get; }

        /// <summary>
        /// The horizontal scale (0 to indicate full span), which is the time covered by a single symbol (constellation diagram).
        /// </summary>
        INumericParameter DiagramHorizontalScale { get; }

        /// <summary>
        /// The horizontal offset, the amount of time that a constellation diagram trace will be
        /// indexed to the downwards, in symbols.
        /// </summary>
        INumericParameter DiagramHorizontalOffset { get; }

        /// <summary>
        /// Resets the time scale (constellation diagram).
        /// </summary>
        IBooleanParameter ResetDiagramHorizontalScale { get; }

        /// <summary>
        /// The axis window to which the time scale, time offset, and reset scale time parameters 
        /// belongs for constellation diagram ("diagram horizontal" for UI purposes).
        /// </summary>
        IAxisWindow DiagramHorizontalAxisWindow { get; }

        /// <summary>
        /// Swaps the I and Q components of the signal
        /// </summary>
        IBooleanParameter SwapIQ { get; }

        #region FSK Parameters
        /// <summary>
        /// Demodulation filter bandwidth
        /// </summary>
        INumericParameter DemodBW { get; }

        /// <summary>
        /// Sets the FSK Frequency deviation.
        /// </summary>
        INumericParameter FSKFrequencyDeviation { get; }

        /// <summary>
        /// Gets or sets the Decoding format.
        /// </summary>
        IEnumParameter<GPFSKDecodingFormat> FSKDecodingFormat { get; }

        /// <summary>
        /// Sets the FSK timing search
        /// </summary>
        IBooleanParameter FSKSymbolTimingSearch { get; }
        #endregion

        #region Validatated Modulation Specific Parameters

        /// <summary>
        /// Determines whether the specified modulation type is FSK.
        /// </summary>
        /// <param name="modType">Type of the mod.</param>
        /// <returns>
        /// 	<c>true</c> if the specified mod type is FSK; otherwise, <c>false</c>.
        /// </returns>
        bool IsFSK(GPModulationType modType);

        /// <summary>
        /// Gets the FSK number.
        /// </summary>
        /// <param name="modType">Type of the mod.</param>
        /// <returns></returns>
        int GetFSKNumber(GPModulationType modType);

        /// <summary>
        /// The CPM (Continuous Phase Modulation) modulation index, which may be an equation or numeric value.
        /// User may enter a modulation index using the modulation index dropdown.
        /// </summary>
        IEnumParameter<GPCPMModulationIndex> CPMModulationIndex { get; }

        /// <summary>
        /// CPM modulation index number
        /// </summary>
        INumericParameter CPMModulationIndexNumber { get; }

        #endregion

        /// <summary>
        /// (read-only) Gets the user filters.
        /// </summary>
        /// <value>The user filters.</value>
        IUserFilters UserFilters { get; }

        #region User definable symbol map (GP App Rev. 4.8)

        /// <summary>
        /// Number of bits per symbol (log2(symbolMap.length))
        /// </summary>
        int BitsPerSymbol { get; }

        /// <summary>
        /// Number of digits per symbol (ceiling(log4(symbolMap.length)))
        /// </summary>
        int DigitsPerSymbol { get; }

        /// <summary>
        /// User Symbol Map Parameters
        /// </summary>
        IUserSymbolMapParameters UserSymbolMapParameters { get; }
        #endregion

        #region Added to IGPDigitalDemod for reference, etc. (GP App Rev 4.12)
        /// <summary>
        /// (read-only) Determines whether the specified modulation type is offset QPSK.
        /// </summary>
        /// <param name="modType">Type of the mod.</param>
        /// <returns>
        /// 	<c>true</c> if the specified mod type is offset QPSK; otherwise, <c>false</c>.
        /// </returns>
        bool IsOffsetQPSK(GPModulationType modType);

        /// <summary>
        /// Removes the Q offset
        /// </summary>
        IBooleanParameter RemoveQOffset { get; }

        /// <summary>
        /// Symbol position location
        /// </summary>
        IEnumParameter<GPSymbolPositionType> SymbolPositionLocation { get; }

        /// <summary>
        /// Determine whether Symbol Position Location shoud be hidden.
        /// </summary>
        /// <param name="modType">Modulation type</param>
        /// <returns>true when Symbol Position Location should be displayed.</returns>
        bool IsSymbolPositionLocationIssued(GPModulationType modType);
        #endregion
        #endregion
        }
    }
