using System;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Composite class for the digital demodulation analysis parameters and results.
	/// </summary>
	/// <remarks>Class owns all of the parameters and results for the digital demodulation analysis</remarks>
	public class GPDemodCells : CompositeCell, IGPDigitalDemodParameters
	{
		/// <summary>
		/// Parameters collection for the analysis
		/// </summary>
		private GPDigitalDemodParameterCells m_parameters;

		/// <summary>
		/// Results collection for the analysis
		/// </summary>
		private GPDemodResultCells m_resultCells;

		/// <summary>
		/// Cell archive for the analysis
		/// </summary>
		private CellArchive m_cellArchive = new CellArchive();

		/// <summary>
		/// Create an instance of a <see cref="GPDemodCells"/>.
		/// </summary>
		/// <param name="db">The instance state database that the instance of these parameters belongs to</param>
		/// <param name="analysis">The Analysis instance that has registered the GP Demod Cells</param>
		/// <param name="name">The unique name of these parameters and results</param>
		public GPDemodCells(InstrumentStateDatabase db,
						IAnalysis analysis,
						string name
						)
			: base(db, name)
		{
			// The user subset indicates that everthing in this class is to be saved for user presets
			SaveSubsetMembership |= SaveSubset.Result;

			//now with the Measurement stuff being dynamically created, the GP Demod Params must be made before graph cells.
			//So now create the params first, then the result cells
			m_resultCells = new GPDemodResultCells(db, name, analysis);
			// Both cells reference each other, so the results are built first and handed to the
			// parameters, then given the parameters back on the next line. Anything that runs
			// inside the parameter constructor therefore sees result cells whose ParameterCells is
			// still unset.
			m_parameters = new GPDigitalDemodParameterCells(db, name, analysis, m_resultCells);
			// Closes the two-way link between results and parameters. Code in the result cells
			// that reads ParameterCells before this line runs would get the unset value.
			m_resultCells.ParameterCells = m_parameters;

			// Parameters are added as a child before results, so the children are listed in that
			// order under this composite. Swapping the two calls changes that order.
			AddChild(m_parameters);
			// Registering the results as a child places them under the same composite, so they
			// share its user save subset.
			AddChild(m_resultCells);
		}

		#region "IGPDigitalDemodParameters" members

		/// <summary>
		/// Parameters for the digital demodulation analysis
		/// </summary>
		[CLSCompliant(false)]
		public GPDigitalDemodParameterCells ParameterCells
		{
			get { return m_parameters; }
		}

		/// <summary>
		/// Reults for the digital demodulation analysis
		/// </summary>
		[CLSCompliant(false)]
		public GPDemodResultCells ResultCells
		{
			get { return m_resultCells; }
		}

		/// <summary>
		/// Set property that enables or disables the analysis result from being calculated
		/// </summary>
		/// <remarks>If the analysis is disabled, no measurement results will be calculated.
		/// This property used to be handled by the GPDemodAnalysis, but when both the Server
		/// and Win-UI were using the Parameter Controller these cells had to be responsible.
		/// Only two properties are available at this level, the Analysis handles all the other logic.</remarks>
		public bool Enable
		{
			// Write-only at this level. The value is passed straight to the parameter cells, and
			// the analysis reacts to it from there.
			set { m_parameters.Enable = value; }
		}

		/// <summary>
		/// Value property for the symbol rate
		/// </summary>
		/// <remarks>Defaults to zero -- must have a non-zero symbol rate for valid measurement results</remarks>
		public INumericParameter SymbolRate
		{
			// Every member of this region forwards to m_parameters, so the values and behaviour
			// come from GPDigitalDemodParameterCells. This class adds no state of its own.
			get { return m_parameters.SymbolRate; }
		}

		/// <summary>
		/// Enumerated property for the analysis time units. Determines what units are used for
		/// all the measurement configuration settings - e.g. Analysis Length Requested, Filter Parameter, Burst Threshold
		/// </summary>
		/// <remarks>Defaults to symbols. When it is changed:
		/// A. The units of Analysis Length Requested, Filter Parameter, and Burst Threshold change and will have
		/// their format (decimal number of digits) set appropriately.
		/// B. The Analysis Length Actual measurement result changes units
		/// C. Each Diagram Measurement changes the horizontal axis and result trace units.</remarks>
		public IEnumParameter<AnalysisTimeUnits> TimeUnits
		{
			get { return m_parameters.TimeUnits; }
		}

		/// <summary>
		/// INumericParameter property that indicates the length of the analysis window
		/// </summary>
		/// <remarks>Defaults to 25 symbols. Units and format are determined by <see cref="TimeUnits"/>.</remarks>
		public INumericParameter AnalysisLengthRequested
		{
			get { return m_parameters.AnalysisLengthRequested; }
		}

		/// <summary>
		/// INumericParameter result that indicates the actual length of the analysis window
		/// </summary>
		/// <remarks>Units are determined by <see cref="TimeUnits"/>.</remarks>
		public INumericParameter AnalysisLengthActual
		{
			get { return m_parameters.AnalysisLengthActual; }
		}

		/// <summary>
		/// Enumerated property for points per symbol
		/// </summary>
		/// <remarks>Defaults to 4 points per symbol</remarks>
		public IEnumParameter<GPPointsPerSymbol> PointsPerSymbol
		{
			get { return m_parameters.PointsPerSymbol; }
		}

		///<summary>
		///  Enumerated property for modulation type.
		///</summary>
		///<remarks> The only enumerations that show up in UI are:
		///<br><b>BPSK, QPSK 0 degree, OQPSK, 8PSK, 8PSK EDGE, D8PSK, pi/4 DQPSK, 16QAM, 16QAM EDGE, 32QAM, 64QAM, 256QAM, 128QAM, CPM and User</b></br></remarks>
		public IEnumParameter<GPModulationType> ModulationType
		{
			// The public name ModulationType maps to the parameter member ModType. Searches for
			// one name will not find the other.
			get { return m_parameters.ModType; }
		}

		/// <summary>
		/// Enumerated property for symbol coding
		/// </summary>
		/// <remarks>Defaults to Binary</remarks>
		public IEnumParameter<GPSymbolCoding> SymbolCoding
		{
			get { return m_parameters.SymbolCoding; }
		}

		/// <summary>
		/// Property for the array of sync word values
		/// </summary>
		/// <remarks>Array length is adjusted to the length of the entered sync word.
		/// Adjusts 3 nearby parameters: 
		/// <see cref="SyncWordBytes"/>, <see cref="SyncWordTrimReferenceInBytes"/>, and <see cref="SyncWordTrimMeasurementInBytes"/>
		/// </remarks>
		public IArrayParameter<short> SyncWord
		{
			// Changing the sync word length also changes the three related byte-count parameters
			// named in the remarks, so they should not be set on their own.
			get { return m_parameters.SyncWord; }
		}

		/// <summary>
		/// Property to enable and disable sync word entries in <see cref="SyncWord"/>
		///</summary>
		///<remarks>
		/// If true, then all entries are 0; if false, then entries may be {0,1,2,3}
		///</remarks>
		public IBooleanParameter SyncWordEntry
		{
			get { return m_parameters.SyncWordEntry; }
		}

		///<summary>
		/// Property for the RBW sub-system's filter bandwidth
		///</summary>
		///<remarks> Automatically set by <see cref="WirelessStandards"/> </remarks>
		public INumericParameter ChannelizationFilterBandwidth
		{
			// Exposed under the longer name ChannelizationFilterBandwidth while the parameter
			// member is ChannelizationFilterBW.
			get { return m_parameters.ChannelizationFilterBW; }
		}

		///<summary>
		/// Property to enable and disable the manual channelization BW in <see cref="ChannelizationFilterBandwidth"/>
		///</summary>
		///<remarks>
		///Helper property , setting this doesnot modify the <see cref="ChannelizationFilterBandwidth"/> , user should
		///call a seperate method to update RBW filter BW
		///</remarks>
		public IBooleanParameter EnableChannelFilterBandwidth
		{
			// Toggling this flag leaves the bandwidth value as it is. A separate call is needed to
			// push a new RBW filter bandwidth.
			get { return m_parameters.EnableChannelFilterBandwidth; }
		}

		/// <summary>
		/// Enumerated property for the measurement filter
		/// </summary>
		/// <remarks>Defaults to Root Raised Cosine per n1050-9030 and n1050-9001 requirements.</remarks>
		public IEnumParameter<GPFilterType> MeasurementFilter
		{
			get { return m_parameters.MeasurementFilter; }
		}

		/// <summary>
		/// Enumerated property for the measurement filter specified to UI
		/// </summary>
		/// <remarks>Defaults to Root Raised Cosine per n1050-9030 and n1050-9001 requirements.</remarks>
		public IEnumParameter<GPFilterType> MeasurementFilterForUI
		{
			// This is a separate cell from MeasurementFilter. The UI-facing value and the value
			// used by the analysis can therefore differ.
			get { return m_parameters.MeasurementFilterForUI; }
		}

		/// <summary>
		/// Enumerated property for the desired reference filter
		/// </summary>
		/// <remarks>Defaults to Root Raised Cosine per n1050-9030 and n1050-9001 requirements.</remarks>
		public IEnumParameter<GPFilterType> ReferenceFilter
		{
			get { return m_parameters.ReferenceFilter; }
		}

		/// <summary>
		/// Enumerated property for the desired reference filter
		/// </summary>
		/// <remarks>Defaults to Root Raised Cosine per n1050-9030 and n1050-9001 requirements.</remarks>
		public IEnumParameter<GPFilterType> ReferenceFilterForUI
		{
			// This is a separate cell from ReferenceFilter, kept for the UI in the same way as
			// MeasurementFilterForUI.
			get { return m_parameters.ReferenceFilterForUI; }
		}

		///<summary>
		/// Property for the numeric double filter parameter
		///</summary>
		///<remarks>Only visible when Raised Cosine selected as measurement or reference filters</remarks> 
		public INumericParameter FilterParameter
		{
			get { return m_parameters.FilterParameter; }
		}

		///<summary>
		/// Property to enable and disable the IBooleanParater <see cref="FilterParameter"/>
		///</summary>
		public IBooleanParameter VisibleFilterParameter
		{
			get { return m_parameters.VisibleFilterParameter; }
		}

		///<summary>
		/// Property for the Measurement Bandwidth
		///</summary>
		///<remarks> Valid only when <see cref="MeasurementBWSelection"/> is set to <see cref="MeasurementBWType.Manual"/> </remarks>
		public INumericParameter MeasurementBW
		{
			// This value is only used when MeasurementBWSelection is Manual, and it is in Hz.
			get { return m_parameters.MeasurementBW; }
		}

		///<summary>
		/// Property to select the Measurement <see cref="MeasurementBWType"/>
		///</summary>
		///<remarks>When set to <see cref="MeasurementBWType.Manual"/> , the value in  <see cref="MeasurementBW"/> is used as
		///the Measurement BW - This value is in Hz</remarks>
		public IEnumParameter<MeasurementBWType> MeasurementBWSelection
		{
			get { return m_parameters.MeasurementBWSelection; }
		}

		/// <summary>
		/// Numeric property for the burst threshold
		/// </summary>
		/// <remarks>Defaults to -20 dB.</remarks>
		public INumericParameter BurstThreshold
		{
			get { return m_parameters.BurstThreshold; }
		}

		/// <summary>
		/// Enumerated property for the burst mode
		/// </summary>
		/// <remarks>Defaults to in-normal burst timing.</remarks>
		public IEnumParameter<GPBurstMode> BurstMode
		{
			get { return m_parameters.BurstMode; }
		}

		/// <summary>
		/// Enumerated property for the assumption of the source of frequency error, FrequencyErrorType
		/// </summary>
		/// <remarks>Defaults to AutoMaticIncludedInEVM. This parameter is used to normalize the EVM and related frequency
		/// errors. The user can specify that the frequency error is expected to be part of EVM or not, or that
		/// it's assumed to be manually corrected, in which case no frequency error exists.</remarks>
		public IEnumParameter<GPFrequencyErrorType> FrequencyErrorType
		{
			// Exposed as FrequencyErrorType, while the parameter member is FreqErrType.
			get { return m_parameters.FreqErrorType; }
		}

		/// <summary>
		/// Numeric property for the manual frequency error, ManualFrequencyError, in the FrequencyErrorType enumeration selection
		/// </summary>
		/// <remarks>Defaults to 0 Hz</remarks>
		public INumericParameter ManualFrequencyError
		{
			// Only meaningful for the manual choice of FrequencyErrorType. The parameter member is
			// ManualFreqError.
			get { return m_parameters.ManualFreqError; }
		}

		/// <summary>
		/// Enumerated property for the EVM error vector normalization
		/// </summary>
		/// <remarks>Defaults to peak constellation</remarks>
		public IEnumParameter<GPEVMNormalization> EVMNormalization
		{
			get { return m_parameters.EVMNormalization; }
		}

		/// <summary>
		/// Boolean property for turning trace averaging on and off
		/// </summary>
		/// <remarks>Defaults to on.</remarks>
		public IBooleanParameter EnableTraceAveraging
		{
			get { return m_parameters.EnableTraceAveraging; }
		}

		/// <summary>
		/// Property to access trace processing parameters (to set averaging mode)
		/// </summary>
		/// <remarks>Defaults to averaging mode.</remarks>
		public IProcessedTraceParameters TraceParameters
		{
			get { return m_parameters.TraceParameters; }
		}

		/// <summary>
		/// Property to get an instance of the supported Wireless Standards.
		/// </summary>
		/// <returns>An instance of the supported Wireless Standards.</returns>
		public IArrayParameter<string> WirelessStandards
		{
			get { return m_parameters.WirelessStandards; }
		}

		/// <summary>
		/// Preset the analysis parameters for a particular wireless standard
		/// </summary>
		/// <param name="wirelessStandard">The standard (as contained in the XML file) to preset the analysis to</param>
		public void PresetWirelessStandard(string wirelessStandard)
		{
			// This preset fires state database notifications. Use
			// PresetWirelessStandardWithoutFire to apply a standard silently.
			m_parameters.PresetWirelessStandard(wirelessStandard);
		}
		
		/// <summary>
		/// Preset the analysis parameters for a particular wireless standard without firing the state database
		/// </summary>
		/// <param name="wirelessStandard">The standard (as contained in the XML file) to preset the analysis to</param>
		/// <returns>True if the standard is custom</returns>
		public bool PresetWirelessStandardWithoutFire(string wirelessStandard)
		{
			// Returns true when the standard is custom, and does not fire the state database.
			return m_parameters.PresetWirelessStandardWithoutFire(wirelessStandard);
		}

		///<summary>
		/// Tests the validity of xml file containing the standard properties.
		///</summary>
		public void TestWirelessStandardFile()
		{
			m_parameters.TestWirelessStandardFile();
		}

		/// <summary>
		/// Property for an Enumerated value indicating the number of decimal places to use when displaying symbols
		/// </summary>
		/// <remarks>Defaults to the highest precision</remarks>
		public IEnumParameter<GPSymbolReadout> SymbolReadout
		{
			// Exposed as SymbolReadout, while the parameter member is SymReadout.
			get { return m_parameters.SymReadout; }
		}

		/// <summary>
		/// Sweep time/division parameter for overview graph (Symbols or Time as selected by TimeUnits)
		/// </summary>
		public INumericParameter TimeScale
		{
			get { return m_parameters.TimeScale; }
		}

		/// <summary>
		/// Time offset for overview graph (Symbols or Time as selected by TimeUnits)
		/// </summary>
		public INumericParameter TimeOffset
		{
			// TimeOffset forwards to the parameter member TimeStart. The two names refer to the
			// same cell.
			get { return m_parameters.TimeStart; }
		}

		/// <summary>
		/// Reset TimeScale to original default values.
		/// </summary>
		public IBooleanParameter ResetTimeScale
		{
			get { return m_parameters.ResetTimeScale; }
		}

		/// <summary>
		/// Selects graph graticule time axis
		/// </summary>
		public IAxisWindow TimeAxisWindow
		{
			get { return m_parameters.TimeAxisWindow; }
		}

		/// <summary>
		/// Horizontal sweep time/division parameter for individual graphs (Symbols or Time as selected by TimeUnits)
		/// </summary>
		public INumericParameter DiagramHorizontalScale
		{
			get { return m_parameters.DiagramHorizontalScale; }
		}

		/// <summary>
		/// Horizontal Offset for the time (deprecated) or  symbol diagrams. This is set by the
		/// symbol zoom function.
		/// </summary>
		/// <remarks>Previously this was used for the selection of the rectangle on the symbol diagram and derived sweep time.
		/// The symbol zoom function for this has also been removed.</remarks>
		public INumericParameter DiagramHorizontalOffset
		{
			get { return m_parameters.DiagramHorizontalOffset; }
		}

		/// <summary>
		/// Reset time scale parameter for individual graphs (Symbols or Time as selected by TimeUnits) - graph graticule is reset
		/// </summary>
		public IBooleanParameter ResetDiagramHorizontalScale
		{
			get { return m_parameters.ResetDiagramHorizontalScale; }
		}

		/// <summary>
		/// Selects individual graphs time axis - either Symbols or Time
		/// </summary>
		public IAxisWindow DiagramHorizontalAxisWindow
		{
			get { return m_parameters.DiagramHorizontalAxisWindow; }
		}

		/// <summary>
		/// Swaps the I and Q signals
		/// </summary>
		public IBooleanParameter SwapIQ
		{
			get { return m_parameters.SwapIQ; }
		}

		/// <summary>
		/// The desired demodulation bandwidth (Hz) used when the demodulation bandwidth is being set
		/// to manual mode.
		/// </summary>
		public INumericParameter DemodBW
		{
			get { return m_parameters.DemodBW; }
		}

		/// <summary>
		/// The frequency deviation expected for FSK modulations. Negative value here allow a greater
		/// amount of slop in the expected frequency errors.
		/// </summary>
		public INumericParameter FSKFrequencyDeviation
		{
			// Forwards to FSKFreqDeviation. A negative value widens the tolerance for expected
			// frequency errors.
			get { return m_parameters.FSKFreqDeviation; }
		}

		/// <summary>
		/// The desried FSK decoding format. Normally this should be set to Auto 
		/// </summary>
		public IEnumParameter<GPFSKDecodingFormat> FSKDecodingFormat
		{
			// Forwards to FSKDecFormat.
			get { return m_parameters.FSKDecFormat; }
		}

		/// <summary>
		/// Boolean to indicate that a search of symbol timing will be tried for FSK
		/// modulations.
		/// </summary>
		/// <remarks>Setting this value to true makes the measurement slow, but should
		/// make for better symbols and frequency deviation estimations.</remarks>
		public IBooleanParameter FSKSymbolTimingSearch
		{
			// Forwards to FSKSymTimSearch. Turning it on slows the measurement.
			get { return m_parameters.FSKSymTimSearch; }
		}

		/// <summary>
		/// Test if the given modulation type is a FSK
		/// </summary>
		/// <remarks>this simply makes (modType == GPModulationType.FSK_2) || (modType == GPModulationType.FSK_4)</remarks>
		/// <param name="modType">the modulation type to test</param>
		/// <returns>true if modType is one of the FSK types</returns>
		public bool IsFSK(GPModulationType modType)
		{
			// Only FSK_2 and FSK_4 count as FSK here.
			return m_parameters.IsFSK(modType);
		}

		/// <summary>
		/// Translate 2 or 4 FSK modulations into that number
		/// </summary>
		/// <remarks>2 for GPModulationType.FSK_2, 4 for GPModulationType.FSK_4
		/// 0 otherwise</remarks>
		/// <param name="modType">translate this modulation type. If it isn't FSK, 0 is returned</param>
		/// <returns>the FSK value translated from modType</returns>
		public int GetFSKNumber(GPModulationType modType)
		{
			// Returns 2 or 4 for the FSK types and 0 for every other modulation, so callers must
			// handle 0.
			return m_parameters.GetFSKNumber(modType);
		}

		/// <summary>
		/// The type of modulation index entered by the user when ModType == GPModulationType.CPM.
		/// </summary>
		/// <remarks>The Index/Deviation modulation index is what the user gave in the measurement window. InternalPeak
		/// is the different modulation index which is equal to 0.5* Index/Deviation</remarks>
		public IEnumParameter<GPCPMModulationIndex> CPMModulationIndex
		{
			// With Index/Deviation selected, the internal peak index is half the entered value.
			// For example, an entered 0.3 becomes 0.15.
			get { return m_parameters.CPMModulationIndex; }
		}

		/// <summary>
		/// The CPM modulation index - assuming the CPMModulationIndex type is set to Index/Deviation this will
		/// read as 0.3 but the measurement will then use 0.15 the InternalPeak as the measurement index.
		/// </summary>
		/// <remarks>Generally used to make requests of the measurement and as something used for setting
		/// up the measurement filters. Only meaningful when ModType == GPModulationType.CPM. This value is
		/// always one of the allowed modulation indexen of the enum MTAModIndex</remarks>
		public INumericParameter CPMModulationIndexNumber
		{
			// Only meaningful when ModType is CPM. It reads the user value, such as 0.3, while the
			// measurement uses half of it.
			get { return m_parameters.CPMModulationIndexNumber; }
		}

		/// <summary>
		/// Interface to prvvide access to the user defined IQ impulse responses shapes for measurement
		/// and reference filters
		/// </summary>
		public IUserFilters UserFilters
		{
			get { return m_parameters.UserFilters; }
		}

		/// <summary>
		/// The number of bits in a symbol based upon GPDemodCells.ModulationType.
		///</summary>
		/// <remarks>If ModulationType is <see cref="GPModulationType.CPM"/>, this returns the number
		/// of bits per symbol based on the internal PEAK modulation index. This result won't be correct if the user
		/// requests the Index/Deviation modulation index kind.</remarks>
		public int BitsPerSymbol
		{
			// For CPM this is based on the internal peak index, so it will not match a user's
			// Index/Deviation entry.
			get { return m_parameters.BitsPerSymbol; }
		}

		/// <summary>
		/// The number of digits a symvol takes up. More than one digit will be needed if 
		/// GPDemodCells.SymbolCoding is GPSymbolCoding.GrayCoded
		/// </summary>
		public int DigitsPerSymbol
		{
			// Can be greater than one when SymbolCoding is GrayCoded.
			get { return m_parameters.DigitsPerSymbol; }
		}

		/// <summary>
		/// Interface to the parameters controlling the user symbol map
		/// </summary>
		public IUserSymbolMapParameters UserSymbolMapParameters
		{
			get { return m_parameters.UserSymbolMapParameters; }
		}

		/// <summary>
		/// Determine if given modulation type is one of the offset QPSK types.
		/// </summary>
		/// <remarks>Returns true for modType in {GPModulationType.OQPSK, GPModulationType.OQPSK_EDGE,
		/// GPModulationType.DBPSK_EDGE, GPModulationType.DQSPK_EDGE}</remarks>
		/// <param name="modType">given modulaiton type</param>
		/// <returns>true if given modulation type is one of the offset QPSK types</returns>
		public bool IsOffsetQPSK(GPModulationType modType)
		{
			return m_parameters.IsOffsetQPSK(modType);
		}

		/// <summary>
		/// Flag indicating if any Q offset should be removed prior to measurement
		/// </summary>
		/// <remarks>Defaults to false. This defaults based upon
		/// <see cref="GPModulationType.IsOffsetQPSK"/> which indicates the
		/// modulation type supports a Q offset which should usually be removed prior to the measurement</remarks>
		public IBooleanParameter RemoveQOffset
		{
			get { return m_parameters.RemoveQOffset; }
		}

		/// <summary>
		/// Flag indicating that the symbol position location enumerator should be created and
		/// issued for the give modulation type
		/// </summary>
		/// <remarks>This is true if <c>modType == DigitalModulationType.OFDMA</c></remarks>
		/// <returns>true if the a symbo position location should be issued for modType</returns>
		public bool IsSymbolPositionLocationIssued(GPModulationType modType)
		{
			// The OFDMA check itself lives in the parameter cells.
			return m_parameters.IsSymbolPositionLocationIssued(modType);
		}

		/// <summary>
		/// Tells the algorithm where the symbol is assumed to live inside the symbol window.
		/// </summary>
		public IEnumParameter<GPSymbolPositionType> SymbolPositionLocation
		{
			get { return m_parameters.SymbolPositionLocation; }
		}
		#endregion
	}
}
