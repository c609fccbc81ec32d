using System;
using System.Collections.Generic;
using System.Linq;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Instrument state database cells for Phase Noise parameters
    /// </summary>
    public class PhaseNoiseParameterCells : ParameterCellsBase, IPhaseNoiseParameters, IDefaultable, IPhaseNoiseScaleParameters
    {
        /// <summary>
        /// Vertical Display Scale cells
        /// </summary>
        PhaseNoiseVerticalCells m_verticalCells;

        /// <summary>
        /// Horizontal Display Scale Cells
        /// </summary>
        PhaseNoiseHorizontalCells m_horizontalCells;

        /// <summary>
        /// Carrier threshold cell
        /// </summary>
        PowerNumericCell m_carrierThreshold;

        /// <summary>
        /// Track carrier frequency boolean cell
        /// </summary>
        BooleanCell m_trackCarrierFrequency;

        /// <summary>
        /// Optimization cell
        /// </summary>
        EnumCell<PhaseNoiseOptimization> m_optimization;

        /// <summary>
        /// Spur excursion cell
        /// </summary>
        NumericCell m_spurExcursion;

        /// <summary>
        /// Collection of trace parameter cells
        /// </summary>
        PhaseNoiseTracesCells m_traces;

        /// <summary>
        /// Generic interface to trace cell.
        /// </summary>
        TraceParametersCollection m_genericTraces;

        /// <summary>
        /// Graph settings for plotting results.
        /// </summary>
        GraphCells m_graph;

        /// <summary>
        /// Trigger cell used for initiating a calcuation reset automatically from 
        /// a settings change.
        /// </summary>
        TriggerCell m_reset;

        /// <summary>
        /// Boolean to keep track state of Avg Enabled or not
        /// </summary>
        BooleanCell m_averagingEnable;

        /// <summary>
        /// Avg Count value to be set to traces
        /// </summary>
        NumericCell m_averagingCount;

        /// <summary>
        /// Construction of PhaseNoiseParameterCells
        /// </summary>
        /// <param name="db">Instrument state database</param>
        /// <param name="name">Composite cell name</param>
        /// <param name="analysis">Analysis object</param>
        public PhaseNoiseParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name, analysis)
        {
        }

        #region IPhaseNoiseParameters Members

        /// <summary>
        /// Gets the carrier frequency.
        /// </summary>
        INumericParameter IPhaseNoiseParameters.MeasurementFrequency 
        { 
            get { return AnalysisParameters.MeasurementFrequency; }
        }

        /// <summary>
        /// Measurement start frequency cell.
        /// </summary>
        INumericParameter IPhaseNoiseParameters.MeasurementFrequencyStart
        {
            get { return m_horizontalCells.MeasurementStart; }
        }

        /// <summary>
        /// Measurement stop frequency cell.
        /// </summary>
        INumericParameter IPhaseNoiseParameters.MeasurementFrequencyStop
        {
            get { return m_horizontalCells.MeasurementStop; }
        }

        /// <summary>
        /// Integration start frequency cell.
        /// </summary>
        INumericParameter IPhaseNoiseParameters.IntegrationFrequencyStart
        {
            get { return m_horizontalCells.IntegrationStart; }
        }

        /// <summary>
        /// Integration stop frequency cell.
        /// </summary>
        INumericParameter IPhaseNoiseParameters.IntegrationFrequencyStop
        {
            get { return m_horizontalCells.IntegrationStop; }
        }

        /// <summary>
        /// Carrier threshold cell.
        /// </summary>
        INumericParameter IPhaseNoiseParameters.CarrierThreshold
        {
            get { return m_carrierThreshold; }
        }

        /// <summary>
        /// Track carrier frequency boolean cell.
        /// </summary>
        IBooleanParameter IPhaseNoiseParameters.TrackCarrierFrequency
        {
            get { return m_trackCarrierFrequency; }
        }

        /// <summary>
        /// Optimization cell.
        /// </summary>
        IEnumParameter<PhaseNoiseOptimization> IPhaseNoiseParameters.Optimization
        {
            get { return m_optimization; }
        }

        /// <summary>
        /// Spur excursion cell.
        /// </summary>
        INumericParameter IPhaseNoiseParameters.SpurExcursion
        {
            get { return m_spurExcursion; }
        }

        /// <summary>
        /// Marker offset cell.
        /// </summary>
        INumericParameter IPhaseNoiseParameters.MarkerOffset
        {
            get { return m_horizontalCells.MarkerOffset; }
        }

        /// <summary>
        /// Scale parameters.
        /// </summary>
        IPhaseNoiseScaleParameters IPhaseNoiseParameters.Scale
        {
            // The scale interface is implemented by this same object, so the scale parameters live
            // on this instance rather than a separate child.
            get { return this; }
        }

        /// <summary>
        /// Traces collection
        /// </summary>
        IPhaseNoiseTraces IPhaseNoiseParameters.Traces
        {
            get { return m_traces; }
        }

        /// <summary>
        /// Generic interface to traces.
        /// </summary>
        ITraceParametersCollection IPhaseNoiseParameters.GenericTraces
        {
            get { return m_genericTraces; }
        }

        /// <summary>
        /// Graph settings for plotting results.
        /// </summary>
        IGraphParameters IPhaseNoiseParameters.Graph
        {
            get { return m_graph; }
        }

        /// <summary>
        /// Resets settings to calculation default values.
        /// </summary>
        IBooleanParameter IPhaseNoiseParameters.Reset
        {
            get { return m_reset; }
        }

        /// <summary>
        /// Average enable flag
        /// </summary>
        IBooleanParameter IPhaseNoiseParameters.AveragingEnable
        {
            get { return m_averagingEnable; }
        }

        /// <summary>
        /// Average count value
        /// </summary>
        INumericParameter IPhaseNoiseParameters.AveragingCount
        {
            get { return m_averagingCount; }
        }
        #endregion

        #region IPhaseNoiseScaleParameters members
        /// <summary>
        /// Gets horizontal Axis START parameter.
        /// </summary>
        INumericParameter IPhaseNoiseScaleParameters.DisplayStart
        {
            get { return m_horizontalCells.DisplayStart; }
        }

        /// <summary>
        /// Gets horizontal Axis STOP parameter.
        /// </summary>
        INumericParameter IPhaseNoiseScaleParameters.DisplayStop
        {
            get  { return m_horizontalCells.DisplayStop; }
        }

        /// <summary>
        /// Gets boolean enable horizontal extents reset scale parameters.
        /// </summary>
        IBooleanParameter IPhaseNoiseScaleParameters.HorizontalResetScale
        {
            get { return m_horizontalCells.ResetScale; }
        }

        /// <summary>
        /// Gets boolean selects horizontal zoom relative to measurement frequency.
        /// </summary>
        IBooleanParameter IPhaseNoiseScaleParameters.HorizontalZoomed
        {
            get { return m_horizontalCells.Zoomed; }
        }

        /// <summary>
        /// Gets boolean enables display of horizontal axis in log frequency.
        /// </summary>
        IBooleanParameter IPhaseNoiseScaleParameters.LogFrequencyDisplay
        {
            get { return m_horizontalCells.LogFrequencyDisplay; }
        }

        /// <summary>
        /// Horizontal axis window.
        /// </summary>
        IAxisWindow IPhaseNoiseScaleParameters.HorizontalAxisWindow
        {
            get { return m_horizontalCells.XAxisWindow; }
        }

        /// <summary>
        /// Boolean enable vertical auto scale.
        /// </summary>
        IBooleanParameter IPhaseNoiseScaleParameters.VerticalAutoScale
        {
            get { return m_verticalCells.AutoScaleCell; }
        }

        /// <summary>
        /// Boolean enable vertical scale extents reset.
        /// </summary>
        IBooleanParameter IPhaseNoiseScaleParameters.VerticalResetScale
        {
            get { return m_verticalCells.ResetScaleCell; }
        }

        /// <summary>
        /// Top of vertical graph, dBc/Hz
        /// </summary>
        INumericParameter IPhaseNoiseScaleParameters.TopOfGraph
        {
            get { return m_verticalCells.TopOfGraphCell; }
        }

        /// <summary>
        /// Bottom of the vertical graph, dBc/Hz
        /// </summary>
        INumericParameter IPhaseNoiseScaleParameters.BottomOfGraph
        {
            get { return m_verticalCells.BottomOfGraphCell; }
        }

        /// <summary>
        /// Vertical scale in dBc/Hz per division
        /// </summary>
        INumericParameter IPhaseNoiseScaleParameters.dBPerDiv
        {
            get { return m_verticalCells.dBperDivCell; }
        }

        /// <summary>
        /// Vertical scale, dBc/Hz
        /// </summary>
        INumericParameter IPhaseNoiseScaleParameters.VerticalScale
        {
            get { return m_verticalCells.ScaleCell; }
        }

        /// <summary>
        /// Vertical Axis Window cell.
        /// </summary>
        IAxisWindow IPhaseNoiseScaleParameters.VerticalAxisWindow
        {
            get { return m_verticalCells.VerticalAxisWindow; }
        }
        #endregion

        /// <summary>
        /// Override CreateChildren to create the cells
        /// </summary>
        public override void CreateChildren()
        {
            // Base children are created first; the cells below are added after them and in this
            // order, with the trace collection ahead of the generic wrapper that reads its traces.
            base.CreateChildren();

            m_horizontalCells = new PhaseNoiseHorizontalCells(ISDB);
            AddChild(m_horizontalCells);

            m_verticalCells = new PhaseNoiseVerticalCells(ISDB);
            AddChild(m_verticalCells);

            // Default and reset value are both -20 in the analysis power units, limited to -170 to
            // 50; keypad entry steps by 1 and up/down steps by 10.
            m_carrierThreshold = new PowerNumericCell(ISDB, "carrierThreshold", -20, -20, AnalysisParameters.PowerUnits);
            m_carrierThreshold.InitRange(-170, 50);
            m_carrierThreshold.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
            m_carrierThreshold.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_carrierThreshold.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrFixed);
            m_carrierThreshold.InitIncrementSize(IncrementPolicySet.Coarse, 10);
            // Entered values are snapped to the keypad step of 1, so an entry such as -20.4 is
            // held as a whole-unit value.
            m_carrierThreshold.QuantizeValueToIncrementStep = NumericCell.QuantizeIncrementType.Always;
            // Marking the cell current-retrievable keeps it in that save subset; the same flag is
            // added to the other measurement settings here.
            m_carrierThreshold.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            AddChild(m_carrierThreshold);

            m_trackCarrierFrequency = new BooleanCell(ISDB, "trackCarrierFrequency", true, true);
            m_trackCarrierFrequency.SetDisplayAttributes("Track Carrier Frequency");
            m_trackCarrierFrequency.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            AddChild(m_trackCarrierFrequency);

            m_optimization = new EnumCell<PhaseNoiseOptimization>(ISDB, "optimization", PhaseNoiseOptimization.DynamicRange, PhaseNoiseOptimization.DynamicRange);
            AddChild(m_optimization);

            // Default 10 within 1 to 60; keypad steps by 0.1 and up/down steps by 1, with one
            // digit shown in the display format.
            m_spurExcursion = new NumericCell(ISDB, "spurExcursion", 10, 10);
            m_spurExcursion.InitRange(1, 60);
            m_spurExcursion.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
            m_spurExcursion.InitIncrementSize(IncrementPolicySet.Fine, 0.1m);
            m_spurExcursion.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrFixed);
            m_spurExcursion.InitIncrementSize(IncrementPolicySet.Coarse, 1);
            m_spurExcursion.SetDisplayAttributes(new DisplayAttributes("Spur Excursion", UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 1));
            m_spurExcursion.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            AddChild(m_spurExcursion);

            m_traces = new PhaseNoiseTracesCells(ISDB, "traceParams");
            base.AddChild(m_traces);

            // Built from the trace collection's array copy, so the collection must already hold
            // its two traces when this runs.
            m_genericTraces = new TraceParametersCollection(ISDB, m_traces.Traces);
            base.AddChild(m_genericTraces);

            m_graph = new GraphCells(ISDB);
            base.AddChild(m_graph);

            m_reset = new TriggerCell(ISDB, "reset");
            AddChild(m_reset);

            m_averagingEnable = new BooleanCell(ISDB, "averagingEnable", false, false);
            m_averagingEnable.SetDisplayAttributes("Averaging Enable");
            m_averagingEnable.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            AddChild(m_averagingEnable);

            // Integer count limited to 2 to 100 with default 10; Update copies it onto both
            // traces' processed-trace count.
            m_averagingCount = new NumericCell(ISDB, "averagingCount", 10, 10);
            m_averagingCount.IntegerMode = true;
            m_averagingCount.InitRange(2, 100);
            m_averagingCount.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
            m_averagingCount.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_averagingCount.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrFixed);
            m_averagingCount.InitIncrementSize(IncrementPolicySet.Coarse, 10);
            m_averagingCount.SetDisplayAttributes("Average Count");
            m_averagingCount.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            AddChild(m_averagingCount);
        }

        /// <summary>
        /// Creation of dependencies in parameters
        /// </summary>
        public override void CreateDependencies()
        {
            // This composite is made dependent on the two averaging cells so that Update runs when
            // either changes.
            base.CreateDependencies();

            MakeDependentOn(m_averagingEnable);
            MakeDependentOn(m_averagingCount);

            // Conform to List semantics
            m_verticalCells.TraceParameters = m_genericTraces.Traces;

            // List parameter setting cell names
            AddParameterForSettingsChange(m_averagingEnable);
            // Every cell registered here counts as a settings change, including the reset trigger
            // and the detection of each trace.
            AddParameterForSettingsChange(m_averagingCount);
            AddParameterForSettingsChange(m_reset);
            AddParameterForSettingsChange(m_horizontalCells.MeasurementStart);
            AddParameterForSettingsChange(m_horizontalCells.MeasurementStop);
            AddParameterForSettingsChange(m_horizontalCells.IntegrationStart);
            AddParameterForSettingsChange(m_horizontalCells.IntegrationStop);
            AddParameterForSettingsChange(m_carrierThreshold);
            AddParameterForSettingsChange(m_trackCarrierFrequency);
            // Only the detection cell of each trace is registered; smoothing and trace processing
            // changes are not listed here.
            AddParameterForSettingsChange(((IPhaseNoiseTraces)m_traces).Trace1.Detection);
            AddParameterForSettingsChange(((IPhaseNoiseTraces)m_traces).Trace2.Detection);
            AddParameterForSettingsChange(m_optimization);
            AddParameterForSettingsChange(m_spurExcursion);
        }

        /// <summary>
        /// Gets the defined file extension for Phase Noise trace files.
        /// </summary>
        public override string SaveTraceFileExtension
        {
            get { return PhaseNoiseTracesCells.TraceFileExtension; }
        }

        /// <summary>
        /// Update cell function
        /// </summary>
        public override void Update()
        {
            // The base update runs first, before the averaging values are pushed onto the traces.
            base.Update();

            // Since the average enable and average count are unused cells in the frequency block,
            // We need to detect if their values are changed and manually set them to the traces

            if (ISDB.CellChangeReasonIncludes(m_averagingEnable, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_averagingCount, ChangeReason.ValueChanged))
            {
                // Read both cells together so a change to either one rewrites processing and count
                // on both traces.
                bool averagingEnable = m_averagingEnable.Value;
                // The cell is in integer mode, so the cast keeps the whole value, such as 10 from
                // 10.
                int averagingCount = (int)m_averagingCount.Value;

                // Enabled maps to Average and disabled to None, the only two processing values the
                // trace cells allow.
                TraceProcessing traceProcessing = averagingEnable ? TraceProcessing.Average : TraceProcessing.None;

                IPhaseNoiseTraceParameters trace1 = ((IPhaseNoiseTraces)m_traces).Trace1;
                IPhaseNoiseTraceParameters trace2 = ((IPhaseNoiseTraces)m_traces).Trace2;

                trace1.MultiTraceProcessing.Value = traceProcessing;
                trace2.MultiTraceProcessing.Value = traceProcessing;

                // Set the count value for Trace1 and Trace2
                trace1.NumberOfProcessedTraces.Value = averagingCount;
                // The count is written even when averaging is off, so the traces keep the last
                // chosen count.
                trace2.NumberOfProcessedTraces.Value = averagingCount;

            }
        }

        public IPhaseNoiseResults Results
        {
            set
            {
                // The order is fixed as Trace1 then Trace2, and both display-scale children
                // receive the same array.
                IWaveformResult[] results = new IWaveformResult[]
                {
                    value.Trace1,
                    value.Trace2,
                };

                m_verticalCells.TraceResults = results;
                m_horizontalCells.TraceResults = results;
            }
        }
    }
}
