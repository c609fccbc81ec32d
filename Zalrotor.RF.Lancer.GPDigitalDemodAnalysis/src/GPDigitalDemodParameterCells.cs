/*
 * Builds the cells that hold every setting of a general-purpose digital demodulation analysis, and
 * keeps them consistent as the user or a preset changes them. CreateChildren creates each cell
 * with its default, range and step sizes and attaches an update function. CreateDependencies wires
 * which cells react to which, so that each update function runs when one of its dependees reports
 * a change reason. The Update override and the private update functions then derive values such as
 * bits per symbol, filter ranges, bandwidth limits and mirrored UI filter choices.
 * Wireless-standard presets are read from an XML file in the plugins directory through the shared
 * m_file object, which each operation opens and then closes again.
 */
using System;
using System.Xml.Schema;
using System.Diagnostics;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// This class defines the parameter interface to the Digital Demodulation class
    /// </summary>
    public class GPDigitalDemodParameterCells : ParameterCellsBase, IGPDigitalDemodParameters
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public GPDigitalDemodParameterCells(
            InstrumentStateDatabase ISDB, string name,
            IAnalysis analysis, GPDemodResultCells resultCells)
            : base(ISDB, name, analysis)
        {
            // The analysis is kept so that CreateChildren can hand it to the user symbol map
            // cells. The result cells must be stored before any initialization runs, because the
            // time-scale cells read m_results.SymbolOffset and the Initialize override only
            // proceeds when m_results is set.
            m_analysis = analysis;
            m_results = resultCells;

            // A base call is bound at compile time to ParameterCellsBase.Initialize, not to the
            // override below, so the fields above are assigned before that call.
            base.Initialize();
        }

		/// <summary>
		/// Creates every child cell in a fixed order. The order matters: the symbol rate cell must
		/// exist before the time units converter and the analysis length adaptors that use it, the
		/// time units cell before the time-scale cells, and the filter cells before the filter
		/// parameter that depends on them. GetWirelessStandards reads m_file, so the file object
		/// must already exist when this runs.
		/// </summary>
		public override void CreateChildren()
		{
			// The base children are created first, so the cells added below come after them.
			base.CreateChildren();

            // The `as` cast yields null when the system parameters are not
            // ILancerAnalysisParameters, and the later reads of parent.AnalysisTiming would then
            // throw, so the analysis must supply that interface.
            ILancerAnalysisParameters parent =
                this.Analysis.SystemParameters as ILancerAnalysisParameters;

            // The key counts as enabled when either of two software options is on. When it is off,
            // the modulation type range and the list of wireless standards below are both trimmed.
            bool isKeyEnabled = Zalrotor.RF.RSA.Shared.RSASystem.System.Options.EnabledOptions.SoftwareOptionEnabled(16) ||
                Zalrotor.RF.RSA.Shared.RSASystem.System.Options.EnabledOptions.SoftwareOptionEnabled(89);

            // These modulation types are removed from the ModType range when the key is off.
            GPModulationType[] excludedModTypes = new GPModulationType[]
            {
                GPModulationType.SOQPSK, GPModulationType.SBPSK, GPModulationType.CPM
            };
            // String prefixes matching the excluded types, used to drop wireless standards whose
            // names begin with them; this list and the enum list above have to be kept in step.
            string[] excluded = new string[] { "SOQPSK", "SBPSK", "CPM" };

            //
            // Symbol Rate
            //
            m_symbolRate = new NumericCell(ISDB, "symRate", 3840000, 3840000, 0);
            // The symbol rate defaults to 3,840,000 Hz with a floor of 100 Hz. Both step sizes are
            // given as proportions (0.01 fine, 0.1 coarse) rather than fixed sizes.
            m_symbolRate.Minimum = 100;
            m_symbolRate.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            m_symbolRate.InitIncrementProportion(IncrementPolicySet.Fine, 0.01m);
            m_symbolRate.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            m_symbolRate.InitIncrementProportion(IncrementPolicySet.Coarse, 0.1m);
            m_symbolRate.SetDisplayAttributes(new DisplayAttributes("Symbol Rate",
                UnitsType.Hz, MetricPrefix.Auto));
            // Adding the InheritedSameAnalysisType flag places the cell in that save subset;
            // Update later sets or clears this same flag on mode-specific cells when the
            // modulation type changes.
            m_symbolRate.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            // The cell must be a child before the converter below is built on it.
            AddChild(m_symbolRate);

            // One converter built on the symbol rate cell is shared by both analysis length
            // adaptors, so conversions between seconds and symbols follow the current symbol rate.
            TimeUnitsConverter timeUnitsConverter = new TimeUnitsConverter(m_symbolRate, true);

            //
            // Time Units
            //
            m_timeUnits = new EnumCell<AnalysisTimeUnits>(ISDB, "timeUnits",
                AnalysisTimeUnits.Symbols, AnalysisTimeUnits.Symbols);
            // Symbols is the default unit; when this cell changes, UpdateAnalysisLength switches
            // the base units of both adaptors.
            m_timeUnits.SetDisplayAttributes("Time Units");
            m_timeUnits.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            AddChild(m_timeUnits);

            //
            // Analysis Length
            //
            m_analysisLengthRequested = CreateUnitsAdaptor(parent.AnalysisTiming.LengthRequested, timeUnitsConverter);
            // The adaptor wraps the parent's requested-length cell. UpdateAnalysisLength runs on
            // it to move its base units between seconds and a plain symbol count.
            m_analysisLengthRequested.UpdateFunction =
                new Cell.CellUpdateFunction(UpdateAnalysisLength);
            AddChild(m_analysisLengthRequested);

            // The actual-length adaptor wraps the parent's actual-length cell and shares the same
            // converter and update function as the requested-length adaptor.
            m_analysisLengthActual = CreateUnitsAdaptor(parent.AnalysisTiming.LengthActual, timeUnitsConverter);
            m_analysisLengthActual.UpdateFunction =
                new Cell.CellUpdateFunction(UpdateAnalysisLength);
            AddChild(m_analysisLengthActual);

            //
            // Modulation Type
            //

            ModType = new EnumCell<GPModulationType>(ISDB, "modType",
                GPModulationType.QPSK, GPModulationType.QPSK);
            // QPSK is both the initial and the default modulation type.
            ModType.SetDisplayAttributes("Modulation Type");
            ModType.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            // Without the key, the range is every GPModulationType value minus SOQPSK, SBPSK and
            // CPM. List.Remove deletes only the first match and does nothing when the value is
            // absent, so the loop cannot fail on a missing entry.
            if (!isKeyEnabled)
            {
                List<GPModulationType> modTypes = new List<GPModulationType>(
                    Enum.GetValues(typeof(GPModulationType)) as GPModulationType[]);
                foreach (GPModulationType excludedModType in excludedModTypes)
                {
                    modTypes.Remove(excludedModType);
                }
                // Only the unlicensed case sets a range here; with the key on, the cell keeps the
                // range it was created with.
                ModType.Range = modTypes.ToArray();
            }
            AddChild(ModType);

            // Points per Symbol

            PointsPerSymbol = new EnumCell<GPPointsPerSymbol>(ISDB,
                "ptsPerSym", GPPointsPerSymbol.Four, GPPointsPerSymbol.Four);
            // Four is both the initial and the default value; UpdatePointsPerSymbol narrows the
            // allowed set for some modulation types.
            PointsPerSymbol.SetDisplayAttributes("Points Per Symbol");
            PointsPerSymbol.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            PointsPerSymbol.UpdateFunction =
                new Cell.CellUpdateFunction(UpdatePointsPerSymbol);
            // This dependency makes UpdatePointsPerSymbol run when ModType changes, which is the
            // only change it acts on.
            PointsPerSymbol.MakeDependentOn(this.ModType);
            // The full range is captured once and two shorter copies are made from it by dropping
            // leading entries. With N entries in the full range, the first copy holds entries 1 to
            // N-1 and the second holds entries 2 to N. Both rely on the order of the full range,
            // and the full range must hold at least two entries, since a negative array length
            // throws.
            m_fullRange = PointsPerSymbol.Range;
            m_restrictedRange248 = new GPPointsPerSymbol[m_fullRange.Length - 1];
            for (int j = 1; j < m_fullRange.Length; j++)
			{
				m_restrictedRange248[j - 1] = m_fullRange[j];
			}
            m_restrictedRange48 = new GPPointsPerSymbol[m_fullRange.Length - 2];
            for (int j = 2; j < m_fullRange.Length; j++)
            {
                m_restrictedRange48[j - 2] = m_fullRange[j];
            }

            AddChild(PointsPerSymbol);

            // Symbol Coding

            SymbolCoding = new EnumCell<GPSymbolCoding>(ISDB,
                "symCod", GPSymbolCoding.None, GPSymbolCoding.None);
            // SetWirelessSettingCells writes this cell as Differential or None, taken from the
            // preset's DataDifferential flag.
            SymbolCoding.SetDisplayAttributes("Symbol Coding");
            SymbolCoding.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            AddChild(SymbolCoding);

            // Sync Word

            SyncWordEntry = new BooleanCell(ISDB, "syncEntry", false, false);
            // No save-subset flag is added to this cell, unlike the sync word cell itself.
            SyncWordEntry.SetDisplayAttributes("Use Sync Word");

            AddChild(SyncWordEntry);

            // An empty short array serves as both the initial and the default sync word.
            ShortArray sync_array = new ShortArray();
            SyncWord = new ShortArrayCell(ISDB, "sync", sync_array, sync_array);
            SyncWord.SetDisplayAttributes("Sync Word");
            SyncWord.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            AddChild(SyncWord);

            // Channelization Filter Bandwidth
            
            EnableChannelFilterBandwidth = new BooleanCell(ISDB, "EnableChannelFilter", false, false);
            // The channelization filter is off by default. UpdateChannelizationFilterBW keeps the
            // bandwidth cell in auto whenever this flag is false.
            EnableChannelFilterBandwidth.SetDisplayAttributes("Use Channelization Filter");
            AddChild(EnableChannelFilterBandwidth);

            // The channelization filter bandwidth defaults to 105,000,000 Hz.
            this.ChannelizationFilterBW = new NumericCell(
                ISDB, "chanFilt", 105000000, 105000000);

            ChannelizationFilterBW.InitializeAuto(false, false);

            this.ChannelizationFilterBW.SetDisplayAttributes(new DisplayAttributes("Chan Filter BW", UnitsType.Hz,
				MetricPrefix.Auto, RoundMode.Significant, 0));

            // The floor is 100 Hz; coarse steps are 100,000 Hz and fine steps 100 Hz.
            this.ChannelizationFilterBW.MinimumDecimal = 100;
            this.ChannelizationFilterBW.InitIncrementSize(IncrementPolicySet.Coarse, 100000m);
            ChannelizationFilterBW.InitIncrementSize(IncrementPolicySet.Fine, 100);

            ChannelizationFilterBW.UpdateFunction =
                new Cell.CellUpdateFunction(UpdateChannelizationFilterBW);
            // The dependency lets UpdateChannelizationFilterBW see changes to the enable flag.
            ChannelizationFilterBW.MakeDependentOn(EnableChannelFilterBandwidth);
            

            AddChild(ChannelizationFilterBW);

            // Measurement Filter

            MeasurementFilter = new EnumCell<GPFilterType>(ISDB, "measFil",
                GPFilterType.RootRaisedCosine, GPFilterType.RootRaisedCosine);
            // MeasurementFilter holds the filter actually used. It is paired with
            // m_measurementFilterForUI below, and the two update functions copy values between
            // them.
            MeasurementFilter.SetDisplayAttributes("Meas Filter");
            MeasurementFilter.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            MeasurementFilter.UpdateFunction = new Cell.CellUpdateFunction(UpdateMeasurementFilter);
            AddChild(MeasurementFilter);

            // The UI copy is not savable. Its range adds a ManageUserFilters entry, and it carries
            // user-filter labels as alternate strings, so the real choice is saved only through
            // MeasurementFilter.
            m_measurementFilterForUI = new EnumCell<GPFilterType>(ISDB, "measFilForUI",
                GPFilterType.RootRaisedCosine, GPFilterType.RootRaisedCosine);
            m_measurementFilterForUI.SetDisplayAttributes("Meas Filter");
            m_measurementFilterForUI.Savable = false;
            m_measurementFilterForUI.UpdateFunction = new Cell.CellUpdateFunction(UpdateMeasurementFilterForUI);
            AddChild(m_measurementFilterForUI);

            // Reference Filter

            ReferenceFilter = new EnumCell<GPFilterType>(ISDB, "refFil",
                GPFilterType.RaisedCosine, GPFilterType.RaisedCosine);
            // The reference filter defaults to RaisedCosine and has its own UI copy, kept in step
            // the same way as the measurement filter.
            ReferenceFilter.SetDisplayAttributes("Ref Filter");
            ReferenceFilter.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            ReferenceFilter.UpdateFunction = new Cell.CellUpdateFunction(UpdateReferenceFilter);
            AddChild(ReferenceFilter);

            m_referenceFilterForUI = new EnumCell<GPFilterType>(ISDB, "refFilForUI",
                GPFilterType.RaisedCosine, GPFilterType.RaisedCosine);
            m_referenceFilterForUI.SetDisplayAttributes("Ref Filter");
            m_referenceFilterForUI.Savable = false;
            m_referenceFilterForUI.UpdateFunction = new Cell.CellUpdateFunction(UpdateReferenceFilterForUI);
            AddChild(m_referenceFilterForUI);

            // Filter Parameter

            FilterParameter = new NumericCell(ISDB,
                "filtParam", 0.22m, 0.22m, 3);
            // The filter parameter defaults to 0.22 and is limited to 0.001 to 1, with steps of
            // 0.1 coarse and 0.01 fine. UpdateFilterParameter switches its auto state according to
            // the chosen filters.
            FilterParameter.InitializeAuto(false, false);
            DisplayAttributes FilterParameterAtt =
				new DisplayAttributes(
                "filtParam", "Filter Param",
                UnitsType.None, MetricPrefix.None, RoundMode.Significant, -3);
            FilterParameter.SetDisplayAttributes(FilterParameterAtt);
            FilterParameter.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;

            FilterParameter.InitRange(0.001m, 1);

            FilterParameter.InitIncrementSize(IncrementPolicySet.Coarse, 0.1m);
            FilterParameter.InitIncrementSize(IncrementPolicySet.Fine, 0.01m);

            FilterParameter.UpdateFunction =
                new Cell.CellUpdateFunction(UpdateFilterParameter);
            // These two dependencies are registered again, together with one on ModType, in
            // CreateDependencies.
            FilterParameter.MakeDependentOn(MeasurementFilter);
            FilterParameter.MakeDependentOn(ReferenceFilter);

            AddChild(FilterParameter);

            //
            // Visible Filter Parameter
            //
            m_visibleFilterParameter = new BooleanCell(ISDB,
                "visibleFilterParameter", true, true);
            // This flag is not savable; UpdateVisibleFilterParameter recomputes it from the two
            // filter choices.
            m_visibleFilterParameter.Savable = false;
            m_visibleFilterParameter.UpdateFunction =
                new Cell.CellUpdateFunction(UpdateVisibleFilterParameter);
            this.AddChild(m_visibleFilterParameter);

            //
            // Measurement BW
            //
            m_measurementBW = new NumericCell(
                ISDB, "measurementBW", 20000000, 20000000);

            // The measurement bandwidth defaults to 20,000,000 Hz and starts in auto.
            // UpdateMeasurementBW enforces its lower bound, while UpdateMeasBWType keeps it and
            // m_measBWSelection consistent.
            m_measurementBW.InitializeAuto(true, true);

            DisplayAttributes measBWParameterAtt =
                new DisplayAttributes(
                "measurementBW", "Measurement BW",
                UnitsType.Hz, MetricPrefix.Auto,
                RoundMode.None, 4);
            m_measurementBW.SetDisplayAttributes(measBWParameterAtt);

            m_measurementBW.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;

            // The fine step is given as a proportion of 0.01; the coarse step uses the Incr125
            // policy.
            m_measurementBW.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            m_measurementBW.InitIncrementProportion(IncrementPolicySet.Fine, 0.01m);
            m_measurementBW.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);
            m_measurementBW.UpdateFunction =
                new Cell.CellUpdateFunction(UpdateMeasurementBW);

            this.AddChild(m_measurementBW);

            //
            // Measurement BW Selection
            //
            m_measBWSelection = new EnumCell<MeasurementBWType>(ISDB,
                "measBWSelection", MeasurementBWType.Auto, MeasurementBWType.Auto);
            
            // The selection depends on itself so that UpdateMeasBWType also runs when the
            // selection is changed directly, which is the case handled in its second branch.
            m_measBWSelection.MakeDependentOn(m_measBWSelection);
            m_measBWSelection.UpdateFunction =
                new Cell.CellUpdateFunction(UpdateMeasBWType);

            AddChild(m_measBWSelection);

            //
            // Burst Mode
            //
            BurstMode = new EnumCell<GPBurstMode>(ISDB, "burstMode", GPBurstMode.Off, GPBurstMode.Off);
            // Burst detection is off by default.
            BurstMode.SetDisplayAttributes("Burst Mode");
            BurstMode.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;

            AddChild(BurstMode);

            // Burst Detect Threshold

            BurstThreshold = new NumericCell(
                ISDB, "burstTh", -20, -20);

            // The threshold is in dBm, defaults to -20 and is limited to -100 to -10, with steps
            // of 1 fine and 10 coarse.
            BurstThreshold.SetDisplayAttributes(
                "burstTh", "Burst Threshold",
                UnitsType.dBm);
            BurstThreshold.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;

            BurstThreshold.InitRange(-100, -10);

            BurstThreshold.InitIncrementSize(IncrementPolicySet.Fine, 1);
            BurstThreshold.InitIncrementSize(IncrementPolicySet.Coarse, 10);

            AddChild(BurstThreshold);

            //
            // Freq Offset Mode
            //
            FreqErrorType = new EnumCell<GPFrequencyErrorType>(ISDB,
                "fErrTyp", GPFrequencyErrorType.Auto, GPFrequencyErrorType.Auto);

            // The offset mode and ManualFreqError mirror each other: Auto mode sets the number's
            // auto flag, and changing that flag sets the mode back.
            FreqErrorType.SetDisplayAttributes("Freq Offset Mode");
            FreqErrorType.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;

            FreqErrorType.UpdateFunction = new Cell.CellUpdateFunction(UpdateFreqErrorType);
            AddChild(FreqErrorType);

            //
            // Frequency Offset
            //
            ManualFreqError = new NumericCell(ISDB,
                "manFErr", 0, 0, 6);
            // The frequency offset starts at 0 in auto. UpdateManualFreqError sets its limits to
            // plus or minus half the maximum measurement bandwidth and clamps manual values.
            ManualFreqError.InitializeAuto(true, true);

          
            ManualFreqError.SetDisplayAttributes(new DisplayAttributes(
                "manFErr", "Freq Offset",
                UnitsType.Hz,
                MetricPrefix.Auto, RoundMode.None, 4));
            ManualFreqError.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;

            // Steps are 1 Hz fine and 1000 Hz coarse.
            ManualFreqError.InitIncrementSize(IncrementPolicySet.Fine, 1);
            ManualFreqError.InitIncrementSize(IncrementPolicySet.Coarse, 1000);
            ManualFreqError.UpdateFunction =
                new Cell.CellUpdateFunction(UpdateManualFreqError);

            AddChild(ManualFreqError);
            //
            // EVM Normalize
            //
            EVMNormalization = new EnumCell<GPEVMNormalization>(ISDB,
                "evmNorm", GPEVMNormalization.MaxSymbolMagnitude, GPEVMNormalization.MaxSymbolMagnitude);

            // Update removes this cell from the InheritedSameAnalysisType subset for FSK
            // modulations and restores it for all others.
            EVMNormalization.SetDisplayAttributes("EVM Normalize");
            EVMNormalization.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;

            AddChild(EVMNormalization);
            //
            // Trace Averaging
            //
            EnableTraceAveraging = new BooleanCell(ISDB,
                "traceAvg", false, false);
            EnableTraceAveraging.SetDisplayAttributes("Trace Averaging");
            EnableTraceAveraging.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            AddChild(EnableTraceAveraging);

            // Trace Count

            m_processedTraceCells = new ProcessedTraceCells(ISDB,
                "gpDemodTraceParams", "gpDemodUnused",
                TraceSelection.Trace1, null, null,
                true, true);
            // Clearing the flag keeps the trace settings out of the InheritedSameAnalysisType
            // subset, unlike most cells here.
            m_processedTraceCells.SaveSubsetMembership &= ~SaveSubset.InheritedSameAnalysisType;
            this.AddChild(m_processedTraceCells);

            //
            // Wireless Standards
            //
            RSAArray<string> wirelessStandards = GetWirelessStandards();

            // Only show the part of wireless standards on Analysis mode

            if (!isKeyEnabled)
            {
                // Each name is upper-cased and dropped when it starts with any excluded prefix.
                // For example, a standard named "sbpsk test" becomes "SBPSK TEST", matches "SBPSK"
                // and is removed, while "QPSK test" is kept.
                List<string> wirelessStandardsOnAnalysis = new List<string>();
                foreach (string standard in wirelessStandards)
                {
                    bool shouldAddToAnalysisMode = true;
                    foreach (string str in excluded)
                    {
                        if (standard.ToUpper().StartsWith(str))
                        {
                            shouldAddToAnalysisMode = false;
                            break;
                        }
                    }
                    if (!shouldAddToAnalysisMode)
                        continue;
                    wirelessStandardsOnAnalysis.Add(standard);
                }
                // The filtered names replace the full list; when the key is enabled, every name
                // read from the file is kept.
                wirelessStandards = new RSAArray<string>(wirelessStandardsOnAnalysis);
            }

            // The list comes from the file at creation time, so the cell is read-only and is never
            // saved, touched or reset to defaults.
            WirelessStandards = new StringArrayCell(ISDB, "stds", wirelessStandards.ToArray(), wirelessStandards.ToArray());
            WirelessStandards.ReadOnly = true;
            WirelessStandards.Savable = false;
            WirelessStandards.Touchable = false;
            WirelessStandards.Defaultable = false;
            AddChild(WirelessStandards);

            // Radix

            SymReadout = new EnumCell<GPSymbolReadout>(ISDB,
                "symReadout", GPSymbolReadout.Binary, GPSymbolReadout.Binary);
            // The radix, together with the modulation type, sets digitsPerSymbol in Update.
            SymReadout.SetDisplayAttributes("Radix");
            SymReadout.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            AddChild(SymReadout);

            //
            // Analysis Time
            //
            m_timeCells = new TimeScaleCells(ISDB, "gpddTime",
                m_timeUnits, parent.AnalysisTiming.LengthRequested,
                parent.AnalysisTiming.Offset, this.SymbolRate,
                m_results.SymbolOffset, 9);

            // The time-scale cells combine the time units, the parent's requested length and
            // offset, the symbol rate and the results' symbol offset, so m_results must not be
            // null here. UpdateTimeScale keeps their window on the analysis span while the scale
            // is in auto.
            m_timeCells.UpdateFunction =
                new Cell.CellUpdateFunction(UpdateTimeScale);
            AddChild(m_timeCells);

            //
            // Diagram Horizontal Scale
            //
            m_diagramHorizontalScale = new NumericCell(ISDB,
                "diagramHorizScale", 4, 4);

            // The diagram scale is a whole number from 1 to 16, defaults to 4 and steps by 1 at
            // both step sizes.
            m_diagramHorizontalScale.InitializeAuto(true, true);
            m_diagramHorizontalScale.IntegerMode = true;
            m_diagramHorizontalScale.InitRange(1,16);
            m_diagramHorizontalScale.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_diagramHorizontalScale.InitIncrementSize(IncrementPolicySet.Coarse, 1);

            m_diagramHorizontalScale.SetDisplayAttributes(new DisplayAttributes("Diagram Horizontal Scale", UnitsType.None, MetricPrefix.None));
            m_diagramHorizontalScale.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;

            AddChild(m_diagramHorizontalScale);

            //
            // Diagram Horizontal Offset
            //
            m_diagramHorizontalOffset = new NumericCell(ISDB,
                "diagramHorizOffset", 0, 0, 1);

            // The offset range is pinned to 0 to 0, and the cell is read-only and not savable.
            m_diagramHorizontalOffset.InitializeAuto(true, true);

            m_diagramHorizontalOffset.InitRange(0,0);

            m_diagramHorizontalOffset.InitIncrementSize(IncrementPolicySet.Fine, 0.1m);
            m_diagramHorizontalOffset.InitIncrementSize(IncrementPolicySet.Coarse, 1);

            m_diagramHorizontalOffset.SetDisplayAttributes(new DisplayAttributes("Diagram Horizontal Offset", UnitsType.None, MetricPrefix.None));
            m_diagramHorizontalOffset.ReadOnly = true;
            m_diagramHorizontalOffset.Savable = false;

            AddChild(m_diagramHorizontalOffset);

            //
            // Reset Diagram Horizontal Scale
            //
            m_resetDiagramHorizontalScale = new TriggerCell(ISDB,
                "resetDiagramHorizScale");

            // Changing this trigger makes Update restore the diagram scale and offset to their
            // defaults. The axis window built after it takes the trigger together with the offset
            // and scale cells, using mid offset mode.
            m_resetDiagramHorizontalScale.Defaultable = false;
            m_resetDiagramHorizontalScale.Touchable = false;

            AddChild(m_resetDiagramHorizontalScale);

            //
            // Diagram Horizontal Axis Window
            //
            m_diagramHorizontalAxisWindow = new AxisWindow(
                this.m_diagramHorizontalOffset,
                this.m_diagramHorizontalScale,
                OffsetMode.Mid,
                this.m_resetDiagramHorizontalScale);
            
            /* Swap IQ
            */
            SwapIQ = new BooleanCell(ISDB, "swapIQ",
                false, false);
            // The IQ swap setting is one of the settings-change parameters registered in
            // CreateDependencies.
            SwapIQ.SetDisplayAttributes("Swap IQ");
            SwapIQ.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            AddChild(SwapIQ);

            /*
             * Demod BW
             */
            m_demodBW = new NumericCell(
                ISDB, "demodBW", 0, 0);

            // The demod bandwidth defaults to 0 and is not savable. UpdateManualFreqError uses it
            // to limit the frequency offset while the measurement bandwidth is in auto.
            m_demodBW.SetDisplayAttributes(new DisplayAttributes(
                "demodBW", "Demod BW",
                UnitsType.Hz, MetricPrefix.Auto,
                RoundMode.None, 4));
            m_demodBW.Savable = false;

            this.AddChild(m_demodBW);

            //
            // Settings Auto Changed
            //
            m_settingsAutoChanged = new TriggerCell(ISDB,
                "settingsAutoChanged");
            // This trigger is set by UpdateSettingsAutoChanged whenever an automatic or clamped
            // value moves. It is also registered as a settings-change parameter, so such moves
            // count as settings changes.
            m_settingsAutoChanged.Defaultable = false;
            m_settingsAutoChanged.Touchable = false;
            m_settingsAutoChanged.UpdateFunction =
                new Cell.CellUpdateFunction(this.UpdateSettingsAutoChanged);
            AddChild(m_settingsAutoChanged);

            //
            // FSK Frequency Deviation
            //
            m_fskFreqDeviation = new NumericCell(ISDB,
                "fskFreqDev", 0, 0, 6);
            // The FSK deviation starts at 0 in auto with a floor of 1 Hz.
            // UpdateFSKFrequencyDeviation sets its ceiling to the measurement bandwidth's maximum.
            m_fskFreqDeviation.InitializeAuto(true, true);
          
            m_fskFreqDeviation.SetDisplayAttributes(new DisplayAttributes(
                "fskFreqDev", "FSK Freq Deviation",
                UnitsType.Hz,
                MetricPrefix.Auto, RoundMode.None, 4));
            m_fskFreqDeviation.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;

            m_fskFreqDeviation.MinimumDecimal = 1;

            m_fskFreqDeviation.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_fskFreqDeviation.InitIncrementSize(IncrementPolicySet.Coarse, 1000);
            m_fskFreqDeviation.UpdateFunction =
                new Cell.CellUpdateFunction(UpdateFSKFrequencyDeviation);

            AddChild(m_fskFreqDeviation);

            //
            // FSK Decoding Format
            //
			m_fskDecFormat = new EnumCell<GPFSKDecodingFormat>(ISDB,
                "fskDecFormat",
				GPFSKDecodingFormat.NRZ,
				GPFSKDecodingFormat.NRZ);

            // NRZ is the default decoding format; Update adds this cell to the save subset only
            // for FSK modulations.
            m_fskDecFormat.SetDisplayAttributes("FSK Decoding Format");
            m_fskDecFormat.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;

			AddChild(m_fskDecFormat);

            //
            // FSK Symbol Timing Search
            //
            m_fskSymTimSearch = new BooleanCell(ISDB,
                "fskSymTimSearch", true, true);
            // Timing search defaults to on, and SetWirelessSettingCells turns it back on for every
            // preset.
            m_fskSymTimSearch.SetDisplayAttributes("FSK Symbol Timing Search");
            m_fskSymTimSearch.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            AddChild(m_fskSymTimSearch);

            //
            // CPM Modulation Index
            //
            m_cpmModIndex = new EnumCell<GPCPMModulationIndex>(ISDB,
                "cpmModIndex", GPCPMModulationIndex.INDEX_4_16_5_16, GPCPMModulationIndex.INDEX_4_16_5_16);

            // The index enum and the index number below are two views of one choice, each updated
            // from the other. Only the number cell is savable, while Update adds the enum to the
            // InheritedSameAnalysisType subset when CPM is selected.
            m_cpmModIndex.SetDisplayAttributes("CPM Modulation Index");
            m_cpmModIndex.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            m_cpmModIndex.Savable = false;
            m_cpmModIndex.UpdateFunction = new Cell.CellUpdateFunction(UpdateCPMModulationIndex);

            AddChild(m_cpmModIndex);

            //
            // CPM Modulation Index Number
            //
            m_cpmModIndexNumber = new NumericCell(ISDB,
                "cpmModIndexNumber", 1, 1);
            // The index number is a whole number from 1 to 6 that starts in auto;
            // UpdateCPMModulationIndex maps it to the enum.
            m_cpmModIndexNumber.InitializeAuto(true, true);
            m_cpmModIndexNumber.IntegerMode = true;
            m_cpmModIndexNumber.SetDisplayAttributes(new DisplayAttributes("CPM Modulation Index Number", UnitsType.None, MetricPrefix.None));
            this.m_cpmModIndexNumber.SaveSubsetMembership &= ~SaveSubset.InheritedSameAnalysisType;
            m_cpmModIndexNumber.InitRange(1, 6);
            m_cpmModIndexNumber.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_cpmModIndexNumber.InitIncrementSize(IncrementPolicySet.Coarse, 1);
            m_cpmModIndexNumber.UpdateFunction =
                new Cell.CellUpdateFunction(UpdateCPMModulationIndexNumber);

            AddChild(m_cpmModIndexNumber);

            //
            // UserFilters
            //
            m_userFilters = new UserFiltersCell(ISDB, "userFilters", this);
            // The user filters cell receives this object as its owner. Its filter file names are
            // registered as settings-change parameters, and its labels feed the alternate strings
            // of the UI filter cells.
            m_userFilters.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            AddChild(m_userFilters);

            // The user symbol map parameters receive the analysis; uncheckUserSymbolMap clears
            // their use flags before a preset is applied.
            m_userSymbolMapParameters = new UserSymbolMapParametersCells(ISDB,
                "userSymbolMapParameters",
                m_analysis);

            m_userSymbolMapParameters.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            AddChild(m_userSymbolMapParameters);

            //
            // Remove Q Offset
            //
            m_removeQOffset = new BooleanCell(ISDB,
                "removeQOffset", false, false);
            // Update adds this cell to the save subset only for OQPSK and SOQPSK.
            m_removeQOffset.SetDisplayAttributes("Remove Q Offset");
            m_removeQOffset.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            AddChild(m_removeQOffset);

            //
            // Symbol Position Location
            //
            m_symbolPositionLocation = new EnumCell<GPSymbolPositionType>(ISDB,
                    "symbolPositionType", GPSymbolPositionType.PulseEnd, GPSymbolPositionType.PulseEnd);
            // PulseEnd is the default; Update adds this cell to the save subset only for SOQPSK.
            m_symbolPositionLocation.SetDisplayAttributes("Symbol Position Type");
            m_symbolPositionLocation.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            AddChild(m_symbolPositionLocation);

            
		}

		/// <summary>
		/// Create work variables, dependencies, enabling and disabling etc.
		/// </summary>
		public override void CreateDependencies()
		{
			// Runs after the children exist and wires dependencies between them. Each update
			// function only inspects change reasons of cells it depends on, so an update function
			// whose dependee is missing here would never see that change.
			base.CreateDependencies();

            //
            // Analysis Length Requested
            //
            m_analysisLengthRequested.MakeDependentOn(m_timeUnits);
            // Registering the symbol rate as a converter dependee lets the adaptor react when the
            // seconds-to-symbols ratio changes.
            m_analysisLengthRequested.AddConverterDependee(this.m_symbolRate);
            //
            // Analysis Length Actual
            //
            m_analysisLengthActual.MakeDependentOn(m_timeUnits);
            m_analysisLengthActual.AddConverterDependee(m_symbolRate);

            // These two dependencies are the changes UpdateTimeScale tests for.
            this.m_timeCells.MakeDependentOn(this.AnalysisParameters.AnalysisTiming.LengthActual);
            this.m_timeCells.MakeDependentOn(this.AnalysisParameters.AnalysisTiming.Offset);

            //
            // Auto-changing on settings
            //
			AddParameterForSettingsChange(AnalysisParameters.MeasurementFrequency);
			// Every cell passed to AddParameterForSettingsChange counts toward a settings change:
			// measurement frequency, symbol rate, the dump flag, averaging, the filter choices and
			// parameter, modulation type, IQ swap, the channel filter, the auto-changed trigger
			// and all eight user filter file names. A new setting that should count as a change
			// has to be added to this list.
			AddParameterForSettingsChange(this.SymbolRate);
			AddParameterForSettingsChange(AnalysisParameters.DumpParametersAndData);
            AddParameterForSettingsChange(EnableTraceAveraging);
            AddParameterForSettingsChange(FilterParameter);
            AddParameterForSettingsChange(ModType);
            AddParameterForSettingsChange(MeasurementFilter);
            AddParameterForSettingsChange(ReferenceFilter);
            AddParameterForSettingsChange(SwapIQ);
            AddParameterForSettingsChange(EnableChannelFilterBandwidth);
            AddParameterForSettingsChange(ChannelizationFilterBW);
            AddParameterForSettingsChange(m_settingsAutoChanged);
            AddParameterForSettingsChange(m_userFilters.UserMeasFilter1.FileName);
            AddParameterForSettingsChange(m_userFilters.UserMeasFilter2.FileName);
            AddParameterForSettingsChange(m_userFilters.UserMeasFilter3.FileName);
            AddParameterForSettingsChange(m_userFilters.UserMeasFilterOther.FileName);
            AddParameterForSettingsChange(m_userFilters.UserRefFilter1.FileName);
            AddParameterForSettingsChange(m_userFilters.UserRefFilter2.FileName);
            AddParameterForSettingsChange(m_userFilters.UserRefFilter3.FileName);
            AddParameterForSettingsChange(m_userFilters.UserRefFilterOther.FileName);

            //
            // Dependencies
            //
            this.MakeDependentOn(this.m_resetDiagramHorizontalScale);
            // The group depends on the reset trigger, SymReadout and ModType, which are the three
            // cells the Update override checks.
            this.MakeDependentOn(this.SymReadout);
            this.MakeDependentOn(this.ModType);

            // FreqErrorType and ManualFreqError depend on each other: UpdateFreqErrorType reacts
            // to the number's Change6 reason and UpdateManualFreqError reacts to the mode's value
            // change.
            this.FreqErrorType.MakeDependentOn(this.ManualFreqError);

            // ManualFreqError depends on itself, the measurement and demod bandwidths and the
            // symbol rate, which are exactly the inputs UpdateManualFreqError reads when it clamps
            // the offset.
            this.ManualFreqError.MakeDependentOn(this.FreqErrorType);
            this.ManualFreqError.MakeDependentOn(this.ManualFreqError);
            this.ManualFreqError.MakeDependentOn(this.m_measurementBW);
            this.ManualFreqError.MakeDependentOn(this.m_demodBW);
            this.ManualFreqError.MakeDependentOn(this.m_symbolRate);

            // The filter parameter depends on ModType as well as on both filters.
            this.FilterParameter.MakeDependentOn(this.ModType);
            this.FilterParameter.MakeDependentOn(this.MeasurementFilter);
            this.FilterParameter.MakeDependentOn(this.ReferenceFilter);

            this.m_visibleFilterParameter.MakeDependentOn(this.ModType);
            this.m_visibleFilterParameter.MakeDependentOn(this.MeasurementFilter);
            this.m_visibleFilterParameter.MakeDependentOn(this.ReferenceFilter);

            // The measurement bandwidth depends on the frequency offset, itself, the symbol rate
            // and the spectrum span. The span matters only while the selection is LinkToSpan.
            this.m_measurementBW.MakeDependentOn(this.ManualFreqError);
            this.m_measurementBW.MakeDependentOn(this.m_measurementBW);
            this.m_measurementBW.MakeDependentOn(this.m_symbolRate);
            this.m_measurementBW.MakeDependentOn(
                this.AnalysisParameters.SpectrumSpan);

            this.m_measBWSelection.MakeDependentOn(this.m_measurementBW);

            // The auto-changed trigger watches the four cells whose automatic or clamped changes
            // it reports.
            this.m_settingsAutoChanged.MakeDependentOn(this.ManualFreqError);
            this.m_settingsAutoChanged.MakeDependentOn(this.m_measurementBW);

            // The FSK deviation depends on the measurement bandwidth so it can copy that cell's
            // maximum.
            this.m_fskFreqDeviation.MakeDependentOn(this.m_measurementBW);
            this.m_settingsAutoChanged.MakeDependentOn(this.m_fskFreqDeviation);

            // The CPM index and its number depend on each other, so a change to either updates the
            // other.
            this.m_cpmModIndex.MakeDependentOn(this.m_cpmModIndexNumber);
            this.m_cpmModIndexNumber.MakeDependentOn(this.m_cpmModIndex);
            this.m_settingsAutoChanged.MakeDependentOn(this.m_cpmModIndexNumber);

            // MeasurementFilter and MeasurementFilterForUI
            this.MeasurementFilter.MakeDependentOn(this.ModType);
            // MeasurementFilter and its UI copy depend on each other in both directions. The UI
            // copy also depends on itself, so it can undo a ManageUserFilters pick, and on the
            // four user filter labels it shows.
            this.MeasurementFilter.MakeDependentOn(this.m_measurementFilterForUI);
            this.m_measurementFilterForUI.MakeDependentOn(this.ModType);
            this.m_measurementFilterForUI.MakeDependentOn(this.MeasurementFilter);
            this.m_measurementFilterForUI.MakeDependentOn(this.m_measurementFilterForUI);
            this.m_measurementFilterForUI.MakeDependentOn(this.m_userFilters.UserMeasFilter1.Label);
            this.m_measurementFilterForUI.MakeDependentOn(this.m_userFilters.UserMeasFilter2.Label);
            this.m_measurementFilterForUI.MakeDependentOn(this.m_userFilters.UserMeasFilter3.Label);
            this.m_measurementFilterForUI.MakeDependentOn(this.m_userFilters.UserMeasFilterOther.Label);

            // ReferenceFilter and ReferenceFilterForUI
            this.ReferenceFilter.MakeDependentOn(this.ModType);
            // The reference pair is wired the same way as the measurement pair.
            this.ReferenceFilter.MakeDependentOn(this.m_referenceFilterForUI);
            this.m_referenceFilterForUI.MakeDependentOn(this.ModType);
            this.m_referenceFilterForUI.MakeDependentOn(this.ReferenceFilter);
            this.m_referenceFilterForUI.MakeDependentOn(this.m_referenceFilterForUI);
            this.m_referenceFilterForUI.MakeDependentOn(this.m_userFilters.UserRefFilter1.Label);
            this.m_referenceFilterForUI.MakeDependentOn(this.m_userFilters.UserRefFilter2.Label);
            this.m_referenceFilterForUI.MakeDependentOn(this.m_userFilters.UserRefFilter3.Label);
            this.m_referenceFilterForUI.MakeDependentOn(this.m_userFilters.UserRefFilterOther.Label);
        }

		/// <summary>
		/// The basic initialize for parameters
		/// </summary>
		protected override void Initialize()
		{
            // Initialize the index file

			m_file = new NamedSetXMLFile();
			// The XML file object is created before any file access, with the document name and
			// version set. The base initialization runs only once the result cells exist.
			m_file.DocumentName = "WirelessStandards";
			m_file.DocumentVersion = "1.0";

			// If the results have been created, we can initialize our parameters
			// if they haven't been created yet, then they will call this function
			// when they are done being created

			if (m_results != null)
			{
				base.Initialize();
			}
		}

		/// <summary>
		/// Must make sure that our limits are repaired so clean restore works even if
		/// analysis range has changed.
		/// </summary>
		/// <param name="archive"></param>
		/// <param name="restoreWhat"></param>
		public override void Restore(CellArchive archive, SaveSubset restoreWhat)
		{
			// Only the symbol rate and channelization bandwidth ceilings are lifted before the
			// base restore; other ranges stay as they are.
			m_symbolRate.MaximumDecimal = decimal.MaxValue;
			ChannelizationFilterBW.MaximumDecimal = decimal.MaxValue;
			base.Restore(archive, restoreWhat);
		}

		#endregion

        #region IGPDigitalDemodParameters Members

        /// <summary>
        /// Each explicit interface property returns the same cell that the class exposes as a
        /// public field or property, so both routes reach one object.
        /// </summary>
        IEnumParameter<GPPointsPerSymbol> IGPDigitalDemodParameters.PointsPerSymbol
        {
            get { return PointsPerSymbol; }
        }

        /// <summary>
        /// Gets a value indicating the type of this instance.
        /// </summary>
        public IEnumParameter<GPModulationType> ModulationType
        {
            // This public wrapper returns the ModType field; UpdatePointsPerSymbol reads the
            // modulation through it.
            get { return ModType; }
        }

        IEnumParameter<GPSymbolCoding> IGPDigitalDemodParameters.SymbolCoding
        {
            get { return SymbolCoding; }
        }

        IArrayParameter<short> IGPDigitalDemodParameters.SyncWord
        {
            get { return SyncWord; }
        }

        IBooleanParameter IGPDigitalDemodParameters.SyncWordEntry
        {
            get { return SyncWordEntry; }
        }

        /// <summary>
        /// Channelization Filter Bandwidth
        /// </summary>
        public INumericParameter ChannelizationFilterBandwidth
        {
            get { return ChannelizationFilterBW; }
        }

        IBooleanParameter IGPDigitalDemodParameters.EnableChannelFilterBandwidth
        {
            get { return EnableChannelFilterBandwidth; }
        }

        IEnumParameter<GPFilterType> IGPDigitalDemodParameters.MeasurementFilter
        {
            get { return MeasurementFilter; }
        }

        /// <summary>
        /// The interface hands out the UI copy of the filter, whose range includes the
        /// ManageUserFilters entry.
        /// </summary>
        IEnumParameter<GPFilterType> IGPDigitalDemodParameters.MeasurementFilterForUI
        {
            get { return m_measurementFilterForUI; }
        }

        IEnumParameter<GPFilterType> IGPDigitalDemodParameters.ReferenceFilter
        {
            get { return ReferenceFilter; }
        }

        IEnumParameter<GPFilterType> IGPDigitalDemodParameters.ReferenceFilterForUI
        {
            get { return m_referenceFilterForUI; }
        }

        INumericParameter IGPDigitalDemodParameters.FilterParameter
        {
            get { return FilterParameter; }
        }

        IBooleanParameter IGPDigitalDemodParameters.VisibleFilterParameter
        {
            get { return m_visibleFilterParameter; }
        }

        /// <summary>
        /// Gets the measurement BW.
        /// </summary>
        /// <value>The measurement BW.</value>
        INumericParameter IGPDigitalDemodParameters.MeasurementBW
        {
            get { return m_measurementBW; }
        }

        /// <summary>
        /// Gets the measurement BW selection.
        /// </summary>
        /// <value>The measurement BW selection.</value>
        IEnumParameter<MeasurementBWType> IGPDigitalDemodParameters.MeasurementBWSelection
        {
            get { return m_measBWSelection; }
        }

        /// <summary>
        /// Burst Threshold
        /// </summary>
        INumericParameter IGPDigitalDemodParameters.BurstThreshold
        {
            get { return BurstThreshold; }
        }

        IEnumParameter<GPBurstMode> IGPDigitalDemodParameters.BurstMode
        {
            get { return BurstMode; }
        }

        /// <summary>
        /// Gets the frequency error type.
        /// </summary>
        /// <value>The type of the frequency error.</value>
        public IEnumParameter<GPFrequencyErrorType> FrequencyErrorType
        {
            get { return FreqErrorType; }
        }

        /// <summary>
        /// Gets the manual frequency error.
        /// </summary>
        /// <value>The manual frequency error.</value>
        public INumericParameter ManualFrequencyError
        {
            get { return ManualFreqError; }
        }

        IEnumParameter<GPEVMNormalization> IGPDigitalDemodParameters.EVMNormalization
        {
            get { return EVMNormalization; }
        }

        IBooleanParameter IGPDigitalDemodParameters.EnableTraceAveraging
        {
            get { return EnableTraceAveraging; }
        }

        IArrayParameter<string> IGPDigitalDemodParameters.WirelessStandards
        {
            get { return WirelessStandards; }
        }

        /// <summary>
        /// Gets the symbol readout.
        /// </summary>
        /// <value>The symbol readout.</value>
        public IEnumParameter<GPSymbolReadout> SymbolReadout
        {
            get { return SymReadout; }
        }

        /// <summary>
        /// Gets the time extent.
        /// </summary>
        /// <value>The time extent.</value>
        INumericParameter IGPDigitalDemodParameters.TimeScale
        {
            // The time scale lives inside the time-scale cells created in CreateChildren.
            get { return TimeScale; }
        }

        /// <summary>
        /// Gets the time start.
        /// </summary>
        /// <value>The time start.</value>
        public INumericParameter TimeOffset
        {
            // The time offset maps to the start cell of the time-scale cells.
            get { return TimeStart; }
        }

        IBooleanParameter IGPDigitalDemodParameters.ResetTimeScale
        {
            get { return ResetTimeScale; }
        }

        INumericParameter IGPDigitalDemodParameters.DiagramHorizontalScale
        {
            get { return m_diagramHorizontalScale; }
        }

        INumericParameter IGPDigitalDemodParameters.DiagramHorizontalOffset
        {
            get { return m_diagramHorizontalOffset; }
        }

        IBooleanParameter IGPDigitalDemodParameters.ResetDiagramHorizontalScale
        {
            get { return m_resetDiagramHorizontalScale; }
        }

        IAxisWindow IGPDigitalDemodParameters.DiagramHorizontalAxisWindow
        {
            get { return m_diagramHorizontalAxisWindow; }
        }

        IBooleanParameter IGPDigitalDemodParameters.SwapIQ
        {
            get { return SwapIQ; }
        }

        INumericParameter IGPDigitalDemodParameters.DemodBW
        {
            get { return m_demodBW; }
        }

        INumericParameter IGPDigitalDemodParameters.FSKFrequencyDeviation
        {
            get { return m_fskFreqDeviation; }
        }

        IEnumParameter<GPFSKDecodingFormat> IGPDigitalDemodParameters.FSKDecodingFormat
        {
            get { return m_fskDecFormat; }
        }

        IBooleanParameter IGPDigitalDemodParameters.FSKSymbolTimingSearch
        {
            get { return m_fskSymTimSearch; }
        }

        IEnumParameter<GPCPMModulationIndex> IGPDigitalDemodParameters.CPMModulationIndex
        {
            get { return m_cpmModIndex; }
        }

        INumericParameter IGPDigitalDemodParameters.CPMModulationIndexNumber
        {
            get { return m_cpmModIndexNumber; }
        }

        IUserFilters IGPDigitalDemodParameters.UserFilters
        {
            get { return m_userFilters; }
        }

        IUserSymbolMapParameters IGPDigitalDemodParameters.UserSymbolMapParameters
        {
            // This member returns the public UserSymbolMapParameters property rather than the
            // field directly.
            get { return this.UserSymbolMapParameters; }
        }

        IBooleanParameter IGPDigitalDemodParameters.RemoveQOffset
        {
            get { return m_removeQOffset; }
        }

        IEnumParameter<GPSymbolPositionType> IGPDigitalDemodParameters.SymbolPositionLocation
        {
            get { return m_symbolPositionLocation; }
        }
        #endregion

        #region Update functions

        /// <summary>
        /// Updates the diagram scale and the per-symbol information.
        /// </summary>
        public override void Update()
        {
            // Runs after the base update and handles the changes the group depends on: the diagram
            // reset, the modulation type and the radix.
            base.Update();

            if (ISDB.CellChangeReasonIncludes(m_resetDiagramHorizontalScale, ChangeReason.ValueChanged))
            {
                // Each cell gets its default value before ResetToDefaults is called, for both the
                // diagram scale and the offset.
                m_diagramHorizontalScale.InternalSetValue(m_diagramHorizontalScale.DefaultValue);
                m_diagramHorizontalScale.ResetToDefaults();
                m_diagramHorizontalOffset.InternalSetValue(m_diagramHorizontalOffset.DefaultValue);
                m_diagramHorizontalOffset.ResetToDefaults();
            }

            if (ISDB.CellChangeReasonIncludes(ModType, ChangeReason.ValueChanged))
            {
                // bitsPerSymbol is recomputed only here, when ModType changes. Until that happens
                // it keeps the int default of 0, and so does digitsPerSymbol.
                bitsPerSymbol = ModulationInfo.BitsPerSymbol(ModType.Value);

                // The InheritedSameAnalysisType flag is moved between mode-specific cells. FSK2,
                // FSK4, FSK8, FSK16 and C4FM drop the EVM normalization and add the FSK deviation
                // and decoding format; every other type does the reverse.
                if (IsFSK(ModType.Value))
                {
                    EVMNormalization.SaveSubsetMembership &= ~SaveSubset.InheritedSameAnalysisType;
                    m_fskFreqDeviation.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
                    m_fskDecFormat.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
                }
                else
                {
                    EVMNormalization.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
                    m_fskFreqDeviation.SaveSubsetMembership &= ~SaveSubset.InheritedSameAnalysisType;
                    m_fskDecFormat.SaveSubsetMembership &= ~SaveSubset.InheritedSameAnalysisType;
                }

                // Symbol timing search joins the subset for FSK types other than C4FM only.
                if (IsFSK(ModType.Value) && ModType.Value != GPModulationType.C4FM)
                    m_fskSymTimSearch.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
                else
                    m_fskSymTimSearch.SaveSubsetMembership &= ~SaveSubset.InheritedSameAnalysisType;

                // The CPM index joins the subset only for CPM.
                if (ModType.Value == GPModulationType.CPM)
                    m_cpmModIndex.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
                else
                    m_cpmModIndex.SaveSubsetMembership &= ~SaveSubset.InheritedSameAnalysisType;

                // Remove Q offset joins the subset for OQPSK and SOQPSK.
                if (IsOffsetQPSK(ModType.Value))
                    m_removeQOffset.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
                else
                    m_removeQOffset.SaveSubsetMembership &= ~SaveSubset.InheritedSameAnalysisType;

                // Symbol position location joins the subset only for SOQPSK, the single type for
                // which IsSymbolPositionLocationIssued is true.
                if (IsSymbolPositionLocationIssued(ModType.Value))
                    m_symbolPositionLocation.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
                else
                    m_symbolPositionLocation.SaveSubsetMembership &= ~SaveSubset.InheritedSameAnalysisType;
            }

            if (ISDB.CellChangeReasonIncludes(ModType, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(SymReadout, ChangeReason.ValueChanged))
            {
                // Binary radix shows one digit per bit; any other radix packs four bits per digit,
                // rounded up. For example, 6 bits give ceil(1.5) = 2 digits, 4 bits give 1 digit
                // and 1 bit gives 1 digit.
                if (SymReadout.Value == GPSymbolReadout.Binary)
                    digitsPerSymbol = bitsPerSymbol;
                else
                    digitsPerSymbol = (int)Math.Ceiling(bitsPerSymbol / 4d);
            }
        }

        /// <summary>
        /// The allowed points per symbol are chosen from the three ranges prepared in
        /// CreateChildren. OQPSK and SBPSK drop the first entry, SOQPSK drops the first two, and
        /// every other type uses the full range. The OQPSK and SBPSK test comes first, so it wins
        /// over the SOQPSK test.
        /// </summary>
        private void UpdatePointsPerSymbol(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(ModType, ChangeReason.ValueChanged))
            {
                if (ModulationType.Value == GPModulationType.OQPSK ||
                    ModulationType.Value == GPModulationType.SBPSK)
                {
                    PointsPerSymbol.Range = m_restrictedRange248;
                }
                else if (IsSymbolPositionLocationIssued(ModulationType.Value))
                {
                    PointsPerSymbol.Range = m_restrictedRange48;
                }
                else
                {
                    PointsPerSymbol.Range = m_fullRange;
                }
            }
        }

        /// <summary>
        /// The filter parameter is user-set when either filter is Gaussian, RaisedCosine or
        /// RootRaisedCosine, and auto otherwise. In the auto case, a MIL filter on either side
        /// forces 0.5. For example, None with SOQPSK_MIL gives auto and 0.5, while None with None
        /// gives auto and leaves the value unchanged.
        /// </summary>
        private void UpdateFilterParameter(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(ModType, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(MeasurementFilter, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(ReferenceFilter, ChangeReason.ValueChanged))
            {
                bool userParameter =
                    MeasurementFilter.Value == GPFilterType.Gaussian ||
                    MeasurementFilter.Value == GPFilterType.RaisedCosine ||
                    MeasurementFilter.Value == GPFilterType.RootRaisedCosine ||
                    ReferenceFilter.Value == GPFilterType.Gaussian ||
                    ReferenceFilter.Value == GPFilterType.RaisedCosine ||
                    ReferenceFilter.Value == GPFilterType.RootRaisedCosine;

                FilterParameter.Auto = !userParameter;

                if (!userParameter)
                {
                    if (MeasurementFilter.Value == GPFilterType.SOQPSK_MIL ||
                        MeasurementFilter.Value == GPFilterType.SBPSK_MIL ||
                        ReferenceFilter.Value == GPFilterType.SOQPSK_MIL ||
                        ReferenceFilter.Value == GPFilterType.SBPSK_MIL)
                    {
                        FilterParameter.InternalSetValue(0.5m);
                    }
                }
            }
        }

        /// <summary>
        /// The parameter is shown when either filter is one of the three shaping types, or when
        /// either is SOQPSK_MIL or SBPSK_MIL. Any other pair hides it; for example, None with
        /// IS95Ref gives false.
        /// </summary>
        private void UpdateVisibleFilterParameter(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(ModType, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(MeasurementFilter, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(ReferenceFilter, ChangeReason.ValueChanged))
            {
                bool visible = false;
                if (MeasurementFilter.Value == GPFilterType.Gaussian ||
                    MeasurementFilter.Value == GPFilterType.RaisedCosine ||
                    MeasurementFilter.Value == GPFilterType.RootRaisedCosine ||
                    ReferenceFilter.Value == GPFilterType.Gaussian ||
                    ReferenceFilter.Value == GPFilterType.RaisedCosine ||
                    ReferenceFilter.Value == GPFilterType.RootRaisedCosine)
                {
                    visible = true;
                }
                else if (MeasurementFilter.Value == GPFilterType.SOQPSK_MIL ||
                    MeasurementFilter.Value == GPFilterType.SBPSK_MIL ||
                    ReferenceFilter.Value == GPFilterType.SOQPSK_MIL ||
                    ReferenceFilter.Value == GPFilterType.SBPSK_MIL)
                {
                    visible = true;
                }
                m_visibleFilterParameter.Value = visible;
            }
        }

        /// <summary>
        /// Returns early during a setup restore, so restored bandwidths are not clamped against
        /// settings that may not be restored yet.
        /// </summary>
        private void UpdateMeasurementBW(Cell cell)
        {
            if (RestoringSetup)
                return;

            // The method acts on direct and Change6 changes of the frequency offset or bandwidth,
            // on symbol rate value changes, and on span value changes while the selection is
            // LinkToSpan.
            if (ISDB.CellChangeReasonIncludes(ManualFreqError, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(ManualFreqError, ChangeReason.Change6) ||
                ISDB.CellChangeReasonIncludes(m_measurementBW, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_measurementBW, ChangeReason.Change6) ||
                ISDB.CellChangeReasonIncludes(m_symbolRate, ChangeReason.ValueChanged) ||
                (m_measBWSelection.Value == MeasurementBWType.LinkToSpan &&
                 ISDB.ParameterChangeReasonIncludes(AnalysisParameters.SpectrumSpan, ChangeReason.ValueChanged)))
            {
                decimal freqError = ManualFreqError.ValueDecimal;
                bool freqErrorAuto = ManualFreqError.Auto;
                decimal measBW = m_measurementBW.ValueDecimal;
                bool measBWAuto = m_measurementBW.Auto;
                decimal symbolRate = m_symbolRate.ValueDecimal;

                // In LinkToSpan mode the bandwidth is copied from the spectrum span, and the
                // minimum check below is skipped.
                if (m_measBWSelection.Value == MeasurementBWType.LinkToSpan)
                {
                    m_measurementBW.Value = AnalysisParameters.SpectrumSpan.Value;
                    return;
                }

                // A lower bound is applied only to a manual bandwidth. The bound is the symbol
                // rate if the offset is auto or the user just changed the bandwidth; otherwise it
                // is 2 x (|offset| + rate/2). For example, at 3.84 MHz with a -1 MHz offset, a
                // bandwidth of 5 MHz is raised to 5.84 MHz, while a bandwidth the user just set to
                // 2 MHz is raised to 3.84 MHz.
                if (!measBWAuto)
                {
                    decimal minimumBW;
                    if (freqErrorAuto)
                        minimumBW = symbolRate;
                    else if (ISDB.CellChangeReasonIncludes(m_measurementBW, ChangeReason.ValueChanged))
                        minimumBW = symbolRate;
                    else
                        minimumBW = 2 * (Math.Abs(freqError) + symbolRate / 2);

                    if (measBW < minimumBW)
                        m_measurementBW.ValueDecimal = minimumBW;
                }
            }
        }

        /// <summary>
        /// Keeps the selection and the bandwidth's auto flag in step. A Change6 on the bandwidth
        /// sets the selection to Auto when the bandwidth is auto, and moves it from Auto to Manual
        /// when it is not, leaving LinkToSpan alone. A direct change to the selection makes the
        /// bandwidth auto only when Auto is picked.
        /// </summary>
        private void UpdateMeasBWType(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_measurementBW, ChangeReason.Change6))
            {
                if (m_measurementBW.Auto)
                    m_measBWSelection.Value = MeasurementBWType.Auto;
                else if (m_measBWSelection.Value == MeasurementBWType.Auto)
                    m_measBWSelection.Value = MeasurementBWType.Manual;
            }
            else if (ISDB.CellChangeReasonIncludes(m_measBWSelection, ChangeReason.ValueChanged))
            {
                m_measurementBW.Auto = m_measBWSelection.Value == MeasurementBWType.Auto;
            }
        }

        /// <summary>
        /// A Change6 on the offset value sets the mode to match the value's auto flag.
        /// </summary>
        private void UpdateFreqErrorType(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(ManualFreqError, ChangeReason.Change6))
            {
                if (ManualFreqError.Auto)
                    FreqErrorType.Value = GPFrequencyErrorType.Auto;
                else
                    FreqErrorType.Value = GPFrequencyErrorType.Manual;
            }
        }

        private void UpdateManualFreqError(Cell cell)
        {
            // Choosing Auto mode sets the offset to auto; any other mode clears its auto flag.
            if (ISDB.CellChangeReasonIncludes(FreqErrorType, ChangeReason.ValueChanged))
            {
                ManualFreqError.Auto = FreqErrorType.Value == GPFrequencyErrorType.Auto;
            }

            // The offset limits are set to plus or minus half the bandwidth maximum, and this runs
            // even during a restore. For example, a 40 MHz maximum gives limits of -20 MHz to +20
            // MHz.
            if (ISDB.CellChangeReasonIncludes(m_measurementBW, ChangeReason.Change4))
            {
                decimal maximumBW = m_measurementBW.MaximumDecimal;
                ManualFreqError.MinimumDecimal = -(maximumBW / 2);
                ManualFreqError.MaximumDecimal = maximumBW / 2;
            }

            if (RestoringSetup)
                return;

            if (ISDB.CellChangeReasonIncludes(ManualFreqError, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(ManualFreqError, ChangeReason.Change6) ||
                ISDB.CellChangeReasonIncludes(m_measurementBW, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_measurementBW, ChangeReason.Change6) ||
                ISDB.CellChangeReasonIncludes(m_demodBW, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_symbolRate, ChangeReason.ValueChanged))
            {
                decimal freqError = ManualFreqError.ValueDecimal;
                bool freqErrorAuto = ManualFreqError.Auto;
                decimal measBW = m_measurementBW.ValueDecimal;
                bool measBWAuto = m_measurementBW.Auto;
                decimal demodBW = m_demodBW.ValueDecimal;
                decimal symbolRate = m_symbolRate.ValueDecimal;

                // Only a manual offset is clamped. The allowed size is max/2 - demodBW/2 when the
                // bandwidth is auto, max/2 - rate/2 when the user just changed the offset, and
                // bandwidth/2 - rate/2 otherwise, floored at 0. This pairs with
                // UpdateMeasurementBW: editing the offset widens the bandwidth, while editing the
                // bandwidth narrows the offset.
                if (!freqErrorAuto)
                {
                    decimal maximumOffset;
                    if (measBWAuto)
                        maximumOffset = m_measurementBW.MaximumDecimal / 2 - demodBW / 2;
                    else if (ISDB.CellChangeReasonIncludes(ManualFreqError, ChangeReason.ValueChanged))
                        maximumOffset = m_measurementBW.MaximumDecimal / 2 - symbolRate / 2;
                    else
                        maximumOffset = measBW / 2 - symbolRate / 2;

                    if (maximumOffset < 0)
                        maximumOffset = 0;

                    // The clamped value keeps its sign. For example, with a manual bandwidth of 10
                    // MHz at 3.84 MHz, the limit is 5 - 1.92 = 3.08 MHz, so -4 MHz becomes -3.08
                    // MHz.
                    if (maximumOffset < Math.Abs(freqError))
                    {
                        if (freqError < 0)
                            freqError = -maximumOffset;
                        else
                            freqError = maximumOffset;
                        ManualFreqError.ValueDecimal = freqError;
                    }
                }
            }
        }

        /// <summary>
        /// While the channel filter is disabled the bandwidth stays in auto, and enabling the
        /// filter clears the auto flag.
        /// </summary>
        private void UpdateChannelizationFilterBW(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(EnableChannelFilterBandwidth, ChangeReason.ValueChanged))
            {
                ChannelizationFilterBW.Auto = !EnableChannelFilterBandwidth.Value;
            }
        }

        private void UpdateAnalysisLength(Cell cell)
        {
            // This function is attached only to the two analysis length adaptors, so the cast
            // yields the adaptor being updated. Seconds sets base units to s and Symbols to None;
            // any other value leaves the units unchanged.
            CellUnitsAdaptor adaptor = cell as CellUnitsAdaptor;
            if (ISDB.CellChangeReasonIncludes(m_timeUnits, ChangeReason.ValueChanged))
            {
                switch (m_timeUnits.Value)
                {
                    case AnalysisTimeUnits.Seconds:
                        adaptor.BaseUnits = UnitsType.s;
                        break;
                    case AnalysisTimeUnits.Symbols:
                        adaptor.BaseUnits = UnitsType.None;
                        break;
                }
            }
        }

        /// <summary>
        /// While the time scale is in auto, the displayed time window moves to the parent's offset
        /// and actual length whenever either of them changes; a manual scale is left alone.
        /// </summary>
        private void UpdateTimeScale(Cell cell)
        {
            if (m_timeCells.ScaleCell.Auto)
            {
                if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.AnalysisTiming.LengthActual, ChangeReason.ValueChanged) ||
                    ISDB.ParameterChangeReasonIncludes(AnalysisParameters.AnalysisTiming.Offset, ChangeReason.ValueChanged))
                {
                    m_timeCells.SetAnalysisTime(AnalysisParameters.AnalysisTiming.Offset.Value,
                        AnalysisParameters.AnalysisTiming.LengthActual.Value);
                }
            }
        }

        /// <summary>
        /// Fires the trigger when any of the four watched cells reports Change6, or when it changes
        /// value while not in auto. Several branches may set it in one pass, and nothing happens
        /// during a setup restore.
        /// </summary>
        private void UpdateSettingsAutoChanged(Cell cell)
        {
            if (RestoringSetup)
                return;

            if (ISDB.CellChangeReasonIncludes(ManualFreqError, ChangeReason.Change6) ||
                ISDB.CellChangeReasonIncludes(m_measurementBW, ChangeReason.Change6) ||
                ISDB.CellChangeReasonIncludes(m_fskFreqDeviation, ChangeReason.Change6) ||
                ISDB.CellChangeReasonIncludes(m_cpmModIndexNumber, ChangeReason.Change6))
            {
                m_settingsAutoChanged.Value = true;
            }
            if (ISDB.CellChangeReasonIncludes(ManualFreqError, ChangeReason.ValueChanged) && !ManualFreqError.Auto)
            {
                m_settingsAutoChanged.Value = true;
            }
            if (ISDB.CellChangeReasonIncludes(m_measurementBW, ChangeReason.ValueChanged) && !m_measurementBW.Auto)
            {
                m_settingsAutoChanged.Value = true;
            }
            if (ISDB.CellChangeReasonIncludes(m_fskFreqDeviation, ChangeReason.ValueChanged) && !m_fskFreqDeviation.Auto)
            {
                m_settingsAutoChanged.Value = true;
            }
            if (ISDB.CellChangeReasonIncludes(m_cpmModIndexNumber, ChangeReason.ValueChanged) && !m_cpmModIndexNumber.Auto)
            {
                m_settingsAutoChanged.Value = true;
            }
        }

        /// <summary>
        /// The deviation ceiling copies the bandwidth maximum on each Change4 of the bandwidth. For
        /// example, a 40 MHz maximum allows deviations up to 40 MHz.
        /// </summary>
        private void UpdateFSKFrequencyDeviation(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_measurementBW, ChangeReason.Change4))
            {
                m_fskFreqDeviation.MaximumDecimal = m_measurementBW.MaximumDecimal;
            }
        }

        /// <summary>
        /// Maps numbers 2 to 6 to their enum values; 1 and any other number map to INDEX_4_16_5_16.
        /// This table and the reverse one below must stay inverse, because the two cells update
        /// each other.
        /// </summary>
        private void UpdateCPMModulationIndex(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_cpmModIndexNumber, ChangeReason.ValueChanged))
            {
                switch ((int)m_cpmModIndexNumber.Value)
                {
                    case 2:
                        m_cpmModIndex.Value = GPCPMModulationIndex.INDEX_5_16_6_16;
                        break;
                    case 3:
                        m_cpmModIndex.Value = GPCPMModulationIndex.INDEX_6_16_7_16;
                        break;
                    case 4:
                        m_cpmModIndex.Value = GPCPMModulationIndex.INDEX_7_16_10_16;
                        break;
                    case 5:
                        m_cpmModIndex.Value = GPCPMModulationIndex.INDEX_12_16_13_16;
                        break;
                    case 6:
                        m_cpmModIndex.Value = GPCPMModulationIndex.INDEX_8_16_8_16;
                        break;
                    default:
                        m_cpmModIndex.Value = GPCPMModulationIndex.INDEX_4_16_5_16;
                        break;
                }
            }
        }

        /// <summary>
        /// The reverse of the table above: the default enum and any value not listed give 1.
        /// </summary>
        private void UpdateCPMModulationIndexNumber(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_cpmModIndex, ChangeReason.ValueChanged))
            {
                switch (m_cpmModIndex.Value)
                {
                    case GPCPMModulationIndex.INDEX_5_16_6_16:
                        m_cpmModIndexNumber.InternalSetValue(2m);
                        break;
                    case GPCPMModulationIndex.INDEX_6_16_7_16:
                        m_cpmModIndexNumber.InternalSetValue(3m);
                        break;
                    case GPCPMModulationIndex.INDEX_7_16_10_16:
                        m_cpmModIndexNumber.InternalSetValue(4m);
                        break;
                    case GPCPMModulationIndex.INDEX_12_16_13_16:
                        m_cpmModIndexNumber.InternalSetValue(5m);
                        break;
                    case GPCPMModulationIndex.INDEX_8_16_8_16:
                        m_cpmModIndexNumber.InternalSetValue(6m);
                        break;
                    default:
                        m_cpmModIndexNumber.InternalSetValue(1m);
                        break;
                }
            }
        }

        /// <summary>
        /// On a modulation change the allowed measurement filters are rebuilt. A UI pick is copied
        /// into the real cell unless it is the ManageUserFilters pseudo-entry, which is never a
        /// real filter.
        /// </summary>
        private void UpdateMeasurementFilter(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(ModType, ChangeReason.ValueChanged))
            {
                MeasurementFilter.Range = CreateMeasurementFilterRange(ModType.Value).ToArray();
            }
            if (ISDB.CellChangeReasonIncludes(m_measurementFilterForUI, ChangeReason.ValueChanged) &&
                m_measurementFilterForUI.Value != GPFilterType.ManageUserFilters)
            {
                MeasurementFilter.Value = m_measurementFilterForUI.Value;
            }
        }

        /// <summary>
        /// The UI copy gets the real range plus ManageUserFilters, follows the real filter, and
        /// falls back to the real value whenever ManageUserFilters is picked, so that entry never
        /// stays selected.
        /// </summary>
        private void UpdateMeasurementFilterForUI(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(ModType, ChangeReason.ValueChanged))
            {
                m_measurementFilterForUI.Range = CreateMeasurementFilterForUIRange(ModType.Value).ToArray();
            }
            if (ISDB.CellChangeReasonIncludes(MeasurementFilter, ChangeReason.ValueChanged))
            {
                m_measurementFilterForUI.Value = MeasurementFilter.Value;
            }
            if (ISDB.CellChangeReasonIncludes(m_measurementFilterForUI, ChangeReason.ValueChanged) &&
                m_measurementFilterForUI.Value == GPFilterType.ManageUserFilters)
            {
                m_measurementFilterForUI.Value = MeasurementFilter.Value;
            }
            if (ISDB.CellChangeReasonIncludes(m_userFilters.UserMeasFilter1.Label, ChangeReason.ValueChanged))
            {
                // User filter entries are shown as "User " plus the label; for example, a label of
                // "abc" shows as "User abc".
                string label = "User " + m_userFilters.UserMeasFilter1.Label.Value;
                m_measurementFilterForUI.SetAlternateStringRep(GPFilterType.User1, label);
            }
            if (ISDB.CellChangeReasonIncludes(m_userFilters.UserMeasFilter2.Label, ChangeReason.ValueChanged))
            {
                string label = "User " + m_userFilters.UserMeasFilter2.Label.Value;
                m_measurementFilterForUI.SetAlternateStringRep(GPFilterType.User2, label);
            }
            if (ISDB.CellChangeReasonIncludes(m_userFilters.UserMeasFilter3.Label, ChangeReason.ValueChanged))
            {
                string label = "User " + m_userFilters.UserMeasFilter3.Label.Value;
                m_measurementFilterForUI.SetAlternateStringRep(GPFilterType.User3, label);
            }
            if (ISDB.CellChangeReasonIncludes(m_userFilters.UserMeasFilterOther.Label, ChangeReason.ValueChanged))
            {
                // An empty label shows "User other...", and a label such as "xyz" shows "User
                // other... (xyz)".
                string label = m_userFilters.UserMeasFilterOther.Label.Value;
                if (label == string.Empty)
                    label = "User other...";
                else
                    label = "User other... (" + label + ")";
                m_measurementFilterForUI.SetAlternateStringRep(GPFilterType.UserOther, label);
            }
        }

        /// <summary>
        /// This works like UpdateMeasurementFilter, using the reference range and the reference UI
        /// copy.
        /// </summary>
        private void UpdateReferenceFilter(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(ModType, ChangeReason.ValueChanged))
            {
                ReferenceFilter.Range = CreateReferenceFilterRange(ModType.Value).ToArray();
            }
            if (ISDB.CellChangeReasonIncludes(m_referenceFilterForUI, ChangeReason.ValueChanged) &&
                m_referenceFilterForUI.Value != GPFilterType.ManageUserFilters)
            {
                ReferenceFilter.Value = m_referenceFilterForUI.Value;
            }
        }

        /// <summary>
        /// This works like UpdateMeasurementFilterForUI, using the reference filter, its range and
        /// the reference user filter labels.
        /// </summary>
        private void UpdateReferenceFilterForUI(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(ModType, ChangeReason.ValueChanged))
            {
                m_referenceFilterForUI.Range = CreateReferenceFilterForUIRange(ModType.Value).ToArray();
            }
            if (ISDB.CellChangeReasonIncludes(ReferenceFilter, ChangeReason.ValueChanged))
            {
                m_referenceFilterForUI.Value = ReferenceFilter.Value;
            }
            if (ISDB.CellChangeReasonIncludes(m_referenceFilterForUI, ChangeReason.ValueChanged) &&
                m_referenceFilterForUI.Value == GPFilterType.ManageUserFilters)
            {
                m_referenceFilterForUI.Value = ReferenceFilter.Value;
            }
            if (ISDB.CellChangeReasonIncludes(m_userFilters.UserRefFilter1.Label, ChangeReason.ValueChanged))
            {
                string label = "User " + m_userFilters.UserRefFilter1.Label.Value;
                m_referenceFilterForUI.SetAlternateStringRep(GPFilterType.User1, label);
            }
            if (ISDB.CellChangeReasonIncludes(m_userFilters.UserRefFilter2.Label, ChangeReason.ValueChanged))
            {
                string label = "User " + m_userFilters.UserRefFilter2.Label.Value;
                m_referenceFilterForUI.SetAlternateStringRep(GPFilterType.User2, label);
            }
            if (ISDB.CellChangeReasonIncludes(m_userFilters.UserRefFilter3.Label, ChangeReason.ValueChanged))
            {
                string label = "User " + m_userFilters.UserRefFilter3.Label.Value;
                m_referenceFilterForUI.SetAlternateStringRep(GPFilterType.User3, label);
            }
            if (ISDB.CellChangeReasonIncludes(m_userFilters.UserRefFilterOther.Label, ChangeReason.ValueChanged))
            {
                string label = m_userFilters.UserRefFilterOther.Label.Value;
                if (label == string.Empty)
                    label = "User other...";
                else
                    label = "User other... (" + label + ")";
                m_referenceFilterForUI.SetAlternateStringRep(GPFilterType.UserOther, label);
            }
        }

        #endregion

		#region Properties

		/// <summary>
		/// Gets the symbol rate.
		/// </summary>
		/// <value>The symbol rate.</value>
		public INumericParameter SymbolRate
		{
			get { return m_symbolRate; }
		}

		/// <summary>
		/// Gets the time units.
		/// </summary>
		/// <value>The time units.</value>
		public IEnumParameter<AnalysisTimeUnits> TimeUnits
		{
			get { return m_timeUnits; }
		}

		/// <summary>
		/// Gets the analysis length requested.
		/// </summary>
		/// <value>The length of the analysis</value>
		public INumericParameter AnalysisLengthRequested
		{
			get { return m_analysisLengthRequested; }
		}

		/// <summary>
		/// Gets the analysis length actual.
		/// </summary>
		/// <value>The length of the analysis</value>
		public INumericParameter AnalysisLengthActual
		{
			get { return m_analysisLengthActual; }
		}

		/// <summary>
		/// Gets the trace parameters.
		/// </summary>
		/// <value>The trace parameters.</value>
		public IProcessedTraceParameters TraceParameters
		{
			get { return m_processedTraceCells; }
		}

		/// <summary>
		/// Gets the MeasurementFilterForUI.
		/// </summary>
		/// <value>The MeasurementFilterForUI.</value>
		public EnumCell<GPFilterType> MeasurementFilterForUI
		{
			get { return m_measurementFilterForUI; }
		}

		/// <summary>
		/// Gets the ReferenceFilterForUI.
		/// </summary>
		/// <value>The ReferenceFilterForUI.</value>
		public EnumCell<GPFilterType> ReferenceFilterForUI
		{
			get { return m_referenceFilterForUI; }
		}

        /// <summary>
        /// Gets the Visible of FitlerParameter.
        /// </summary>
        /// <value>The Visible of FitlerParameter.</value>
        public BooleanCell VisibleFilterParameter
        {
            get { return m_visibleFilterParameter; }
        }

        /// <summary>
        /// Gets the measurement BW.
        /// </summary>
        /// <value>The measurement BW.</value>
        public NumericCell MeasurementBW
        {
            get { return m_measurementBW; }
        }

        /// <summary>
        /// Gets the measurement BW selection.
        /// </summary>
        /// <value>The measurement BW selection.</value>
        public EnumCell<MeasurementBWType> MeasurementBWSelection
        {
            get { return m_measBWSelection; }
        }

        /// <summary>
        /// Gets the time extent.
        /// </summary>
        /// <value>The time extent.</value>
        public NumericCell TimeScale
        {
            // The time scale, start, reset and axis window properties all forward to the
            // time-scale cells created in CreateChildren.
            get { return m_timeCells.ScaleCell; }
        }

        /// <summary>
        /// Gets the time start.
        /// </summary>
        /// <value>The time start.</value>
        public NumericCell TimeStart
        {
            get { return m_timeCells.StartCell; }
        }

        /// <summary>
        /// Gets the reset time scale.
        /// </summary>
        /// <value>The reset time scale.</value>
        public BooleanCell ResetTimeScale
        {
            get { return m_timeCells.ResetScaleCell; }
        }

        /// <summary>
        /// Gets the time axis window.
        /// </summary>
        /// <value>The time axis window.</value>
        public IAxisWindow TimeAxisWindow
        {
            get { return m_timeCells.TimeAxisWindow; }
        }

        /// <summary>
        /// Gets the diagram horizontal scale.
        /// </summary>
        /// <value>The diagram horizontal scale.</value>
        public NumericCell DiagramHorizontalScale
        {
            get { return m_diagramHorizontalScale; }
        }

        /// <summary>
        /// Gets the diagram horizontal offset.
        /// </summary>
        /// <value>The diagram horizontal offset.</value>
        public NumericCell DiagramHorizontalOffset
        {
            get { return m_diagramHorizontalOffset; }
        }

        /// <summary>
        /// Gets the reset diagram horizontal scale.
        /// </summary>
        /// <value>The reset diagram horizontal scale.</value>
        public BooleanCell ResetDiagramHorizontalScale
        {
            get { return m_resetDiagramHorizontalScale; }
        }

        /// <summary>
        /// Gets the diagram horizontal axis window.
        /// </summary>
        /// <value>The diagram horizontal axis window.</value>
        public IAxisWindow DiagramHorizontalAxisWindow
        {
            get { return m_diagramHorizontalAxisWindow; }
        }

        /// <summary>
        /// Gets the Demod BW.
        /// </summary>
        /// <value>The Demod BW</value>
        public NumericCell DemodBW
        {
            get { return m_demodBW; }
        }

        /// <summary>
        /// Gets the FSK Frequency Deviation.
        /// </summary>
        /// <value>The FSK Frequency Deviation.</value>
        public NumericCell FSKFreqDeviation
        {
            get { return m_fskFreqDeviation; }
        }

        /// <summary>
        /// Gets the FSK decodin format.
        /// </summary>
        /// <value>The FSK decoding format.</value>
        public EnumCell<GPFSKDecodingFormat> FSKDecFormat
        {
            get { return m_fskDecFormat; }
        }

        /// <summary>
        /// Gets the FSK symbol timing search.
        /// </summary>
        /// <value>The FSK symbol timing search.</value>
        public BooleanCell FSKSymTimSearch
        {
            get { return m_fskSymTimSearch; }
        }

        /// <summary>
        /// Gets the CPM modulation index.
        /// </summary>
        /// <value>The CPM modulation index.</value>
        public EnumCell<GPCPMModulationIndex> CPMModulationIndex
        {
            get { return m_cpmModIndex; }
        }

        /// <summary>
        /// Gets the cpm modulation index number.
        /// </summary>
        /// <value>The cpm modulation index number.</value>
        public NumericCell CPMModulationIndexNumber
        {
            get { return m_cpmModIndexNumber; }
        }

        public UserFiltersCell UserFilters
        {
            get { return m_userFilters; }
        }

        /// <summary>
        /// Returns the value computed in Update from the modulation type.
        /// </summary>
        public int BitsPerSymbol
        {
            get { return bitsPerSymbol; }
        }

        /// <summary>
        /// Gets the digits per symbol.
        /// </summary>
        /// <value>The digits per symbol.</value>
        public int DigitsPerSymbol
        {
            get { return digitsPerSymbol; }
        }

		/// <summary>
		/// The write-only flag is forwarded to the time-scale cells.
		/// </summary>
		public bool Enable
		{
			set
			{
				m_timeCells.Enable = value;
			}
		}

        public IUserSymbolMapParameters UserSymbolMapParameters
        {
            get { return m_userSymbolMapParameters; }
        }

        public BooleanCell RemoveQOffset
        {
            get { return m_removeQOffset; }
        }

        public EnumCell<GPSymbolPositionType> SymbolPositionLocation
        {
            get
            {
                return m_symbolPositionLocation;
            }
        }

        #endregion

        /// <summary>
        /// Sets the preset wireless standard.
        /// </summary>
        /// <param name="wirelessStandard">The wireless standard.</param>
        public void PresetWirelessStandard(string wirelessStandard)
        {
            // One implicit transaction wraps all cell writes of the preset. Any failure while
            // reading or applying it is reported as a high-severity error and is not rethrown. The
            // file is closed in every case.
            using (ISDB.BeginImplicitTransaction())
            {
                try
                {
                    GPDemodPresetSettings settings = new GPDemodPresetSettings();
                    GetWirelessStandardSettings(wirelessStandard, settings);
                    SetWirelessSettingCells(settings);
                }
                catch (Exception e)
                {
                    FireWirelessStandardError(wirelessStandard, e);
                }
                finally
                {
                    m_file.Close();
                }
            }
        }

        /// <summary>
        /// Same as PresetWirelessStandard, but failures are swallowed and reported through the
        /// return value: false on any exception, true otherwise.
        /// </summary>
        public bool PresetWirelessStandardWithoutFire(string wirelessStandard)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                try
                {
                    GPDemodPresetSettings settings = new GPDemodPresetSettings();
                    GetWirelessStandardSettings(wirelessStandard, settings);
                    SetWirelessSettingCells(settings);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    m_file.Close();
                }
            }
            return true;
        }

		/// <summary>
		/// Checks that every set in the file parses, without applying any of them. The file is
		/// opened once to list the set names, then reopened for each name, and the settings object
		/// is reused. The first failure stops the loop; standard is still null if the listing
		/// failed, so the error then carries no name.
		/// </summary>
		public void TestWirelessStandardFile()
		{
			using (ISDB.BeginImplicitTransaction())
			{
				string standard = null;

				try
				{

					OpenWirelessStandardFile();
					string[] standards = m_file.Sets;
					m_file.Close();

					GPDemodPresetSettings settings = new GPDemodPresetSettings();


					foreach (string std in standards)
					{
						standard = std;
						OpenWirelessStandardFile();
						GetWirelessStandardSettings(standard, settings);
						m_file.Close();
                    }
                }
                catch (Exception e)
                {
                    FireWirelessStandardError(standard, e);
                }
                finally
                {
					m_file.Close();
				}
			}
		}

        /// <summary>
        /// C4FM is counted as FSK together with FSK2, FSK4, FSK8 and FSK16, so all five get the FSK
        /// save-subset handling in Update.
        /// </summary>
        public bool IsFSK(GPModulationType modType)
        {
            switch (modType)
            {
                case GPModulationType.FSK2:
                case GPModulationType.FSK4:
                case GPModulationType.FSK8:
                case GPModulationType.FSK16:
                case GPModulationType.C4FM:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets the FSK number.
        /// </summary>
        /// <param name="modType">Type of the mod.</param>
        /// <returns></returns>
		public int GetFSKNumber(GPModulationType modType)
		{
			// Returns the number of FSK levels: C4FM gives 4 and any non-FSK type gives 0.
			switch (modType)
			{
				case GPModulationType.FSK2:
					return 2;
				case GPModulationType.FSK4:
					return 4;
				case GPModulationType.FSK8:
					return 8;
				case GPModulationType.FSK16:
					return 16;
                case GPModulationType.C4FM:
                    return 4;
				default:
					return 0;
			}
		}
        /// <summary>
        /// Determines whether the modulation is an offset QPSK.
        /// </summary>
        /// <param name="modType">Type of the mod.</param>
        /// <returns></returns>
        public bool IsOffsetQPSK(GPModulationType modType)
        {
            // True only for OQPSK and SOQPSK; this decides whether Remove Q offset joins the save
            // subset.
            switch (modType)
            {
            case GPModulationType.OQPSK:
            case GPModulationType.SOQPSK:
                return true;
            default:
                break;
            }
            return false;
            }

        public bool IsSymbolPositionLocationIssued(GPModulationType modType)
        {
            // True only for SOQPSK; it selects the narrowest points-per-symbol range and the
            // symbol position save-subset handling.
            switch (modType)
            {
            case GPModulationType.SOQPSK:
                return true;
            default:
                break;
                }
            return false;
        }

		internal IRFInputSourceSettings SourceSettings
		{
			set
			{
				// These flags are fixed locals. Tracing them, trackWhat starts at 0, stays 0
				// because updateSpan is false, then gains Maximum because updateRange and
				// linkToMaximum are both true, so the link tracks only the maximum.
				bool updateSpan = false;
				bool updateRange = true;
				bool linkToMaximum = true;

				using (ISDB.BeginImplicitTransaction())
				{
					LinkCell.TrackWhat trackWhat = 0;
					if (updateSpan)
						trackWhat = LinkCell.TrackWhat.Value;

					if (updateRange && linkToMaximum != false)
						trackWhat |= LinkCell.TrackWhat.Maximum;
					else if (linkToMaximum)
						trackWhat |= LinkCell.TrackWhat.Minimum;
					else if (updateRange)
						trackWhat |= LinkCell.TrackWhat.Range;

					// Any earlier link is removed first, so at most one link from the measurement
					// bandwidth to a source span exists at a time.
					if (m_spanRangeLink != null)
						RemoveChild(m_spanRangeLink);

					// A new GUID keeps each link's cell name distinct. The link joins
					// m_measurementBW to the span of the given source settings.
					m_spanRangeLink = new LinkCell(ISDB,
						"Link-" + Guid.NewGuid().ToString(),
						m_measurementBW, value.Span, trackWhat);

					AddChild(m_spanRangeLink);
				}
			}
		}
        #region helper methods

        /// <summary>
        /// Creates the units adaptor.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="unitsConverter">The units converter.</param>
        /// <returns></returns>
        private CellUnitsAdaptor CreateUnitsAdaptor(INumericParameter parameter,
            IUnitsConverter unitsConverter)
        {
            // The parameter has to be a NumericCell, because the `as` cast passes null otherwise.
            // The "gpdd" string is handed to the adaptor unchanged.
            CellUnitsAdaptor adaptor = new CellUnitsAdaptor(parameter as NumericCell,
            unitsConverter, "gpdd");

            // decimal places, rounding, and prefix etc
            adaptor.SetNumericDisplayAttributes(UnitsType.None,
                 MetricPrefix.None, RoundMode.Significant, 0);

            return adaptor;
        }

        /// <summary>
        /// Creates the measurement filter range.
        /// </summary>
        /// <param name="modType">Type of the mod.</param>
        /// <returns></returns>
        private List<GPFilterType> CreateMeasurementFilterRange(GPModulationType modType)
        {
            // The allowed measurement filters depend on the modulation type, and list order is the
            // order of the range. For example, OQPSK gives None, RootRaisedCosine, IS95TX_MEA,
            // IS95TXEQ_MEA and the four user filters. SOQPSK, CPM and SBPSK offer only None plus
            // the user filters.
            List<GPFilterType> measurementFilterRange = new List<GPFilterType>();
            switch (modType)
            {
                case GPModulationType.OQPSK:
                    measurementFilterRange.Add(GPFilterType.None);
                    measurementFilterRange.Add(GPFilterType.RootRaisedCosine);
                    measurementFilterRange.Add(GPFilterType.IS95TX_MEA);
                    measurementFilterRange.Add(GPFilterType.IS95TXEQ_MEA);
                    break;
                case GPModulationType.SOQPSK:
                    measurementFilterRange.Add(GPFilterType.None);
                    break;
                case GPModulationType.CPM:
                    measurementFilterRange.Add(GPFilterType.None);
                    break;
                case GPModulationType.FSK2:
                case GPModulationType.FSK4:
                case GPModulationType.FSK8:
                case GPModulationType.FSK16:
                    measurementFilterRange.Add(GPFilterType.None);
                    measurementFilterRange.Add(GPFilterType.Gaussian);
                    measurementFilterRange.Add(GPFilterType.RootRaisedCosine);
                    measurementFilterRange.Add(GPFilterType.RaisedCosine);
                    measurementFilterRange.Add(GPFilterType.Rectangular);
                    break;
                case GPModulationType.C4FM:
                    measurementFilterRange.Add(GPFilterType.C4FM_P25);
                    break;
                case GPModulationType.SBPSK:
                    measurementFilterRange.Add(GPFilterType.None);
                    break;
                case GPModulationType.Gfsk:
                    measurementFilterRange.Add(GPFilterType.None);
                    measurementFilterRange.Add(GPFilterType.RootRaisedCosine);
                    measurementFilterRange.Add(GPFilterType.RaisedCosine);
                    measurementFilterRange.Add(GPFilterType.Gaussian);
                    measurementFilterRange.Add(GPFilterType.Rectangular);
                    break;
                default:
                    measurementFilterRange.Add(GPFilterType.None);
                    measurementFilterRange.Add(GPFilterType.RootRaisedCosine);
                    measurementFilterRange.Add(GPFilterType.RaisedCosine);
                    measurementFilterRange.Add(GPFilterType.Gaussian);
                    measurementFilterRange.Add(GPFilterType.Rectangular);
                    measurementFilterRange.Add(GPFilterType.IS95TX_MEA);
                    measurementFilterRange.Add(GPFilterType.IS95TXEQ_MEA);
                    break;
            }
            // C4FM is the one type whose range gets no user filters, leaving C4FM_P25 as its
            // single entry.
            if (modType != GPModulationType.C4FM)
            {
                // user filters do not depend on the modulation type
                measurementFilterRange.Add(GPFilterType.User1);
                measurementFilterRange.Add(GPFilterType.User2);
                measurementFilterRange.Add(GPFilterType.User3);
                measurementFilterRange.Add(GPFilterType.UserOther);
            }
            return measurementFilterRange;
        }

        /// <summary>
        /// Creates the measurement filter for UI range.
        /// </summary>
        /// <param name="modType">Type of the mod.</param>
        /// <returns></returns>
        private List<GPFilterType> CreateMeasurementFilterForUIRange(GPModulationType modType)
        {
            // The UI range is the measurement range plus ManageUserFilters, again except for C4FM.
            List<GPFilterType> measurementFilterForUIRange = CreateMeasurementFilterRange(modType);
            if(modType!=GPModulationType.C4FM)
                measurementFilterForUIRange.Add(GPFilterType.ManageUserFilters);
            return measurementFilterForUIRange;
        }

        private List<GPFilterType> CreateReferenceFilterRange(GPModulationType modType)
        {
            // SOQPSK offers SOQPSK_MIL and SOQPSK_TG, and SBPSK offers SBPSK_MIL; these MIL
            // entries are what make UpdateFilterParameter force 0.5.
            List<GPFilterType> referenceFilterRange = new List<GPFilterType>();
            switch (modType)
            {
                case GPModulationType.OQPSK:
                    referenceFilterRange.Add(GPFilterType.None);
                    referenceFilterRange.Add(GPFilterType.HalfSine);
                    referenceFilterRange.Add(GPFilterType.RaisedCosine);
                    referenceFilterRange.Add(GPFilterType.IS95Ref);
                    break;
                case GPModulationType.SOQPSK:
                    referenceFilterRange.Add(GPFilterType.SOQPSK_MIL);
                    referenceFilterRange.Add(GPFilterType.SOQPSK_TG);
                    break;
                case GPModulationType.CPM:
                    referenceFilterRange.Add(GPFilterType.None);
                    break;
                case GPModulationType.FSK2:
                case GPModulationType.FSK4:
                case GPModulationType.FSK8:
                case GPModulationType.FSK16:
                    referenceFilterRange.Add(GPFilterType.None);
                    referenceFilterRange.Add(GPFilterType.Gaussian);
                    referenceFilterRange.Add(GPFilterType.RaisedCosine);
                    break;
                case GPModulationType.C4FM:
                    referenceFilterRange.Add(GPFilterType.RaisedCosine);
                    break;
                case GPModulationType.SBPSK:
                    referenceFilterRange.Add(GPFilterType.SBPSK_MIL);
                    break;
                case GPModulationType.Gfsk:
                    referenceFilterRange.Add(GPFilterType.None);
                    referenceFilterRange.Add(GPFilterType.Gaussian);
                    break;
                default:
                    referenceFilterRange.Add(GPFilterType.None);
                    referenceFilterRange.Add(GPFilterType.RaisedCosine);
                    referenceFilterRange.Add(GPFilterType.Gaussian);
                    referenceFilterRange.Add(GPFilterType.Rectangular);
                    referenceFilterRange.Add(GPFilterType.IS95Ref);
                    break;
            }
            // user filters do not depend on the modulation type
            referenceFilterRange.Add(GPFilterType.User1);
            referenceFilterRange.Add(GPFilterType.User2);
            referenceFilterRange.Add(GPFilterType.User3);
            referenceFilterRange.Add(GPFilterType.UserOther);

            return referenceFilterRange;
        }

        /// <summary>
        /// Creates the reference filter for UI range.
        /// </summary>
        /// <param name="modType">Type of the mod.</param>
        /// <returns></returns>
        private List<GPFilterType> CreateReferenceFilterForUIRange(GPModulationType modType)
        {
            List<GPFilterType> measurementFilterForUIRange = CreateReferenceFilterRange(modType);
            // The ManageUserFilters entry is added for every type, including C4FM.
            measurementFilterForUIRange.Add(GPFilterType.ManageUserFilters);
            return measurementFilterForUIRange;
        }

		/// <summary>
		/// Loads the wireless standards to the analysis
		/// </summary>
		/// <returns></returns>
		private RSAArray<string> GetWirelessStandards()
		{
			// Returns the set names from the file, or an empty array if opening or reading fails;
			// in that case a high-severity error is fired first. The file is closed in the finally
			// block whether or not it opened.
			string[] standards = null;
			// lets try to get the standards we found :)
			try
			{
				OpenWirelessStandardFile();
				standards = m_file.Sets;
			}
			catch (Exception e)
			{
				FireWirelessStandardError(null, e);
			}
			finally
			{
				m_file.Close();
			}

			if (standards != null)
				return new RSAArray<string>(standards);
			else
				return new RSAArray<string>();
		}

        private void GetWirelessStandardSettings(string standard,
            GPDemodPresetSettings settings)
        {
			// Opens the file and leaves it open; every caller closes it afterwards.
			OpenWirelessStandardFile();

            // The named set is read as string tuples and applied to the settings object by field
            // name.
            StringTuple[] tuples = m_file.GetSet(standard);

			// The field initializer for GPDemodPresetSettings is built on first use and then
			// reused for every later preset.
			if (m_wirelessFields==null)
				m_wirelessFields = new FieldInitializer(typeof(GPDemodPresetSettings));


			string [] failed = m_wirelessFields.SetFields(settings,tuples);
			
			// Any names SetFields reports as failed turn the call into an ArgumentException
			// listing them one per line. For example, failed names A and B give "Fields were not
			// found in standards file\n A\n B\n".
			if (failed != null && failed.Length > 0)
			{
				string message = "Fields were not found in standards file\n";

				foreach (string fieldName in failed)
				{
					message += (" " + fieldName + "\n");
				}

				throw new ArgumentException(message);
			}




        }

		private void OpenWirelessStandardFile()
		{
            // The file name is appended to the plugins directory string with no separator added,
            // so that directory string has to end with one.
            string path = RSASystem.RSAPluginsDirectory + s_filename;

			// When opening fails, the file is closed before the exception is thrown, so the
			// caller's finally block closes it a second time.
			if (!m_file.Open(path))
			{
				m_file.Close();
				throw new InvalidOperationException("Cant open wireless standard file WirelessStandards.xml");
			}

		}

		private void FireWirelessStandardError(string standard, Exception e)
		{
			// With a standard name the message reads "Error for \"name\"", a line break, then the
			// exception message; without a name it is only the exception message.
			string info = null;
			if (standard != null)
				info = "Error for \"" + standard + "\"\n" + e.Message;
			else
				info = e.Message;

			// The error is raised against the owning analysis's ID with high severity.
			Error error = new Error(info, Severity.High);
			error.Fire(this.Analysis.ID);
		}

        /// <summary>
        /// Sets the wireless setting cells.
        /// </summary>
        /// <param name="settings">The settings.</param>
        private void SetWirelessSettingCells(GPDemodPresetSettings settings)
        {
            // first uncheck all User Symbol Maps
            uncheckUserSymbolMap();

            // turn on auto calculations

            this.m_measurementBW.Auto = true;
            // The automatic calculations are switched back on and the parent's timing offset and
            // requested length are set to auto before the preset values are written. The same `as`
            // cast as in CreateChildren requires ILancerAnalysisParameters.
            this.ManualFreqError.Auto = true;
            m_fskFreqDeviation.Auto = true;
            m_fskSymTimSearch.Value = true;
            m_cpmModIndexNumber.Auto = true;
            ILancerAnalysisParameters parent =
                this.Analysis.SystemParameters as ILancerAnalysisParameters;

            parent.AnalysisTiming.Offset.Auto=true;
            parent.AnalysisTiming.LengthRequested.Auto=true;

            // ModType is written before the filters and points per symbol, whose allowed ranges
            // the update functions derive from it.
            ModType.Value = settings.ModType;

            MeasurementFilter.Value = settings.MeasurementFilter;
            ReferenceFilter.Value = settings.ReferenceFilter;

            // we using setvalue because the updates are too funky
            FilterParameter.InternalSetValue(settings.FilterParameter);

            // The symbol rate is written after the modulation and filter fields.
            SymbolRate.Value = settings.SymbolRate;


            if (settings.DataDifferential)
                SymbolCoding.Value = GPSymbolCoding.Differential;
            else
                SymbolCoding.Value = GPSymbolCoding.None;

            // The last fields are copied straight from the preset: burst mode and threshold,
            // points per symbol, symbol position location and Remove Q offset.
            BurstMode.Value = settings.BurstMode;
            BurstThreshold.Value = settings.BurstDetectThreshold;
            PointsPerSymbol.Value = settings.PointsPerSymbol;
            SymbolPositionLocation.Value = settings.SymbolPositionLocation;
            RemoveQOffset.Value = settings.RemoveQOffset;
        }
        private void uncheckUserSymbolMap()
        {
            // The global user map flag is cleared, and so is the per-modulation flag at each enum
            // value's int index. The indexer therefore has to accept every GPModulationType value.
            UserSymbolMapParameters.UserInputSymbolMapUse.Value = false;
            foreach (GPModulationType modulationType in
                Enum.GetValues(typeof(GPModulationType)))
            {
                // The loop covers every GPModulationType value, including those hidden from the
                // ModType range when the key is off.
                UserSymbolMapParameters.UserSymbolMapParameters[(int)modulationType].UserSymbolMapUse.Value = false;
            }
        }
        #endregion

        #region VARIABLES

        /// <summary>
        /// A single file object is shared by every wireless-standard operation; each operation
        /// opens it and then closes it.
        /// </summary>
        NamedSetXMLFile m_file;

		/// <summary>
		/// Null until GetWirelessStandardSettings first needs it.
		/// </summary>
		FieldInitializer m_wirelessFields =null;

        //
        // Constant Variables
        //
        const string s_filename = "WirelessStandards.xml";

        //
        // results
        //
        private GPDemodResultCells m_results;

        //
        // symbol rate and time units
        //
        private NumericCell m_symbolRate;
        private EnumCell<AnalysisTimeUnits> m_timeUnits;

        //
        // modulation types
        //

        /// <summary>
        /// The Modulation Type
        /// </summary>
        public EnumCell<GPModulationType> ModType;

        /// <summary>
        /// The Points per Symbol
        /// </summary>
        public EnumCell<GPPointsPerSymbol> PointsPerSymbol;
        /// <summary>
        /// Set once in CreateChildren; UpdatePointsPerSymbol picks one of these three ranges.
        /// </summary>
        private GPPointsPerSymbol[] m_fullRange;
        private GPPointsPerSymbol[] m_restrictedRange248;
        private GPPointsPerSymbol[] m_restrictedRange48;

        //
        // symbol coding
        //

        /// <summary>
        /// The Symbol Coding
        /// </summary>
        public EnumCell<GPSymbolCoding> SymbolCoding;

        //
        // synchronization word
        //

        /// <summary>
        /// The Sync Word
        /// </summary>
        public ShortArrayCell SyncWord;

        /// <summary>
        /// The Sync Word Entry
        /// </summary>
        public BooleanCell SyncWordEntry;

        //
        // filters
        //

        /// <summary>
        /// The Channelization Filter Bandwidth
        /// </summary>
        public NumericCell ChannelizationFilterBW;

		/// <summary>
        /// The Enable Channelization Filter Bandwidth
        /// </summary>
		public BooleanCell EnableChannelFilterBandwidth;


		/// <summary>
        /// The measurement filter
        /// </summary>
        public EnumCell<GPFilterType> MeasurementFilter;

        /// <summary>
        /// The reference filter
        /// </summary>
        public EnumCell<GPFilterType> ReferenceFilter;

        /// <summary>
        /// The MeasurementFilterForUI
        /// </summary>
        private EnumCell<GPFilterType> m_measurementFilterForUI;

        /// <summary>
        /// The ReferenceFilterForUI
        /// </summary>
        private EnumCell<GPFilterType> m_referenceFilterForUI;

        /// <summary>
        /// The Filter Parameter
        /// </summary>
        public NumericCell FilterParameter;
        /// <summary>
        /// The Visible of FilterParameter
        /// </summary>
        private BooleanCell m_visibleFilterParameter;

        /// <summary>
        /// The Measurement BW
        /// </summary>
        private NumericCell m_measurementBW;

        /// <summary>
        /// The Measurement BW Selection
        /// </summary>
        private EnumCell<MeasurementBWType> m_measBWSelection;

        /// <summary>
        /// The Burst Mode
        /// </summary>
		public EnumCell<GPBurstMode> BurstMode;

        /// <summary>
        /// The Burst Threshold
        /// </summary>
		public NumericCell BurstThreshold;

        //
        // frequency offset
        //
        
        /// <summary>
        /// The Freq Offset Mode
        /// </summary>
        public EnumCell<GPFrequencyErrorType> FreqErrorType;

        /// <summary>
        /// The Freq Offset
        /// </summary>
        public NumericCell ManualFreqError;

        //
        // evm stuff
        //

        /// <summary>
        /// The EVM Normalize
        /// </summary>
        public EnumCell<GPEVMNormalization> EVMNormalization;

        //
        // trace stuff
        //

        /// <summary>
        /// The Trace Averaging
        /// </summary>
        public BooleanCell EnableTraceAveraging;

        /// <summary>
        /// Holds the trace settings; this cell group is kept out of the InheritedSameAnalysisType
        /// save subset.
        /// </summary>
        private ProcessedTraceCells m_processedTraceCells;


        //
        // Wireless standards
        //

        /// <summary>
        /// The Wireless Standards
        /// </summary>
        public StringArrayCell WirelessStandards;

        //
        // view
        //

        /// <summary>
        /// The Radix
        /// </summary>
        public EnumCell<GPSymbolReadout> SymReadout;

        //
        // Analysis Time
        //
        private TimeScaleCells m_timeCells;        

        //
        // Diagram Horizontal Axis
        //
        private NumericCell m_diagramHorizontalScale;
        /// <summary>
        /// Both the scale and the offset are reset to their defaults by the reset trigger in
        /// Update.
        /// </summary>
        private NumericCell m_diagramHorizontalOffset;
        private BooleanCell m_resetDiagramHorizontalScale;

        private AxisWindow m_diagramHorizontalAxisWindow;

        /// <summary>
        /// The Swap IQ
        /// </summary>
        public BooleanCell SwapIQ;

        /// <summary>
        /// The Demod BW
        /// </summary>
        private NumericCell m_demodBW;
        /// <summary>
        /// The Settings Auto Changed
        /// </summary>
        private TriggerCell m_settingsAutoChanged;

        /// <summary>
        /// The Fsk Frequency Deviation
        /// </summary>
        private NumericCell m_fskFreqDeviation;
        /// <summary>
        /// The Fsk Decoding Format
        /// </summary>
		private EnumCell<GPFSKDecodingFormat> m_fskDecFormat = null;
        /// <summary>
        /// The Fsk Symbol Timing Search
        /// </summary>
        private BooleanCell m_fskSymTimSearch;

        /// <summary>
        /// The CPM modulation index
        /// </summary>
        private EnumCell<GPCPMModulationIndex> m_cpmModIndex;

        /// <summary>
        /// The CPM modulation index number
        /// </summary>
        private NumericCell m_cpmModIndexNumber;

        //
        // User Filters
        //
        UserFiltersCell m_userFilters;

        //
        // Analysis Length
        //
        CellUnitsAdaptor m_analysisLengthRequested;
        CellUnitsAdaptor m_analysisLengthActual;

        //
        // Bits and digits per symbol
        //
        private int bitsPerSymbol;
		/// <summary>
		/// Both are derived in Update and are only read through the BitsPerSymbol and
		/// DigitsPerSymbol properties.
		/// </summary>
		private int digitsPerSymbol;

        UserSymbolMapParametersCells m_userSymbolMapParameters;

        /// <summary>
        /// The measurement point selection for offset QPSK
        /// </summary>
        BooleanCell m_removeQOffset;

        /// <summary>
        /// Passed to the user symbol map cells when they are created.
        /// </summary>
        IAnalysis m_analysis;

        EnumCell<GPSymbolPositionType> m_symbolPositionLocation;
        #endregion

        /// <summary>
        /// Null until SourceSettings is first set; each later assignment removes the previous link
        /// before adding a new one.
        /// </summary>
        LinkCell m_spanRangeLink = null;

    }
}
