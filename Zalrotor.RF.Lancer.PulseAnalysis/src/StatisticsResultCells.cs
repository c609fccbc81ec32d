/*
 * Keeps the statistics results of a pulse measurement as cells in the instrument state database
 * and exposes them through IStatisticsResults: four waveform traces (trend, FFT, time trend,
 * histogram), text trend summaries, pulse-number readouts and plot indicator readings. A static
 * constructor builds one limit and display entry per trace. CreateChildren creates the cells and
 * binds each trace to the matching trace of the supplied StatisticsParameterCells. Indicator
 * readings on the FFT and histogram plots are refreshed from two sides: the trace cells'
 * ValueChanged events, and the Y cells' update functions, which check the change reasons of the X
 * parameters linked in CreateDependencies. Both paths clamp the chosen X to the trace, read the
 * nearest point's maximum Y, write the X and Y readings, and may move the X parameter onto a trace
 * point.
 */
using System;
using System.Linq;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Depends on the supplied StatisticsParameterCells for trace bindings and for the indicator X
    /// parameters, which it both reads and writes.
    /// </summary>
    public class StatisticsResultCells : PulseResultCellsBase, IStatisticsResults
    {
        /// <summary>
        /// The four indices select entries of s_resultInfos, and each trace cell is built with the
        /// entry at its index.
        /// </summary>
        private static int Trace1Index = 0; // used for Time Trend results
        private static int Trace2Index = 1; // used for FFT results
        private static int Trace3Index = 2; // used for timeTrendtrace
        private static int Trace4Index = 3; // used for histogram
        /// <summary>
        /// Filled once by the static constructor with four entries, one per trace index.
        /// </summary>
        private static ResultLimitInformation[] s_resultInfos;

        private StringCell m_resultvalue;
        private NumericCell m_readoutPulseNumber;
        private NumericCell m_zeroBasedReadoutPulseNumber;
        private StringCell m_maxTrend;
        private StringCell m_minTrend;
        private StringCell m_avgTrend;
        private BooleanCell m_resultsReprocessed;
        private WaveformCell m_trace;
        private WaveformCell m_traceFft;
        private WaveformCell m_traceTimeTrend;
        private WaveformCell m_traceHistogram;
        private EnumCell<PulseResultType> m_traceResultType;
        /// <summary>
        /// Parameter-side cells used here: trace bindings, indicator X values and their result
        /// type, plot type and histogram vertical unit.
        /// </summary>
        private StatisticsParameterCells m_paramCells;
        private NumericCell m_traceUpdateCount;
        private ScalarResultCell m_triggerPulseNumber;
        private ScalarResultCell m_fftPlotIndicatorYVal;
        private ScalarResultCell m_fftPlotIndicatorXValOnTrace;
        private ScalarResultCell m_histogramPlotIndicatorYVal;
        private ScalarResultCell m_histogramPlotIndicatorXValOnTrace;
        private NumericCell m_totalNumOfPulses;

        static internal ResultLimitInformation[] ResultsInfo
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Each entry pairs the pulse measurement id, an empty string and the trace index with
        /// display attributes of three decimal digits: dB for trend and histogram, Hz for FFT,
        /// seconds for time trend.
        /// </summary>
        static StatisticsResultCells()
        {
            string MeasurementId = PulseMeasurement.MeasId;

            s_resultInfos = new ResultLimitInformation[4];
            DisplayAttributes resultAttr = new DisplayAttributes("Trend", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 3);
            s_resultInfos[Trace1Index] = new ResultLimitInformation(MeasurementId, string.Empty , Trace1Index, resultAttr);
            resultAttr = new DisplayAttributes("FFT", UnitsType.Hz, MetricPrefix.None, RoundMode.Decimal, 3);
            s_resultInfos[Trace2Index] = new ResultLimitInformation(MeasurementId, string.Empty, Trace2Index, resultAttr);
            resultAttr = new DisplayAttributes("Time Trend", UnitsType.s, MetricPrefix.None, RoundMode.Decimal, 3);
            s_resultInfos[Trace3Index] = new ResultLimitInformation(MeasurementId, string.Empty, Trace3Index, resultAttr);
            resultAttr = new DisplayAttributes("Histogram", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 3);
            s_resultInfos[Trace4Index] = new ResultLimitInformation(MeasurementId, string.Empty, Trace4Index, resultAttr);
        }

        /// <summary>
        /// m_paramCells is assigned before Initialize because the child and dependency setup reads
        /// its Traces and indicator parameters.
        /// </summary>
        internal StatisticsResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, PulseMeasurement measurement, StatisticsParameterCells paramCells)
            : base(db, name, analysis, measurement)
        {
            m_paramCells = paramCells;
            Initialize();
        }

        #region IStatisticsResults Members

        /// <summary>
        /// TrainResults, SinglePulseResultsArray, AllPulsesTimeWindow and SelectedPulseGap forward
        /// to the measurement's Results object; the other members return cells created in
        /// CreateChildren, so they are null until that has run.
        /// </summary>
        public IPulseTrainResults TrainResults
        {
            get { return Measurement.Results.TrainResults; }
        }

        public ISinglePulseResultCollection SinglePulseResultsArray
        {
            get { return Measurement.Results.SinglePulseResultsArray; }
        }

        public INumericParameter TotalNumOfPulses
        {
            get { return m_totalNumOfPulses; }
        }
        public INumericParameter ReadoutPulseNumber
        {
            get { return m_readoutPulseNumber; }
        }
        public INumericParameter ZeroBasedReadoutPulseNumber
        {
            get { return m_zeroBasedReadoutPulseNumber; }
        }
        public IStringParameter MaxTrend
        {
            get { return m_maxTrend; }
        }
        public IStringParameter MinTrend
        {
            get { return m_minTrend; }
        }
        public IStringParameter AvgTrend
        {
            get { return m_avgTrend; }
        }

        public IBooleanParameter ResultsReprocessed
        {
            get { return m_resultsReprocessed; }
        }
        public IWaveformResult Trace
        {
            get { return m_trace; }
        }
        public IWaveformResult TraceFft
        {
            get { return m_traceFft; }
        }
        public IWaveformResult TraceTimeTrend
        {
            get { return m_traceTimeTrend; }
        }
        public IWaveformResult TraceHistogram
        {
            get { return m_traceHistogram; }
        }
        public IEnumParameter<PulseResultType> TraceResultType
        {
            get { return m_traceResultType; }
        }
        public INumericParameter TraceUpdateCount
        {
            get { return m_traceUpdateCount; }
        }
        /// <summary>
        /// Backed by the cell created under the name trigPulseNum.
        /// </summary>
        public IScalarResult TriggerPosition
        {
            get { return m_triggerPulseNumber; }
        }
        public IScalarResult AllPulsesTimeWindow
        {
            get { return Measurement.Results.AllPulsesTimeWindow; }
        }
        public IBooleanParameter SelectedPulseGap
        {
            get { return Measurement.Results.SelectedPulseGap; }
        }
        public IScalarResult FftPlotIndicatorYVal
        {
            get { return m_fftPlotIndicatorYVal; }
        }
        public IScalarResult FftPlotIndicatorXValOnTrace
        {
            get { return m_fftPlotIndicatorXValOnTrace; }
        }
        public IScalarResult HistogramPlotIndicatorYVal
        {
            get { return m_histogramPlotIndicatorYVal; }
        }
        public IScalarResult HistogramPlotIndicatorXValOnTrace
        {
            get { return m_histogramPlotIndicatorXValOnTrace; }
        }
        #endregion

        #region Cells
        /// <summary>
        /// If Initialize is invoked while m_paramCells is still null, base initialization is
        /// skipped; the constructor calls it again once the field is set.
        /// </summary>
        protected override void Initialize()
        {
            if (m_paramCells != null)
            {
                base.Initialize();
            }
        }

        /// <summary>
        /// Every cell created here except the four traces is marked Savable false, and each is
        /// added with AddChild after its settings are applied.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // Default and initial value are both AvgON; the histogram indicator compares this
            // value with its stored X result type to notice that the plotted result changed.
            m_traceResultType = new EnumCell<PulseResultType>(ISDB, "traceResultType", PulseResultType.AvgON, PulseResultType.AvgON);
            m_traceResultType.SetDisplayAttributes("Result");
            m_traceResultType.Savable = false;
            AddChild(m_traceResultType);

            m_resultvalue = new StringCell(ISDB, "resultValue", "---", "---");
            m_resultvalue.Savable = false;
            m_resultvalue.SetDisplayAttributes("Result Value");
            AddChild(m_resultvalue);

            m_readoutPulseNumber = new NumericCell(ISDB, "readoutPulseNumber", 0, 0);
            m_readoutPulseNumber.IntegerMode = true;
            m_readoutPulseNumber.Savable = false;
            m_readoutPulseNumber.SetDisplayAttributes("Readout Pulse Number");
            AddChild(m_readoutPulseNumber);

            m_zeroBasedReadoutPulseNumber = new NumericCell(ISDB, "zeroBasedReadoutPulseNumber", 0, 0);
            m_zeroBasedReadoutPulseNumber.IntegerMode = true;
            m_zeroBasedReadoutPulseNumber.Savable = false;
            m_zeroBasedReadoutPulseNumber.SetDisplayAttributes("Zero Based Readout Pulse Number");
            AddChild(m_zeroBasedReadoutPulseNumber);

            m_totalNumOfPulses = new NumericCell(ISDB, "totalNumOfPulses", 0, 0);
            m_totalNumOfPulses.Savable = false;
            // Shown with zero decimal digits, so the count appears as a whole number.
            m_totalNumOfPulses.SetDisplayAttributes(new DisplayAttributes("TotalPulses", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 0));
            AddChild(m_totalNumOfPulses);

            m_maxTrend = new StringCell(ISDB, "maxTrend", "---", "---");
            m_maxTrend.SetDisplayAttributes("Max");
            m_maxTrend.Savable = false;
            AddChild(m_maxTrend);
            m_minTrend = new StringCell(ISDB, "minTrend", "---", "---");
            m_minTrend.SetDisplayAttributes("Min");
            m_minTrend.Savable = false;
            AddChild(m_minTrend);
            m_avgTrend = new StringCell(ISDB, "avgTrend", "---", "---");
            m_avgTrend.SetDisplayAttributes("Avg");
            m_avgTrend.Savable = false;
            AddChild(m_avgTrend);

            m_resultsReprocessed = new BooleanCell(ISDB, "resultsReprocessed", false, false);
            m_resultsReprocessed.Savable = false;
            m_resultsReprocessed.Touchable = false;
            m_resultsReprocessed.AlwaysChanged = true;
            AddChild(m_resultsReprocessed);
            //Default the result to dB so the cells are initialized
            ImplicitXWaveform wfImpl = new ImplicitXWaveform(0, false); // length is not known here
            wfImpl.YUnitsInternal = UnitsType.dB;
            // The main trend trace uses implicit X with a time marker axis, a blank X label and
            // the trend entry's dB Y attributes.
            m_trace = new WaveformCell(ISDB, "trace", wfImpl, MarkerX.Time, m_paramCells.Traces.Trace, s_resultInfos[Trace1Index]);
            m_trace.SetXDisplayAttributes(new DisplayAttributes(string.Empty));
            m_trace.SetYDisplayAttributes(s_resultInfos[Trace1Index].ResultAttributes);
            m_trace.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            AddChild(m_trace);
            ImplicitXWaveform wfImplFft = new ImplicitXWaveform(0, false); // length is not known here
            wfImplFft.YUnitsInternal = UnitsType.dB;
            // Marker X is frequency; the X display has no units and three decimals, while Y takes
            // the FFT entry. Its ValueChanged handler refreshes the FFT indicator without writing
            // the X parameter.
            m_traceFft = new WaveformCell(ISDB, "traceFft", wfImplFft, MarkerX.Frequency, m_paramCells.Traces.TraceFft, s_resultInfos[Trace2Index]);
            m_traceFft.SetXDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.None, MetricPrefix.None, RoundMode.Decimal, 3));
            m_traceFft.SetYDisplayAttributes(s_resultInfos[Trace2Index].ResultAttributes);
            m_traceFft.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            m_traceFft.ValueChanged += new EventHandler(TraceFft_ValueChanged);
            AddChild(m_traceFft);
           
            // X values are carried explicitly in seconds; the X axis takes the time trend entry
            // and the Y axis the trend entry.
            ExplicitXWaveform wfGen = new ExplicitXWaveform(0, false);
            wfGen.XUnitsInternal = UnitsType.s;
            wfGen.YUnitsInternal = UnitsType.dB;
            m_traceTimeTrend = new WaveformCell(ISDB, "traceTimeTrend", wfGen, MarkerX.Time, m_paramCells.Traces.TraceTimeTrend, s_resultInfos[Trace3Index]);
            m_traceTimeTrend.SetXDisplayAttributes(s_resultInfos[Trace3Index].ResultAttributes);
            m_traceTimeTrend.SetYDisplayAttributes(s_resultInfos[Trace1Index].ResultAttributes);
            m_traceTimeTrend.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            AddChild(m_traceTimeTrend);

            // Both axes use the histogram entry and dB internal units, and this trace gets no
            // search helper. Its ValueChanged handler refreshes the indicator as a trace update,
            // which can move X to the trace centre.
            ExplicitXWaveform histogramWfGen = new ExplicitXWaveform(0, false);
            histogramWfGen.XUnitsInternal = UnitsType.dB;
            histogramWfGen.YUnitsInternal = UnitsType.dB;
            m_traceHistogram = new WaveformCell(ISDB, "traceHistogram", histogramWfGen, MarkerX.Time, m_paramCells.Traces.TraceHistogram, s_resultInfos[Trace4Index]);
            m_traceHistogram.SetXDisplayAttributes(s_resultInfos[Trace4Index].ResultAttributes);
            m_traceHistogram.SetYDisplayAttributes(s_resultInfos[Trace4Index].ResultAttributes);
            m_traceHistogram.ValueChanged += new EventHandler(TraceHistogram_ValueChanged);
            AddChild(m_traceHistogram);
            
            // Integer counter cell with no display attributes set.
            m_traceUpdateCount = new NumericCell(ISDB, "traceUpdateCount", 0, 0);
            m_traceUpdateCount.IntegerMode = true;
            m_traceUpdateCount.Savable = false;
            AddChild(m_traceUpdateCount);

            m_triggerPulseNumber = new ScalarResultCell(ISDB, "trigPulseNum", null);
            m_triggerPulseNumber.Savable = false;
            AddChild(m_triggerPulseNumber);

            // The Y readings are computed by update functions; the X-on-trace cells have none and
            // are written only by the indicator methods.
            m_fftPlotIndicatorYVal = new ScalarResultCell(ISDB, "fftPlotIndicatorYVal", null);
            m_fftPlotIndicatorYVal.Savable = false;
            m_fftPlotIndicatorYVal.SetDisplayAttributes(new DisplayAttributes("Y", UnitsType.Hz, MetricPrefix.None, RoundMode.Fixed, 4));
            m_fftPlotIndicatorYVal.UpdateFunction = new Cell.CellUpdateFunction(UpdateFftPlotInidcatorYVal);
            AddChild(m_fftPlotIndicatorYVal);
            m_fftPlotIndicatorXValOnTrace = new ScalarResultCell(ISDB, "fftPlotIndicatorXValOnTrace", null);
            m_fftPlotIndicatorXValOnTrace.Savable = false;
            m_fftPlotIndicatorXValOnTrace.SetDisplayAttributes(new DisplayAttributes("X", UnitsType.None, MetricPrefix.None, RoundMode.Fixed, 4));
            AddChild(m_fftPlotIndicatorXValOnTrace);
            m_histogramPlotIndicatorYVal = new ScalarResultCell(ISDB, "histogramPlotIndicatorYVal", null);
            m_histogramPlotIndicatorYVal.Savable = false;
            m_histogramPlotIndicatorYVal.SetDisplayAttributes(new DisplayAttributes("Y", UnitsType.dB, MetricPrefix.None, RoundMode.Fixed, 4));
            m_histogramPlotIndicatorYVal.UpdateFunction = new Cell.CellUpdateFunction(UpdateHistogramPlotInidcatorYVal);
            AddChild(m_histogramPlotIndicatorYVal);
            m_histogramPlotIndicatorXValOnTrace = new ScalarResultCell(ISDB, "histogramPlotIndicatorXValOnTrace", null);
            m_histogramPlotIndicatorXValOnTrace.Savable = false;
            m_histogramPlotIndicatorXValOnTrace.SetDisplayAttributes(new DisplayAttributes("X", UnitsType.dB, MetricPrefix.None, RoundMode.Fixed, 4));
            AddChild(m_histogramPlotIndicatorXValOnTrace);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Links each Y reading to the parameters whose change reasons its update function
            // checks; the histogram one also follows the vertical unit to rescale its display.
            m_fftPlotIndicatorYVal.MakeDependentOn(m_paramCells.FftPlotIndicatorXVal);
            m_histogramPlotIndicatorYVal.MakeDependentOn(m_paramCells.HistogramPlotIndicatorXVal);
            m_histogramPlotIndicatorYVal.MakeDependentOn(m_paramCells.HistogramVertUnit);
        }
        /// <summary>
        /// Acts only when the FFT X parameter's change reasons include ValueChanged; Change4 as
        /// well makes UpdateFftIndicator move X onto the nearest trace point.
        /// </summary>
        private void UpdateFftPlotInidcatorYVal(Cell _cell)
        {
            if (ISDB.ParameterChangeReasonIncludes(m_paramCells.FftPlotIndicatorXVal, ChangeReason.ValueChanged))
            {
                bool changed = false;
                // User selected step right or left
                if (ISDB.ParameterChangeReasonIncludes(m_paramCells.FftPlotIndicatorXVal, ChangeReason.Change4))
                {
                    changed = true;
                }
                UpdateFftIndicator(changed);
            }
        }
        /// <summary>
        /// A new FFT trace refreshes the readings only; with incremented false the X parameter is
        /// never written.
        /// </summary>
        private void TraceFft_ValueChanged(object sender, EventArgs e)
        {
            UpdateFftIndicator(false);
        }
        /// <summary>
        /// Coarse step divides the X span into (numPoints - 1) / 10 parts, an integer division done
        /// before the conversion to double, and fine step into numPoints - 1 parts, each at least
        /// one. Example: 101 points over 0 to 1000 gives coarse 100 and fine 10; 5 points gives 4 /
        /// 10 = 0, raised to 1, so one coarse step covers the whole span.
        /// </summary>
        private void CalcIndicatorIncrement( double min, double max, int numPoints, out decimal coarseStepSize, out decimal fineStepSize)
        {
            double coarseStepNum = (numPoints - 1) / 10;
            double fineStepNum = numPoints - 1;

            if (coarseStepNum < 1)
            {
                coarseStepNum = 1;
            }
            if (fineStepNum < 1)
            {
                fineStepNum = 1;
            }

            // The double-to-decimal casts throw OverflowException when the span is NaN, infinite
            // or beyond the decimal range.
            coarseStepSize = (decimal)(max-min) / (decimal)coarseStepNum;
            fineStepSize = (decimal)(max-min) / (decimal)fineStepNum;
        }
        /// <summary>
        /// X outside the trace range is clamped to the nearer end before the nearest-point search,
        /// so 12 on a 0 to 10 trace searches at 10 and -3 searches at 0.
        /// </summary>
        private WaveformPoint GetClosetWaveformPointOnTrace(IWaveformResult trace, double xVal)
        {
            WaveformPoint waveformPoint;
            double xValOnTrace;
            double traceXMin, traceXMax;
            trace.GetXRange(out traceXMin, out traceXMax);
            if ( xVal > traceXMax)
            {
                xValOnTrace = traceXMax;
            }
            else if (xVal < traceXMin)
            {
                xValOnTrace = traceXMin;
            }
            else
            {
                xValOnTrace = xVal;
            }
            waveformPoint = trace.GetClosestPoint(xValOnTrace);
            return waveformPoint;
        }
        /// <summary>
        /// Shared by the FFT update function, which passes true on a step, and the trace
        /// ValueChanged handler, which passes false.
        /// </summary>
        private void UpdateFftIndicator(bool incremented)
        {

            // Without a complete, non-empty trace there is no point to read, so only the Y reading
            // is invalidated and the X-on-trace reading keeps its last value.
            if (TraceFft.Status != ResultStatus.ValidComplete || TraceFft.Count <= 0)
            {
                m_fftPlotIndicatorYVal.Invalidate();
                return;
            }
            double xMin, xMax, realXVal;
            WaveformPoint closetPoint;
            
            AcquisitionTimeSpan timeSpan;

            decimal coarseStepSize, fineStepSize;

            // All parameter and reading writes below happen inside one transaction, disposed at
            // the end of the using block.
            using (ITransaction transaction = ISDB.BeginTransaction())
            {
                TraceFft.GetXRange(out xMin, out xMax);
                CalcIndicatorIncrement(xMin, xMax, TraceFft.Count, out coarseStepSize, out fineStepSize);
                // Step sizes are recomputed from the current trace on each call so coarse and fine
                // stepping of X follow its span and point count.
                m_paramCells.FftPlotIndicatorXVal.SetIncrementSizeDecimal(IncrementPolicySet.Coarse, coarseStepSize);
                m_paramCells.FftPlotIndicatorXVal.SetIncrementSizeDecimal(IncrementPolicySet.Fine, fineStepSize);
                // Both readings are stamped with the all-pulses acquisition time window.
                timeSpan = AllPulsesTimeWindow.TimeSpan;

                realXVal = m_paramCells.FftPlotIndicatorXVal.Value;
                closetPoint = GetClosetWaveformPointOnTrace(TraceFft, realXVal);
               
                // The Y reading is the maximum Y of the nearest point.
                double realYVal = closetPoint.yMaximum;
                
                // Inside the range both readings follow the nearest point, and a step also moves X
                // onto it; for example X at 1003 Hz with points at 1000 and 1010 Hz becomes 1000.
                if (realXVal >= xMin && realXVal <= xMax)
                {
                    if (incremented)
                    {
                        m_paramCells.FftPlotIndicatorXVal.Value = closetPoint.x;
                    }
                    m_fftPlotIndicatorXValOnTrace.SetValue(closetPoint.x, timeSpan );
                    m_fftPlotIndicatorYVal.SetValue(realYVal, timeSpan );
                }
                else
                {
                    // Outside the range a step pulls X onto the nearest end point and updates both
                    // readings; without a step only Y is invalidated and X stays off the trace.
                    if (incremented)
                    {
                        m_paramCells.FftPlotIndicatorXVal.Value = closetPoint.x;
                        m_fftPlotIndicatorXValOnTrace.SetValue(closetPoint.x, timeSpan);
                        m_fftPlotIndicatorYVal.SetValue(realYVal, timeSpan );
                    }
                    else
                    {
                        m_fftPlotIndicatorYVal.Invalidate();                        
                    }
                }
            }
        }

        /// <summary>
        /// Rescales the Y reading first when the vertical unit changed, then refreshes the
        /// indicator for an X change, moving X on Change4; from this path traceUpdated is always
        /// false, so X is never reset to the centre.
        /// </summary>
        private void UpdateHistogramPlotInidcatorYVal(Cell _cell)
        {
            if (ISDB.ParameterChangeReasonIncludes(m_paramCells.HistogramVertUnit, ChangeReason.ValueChanged))
            {
                UpdateHistogramIndicatorYUnit();
            }
            if (ISDB.ParameterChangeReasonIncludes(m_paramCells.HistogramPlotIndicatorXVal, ChangeReason.ValueChanged))
            {
                bool changed = false;
                // User selected step right or left
                if (ISDB.ParameterChangeReasonIncludes(m_paramCells.HistogramPlotIndicatorXVal, ChangeReason.Change4))
                {
                    changed = true;
                }
                UpdateHistogramIndicator(changed, false);
            }
        }

        /// <summary>
        /// Passes traceUpdated true so a change of the plotted result type can move X to the centre
        /// of the new trace.
        /// </summary>
        private void TraceHistogram_ValueChanged(object sender, EventArgs e)
        {
            UpdateHistogramIndicator(false, true);
        }

        /// <summary>
        /// Values not handled by the switch keep the dB, fixed, four-digit defaults; Percent gives
        /// seconds with four fixed digits.
        /// </summary>
        private void UpdateHistogramIndicatorYUnit()
        {
            UnitsType unitType = UnitsType.dB;
            RoundMode roundMode = RoundMode.Fixed;
            int roundDigit = 4;
            switch (m_paramCells.HistogramVertUnit.Value)
            {
                case PulseStatisticsHistogramVerticalType.Count: //not in time and not in ratio, but is more similar to ratio, so use the ratio
                    unitType = UnitsType.dB;
                    roundMode = RoundMode.Decimal;
                    roundDigit = 0;
                    break;
                case PulseStatisticsHistogramVerticalType.Percent:
                    unitType = UnitsType.s;
                    roundMode = RoundMode.Fixed;
                    roundDigit = 4;
                    break;
            }
            m_histogramPlotIndicatorYVal.SetRoundMode(roundMode);
            m_histogramPlotIndicatorYVal.SetNumberRoundingDigits(roundDigit);
            m_histogramPlotIndicatorYVal.SetUnits(unitType);

        }

        /// <summary>
        /// incremented moves X onto the nearest point; traceUpdated lets a result type change reset
        /// X to the trace midpoint.
        /// </summary>
        private void UpdateHistogramIndicator(bool incremented, bool traceUpdated)
        {
            double xMin, xMax, increment;
            WaveformPoint closetPoint;

            AcquisitionTimeSpan timeSpan;

            decimal coarseStepSize, fineStepSize;
            bool needToResetXValue = false;

            // Nothing happens unless the plot type is Histogram, and in that case the Y reading is
            // not invalidated either.
            if (m_paramCells.PlotType.Value != PulseStatisticsPlotType.Histogram)
            {
                return;
            }

            // Without a complete, non-empty trace only the Y reading is invalidated.
            if (TraceHistogram.Status != ResultStatus.ValidComplete || TraceHistogram.Count <= 0)
            {
                m_histogramPlotIndicatorYVal.Invalidate();
                return;
            }
            
            double realXVal;
            PulseResultType xValResultType;

            using (ITransaction transaction = ISDB.BeginTransaction())
            {

                TraceHistogram.GetXRange(out xMin, out xMax);
                // Half the spacing between histogram points. The X value may lie up to this far
                // outside the trace range and still count as on the trace. Example: X from 0 to 10
                // over 11 points gives 0.5. A one-point trace has no spacing, so this is 0.
                increment = TraceHistogram.Count > 1 ? (xMax - xMin) / (TraceHistogram.Count - 1) / 2 : 0;

                // Step sizes follow the current histogram span and point count, as for the FFT
                // indicator.
                CalcIndicatorIncrement(xMin, xMax, TraceHistogram.Count, out coarseStepSize, out fineStepSize);
                m_paramCells.HistogramPlotIndicatorXVal.SetIncrementSizeDecimal(IncrementPolicySet.Coarse, coarseStepSize);
                m_paramCells.HistogramPlotIndicatorXVal.SetIncrementSizeDecimal(IncrementPolicySet.Fine, fineStepSize);
                timeSpan = AllPulsesTimeWindow.TimeSpan;
                xValResultType = m_paramCells.HistogramPlotIndicatorXValResultType.Value;

                //if the trace is changed but the xValResultType is not, then increments will wrong. so this fix allows us to set the value of the X
                //to what it was before the trace was changed
                if ((xValResultType != m_traceResultType.Value) && (traceUpdated != false))
                {
                    // X becomes the trace midpoint, e.g. -20 for a span of -40 to 0, and the
                    // stored result type is updated so later calls take the other branch;
                    // needToResetXValue then writes the nearest point's X back to the parameter.
                    realXVal = (xMax + xMin) / 2;
                    m_paramCells.HistogramPlotIndicatorXValResultType.Value = m_traceResultType.Value;
                    needToResetXValue = true;
                }
                else
                {
                    realXVal = m_paramCells.HistogramPlotIndicatorXVal.Value;
                }

                // The search clamps X to the trace, so an X inside the widened band below still
                // finds an end point.
                closetPoint = GetClosetWaveformPointOnTrace(TraceHistogram, realXVal);

                double realYVal = closetPoint.yMaximum;

                // The range test is widened by half a point spacing on each side, so an X just
                // past an end still updates both readings without a step.
                if (realXVal >= xMin - increment && realXVal <= xMax + increment)
                {
                    // A step or a midpoint reset writes the nearest point's X back to the
                    // parameter.
                    if (incremented || needToResetXValue)
                    {
                        m_paramCells.HistogramPlotIndicatorXVal.Value = closetPoint.x;
                    }
                    m_histogramPlotIndicatorXValOnTrace.SetValue(closetPoint.x, timeSpan );
                    m_histogramPlotIndicatorYVal.SetValue(realYVal, timeSpan );
                }
                else
                {
                    // Outside the band a step or reset pulls X onto the nearest end point and
                    // updates both readings; otherwise only Y is invalidated and X keeps its
                    // value.
                    if (incremented || needToResetXValue)
                    {
                        m_paramCells.HistogramPlotIndicatorXVal.Value = closetPoint.x;
                        m_histogramPlotIndicatorXValOnTrace.SetValue(closetPoint.x, timeSpan );
                        m_histogramPlotIndicatorYVal.SetValue(realYVal, timeSpan );
                    }
                    else
                    {
                        m_histogramPlotIndicatorYVal.Invalidate();
                    }
                }
            }
        }
        #endregion
    }
}
