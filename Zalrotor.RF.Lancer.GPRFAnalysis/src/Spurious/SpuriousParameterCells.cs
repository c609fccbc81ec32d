/*
 * Builds and links the parameter cells of a spurious-emission measurement: range selection,
 * carrier detection settings, frequency and vertical scale, trace settings and the spur-list
 * cursor. CreateChildren creates every cell in the instrument state database and adds it as a
 * child, and CreateDependencies then wires which cells depend on which and registers the cells
 * whose change counts as a settings change. Changes reach the update functions assigned to cells
 * here, which adjust minimums, maximums, auto values and the selected range, while Update handles
 * the spur cursor and the log-frequency axis. m_center and m_range are the shared state behind the
 * frequency scale, moved by autoscale, by a spur outside the view and by the log-axis switch.
 * CreateChildren must run before CreateDependencies and before the ResultCells, MaxRealtimeSpan
 * and SourceSettings setters, because all of them use cells it creates.
 */
using System;
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
   /// <summary>
   /// 
   ///	Spurious parameters cell implementation
   /// 
   /// </summary>
   public class SpuriousParameterCells : ParameterCellsBase, ISpuriousParameters, IDefaultable, ISpuriousScaleParameters
   {
      private const double defaultRangeSpan = 24000000;
      public SpuriousParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis) : base(db, name, analysis)
      {
      }

      /// <summary>
      /// Set after CreateChildren, since m_vertScale is created there; the stored cells supply the
      /// spur collection read by Update and UpdateSelectedSingleRange, and the vertical scale is
      /// pointed at their waveform. Both of those methods do nothing with spurs while this is still
      /// null.
      /// </summary>
      public SpuriousResultCells ResultCells 
      {
         set 
         { 
            m_resultCells = value;
            m_vertScale.Results = new IWaveformResult[] { m_resultCells.Waveform };
         }
      }

      /// <summary>
      /// Each value is passed to SetupCarrierChannelWidthRange, which uses it as the upper limit of
      /// the carrier channel width.
      /// </summary>
      public double MaxRealtimeSpan
      {
         set { SetupCarrierChannelWidthRange(value); }
      }

      /// <summary>
      /// Fast-frame support for the ranges is true exactly when the source settings object also
      /// implements IFastFrame.
      /// </summary>
      public IRFInputSourceSettings SourceSettings
      {
         set { m_ranges.FastFrameSupported = (value is IFastFrame); }
      }

      #region ISpuriousParameters Members

      public IEnumParameter<FrequencyRangeSelection> WhichRanges
      {
         get { return m_whichRanges; }
      }

      /// <summary>
      /// Picks the enabled range holding the frequency; if none holds it, the enabled range whose
      /// centre is nearest. Example: with A at 1-3 MHz and B at 10-20 MHz, a frequency of 8 MHz
      /// gives distances 6 MHz (A) and 7 MHz (B), so A is chosen. A range that contains the
      /// frequency ends the search and wins over any nearer centre found earlier; on equal
      /// distances the earlier range stays. With no enabled range the name written is null.
      /// </summary>
      public void SelectSingleRange(double frequency)
      {
         ITransaction transaction = ISDB.BeginImplicitTransaction();
         try
         {
            // While true, UpdateSelectedSingleRange leaves the selected range alone when
            // whichRanges changes, so the name chosen here is not replaced by the current spur's
            // range or the first range.
            m_selectSingleRangeCalled = true;
            double lDistance = double.MaxValue;
            string lRangeName = null;

            for (int i = 0; i < m_ranges.Count; i++)
            {
               ISpuriousMeasurementRange range = m_ranges[i];
               if (range != null && range.Enabled.Value)
               {
                  double lStart = range.StartFrequency.Value;
                  double lStop = range.StopFrequency.Value;
                  if (frequency >= lStart && frequency <= lStop)
                  {
                     lRangeName = range.RangeName;
                     break;
                  }
                  else
                  {
                     double center = (lStart + lStop) / 2;
                     double difference = Math.Abs(center - frequency);
                     if (difference < lDistance)
                     {
                        lRangeName = range.RangeName;
                        lDistance = difference;
                     }
                  }
               }
            }
            // The name is written before the mode switches to SingleRange, and both writes happen
            // inside one implicit transaction that the finally block disposes.
            m_selectedSingleRange.Value = lRangeName;
            m_whichRanges.Value = FrequencyRangeSelection.SingleRange;
            m_selectSingleRangeCalled = false;
         }
         finally
         {
            if (transaction != null)
               transaction.Dispose();
         }
      }

      public IEnumParameter<SpursSelection> IncludeSpurs
      {
         get
         {
            return m_whichSpurs;
         }
      }

      public IEnumParameter<PowerReferenceSelection> PowerReference
      {
         get
         {
            return m_whichReference;
         }
      }

      public INumericParameter ReferencePowerLevel
      {
         get
         {
            return m_referencePower;
         }
      }

      public INumericParameter CarrierFrequency
      {
         get
         {
            return m_carrierF;
         }
      }

      public INumericParameter CarrierIntegrationBandwidth
      {
         get
         {
            return m_integrationBw;
         }
      }

      public INumericParameter CarrierResolutionBandwidth
      {
         get
         {
            return m_rbw;
         }
      }

      public IEnumParameter<DetectorType> CarrierDetector
      {
         get
         {
            return m_detector;
         }
      }

      public INumericParameter CarrierThreshold
      {
         get
         {
            return m_threshold;
         }
      }

      public INumericParameter CarrierChannelWidth
      {
         get
         {
            return m_carrierWidth;
         }
      }

      public IEnumParameter<SignalPathSelection> SignalPath
      {
         get { return m_signalPath; }
      }
      
      public IGraphParameters Graph
      {
         get { return m_graph; }
      }

      public ITraceParametersCollection Traces
      {
         get { return m_traces; }
      }

      public ISpuriousTraceParameters TraceParameters
      {
         get { return m_traceParams; }
      }

      /// <summary>
      /// The class itself implements ISpuriousScaleParameters, so the scale view is this object;
      /// its members below forward to the frequency scale cells and the vertical scale cells.
      /// </summary>
      public ISpuriousScaleParameters Scale
      {
         get { return (ISpuriousScaleParameters)this; }
      }

      public IEnumParameter<TracePoints> NumberTracePoints
      {
         get { return m_numTracePoints; }
      }

      public IEnumParameter<LimitsAppearance> ShowLimits
      {
         get { return m_showLimits; }
      }

      public ISpuriousMeasurementRangeCollection Ranges
      {
         get
         {
            return m_ranges;
         }
      }

      public INumericParameter SpurNumber
      {
         get
         {
            return m_spurNumber;
         }
      }

      public IStringParameter SelectedSingleRange
      {
         get { return m_selectedSingleRange; }
      }

      public IBooleanParameter Reset
      {
         get { return m_reset; }
      }

      public IStringParameter RangeSelectedForEditing
      {
         get { return m_rangeSelectedForEditing; }
      }

      public IBooleanParameter LogFrequencyDisplay
      {
         get { return m_logFrequency; }
      }

      #endregion

      #region ISpuriousScaleParameters Members

      public INumericParameter FrequencyStart
      {
         get { return m_freqCells.FrequencyDisplayStart; }
      }

      public INumericParameter FrequencyStop
      {
         get { return m_freqCells.FrequencyDisplayStop; }
      }

      public IBooleanParameter FrequencyAutoScale
      {
         get { return m_freqCells.ResetScaleCell; }
      }

      public IAxisWindow LinFrequencyDisplayAxisWindow
      {
         get { return m_freqCells.HorizontalAxisWindow; }
      }

      public IAxisWindow LogFrequencyDisplayAxisWindow
      {
         get { return m_freqCells.LogFrequencyAxisWindow; }
      }

      public IBooleanParameter VerticalAutoScale
      {
         get { return m_vertScale.AutoScaleCell; }
      }

      public IBooleanParameter VerticalResetScale
      {
         get { return m_vertScale.ResetScaleCell; }
      }

      public INumericParameter TopOfGraph
      {
         get { return m_vertScale.TopOfGraphCell; }
      }

      public INumericParameter BottomOfGraph
      {
         get { return m_vertScale.BottomOfGraphCell; }
      }

      public INumericParameter dBPerDiv
      {
         get { return m_vertScale.dBperDivCell; }
      }

      public INumericParameter VerticalScale
      {
         get { return m_vertScale.ScaleCell; }
      }

      public IAxisWindow VerticalAxisWindow
      {
         get { return m_vertScale.VerticalAxisWindow; }
      }

      #endregion

      /// <summary>
      /// Every cell is built here after the base children; the final call hands the carrier cells
      /// to the ranges cell, so that must stay after all of them exist.
      /// </summary>
      public override void CreateChildren()
      {
         base.CreateChildren();

         // Default carrier frequency and widths below are derived from the defaults of the main
         // measurement frequency and bandwidth.
         decimal defaultSpan = AnalysisParameters.MeasurementBandwidth.DefaultValueDecimal;
         decimal defaultCenter = AnalysisParameters.MeasurementFrequency.DefaultValueDecimal;
         
         m_whichRanges = new EnumCell<FrequencyRangeSelection>(ISDB, "whichRanges", FrequencyRangeSelection.AllRanges, FrequencyRangeSelection.AllRanges);
         AddChild(m_whichRanges);

         m_whichSpurs = new EnumCell<SpursSelection>(ISDB, "whichSpurs", SpursSelection.spursOnly, SpursSelection.spursOnly);
         m_whichSpurs.SetDisplayAttributes("List Spurs");
         // OR-ing in SavedSetup keeps any existing subset membership and also stores the cell with
         // saved setups; the same pattern repeats for the other setup cells.
         m_whichSpurs.SaveSubsetMembership = m_whichSpurs.SaveSubsetMembership | SaveSubset.SavedSetup;
         AddChild(m_whichSpurs);

         m_whichReference = new EnumCell<PowerReferenceSelection>(ISDB, "whichRef", PowerReferenceSelection.Carrier, PowerReferenceSelection.Carrier);
         m_whichReference.SetDisplayAttributes("Power Reference");
         m_whichReference.SaveSubsetMembership = m_whichReference.SaveSubsetMembership | SaveSubset.SavedSetup;
         AddChild(m_whichReference);

         m_referencePower = new PowerNumericCell(ISDB, "powerRef", -10, -10, AnalysisParameters.PowerUnits);
         m_referencePower.SetDisplayAttributes("Ref Power Level");
         m_referencePower.InitRange(AnalysisParameters.RFReferenceLevel.MinimumDecimal, AnalysisParameters.RFReferenceLevel.MaximumDecimal);
         m_referencePower.InitFixedIncrementPolicy(IncrementPolicySet.Coarse, 10);
         m_referencePower.InitFixedIncrementPolicy(IncrementPolicySet.Fine, 1);
         m_referencePower.SaveSubsetMembership = m_referencePower.SaveSubsetMembership | SaveSubset.SavedSetup;
         AddChild(m_referencePower);

         // Carrier frequency sits below the default centre by the part of the span outside the
         // range ratio; e.g. centre 1 GHz, span 40 MHz and ratio 0.75 give 1e9 - 40e6 * 0.25 = 990
         // MHz.
         decimal defaultCarrierF = defaultCenter - (defaultSpan * (1 - SpuriousMeasurementRange.DefaultSpanRatio));
         m_carrierF = new NumericCell(ISDB, "carrierF", defaultCarrierF, defaultCarrierF);
         m_carrierF.SetDisplayAttributes(new DisplayAttributes("Carrier Freq", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 6));
         m_carrierF.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrFixed);
         m_carrierF.InitProportionalIncrementPolicy(IncrementPolicySet.Fine, (decimal)0.1);
         m_carrierF.SaveSubsetMembership = m_carrierF.SaveSubsetMembership | SaveSubset.SavedSetup;
         AddChild(m_carrierF);

         // track the updating of main measurement frequency/range
         LinkCell lCarrierFreqRangeLink = new LinkCell(ISDB, "carrierFreqRangeLink", m_carrierF, AnalysisParameters.MeasurementFrequency, LinkCell.TrackWhat.Value);
         AddChild(lCarrierFreqRangeLink);

         // Default channel width is a quarter of that same span part and the integration bandwidth
         // a quarter of the channel width; with the numbers above, 10 MHz / 4 = 2.5 MHz and 2.5
         // MHz / 4 = 625 kHz.
         decimal defaultMeasBW = defaultSpan * (1 - SpuriousMeasurementRange.DefaultSpanRatio) / 4;
         decimal defaultIntBw = defaultMeasBW / 4;
         m_integrationBw = new NumericCell(ISDB, "intBw", defaultIntBw, defaultIntBw);
         m_integrationBw.SetDisplayAttributes(new DisplayAttributes("Integ BW", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 0));
         m_integrationBw.InitRange(AnalysisParameters.MeasurementBandwidth.MinimumDecimal, AnalysisParameters.MeasurementBandwidth.MaximumDecimal);
         m_integrationBw.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrFixed);
         m_integrationBw.InitProportionalIncrementPolicy(IncrementPolicySet.Fine, (decimal)0.1);
         m_integrationBw.SaveSubsetMembership = m_integrationBw.SaveSubsetMembership | SaveSubset.SavedSetup;
         // UpdateCarrierIntegrationBandwidth keeps this cell's maximum equal to the carrier
         // channel width.
         m_integrationBw.UpdateFunction = UpdateCarrierIntegrationBandwidth;
         AddChild(m_integrationBw);

         m_rbw = new NumericCell(ISDB, "rbw", 400000, 400000);
         m_rbw.UpdateFunction = UpdateCarrierResolutionBandwidth;
         m_rbw.SetDisplayAttributes(new DisplayAttributes("Res BW", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 0));
         // In auto mode UpdateCarrierResolutionBandwidth sets the value to one hundredth of the
         // channel width.
         m_rbw.InitializeAuto(true, true);
         // 1 Hz to 5 MHz is the starting range; UpdateCarrierResolutionBandwidth later raises the
         // minimum to 10 Hz or 100 Hz for wider channels.
         m_rbw.InitRange(1, 5000000);
         m_rbw.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);
         m_rbw.InitProportionalIncrementPolicy(IncrementPolicySet.Fine, (decimal)0.1);
         m_rbw.SaveSubsetMembership = m_rbw.SaveSubsetMembership | SaveSubset.SavedSetup;
         AddChild(m_rbw);

         m_detector = new EnumCell<DetectorType>(ISDB, "det", DetectorType.PlusPeak, DetectorType.PlusPeak);
         // Only two detector choices are allowed: the enum's default value and PlusPeak.
         m_detector.Range = new DetectorType[] { default(DetectorType), DetectorType.PlusPeak };
         m_detector.SetDisplayAttributes("Carrier Detection");
         m_detector.SaveSubsetMembership = m_detector.SaveSubsetMembership | SaveSubset.SavedSetup;
         AddChild(m_detector);

         m_threshold = new PowerNumericCell(ISDB, "thresh", -10, -10, AnalysisParameters.PowerUnits);
         m_threshold.SetDisplayAttributes("Carrier Threshold");
         m_threshold.InitRange(AnalysisParameters.RFReferenceLevel.MinimumDecimal, AnalysisParameters.RFReferenceLevel.MaximumDecimal);
         m_threshold.InitFixedIncrementPolicy(IncrementPolicySet.Coarse, 10);
         m_threshold.InitFixedIncrementPolicy(IncrementPolicySet.Fine, 1);
         m_threshold.SaveSubsetMembership = m_threshold.SaveSubsetMembership | SaveSubset.SavedSetup;
         AddChild(m_threshold);

         m_carrierWidth = new NumericCell(ISDB, "carWidth", defaultMeasBW, defaultMeasBW);
         m_carrierWidth.SetDisplayAttributes(DisplayAttributes.GetDefault("Channel Width", UnitsType.Hz));
         m_carrierWidth.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrFixed);
         m_carrierWidth.InitProportionalIncrementPolicy(IncrementPolicySet.Fine, (decimal)0.1);
         m_carrierWidth.SaveSubsetMembership = m_carrierWidth.SaveSubsetMembership | SaveSubset.SavedSetup;
         AddChild(m_carrierWidth);

         m_signalPath = new EnumCell<SignalPathSelection>(ISDB, "signalPath", SignalPathSelection.RfOptimized, SignalPathSelection.RfOptimized);
         m_signalPath.SetDisplayAttributes("RF/IF Optimization");
         m_signalPath.SaveSubsetMembership = m_signalPath.SaveSubsetMembership | SaveSubset.SavedSetup;
         AddChild(m_signalPath);

         // "none" is the default that UpdateSelectedSingleRange restores when the mode leaves
         // SingleRange.
         m_selectedSingleRange = new StringCell(ISDB, "singleRange", "none", "none");
         m_selectedSingleRange.SetDisplayAttributes("Selected Single Range");
         m_selectedSingleRange.SaveSubsetMembership = m_selectedSingleRange.SaveSubsetMembership | SaveSubset.SavedSetup;
         m_selectedSingleRange.UpdateFunction = UpdateSelectedSingleRange;
         AddChild(m_selectedSingleRange);

         // Twenty ranges are built, named "A" to "T" from s_rangeNames, and only the first one
         // starts enabled.
         SpuriousMeasurementRange[] lRanges = CreateRanges(20);
         m_ranges = new SpuriousMeasurementRangesCell(ISDB, "ranges", "spurious", AnalysisParameters, (ISpuriousParameters)this, lRanges);
         m_ranges.SetDisplayAttributes("Ranges");
         m_ranges.SaveSubsetMembership = m_ranges.SaveSubsetMembership | SaveSubset.SavedSetup;
         AddChild(m_ranges);

         m_graph = new GraphCells(ISDB);
         AddChild(m_graph);
         m_traceParams = new SpuriousTraceParameters(ISDB, "traceParms", "Trace");
         // UpdateTraceParameters turns a press of the reset trigger into a processing reset of
         // these trace parameters.
         m_traceParams.UpdateFunction = UpdateTraceParameters;
         AddChild(m_traceParams);

         m_traces = new TraceParametersCollection(ISDB, new TraceCells[] { m_traceParams });
         AddChild(m_traces);

         // m_center and m_range start at 0 and drive the frequency scale cells; they are set by
         // DoFreqAutoScale, by Update for an off-screen spur and by the log-axis switch.
         m_center = new NumericCell(ISDB, "center", 0, 0);
         m_center.InitRange(AnalysisParameters.MeasurementFrequency.MinimumDecimal, AnalysisParameters.MeasurementFrequency.MaximumDecimal);
         m_center.Defaultable = false;
         AddChild(m_center);
         m_range = new NumericCell(ISDB, "range", 0, 0);
         m_range.InitRange(AnalysisParameters.MeasurementBandwidth.MinimumDecimal, AnalysisParameters.MeasurementFrequency.MaximumDecimal);
         m_range.Defaultable = false;
         AddChild(m_range);
         m_freqCells = new FrequencyScaleCells(ISDB, "spurious", m_center, m_range);
         AddChild(m_freqCells);
         m_freqAutoScale = new TriggerCell(ISDB, "fAutoScale");
         m_freqAutoScale.UpdateFunction = UpdateFrequencyAutoScale;
         // The trigger depends on itself so that pressing it also reaches
         // UpdateFrequencyAutoScale, which checks the trigger's own value change.
         m_freqAutoScale.MakeDependentOn(m_freqAutoScale);
         AddChild(m_freqAutoScale);

         m_vertScale = new PowerVerticalCells(ISDB, Analysis.ID);
         AddChild(m_vertScale);

         m_numTracePoints = new EnumCell<TracePoints>(ISDB, "numPoints", TracePoints.TP801, TracePoints.TP801);
         AddChild(m_numTracePoints);

         m_showLimits = new EnumCell<LimitsAppearance>(ISDB, "showLim", LimitsAppearance.Hidden, LimitsAppearance.Hidden);
         AddChild(m_showLimits);


         m_spurNumber = new NumericCell(ISDB, "spurNum", 1, 1);
         // Range 1 to 1 is only the start; the spur search widens it as it lists spurs. Not
         // savable, so the cursor is not stored with setups.
         m_spurNumber.InitRange(1, 1);
         m_spurNumber.Savable = false;
         m_spurNumber.InitFixedIncrementPolicy(IncrementPolicySet.Coarse, 10);
         m_spurNumber.InitFixedIncrementPolicy(IncrementPolicySet.Fine, 1);
         AddChild(m_spurNumber);
         m_reset = new TriggerCell(ISDB, "reset");
         m_reset.Savable = false;

         // "A" matches the name of the first range, the one enabled by default.
         m_rangeSelectedForEditing = new StringCell(ISDB, "editRange", "A", "A");
         m_rangeSelectedForEditing.UpdateFunction = UpdateRangeSelectedForEditing;
         AddChild(m_rangeSelectedForEditing);

         m_logFrequency = new BooleanCell(ISDB, "logFrequency", false, false);
         AddChild(m_logFrequency);

         m_ranges.SetCarrierCells(m_carrierF, m_carrierWidth, m_whichReference, m_threshold, m_integrationBw,
            m_rbw, m_detector, m_referencePower);
      }

      /// <summary>
      /// Wiring here needs the cells from CreateChildren; update functions test the change reasons
      /// of the cells they depend on.
      /// </summary>
      public override void CreateDependencies()
      {
         base.CreateDependencies();

         // The vertical scale reads the spurious trace parameters alongside the waveform given
         // through ResultCells.
         m_vertScale.ResultParameters = new ITraceParameters[] { m_traceParams };

         // dependences for listing spurs
         MakeDependentOn(m_spurNumber);

         // dependencies for RBW
         m_rbw.MakeDependentOn(m_carrierWidth);
         // The self-dependency lets UpdateCarrierResolutionBandwidth see changes of the RBW cell
         // itself through its Change6 reason, besides channel width changes.
         m_rbw.MakeDependentOn(m_rbw);

         //anything that changes the strings in the overall list:
         m_selectedSingleRange.MakeDependentOn(m_whichRanges);

         // dependences for autoscale frequency:
         m_freqAutoScale.MakeDependentOn(m_ranges);
         // Autoscale reacts to edits of the range table and to a switch between all ranges and a
         // single range.
         m_freqAutoScale.MakeDependentOn(m_whichRanges);

         // dependences for reset of traceParams
         m_traceParams.MakeDependentOn(m_reset);

         // Keeps the integration bandwidth maximum equal to the channel width.
         m_integrationBw.MakeDependentOn(m_carrierWidth);

         m_rangeSelectedForEditing.MakeDependentOn(m_whichRanges);

         // Changes of these cells count as settings changes; the spur number, log-frequency flag,
         // limits display, graph and scale cells are left out, so moving the cursor or the view
         // does not set the measurement up again.
         AddParameterForSettingsChange(m_whichRanges);
         AddParameterForSettingsChange(m_whichReference);
         AddParameterForSettingsChange(m_referencePower);
         AddParameterForSettingsChange(m_carrierF);
         AddParameterForSettingsChange(m_integrationBw);
         AddParameterForSettingsChange(m_signalPath);
         AddParameterForSettingsChange(m_rbw);
         AddParameterForSettingsChange(m_detector);
         AddParameterForSettingsChange(m_threshold);
         AddParameterForSettingsChange(m_carrierWidth);
         AddParameterForSettingsChange(m_ranges);
         AddParameterForSettingsChange(m_numTracePoints);
         AddParameterForSettingsChange(m_reset);
         AddParameterForSettingsChange(m_traceParams.MultiTraceProcessing);
         AddParameterForSettingsChange(m_traceParams.NumberOfProcessedTraces);
         AddParameterForSettingsChange(AnalysisParameters.ExternalCorrections.TraceCorrectionsInUse);

         MakeDependentOn(m_logFrequency);
      }

      /// <summary>
      /// Base work runs only when the spur number did not change; the spur cursor and log-axis
      /// handling below follow in either case.
      /// </summary>
      public override void Update()
      {
         // The spur number is no setting (it is not among the parameters for settings change): the
         // spur search sets its range as it lists the spurs, a click on a mark its value. Neither
         // sets the measurement up again, which would clear its trace and spurs.
         if (!ISDB.CellChangeReasonIncludes(m_spurNumber, ~ChangeReason.NoChange))
            base.Update();

         // A new spur number looks up that spur and, when its frequency lies outside the displayed
         // span, moves the centre to it while the range stays; e.g. view 1-2 GHz and a spur at 2.5
         // GHz set the centre to 2.5 GHz. The decimal value is cast to int, and a null spur leaves
         // the view unchanged.
         if (ISDB.CellChangeReasonIncludes(m_spurNumber, ChangeReason.ValueChanged))
         {
            if (m_resultCells != null)
            {
               ISpurious lSpur = m_resultCells.SpurCollection[(int)m_spurNumber.ValueDecimal];

               if (lSpur != null)
               {
                  if (!WithinScale(lSpur.Frequency.Value, m_freqCells.FrequencyDisplayStart.Value, m_freqCells.FrequencyDisplayStop.Value))
                  {
                     m_center.Value = lSpur.Frequency.Value;
                  }
               }
            }
         }

         // Turning log frequency on raises the start minimum to 1 kHz, since a log axis cannot
         // show zero or negative frequencies, then rebuilds centre and range from the scale. Start
         // is read after the new minimum is set, so any adjustment it causes is used; e.g. start 1
         // kHz and stop 100 MHz give centre 50.0005 MHz and range 99.999 MHz. Turning it off sets
         // the minimum back to -1e8.
         if (ISDB.CellChangeReasonIncludes(m_logFrequency, ChangeReason.ValueChanged))
         {
            bool lLogFrequency = m_logFrequency.Value;
            if (lLogFrequency)
            {
               const double LOG_SCALE_START_MIN = 1000.0;
               double lStop = FrequencyStop.Value;
               FrequencyStart.Minimum = LOG_SCALE_START_MIN;

               double lStart = FrequencyStart.Value;

               m_center.Value = (lStart + lStop) / 2;
               m_range.Value = lStop - lStart;
            }
            else
            {
               FrequencyStart.Minimum = -1e8;
            }
         }
      }

      /// <summary>
      /// After defaults are restored the frequency view is fitted to the default ranges.
      /// </summary>
      public override void ResetToDefaults()
      {
         base.ResetToDefaults();
         DoFreqAutoScale();
      }

      #region PRIVATE

      /// <summary>
      /// A press of the autoscale trigger first switches to all ranges and fits the view to them. A
      /// summary change (Change4) of the range table or a change of the range selection also refits
      /// it, so one call can run DoFreqAutoScale twice with the same result.
      /// </summary>
      private void UpdateFrequencyAutoScale(Cell _cell)
      {
         ChangeReason lSummaryChange = ChangeReason.Change4;
         if (ISDB.CellChangeReasonIncludes(m_freqAutoScale, ChangeReason.ValueChanged))
         {
            m_whichRanges.Value = FrequencyRangeSelection.AllRanges;
            DoFreqAutoScale();
         }

         if (ISDB.CellChangeReasonIncludes(m_ranges, lSummaryChange) || ISDB.CellChangeReasonIncludes(m_whichRanges, ChangeReason.ValueChanged))
         {
            DoFreqAutoScale();
         }
      }

      /// <summary>
      /// Minimum RBW steps with the channel width: up to 1 MHz gives 1 Hz, up to 10 MHz gives 10
      /// Hz, above that 100 Hz. In auto mode the RBW becomes one hundredth of the channel width,
      /// e.g. 2.5 MHz gives 25 kHz.
      /// </summary>
      private void UpdateCarrierResolutionBandwidth(Cell _cell)
      {
         if (ISDB.CellChangeReasonIncludes(m_carrierWidth, ChangeReason.ValueChanged) || ISDB.CellChangeReasonIncludes(m_rbw, ChangeReason.Change6))
         {
            double lCarrierWidth = m_carrierWidth.Value;
            if (lCarrierWidth <= 1e6)
               m_rbw.SetMinimum(1);
            else if (lCarrierWidth <= 1e7)
               m_rbw.SetMinimum(10);
            else
               m_rbw.SetMinimum(100);

            if (m_rbw.Auto)
               m_rbw.InternalSetValue(m_carrierWidth.ValueDecimal / 100);
         }
      }

      /// <summary>
      /// Without result cells nothing changes. When the mode switches to SingleRange other than
      /// through SelectSingleRange, the selected range becomes the range of the current spur, or
      /// else the first range's name whether or not it is enabled; leaving SingleRange restores the
      /// "none" default.
      /// </summary>
      private void UpdateSelectedSingleRange(Cell _cell)
      {
         if (m_resultCells == null)
         {
            return;
         }
         if (ISDB.CellChangeReasonIncludes(m_whichRanges, ChangeReason.ValueChanged) && !m_selectSingleRangeCalled)
         {
            if (m_whichRanges.Value == FrequencyRangeSelection.SingleRange)
            {
               int lSpurNum = (int)m_spurNumber.ValueDecimal;
               ISpurious lSpur = m_resultCells.SpurCollection[lSpurNum];
               if (lSpur != null)
               {
                  m_selectedSingleRange.Value = lSpur.Range;
                  return;
               }
               if (m_ranges.Count > 0)
               {
                  m_selectedSingleRange.Value = m_ranges[0].RangeName;
                  return;
               }
            }
            else
            {
               m_selectedSingleRange.MakeDefaultCurrent();
            }
         }
      }

      private void UpdateTraceParameters(Cell _cell)
      {
         if (ISDB.CellChangeReasonIncludes(m_reset, ChangeReason.ValueChanged))
         {
            m_traceParams.ResetProcessing.Value = true;
         }
      }

      private void UpdateCarrierIntegrationBandwidth(Cell _cell)
      {
         //We need to watch for channel width changes because integration bw must be <= channel width.
         if (ISDB.CellChangeReasonIncludes(m_carrierWidth, ChangeReason.ValueChanged))
         {
            m_integrationBw.Maximum = m_carrierWidth.Value;
         }
      }

      private void UpdateRangeSelectedForEditing(Cell _cell)
      {
         if (ISDB.CellChangeReasonIncludes(m_whichRanges, ChangeReason.ValueChanged) && m_whichRanges.Value == FrequencyRangeSelection.SingleRange)
         {
            // just make sure that it is synced up with the right selling in the range list
            m_rangeSelectedForEditing.Value = m_selectedSingleRange.Value;
         }
      }

      /// <summary>
      /// Each range gets its index, the total count and a name from s_rangeNames, and only index 0
      /// is enabled; numRanges must not exceed the 26 names.
      /// </summary>
      private SpuriousMeasurementRange[] CreateRanges(int numRanges)
      {
         SpuriousMeasurementRange[] lRanges = new SpuriousMeasurementRange[numRanges];
         for (int i = 0; i < lRanges.Length; i++)
         {
            bool enableThis = (i == 0);
            lRanges[i] = new SpuriousMeasurementRange(ISDB, "range" + i, i, lRanges.Length, AnalysisParameters,
               s_rangeNames[i], enableThis);
         }
         return lRanges;
      }

      /// <summary>
      /// Centre and range come from the overall span of the ranges; e.g. 10 MHz to 3 GHz give
      /// centre 1.505 GHz and range 2.99 GHz. When no overall span is found the view is left as it
      /// is.
      /// </summary>
      private void DoFreqAutoScale()
      {
         decimal start, stop;
         bool found;
         this.m_ranges.GetOverallFrequencies(out start, out stop, out found);
         if (found)
         {
            this.m_center.ValueDecimal = (stop + start) / 2;
            this.m_range.ValueDecimal = stop - start;
         }
      }

      /// <summary>
      /// Both scale ends count as inside.
      /// </summary>
      private bool WithinScale(double spurFreq, double scaleStart, double scaleStop)
      {
         return (spurFreq >= scaleStart && spurFreq <= scaleStop);
      }

      private void SetupCarrierChannelWidthRange(double span)
      {
         // The range is only reset when the span really changes. The -1 starting value ensures the
         // first call always applies it. A source with no real-time span at its frequency (a
         // digitizer tuned to its top frequency) leaves the range alone: it would coerce the
         // channel width to 0 for good.
         if (span > 0 && span != m_maxRealtimeSpan)
         {
            m_maxRealtimeSpan = span;
            // Channel width may run from the measurement bandwidth minimum up to the real-time
            // span.
            m_carrierWidth.SetRange(AnalysisParameters.MeasurementBandwidth.Minimum, m_maxRealtimeSpan);
         }
      }

      // Cells
      SpuriousResultCells m_resultCells = null;
      private EnumCell<FrequencyRangeSelection> m_whichRanges = null;
      private EnumCell<SpursSelection> m_whichSpurs = null;
      private EnumCell<PowerReferenceSelection> m_whichReference = null;
      private NumericCell m_referencePower = null;
      private NumericCell m_carrierF = null;
      private NumericCell m_integrationBw = null;
      private NumericCell m_rbw = null;
      private EnumCell<DetectorType> m_detector = null;
      private NumericCell m_threshold = null;
      private NumericCell m_carrierWidth = null;
      private EnumCell<SignalPathSelection> m_signalPath = null;
      private GraphCells m_graph = null;
      private TraceParametersCollection m_traces = null;
      private SpuriousTraceParameters m_traceParams = null;
      /// <summary>
      /// Centre and width of the displayed frequency span, passed to m_freqCells in CreateChildren.
      /// </summary>
      private NumericCell m_center = null;
      private NumericCell m_range = null;
      private FrequencyScaleCells m_freqCells=null;
      private TriggerCell m_freqAutoScale = null;
      private TriggerCell m_reset = null;
      PowerVerticalCells m_vertScale = null;
      private EnumCell<TracePoints> m_numTracePoints = null;
      private EnumCell<LimitsAppearance> m_showLimits = null;
      SpuriousMeasurementRangesCell m_ranges = null;
      NumericCell m_spurNumber = null;
      private StringCell m_selectedSingleRange = null;
      private StringCell m_rangeSelectedForEditing = null;
      private BooleanCell m_logFrequency;

      // Miscellaneous
      private bool m_selectSingleRangeCalled;
      private double m_maxRealtimeSpan = -1;

      /// <summary>
      /// 26 names, of which CreateRanges uses the first 20.
      /// </summary>
      static string[] s_rangeNames = new string[]
      {
         "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V",
         "W", "X", "Y", "Z"
      };

      #endregion
   }
}
