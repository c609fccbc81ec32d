/*
 * Builds and owns the parameter cells of an analog demodulation versus time measurement: graph,
 * horizontal time scale, vertical scale, averaging, burst threshold, frequency and phase offset
 * and detection, marker loading, sample frequency, readout clearing and acquisition bandwidth. The
 * constructor stores the measurement information before calling Initialize, because CreateChildren
 * reads vertical limits and units from it. CreateChildren creates each cell and registers it with
 * AddChild. CreateDependencies then wires the vertical cells to the traces and registers
 * parameters whose change counts as a settings change. The time-scale ranges follow the actual
 * analysis length through UpdateTimeScale. Restore and MakeDefaultCurrent both reset autoscaling
 * and invalidate the readouts held by the result cells, which are supplied through the ResultCells
 * setter.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Exposes each cell through the measurement's parameter interfaces. Most accessors are
    /// virtual, so a derived class can substitute its own cells.
    /// </summary>
    public class AnalogDemodVsTimeParameterCells : ParameterCellsBase, IAnalogDemodVsTimeParameters, IDefaultable
    {
        #region Private Variables
        /// <summary>
        /// Stays null until the ResultCells setter runs. clearReadout does nothing while it is
        /// null.
        /// </summary>
        protected AnalogDemodVsTimeResultCells resultCell;
        protected VerticalCells m_verticalCells;
        protected HorizontalScaleCells m_hScaleCells;
        private GraphCells m_graphCells;
        /// <summary>
        /// Can be null. Initialize checks it before running base initialization.
        /// </summary>
        private IAnalogDemodVsTimeMeasurementInformation m_measurement;
        /// <summary>
        /// Exposed read-only through DecimationFactor and writable through
        /// DecimationFactorParameter.
        /// </summary>
        private NumericCell m_decimationFactor;
        private NumericCell m_burstDetectThreshold;
        private BooleanCell m_EnableAverage;
        private NumericCell m_numberOfAverages;
        private NumericCell m_frequencyOffset;
        private NumericCell m_phaseOffset;
        private BooleanCell m_carrierFrequencyDetection;
        private BooleanCell m_phaseDetection;
        private NumericCell m_startCell;
        private NumericCell m_rangeCell;
        private BooleanCell m_loadFromMarker;
        private EnumCell<LoadFromMarkerPIStatusType> m_loadFromMarkerPI;
        private EnumCell<LoadFromMarkerPIStatusType> m_loadFromMarkerPhasPI;
        private NumericCell m_sampleFrequency;
        private BooleanCell m_clearReadout;
        private NumericCell m_acqBW;
        #endregion //Private Variables

        #region Contructor(s)
        internal AnalogDemodVsTimeParameterCells(InstrumentStateDatabase db, string name,
            IAnalysis analysis,
            IAnalogDemodVsTimeMeasurementInformation measurement) : base(db, name, analysis)
        {
            m_measurement = measurement;
            // Runs after m_measurement is assigned, so the null check in Initialize sees the value
            // that was passed in.
            Initialize();
        }

        #endregion //Contructor(s)

        #region Public Methods
        //Graph Parameters
        public IGraphParameters Graph
        {
            get { return m_graphCells; }
        }

        public virtual INumericParameter BottomOfGraph
        {
            get { return m_verticalCells.BottomOfGraphCell; }
        }

        public virtual INumericParameter TopOfGraph
        {
            get { return m_verticalCells.TopOfGraphCell; }
        }

        public virtual INumericParameter VerticalScale
        {
            get { return m_verticalCells.ScaleCell; }
        }

        public virtual INumericParameter VerticalOffset
        {
            get { return m_verticalCells.OffsetCell; }
        }

        public virtual IBooleanParameter VerticalAutoScale
        {
            get { return m_verticalCells.AutoScaleCell; }
        }

        public virtual IAxisWindow VerticalAxisWindow
        {
            get { return m_verticalCells.VerticalAxisWindow; }
        }

        public virtual IEnumParameter<MaxTracePoints> MaximumTracePoints
        {
            // The cell comes from the shared AnalogDemodVTimeParamCells in MeasurementsFactory and
            // is not created by this instance. ResetToDefaults resets that shared cell too.
            get { return MeasurementsFactory.AnalogDemodVTimeParamCells.MaxTracePointsCell; }
        }

        public virtual IReadOnlyNumericSetting DecimationFactor
        {
            get { return m_decimationFactor; }
        }
        /// <summary>
        /// Returns null at this level. A derived class can override it to supply trace parameters.
        /// </summary>
        public virtual IAnalogDemodVsTimeTraceParameters TraceParams { get { return null; } }
        /// <summary>
        /// Returns null here. CreateDependencies reads Traces from this property.
        /// </summary>
        public virtual ITraceParametersCollection GenericTraces { get { return null; } }

        public virtual IBooleanParameter EnableAverage
        {
            get { return m_EnableAverage; }
        }

        public virtual INumericParameter NumberOfAverages
        {
            get { return m_numberOfAverages; }
        }

        public virtual IBooleanParameter CarrierFrequencyDetection
        {
            get { return m_carrierFrequencyDetection; }
        }

        public virtual IBooleanParameter PhaseDetection
        {
            get { return m_phaseDetection; }
        }

        public virtual INumericParameter FrequencyOffset
        {
            get { return m_frequencyOffset; }
        }

        public virtual INumericParameter PhaseOffset
        {
            get {  return m_phaseOffset; }
        }

        public virtual INumericParameter MeasurementBandwidth
        {
            // Returns null at this level. SourceSettings passes whatever this property returns to
            // SetupRangeDependency.
            get { return null; }
        }

        public virtual INumericParameter AcqBW
        {
            get { return m_acqBW; }
        }

      
        public virtual INumericParameter BurstDetectThreshold
        {
            get { return m_burstDetectThreshold; }
        }

        public virtual INumericParameter AcquisitionStart
        {
            get { return m_startCell; }
        }

        public virtual INumericParameter AcquisitionLength
        {
            get { return m_rangeCell; }
        }


        ///<summary>
        ///Horizontal Scale calls
        /// </summary>
        public virtual INumericParameter HorizontalStart
        {
            get
            {
                return m_hScaleCells.OffsetCell;
            }
        }

        public virtual INumericParameter HorizontalScale
        {
            get
            {
                return m_hScaleCells.ScaleCell;
            }
        }

        public virtual IBooleanParameter ResetTimeScale
        {
            get
            {
                return m_hScaleCells.ResetScaleCell;
            }
        }

        public virtual IAxisWindow HorizontalAxisWindow
        {
            get
            {
                return m_hScaleCells.HorizontalAxisWindow;
            }
        }

        public virtual IBooleanParameter LoadFromMarker
        {
            get { return m_loadFromMarker; }
        }

        public virtual IEnumParameter<LoadFromMarkerPIStatusType> LoadFromMarkerPI
        {
            get { return m_loadFromMarkerPI; }
        }

        public virtual IEnumParameter<LoadFromMarkerPIStatusType> LoadFromMarkerPhasPI
        {
            get { return m_loadFromMarkerPhasPI; }
        }

        public virtual INumericParameter SampleFrequency
        {
            get { return m_sampleFrequency; }
        }

        public virtual IBooleanParameter ClearReadout
        {
            get { return m_clearReadout; }
        }

        public IRFInputSourceSettings SourceSettings
        {
            // The property has only a setter. Assigning source settings ties the range of
            // MeasurementBandwidth to the source's span.
            set { SetupRangeDependency(MeasurementBandwidth, value.Span, true, true); }
        }
        #endregion //Public Methods

        #region Protected & Private Methods

        protected override void Initialize()
        {
            // Base initialization is skipped when no measurement information was given, because
            // CreateChildren dereferences m_measurement when it builds the vertical cells.
            if(m_measurement != null)
            {
                base.Initialize();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);

            // The acquisition start defaults to the analysis time-axis offset default, with 0 as
            // the other initial value.
            m_startCell = new NumericCell(ISDB, Name + "Offset", 0, AnalysisParameters.TimeAxisOffset.DefaultValueDecimal);
            AddChild(m_startCell);

            m_rangeCell = new NumericCell(ISDB, Name + "Range", 0, 1);
            // The lower limit is 1 ns. The upper limit starts at the requested analysis length and
            // is later replaced by the actual length in UpdateTimeScale.
            m_rangeCell.SetRange(1e-9, AnalysisParameters.AnalysisTiming.LengthRequested.Value); 
            m_rangeCell.UpdateFunction = UpdateTimeScale;
            // The dependency on the actual analysis length is what makes UpdateTimeScale run when
            // that length changes.
            m_rangeCell.MakeDependentOn(AnalysisParameters.AnalysisTiming.LengthActual);
            AddChild(m_rangeCell);

            m_hScaleCells = new HorizontalScaleCells(ISDB, "horizScale", (int)MeasurementScalePlotEnum.TimeScaleRight, UnitsType.s);
            // The horizontal scale is initialized from the start and range cells and their
            // defaults, so the displayed time axis begins from the acquisition window.
            m_hScaleCells.InitializeStart(m_startCell, m_rangeCell, 
                m_startCell.DefaultValueDecimal, m_rangeCell.DefaultValueDecimal,false);
            m_hScaleCells.OffsetCell.SetDisplayAttributes(new DisplayAttributes("Horizontal Offset", UnitsType.s, MetricPrefix.None, RoundMode.Decimal, 3));
            m_hScaleCells.ScaleCell.SetDisplayAttributes(new DisplayAttributes("Horizontal Scale", UnitsType.s, MetricPrefix.None, RoundMode.Decimal, 3));
            // Uses the same 1 ns lower limit and requested-length upper limit as m_rangeCell.
            // UpdateTimeScale keeps both upper limits equal to the actual length.
            m_hScaleCells.ScaleCell.SetRange(1e-9, AnalysisParameters.AnalysisTiming.LengthRequested.Value);
            m_hScaleCells.ScaleCell.UpdateFunction = UpdateTimeScale;
            m_hScaleCells.ScaleCell.MakeDependentOn(AnalysisParameters.AnalysisTiming.LengthActual);
            AddChild(m_hScaleCells);

            // With OffsetMode.Mid, some bounds are an offset limit minus half a scale limit. For
            // example, a minimum offset of -50 and a maximum scale of 100 give -100.
            m_verticalCells = new VerticalCells(ISDB,
                m_measurement.MinVerticalOffset - m_measurement.MaxVerticalScale / 2,
                m_measurement.MaxVerticalOffset - m_measurement.MinVerticalScale / 2,
                m_measurement.MinVerticalScale,
                m_measurement.MaxVerticalScale,
                m_measurement.MinVerticalOffset - m_measurement.MaxVerticalScale / 2,
                m_measurement.MaxVerticalOffset - m_measurement.MinVerticalOffset / 2,
                m_measurement.MinVerticalOffset,
                m_measurement.MaxVerticalOffset,
                m_measurement.VerticalUnits,
                OffsetMode.Mid,
                int.MaxValue);

            AddChild(m_verticalCells);

            // Created with 1 as both initial values and in integer mode. No range is set here.
            m_decimationFactor = new NumericCell(ISDB, "decFactor", 1, 1);
            m_decimationFactor.IntegerMode = true;
            m_decimationFactor.SetDisplayAttributes("Decimation factor");
            AddChild(m_decimationFactor);

            m_burstDetectThreshold = new NumericCell(ISDB, "burstDetectThreshold", -100, -100);
            m_burstDetectThreshold.SetDisplayAttributes(new DisplayAttributes("Burst Detect Threshold", UnitsType.dBm));
            // OR-ing the flag adds inherited-same-analysis-type membership and keeps any existing
            // save-subset flags. SaveSubsetNoneBurstDetectThreshold later overwrites the whole
            // value with None.
            m_burstDetectThreshold.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            // Accepts thresholds from -100 to -10 dBm, stepped by 1 dB fine and 10 dB coarse. The
            // default of -100 sits at the bottom of that range.
            m_burstDetectThreshold.InitRange(-100, -10);
            m_burstDetectThreshold.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_burstDetectThreshold.InitIncrementSize(IncrementPolicySet.Coarse, 10);
            AddChild(m_burstDetectThreshold);

            m_EnableAverage = new BooleanCell(ISDB, "EnableAverage", false, false);
            m_EnableAverage.SetDisplayAttributes("Enable Average");
            // Assigning None, rather than OR-ing, removes the averaging switch from every save
            // subset. The averaging count below does the same.
            m_EnableAverage.SaveSubsetMembership = SaveSubset.None;
            AddChild(m_EnableAverage);

            m_numberOfAverages = new NumericCell(ISDB, "numberOfAverages", 10, 10);
            m_numberOfAverages.IntegerMode = true;
            m_numberOfAverages.SetDisplayAttributes(new DisplayAttributes("Number of Averages"));
            m_numberOfAverages.SaveSubsetMembership = SaveSubset.None;
            // The averaging count is an integer from 1 to 10000, defaulting to 10.
            m_numberOfAverages.InitRange(1,10000);
            m_numberOfAverages.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_numberOfAverages.InitIncrementSize(IncrementPolicySet.Coarse, 10);
            AddChild(m_numberOfAverages);

            m_carrierFrequencyDetection = new BooleanCell(ISDB, "CarrierFrequencyDetectionType", true, true);
            m_carrierFrequencyDetection.SetDisplayAttributes("CarrierFrequencyDetectionType");
            m_carrierFrequencyDetection.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            AddChild(m_carrierFrequencyDetection);

            m_frequencyOffset = new NumericCell(ISDB, "FrequencyOffset", 0, 0, 6);
            m_frequencyOffset.InitializeAuto(true, true);
            m_frequencyOffset.SetDisplayAttributes(new DisplayAttributes("Frequency Offset", UnitsType.Hz, MetricPrefix.None, RoundMode.Significant, 4));
            m_frequencyOffset.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            m_frequencyOffset.InitRange(-50000, 50000);
            // After the initial ±50 kHz range, the range is narrowed to half the measurement
            // bandwidth on each side. For example, a 40 kHz bandwidth allows -20 kHz to +20 kHz.
            m_frequencyOffset.SetRange(-AnalysisParameters.MeasurementBandwidth.Value * .5, AnalysisParameters.MeasurementBandwidth.Value * .5);
            m_frequencyOffset.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            // Fine steps are 5% of the value and coarse steps 50%.
            // MinimumValueForProportionalIncrement is set to 20, which stops proportional steps
            // from shrinking toward zero near 0 Hz.
            m_frequencyOffset.InitIncrementProportion(IncrementPolicySet.Fine, .05m);
            m_frequencyOffset.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            m_frequencyOffset.InitIncrementProportion(IncrementPolicySet.Coarse, .5m);
            m_frequencyOffset.MinimumValueForProportionalIncrement = 20;
            AddChild(m_frequencyOffset);

            m_phaseDetection = new BooleanCell(ISDB, "PhaseDetectionType", true, true);
            m_phaseDetection.SetDisplayAttributes("PhaseDetectionType");
            m_phaseDetection.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            AddChild(m_phaseDetection);

            m_phaseOffset = new NumericCell(ISDB, "phaseOffset", 0, 0);
            m_phaseOffset.InitializeAuto(true, true);
            m_phaseOffset.SetDisplayAttributes(new DisplayAttributes("Phase Offset", UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 3));
            m_phaseOffset.SaveSubsetMembership |= SaveSubset.InheritedSameAnalysisType;
            // Phase offset is limited to one full turn, -180 to 180 degrees, with proportional
            // steps of 1% coarse and 0.1% fine.
            m_phaseOffset.SetRange(-180, 180);
            m_phaseOffset.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            m_phaseOffset.InitIncrementProportion(IncrementPolicySet.Coarse, .01m);
            m_phaseOffset.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            m_phaseOffset.InitIncrementProportion(IncrementPolicySet.Fine, .001m);
            AddChild(m_phaseOffset);


            m_loadFromMarker = new BooleanCell(this.ISDB, "LoadFromMarker", false, false);
            m_loadFromMarker.SetDisplayAttributes("Load From Marker");
            AddChild(m_loadFromMarker);

            // Both marker status cells start and default to NotAvailable.
            m_loadFromMarkerPI = new EnumCell<LoadFromMarkerPIStatusType>(this.ISDB, "LoadFromMarkerPI", LoadFromMarkerPIStatusType.NotAvailable, LoadFromMarkerPIStatusType.NotAvailable);
            m_loadFromMarkerPI.SetDisplayAttributes("Load From Marker PI");
            AddChild(m_loadFromMarkerPI);

            m_loadFromMarkerPhasPI = new EnumCell<LoadFromMarkerPIStatusType>(this.ISDB, "LoadFromMarkerPhasPI", LoadFromMarkerPIStatusType.NotAvailable, LoadFromMarkerPIStatusType.NotAvailable);
            m_loadFromMarkerPhasPI.SetDisplayAttributes("Load From Marker Phase PI");
            AddChild(m_loadFromMarkerPhasPI);

            m_sampleFrequency = new NumericCell(ISDB, "sampleFrequency", 0, 0);
            m_sampleFrequency.SetDisplayAttributes(new DisplayAttributes("sample frequency", UnitsType.Hz, MetricPrefix.None, RoundMode.Significant, 3));
            // Sample frequency starts at 0 and may range up to 1 GHz.
            m_sampleFrequency.SetRange(0, 1e9);
            AddChild(m_sampleFrequency);

            m_clearReadout = new BooleanCell(ISDB, "ClearReadout", false, false);
            m_clearReadout.SetDisplayAttributes("Clear Readout");
            AddChild(m_clearReadout);

            m_acqBW = new NumericCell(this.ISDB, "AcqBW", 0, 0, 6);
            m_acqBW.InitializeAuto(true, true);
            m_acqBW.SetDisplayAttributes(new DisplayAttributes("Acq BW", UnitsType.Hz, MetricPrefix.None, RoundMode.Significant, 4));
            m_acqBW.SaveSubsetMembership = SaveSubset.None;
            // The lower and upper limits are both half the measurement bandwidth, so the range
            // collapses to a single value. For example, a 10 MHz bandwidth gives 5 MHz for both
            // limits.
            m_acqBW.InitRange((decimal)(AnalysisParameters.MeasurementBandwidth.Value*0.5), (decimal)(AnalysisParameters.MeasurementBandwidth.Value*0.5));
            AddChild(m_acqBW);
       }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // The vertical cells take their result parameters from the trace collection supplied
            // by GenericTraces.
            m_verticalCells.ResultParameters = GenericTraces.Traces;
            // A change to any parameter registered here, including the shared maximum trace points
            // cell and the acquisition bandwidth, is handled as a settings change. The measurement
            // is set up at the measurement frequency, so that frequency is registered as well.
            AddParameterForSettingsChange(AnalysisParameters.AnalysisTiming.StartReference);
            // The measurement is set up at the measurement frequency (SetupSource).
            AddParameterForSettingsChange(AnalysisParameters.MeasurementFrequency);
            AddParameterForSettingsChange(MeasurementsFactory.AnalogDemodVTimeParamCells.MaxTracePointsCell);
            AddParameterForSettingsChange(m_acqBW);
        }

        public override string SaveTraceFileExtension
        {
            get { return m_measurement.SaveTraceFileExtension; }
        }

        public override string RecallTraceFileExtension
        {
            // Recall uses the measurement's save extension, so the same extension applies in both
            // directions.
            get { return m_measurement.SaveTraceFileExtension; }
        }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            // The defaults below are applied inside one implicit transaction. Constraint
            // resolution is suspended before any of them is applied.
            using (ITransaction tc = ISDB.BeginImplicitTransaction())
            {
                ISDB.SuspendConstraintResolution = true;

                (AnalysisParameters.MeasurementBandwidth as Cell).MakeDefaultCurrent();
                (AnalysisParameters.MeasurementFrequencyStepSize as Cell).MakeDefaultCurrent();
                // Requests a time-scale reset along with the bandwidth and frequency step size
                // defaults.
                AnalysisParameters.ResetTimeScale.Value = true;
                // The Defaultable flag of the shared parameter cells is captured before
                // MakeDefaultCurrent and written back afterwards, so the reset leaves that flag as
                // it was.
                bool defaultable = (MeasurementsFactory.AnalogDemodVTimeParamCells as Cell).Defaultable;
                (MeasurementsFactory.AnalogDemodVTimeParamCells as Cell).MakeDefaultCurrent();
                (MeasurementsFactory.AnalogDemodVTimeParamCells as Cell).Defaultable = defaultable;

            }
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // Base restore runs first, so autoscale handling and readout invalidation act on the
            // restored values.
            base.Restore(archive, restoreWhat);
            RestoreAutoScale();
            clearReadout();
        }
        public override void MakeDefaultCurrent()
        {
            // Readouts are invalidated before defaults are applied. Autoscale is requested only
            // after the defaults are in place.
            clearReadout();
            base.MakeDefaultCurrent();
            RestoreAutoScale();
        }

   
        private void UpdateTimeScale(Cell _cell)
        {
            // Acts only when the actual analysis length changed with reason Change4. Otherwise the
            // existing limits stay. For example, an actual length of 2 ms limits both the
            // horizontal scale and the acquisition length to between 1 ns and 0.002 s.
            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.AnalysisTiming.LengthActual, ChangeReason.Change4))
            {
                m_hScaleCells.ScaleCell.SetRangeDecimal((decimal)1e-9,
                    AnalysisParameters.AnalysisTiming.LengthActual.GetValueDecimal(UnitsType.s));
                m_rangeCell.SetRangeDecimal((decimal)1e-9,
                    AnalysisParameters.AnalysisTiming.LengthActual.GetValueDecimal(UnitsType.s));

            }
        }

        public virtual AnalogDemodVsTimeResultCells ResultCells
        {
            set
            {
                resultCell = value;
                // Stores the result cells for clearReadout and hands the single result trace to
                // the vertical cells as a one-element array. SetResults is virtual, so a derived
                // class can route it differently.
                SetResults(new IWaveformResult[] { value.ResultTrace });
            }
        }

        public INumericParameter DecimationFactorParameter
        {
            get { return m_decimationFactor; }
        }

        protected virtual void SetResults(IWaveformResult[] results)
        {
            // The vertical cells use these waveform results, for example when autoscaling.
            m_verticalCells.Results = results;
        }

        protected IAnalogDemodVsTimeMeasurementInformation MeasurementInfo
        {
            get { return m_measurement; }
        }

        /// <summary>
        /// Each of these methods replaces the cell's save-subset membership with None. This
        /// discards the inherited-same-analysis-type flag added in CreateChildren, so the cell is
        /// no longer saved or restored with setups.
        /// </summary>
        public virtual void SaveSubsetNoneCarrierFrequencyDetection()
        {
            m_carrierFrequencyDetection.SaveSubsetMembership = SaveSubset.None;
        }

        public virtual void SaveSubsetNoneFrequencyOffset()
        {
            m_frequencyOffset.SaveSubsetMembership = SaveSubset.None;
        }

        public virtual void SaveSubsetNonePhaseDetection()
        {
            m_phaseDetection.SaveSubsetMembership = SaveSubset.None;
        }

        public virtual void SaveSubsetNonePhaseOffset()
        {
            m_phaseOffset.SaveSubsetMembership = SaveSubset.None;
        }

        public virtual void SaveSubsetNoneBurstDetectThreshold()
        {
            m_burstDetectThreshold.SaveSubsetMembership = SaveSubset.None;
        }
        private void RestoreAutoScale()
        {
            // Outside a setup restore, both axes are told to rescale. During a restore, any
            // pending vertical autoscale is dropped instead, so the restored scale values stay in
            // effect.
            if (!RestoringSetup)
            {
                m_hScaleCells.ResetScaleCell.Value = true;
                m_verticalCells.AutoScaleCell.Value = true;
            }
            else
            {
                 m_verticalCells.RemovePendingAutoscale();
            }
        }

        private void clearReadout()
        {
            // Each readout is invalidated only if it exists, so result cells without some readouts
            // are handled. The method is a no-op before ResultCells has been set.
            if (resultCell != null)
            {
                if (resultCell.PkPls != null) resultCell.PkPls.Invalidate();
                if (resultCell.PkNeg != null) resultCell.PkNeg.Invalidate();
                if (resultCell.PkPk != null) resultCell.PkPk.Invalidate();
                if (resultCell.PkPk_2 != null) resultCell.PkPk_2.Invalidate();
                if (resultCell.RMS_or_TotalAM != null) resultCell.RMS_or_TotalAM.Invalidate();
                if (resultCell.PhaseOffset != null) resultCell.PhaseOffset.Invalidate();
                if (resultCell.FrequencyOffsetOut != null) resultCell.FrequencyOffsetOut.Invalidate();     
            }
        }
        #endregion //Protected Methods


    }
}
