/*
 * Builds and exposes the parameter cells for a magnitude-versus-time measurement: vertical
 * power-scale cells, a bandwidth method, a time-domain bandwidth with its actual readback, a
 * trigger-level display flag, and a four-trace set whose fourth trace has left and right operands.
 * CreateChildren creates the cells, and CreateDependencies then points the vertical cells at the
 * traces and registers the settings whose change counts as a settings change. Both must run before
 * the properties are read. Results reach the vertical cells through the ResultCells setter. Trace
 * 4's validity follows the power units, and assigning SourceSettings links the local time-domain
 * bandwidth with the trigger's requested bandwidth.
 */
using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Magnitude time measurement parameters.
    /// </summary>
    public class MagnitudeVsTimeParameterCells : SignalVsTimeParameterCells, IMagnitudeVsTimeParameters
    {
        private PowerVerticalCells m_magnitudeVerticalCells;
        private MagnitudeVsTimeTracesCells m_magnitudeTraceCells;
        private TraceParametersCollection m_magnitudeTraceParameters;

        private EnumCell<BandwidthMethodType> m_bandwidthMethod;
        private NumericCell m_timeDomainBW;
        /// <summary>
        /// This is a readback cell: it is created non-touchable and non-defaultable, so users and
        /// resets leave it alone.
        /// </summary>
        private NumericCell m_actualTimeDomainBW;

        private NumericCell m_measurementBandwidth;

        private BooleanCell m_showTriggerLevel;

        /// <summary>
        /// Stays null until SourceSettings is assigned.
        /// </summary>
        private IRFInputSourceSettings m_irfss;

        public MagnitudeVsTimeParameterCells(InstrumentStateDatabase db, string name,
            IAnalysis analysis, ISignalVsTimeMeasurementInformation measurement)
            : base(db, name, analysis, measurement)
        {
        }

        #region Public Members

        public override ITraceParametersCollection GenericTraces
        {
            get { return m_magnitudeTraceParameters; }
        }

        #endregion Public Members

        #region Children & Dependencies

        // Children of Parameters
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_magnitudeVerticalCells = new PowerVerticalCells(ISDB, "magnitudeVertParams", Analysis.ID);
            AddChild(m_magnitudeVerticalCells);

            m_bandwidthMethod = new EnumCell<BandwidthMethodType>(ISDB, 
                "bandwidthMethod", BandwidthMethodType.Span, BandwidthMethodType.Span);
            m_bandwidthMethod.SetDisplayAttributes("Bandwidth Method");
            m_bandwidthMethod.SaveSubsetMembership |= SaveSubset.SelectedSetup;
            AddChild(m_bandwidthMethod);

            m_showTriggerLevel = new BooleanCell(ISDB, "showTriggerLevel", true, true);
            m_showTriggerLevel.SetDisplayAttributes("Show Trigger Level Line");
            AddChild(m_showTriggerLevel);

            // Reuses the analysis-level cell rather than creating a child; the as cast yields null
            // if that cell is not a NumericCell.
            m_measurementBandwidth = AnalysisParameters.MeasurementBandwidth as NumericCell;
            
            // Defaults to 20 MHz within 1 Hz to 60 MHz. Fine steps follow a 1-2-5 sequence and
            // coarse steps a 1-2-4 sequence, with a coarse increment size of 1.
            m_timeDomainBW = new NumericCell(ISDB, "timeDomainBW", 20e6m, 20e6m);
            m_timeDomainBW.InitRange(1, 60e6m);
            m_timeDomainBW.InitIncrementPolicy(
                IncrementPolicySet.Fine, IncrPolicy.Incr125);
            m_timeDomainBW.InitIncrementPolicy(
                IncrementPolicySet.Coarse, IncrPolicy.Incr124);
            m_timeDomainBW.InitIncrementSize(
                IncrementPolicySet.Coarse, 1.0m);

            m_timeDomainBW.SetDisplayAttributes(new DisplayAttributes("Time Domain Bandwidth",
                UnitsType.Hz, MetricPrefix.Auto, RoundMode.Decimal, 3));
            m_timeDomainBW.SaveSubsetMembership |= SaveSubset.SelectedSetup;
            AddChild(m_timeDomainBW);

            m_actualTimeDomainBW = new NumericCell(ISDB,
                "tdwActual", 0, 0, UnitsType.Hz);
            m_actualTimeDomainBW.SetDisplayAttributes(new DisplayAttributes("Actual TDBW",
                UnitsType.Hz, MetricPrefix.Auto, RoundMode.Decimal, 4));
            // Plain assignment here puts this cell in SelectedSetup only, unlike the other cells,
            // which add SelectedSetup with |=.
            m_actualTimeDomainBW.SaveSubsetMembership = SaveSubset.SelectedSetup;
            m_actualTimeDomainBW.Touchable = false;
            m_actualTimeDomainBW.Defaultable = false;
            AddChild(m_actualTimeDomainBW);

            m_magnitudeTraceCells = new MagnitudeVsTimeTracesCells(ISDB,
                                                            "magnitudeVsTimeTraceParams",
                                                            MeasurementInfo);
            m_magnitudeTraceCells.SaveSubsetMembership |= SaveSubset.SelectedSetup;
            AddChild(m_magnitudeTraceCells);
            // Must follow creation of m_magnitudeTraceCells, because SetMathTraceValidity reads
            // Traces.Trace4 through it.
            SetMathTraceValidity();
            
            // The collection wraps the same trace objects that Traces exposes, so GenericTraces
            // and Traces see the same cells.
            m_magnitudeTraceParameters = new TraceParametersCollection(ISDB, m_magnitudeTraceCells.Traces);
            AddChild(m_magnitudeTraceParameters);
        }

        /// <summary>
        /// Establish dependancies between parameters.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // GenericTraces is only valid here because CreateChildren has already built the
            // collection.
            m_magnitudeVerticalCells.ResultParameters = GenericTraces.Traces;

            // Traces 1 to 3 register their processing and detection settings, while trace 4
            // registers only its two operands.
            AddParameterForSettingsChange(m_magnitudeTraceCells.Trace1.MultiTraceProcessing);
            AddParameterForSettingsChange(m_magnitudeTraceCells.Trace1.NumberOfProcessedTraces);
            AddParameterForSettingsChange(m_magnitudeTraceCells.Trace1.Detection);

            AddParameterForSettingsChange(m_magnitudeTraceCells.Trace2.MultiTraceProcessing);
            AddParameterForSettingsChange(m_magnitudeTraceCells.Trace2.NumberOfProcessedTraces);
            AddParameterForSettingsChange(m_magnitudeTraceCells.Trace2.Detection);

            AddParameterForSettingsChange(m_magnitudeTraceCells.Trace3.MultiTraceProcessing);
            AddParameterForSettingsChange(m_magnitudeTraceCells.Trace3.NumberOfProcessedTraces);
            AddParameterForSettingsChange(m_magnitudeTraceCells.Trace3.Detection);

            AddParameterForSettingsChange(m_magnitudeTraceCells.Trace4.LeftOperand);
            AddParameterForSettingsChange(m_magnitudeTraceCells.Trace4.RightOperand);

            AddParameterForSettingsChange(m_timeDomainBW);
            AddParameterForSettingsChange(m_bandwidthMethod);
            AddParameterForSettingsChange(AnalysisParameters.PowerUnits);

            AddParameterForSettingsChange(AnalysisParameters.ExternalCorrections.TraceCorrectionsInUse);
            // Makes this set depend on PowerUnits; Update checks that parameter for a value
            // change.
            MakeDependentOn(AnalysisParameters.PowerUnits);
        }

        public override void MakeDefaultCurrent()
        {
            if (Defaultable)
            {
                // Writes the default time-domain bandwidth directly through InternalSetValue
                // before the base reset runs, and only when this set is defaultable.
                m_timeDomainBW.InternalSetValue(m_timeDomainBW.DefaultValueDecimal);
            }
            base.MakeDefaultCurrent();
        }
        #endregion Children & Dependencies
        #region Properties

        /// <summary>
        /// The processed results for the various traces.
        /// </summary>
        public override SignalVsTimeResultCells ResultCells
        {
            set
            {
                // Packs the four result traces in trace order; index 3 holds trace 4's result.
                IWaveformResult[] results = new IWaveformResult[4];
                results[0] = value.ResultTrace;
                results[1] = value.ResultTrace2;
                results[2] = value.ResultTrace3;
                results[3] = value.ResultTrace4;

                SetResults(results);
            }
        }

        protected override void SetResults(IWaveformResult[] results)
        {
            // Results go only to the vertical cells, which also received the trace list in
            // CreateDependencies.
            m_magnitudeVerticalCells.Results = results;
        }

        public override string SaveTraceFileExtension
        {
            get
            {
                // While trace 4 is active, saving uses the math extension instead of the base one.
                if (Traces.Trace4.Active.Value)
                    return MeasurementInfo.MathSaveTraceFileExtension;
                else
                    return base.SaveTraceFileExtension;
            }
        }

        public override string RecallTraceFileExtension
        {
            get
            {
                // Mirrors the save extension so that recall looks for the same file type trace 4
                // would have been saved as.
                if (Traces.Trace4.Active.Value)
                    return MeasurementInfo.MathSaveTraceFileExtension;
                else
                    return base.RecallTraceFileExtension;
            }
        }
        
        #endregion Properties
        #region Update

        public override void Update()
        {
            // Validity is only recomputed on a power-units change with ChangeReason.ValueChanged, not
            // on every update.
            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.PowerUnits, ChangeReason.ValueChanged))
            {
                SetMathTraceValidity();
            }
            base.Update();
        }

        private void SetMathTraceValidity()
        {
            var powerUnits = AnalysisParameters.PowerUnits.Value;
            // For example, a logarithmic power unit makes trace 4 valid, and a non-logarithmic one
            // makes it invalid.
            bool isMath = PowerUnitsFormatHelper.LogScale(powerUnits);

            Traces.Trace4.Valid.Value = isMath;
        }

        #endregion Update

        #region IMagnitudeVsTimeParameters Members

        public override INumericParameter BottomOfGraph
        {
            get { return m_magnitudeVerticalCells.BottomOfGraphCell; }
        }

        public override INumericParameter TopOfGraph
        {
            get { return m_magnitudeVerticalCells.TopOfGraphCell; }
        }

        public override INumericParameter VerticalScale
        {
            get { return m_magnitudeVerticalCells.ScaleCell; }
        }

        public override INumericParameter VerticalOffset
        {
            // Returns null because this measurement exposes no vertical offset cell, so callers
            // must handle null.
            get { return null; }
        }

        public override IBooleanParameter VerticalAutoScale
        {
            get { return m_magnitudeVerticalCells.AutoScaleCell; }
        }

        public override IAxisWindow VerticalAxisWindow
        {
            get { return m_magnitudeVerticalCells.VerticalAxisWindow; }
        }

        public INumericParameter ReferenceLevel
        {
            get { return m_magnitudeVerticalCells.ReferenceLevelCell; }
        }

        public IEnumParameter<AnalysisPowerUnits> PowerUnits
        {
            get { return m_magnitudeVerticalCells.AnalysisPowerUnitsCell; }
        }

        public IBooleanParameter VerticalResetScale
        {
            get { return m_magnitudeVerticalCells.ResetScaleCell; }
        }
        
        public INumericParameter dBPerDiv
        {
            get { return m_magnitudeVerticalCells.dBperDivCell; }
        }

        public override ISignalVsTimeTraceParameters TraceParams
        {
            // Returns null; per-trace settings for this measurement are reached through Traces
            // instead.
            get { return null; }
        }

        public IMagnitudeVsTimeTraces Traces
        {
            get { return m_magnitudeTraceCells; }
        }

        public IEnumParameter<BandwidthMethodType> BandwidthMethod
        {
            get { return m_bandwidthMethod; }
        }

        public INumericParameter TimeDomainBW
        {
            get { return m_timeDomainBW; }
        }

        public INumericParameter ActualTimeDomainBW
        {
            get { return m_actualTimeDomainBW; }
        }

        public INumericParameterEx MeasurementBandwidth
        {
            get { return m_measurementBandwidth; }
        }

        public IBooleanParameter ShowTriggerLevel
        {
            get { return m_showTriggerLevel; }
        }

        public IRFInputSourceSettings SourceSettings
        {
            get
            {
                return m_irfss;
            }
            set
            {
                // The value must not be null, because its TriggerSettings is read right after it
                // is stored. The link is made only when trigger settings exist.
                m_irfss = value;
                // Link the local TDBW (magnitude/iqVsTime) to the Trigger setting.
                if (m_irfss.TriggerSettings != null)
                {
                    SetSourcesTimeDomainBW(
                        m_irfss.TriggerSettings.PowerRequestedTDBWSetting);
                }
            }
        }

        /// <summary>
        /// Adds the links to the trigger time domain bandwidth setting
        /// for this measurement.
        /// </summary>
        /// <param name="tdbw">TDBW Trigger Setting</param>
        void SetSourcesTimeDomainBW(INumericSetting tdbw)
        {
            if (tdbw != null)
            {
                // The first link pairs the local cell with the trigger setting and tracks value
                // and range. The second link pairs them in the opposite argument order and tracks
                // value only. The as cast yields null if the setting is not an INumericParameter.
                LinkCell tdbwLinkIn = new LinkCell(ISDB, "tdbwLinkIn", m_timeDomainBW,
                    tdbw, LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Range);
                LinkCell tdbwLinkOut = new LinkCell(ISDB, "tdbwLinkOut", tdbw as INumericParameter,
                    m_timeDomainBW, LinkCell.TrackWhat.Value);
                // Both links are added as children of this set.
                AddChild(tdbwLinkIn);
                AddChild(tdbwLinkOut);
            }
        }

        #endregion IMagnitudeVsTimeParameters Members
    }
}
