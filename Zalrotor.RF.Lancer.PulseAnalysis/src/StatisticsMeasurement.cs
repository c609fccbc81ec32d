/*
 * Builds a pulse statistics view from the per-pulse results of the shared pulse measurement, as
 * four traces: one value per pulse against pulse number, an FFT across the pulse train, one value
 * per pulse against pulse time, and a histogram of one result type. Initialize and CreateCells
 * register change handlers on pulse and statistics parameter cells; the handlers only set a
 * reprocess flag, which Setup acts on after it snapshots the parameters and marks which ones
 * changed. ProcessResults, ClearResults, EnteringStoppedState and reprocessing all go through
 * InternalProcessResults. That method builds the waveform for the selected plot type, raises
 * status conditions, and writes traces, readouts and autoscale requests inside one database
 * transaction. The dirty flags from Setup and the restore countdown decide when both axes get
 * autoscaled.
 */
using System;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using System.Windows.Forms;


namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Stores no per-pulse data of its own: each pass reads the PulseMeasurement obtained from
    /// Implementation and refills reusable waveform buffers.
    /// </summary>
    public class StatisticsMeasurement : PulseMeasurementBase, 
        IStatisticsMeasurement, IAcceptLowerSpan
    {
        // Static
        static string s_measurementId = "pulsestatistics";
        /// <summary>
        /// One view descriptor shared by every instance, holding the identifier, display name and
        /// an icon resource located relative to the StatisticsView type.
        /// </summary>
        static MeasurementViewInformation s_info = new MeasurementViewInformation(
            s_measurementId, 0,
            "Pulse Statistics",
            MeasurementBase.GetIcon(
                typeof(StatisticsView),
                "Zalrotor.RF.Lancer.PulseAnalysis.Measurements.Statistics.HI.statistics.ico"),
            false);
        private static Type[] s_supportSources = new Type[] { typeof(IRFInputSourceSettings) };

        /// <summary>
        /// Internal static access, so other types in the assembly can refer to this view without an
        /// instance.
        /// </summary>
        internal static string MeasId
        {
            get
            {
                return s_measurementId;
            }
        }

        internal static MeasurementViewInformation Information
        {
            get
            {
                return s_info;
            }
        }

        private IRSASystem m_system;
        /// <summary>
        /// Parameter and result cells, assigned only in CreateCells, so Parameters, Results and
        /// processing all need initialization to have run first.
        /// </summary>
        private StatisticsCells m_cells;
        /// <summary>
        /// Forces autoscale on the first plotted record; it is cleared only when a plot is actually
        /// made, not on partial or empty results.
        /// </summary>
        private bool m_firstRecord = true;
        private ProcessDataResult m_lastResult = ProcessDataResult.NoResults;
        /// <summary>
        /// Set when a setting that affects the plot changed, and kept through partial results until
        /// a full result applies the autoscale.
        /// </summary>
        private bool m_autoScaleNeeded = true;
        /// <summary>
        /// Source of all per-pulse results; null until Initialize, and InternalProcessResults
        /// returns at once while it is null.
        /// </summary>
        private PulseMeasurement m_pulseMeasurement;
        private IPulseParameters m_pulseParameters;
        /// <summary>
        /// One-element array holding the time-trend trace, returned by Traces so markers work on
        /// that trace.
        /// </summary>
        private IMarkerTrace[] m_markerTraces;
        /// <summary>
        /// Routes cell change notifications to the handlers below; MakeDisposable ties its lifetime
        /// to this measurement.
        /// </summary>
        private IsdbNotifyHelper m_notifyHelper;
        /// <summary>
        /// Reused buffers, one per plot type; each keeps its previous contents until its own plot
        /// type refills it.
        /// </summary>
        private ImplicitXWaveform m_waveform = new ImplicitXWaveform(0, false);
        private ImplicitXWaveform m_fftWaveform = new ImplicitXWaveform(0, false);
        private ExplicitXWaveform m_timeTrendWaveform = new ExplicitXWaveform(0, false);
        private ExplicitXWaveform m_histogramWaveform = new ExplicitXWaveform(0, false);
        /// <summary>
        /// Set by the change handlers and consumed by Setup, so parameter edits lead to at most one
        /// reprocess per Setup.
        /// </summary>
        private bool m_reprocessNeeded = false;
        /// <summary>
        /// Null until the first Setup, which makes that first Setup always mark the result type as
        /// changed.
        /// </summary>
        private PulseResultType? m_resultType = null;
        // Only marked dirty if it changed from settings chosen before last process
        private bool m_plotTypeChanged = true;
        /// <summary>
        /// Starts false, but the first Setup sets it because m_resultType is null then.
        /// </summary>
        private bool m_resultTypeChanged = false;
        private bool m_numHistogramBinsChanged = true;
        private bool m_histogramVertUnitChanged = true;
        private bool m_powerUnitChanged = true;

        /// <summary>
        /// Set to 2 by FinishRestore; each plotted record forces autoscale and counts it down, so
        /// the first two plots after a restore both autoscale.
        /// </summary>
        private int m_finishRestore = 0;

        /// <summary>
        /// Copies of the parameter values taken at the last Setup; the next Setup compares against
        /// them to set the changed flags.
        /// </summary>
        private PulseStatisticsPlotType m_plotType = PulseStatisticsPlotType.Trend;
        private int m_numHistogramBins = 0;
        private bool m_numHistogramBinsAuto;
        private PulseStatisticsHistogramVerticalType m_histogramVertUnit = PulseStatisticsHistogramVerticalType.Count;
        private AnalysisPowerUnits m_powerUnit;

        /// <summary>
        /// Fixes internal units: no y units on any buffer, seconds on the time-trend x axis, and
        /// none on the histogram x axis, whose display unit is set per record instead.
        /// </summary>
        public StatisticsMeasurement(IRSASystem system)
            : base(system)
        {
            m_system = system;
            m_waveform.YUnitsInternal = UnitsType.None;
            m_fftWaveform.YUnitsInternal = UnitsType.None;
            m_timeTrendWaveform.XUnitsInternal = UnitsType.s;
            m_timeTrendWaveform.YUnitsInternal = UnitsType.None;
            m_histogramWaveform.XUnitsInternal = UnitsType.None;
            m_histogramWaveform.YUnitsInternal = UnitsType.None;
        }

        /// <summary>
        /// Valid only after CreateCells has assigned m_cells.
        /// </summary>
        public IStatisticsParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public IStatisticsResults Results
        {
            get { return m_cells.ResultCells; }
        }

        /// <summary>
        /// True only when the pulse measurement's filter is NoFilterMaxBW; it reads through
        /// m_pulseMeasurement, so it needs Initialize to have run.
        /// </summary>
        public bool Enabled
        {
            get { return m_pulseMeasurement.Parameters.MeasurementFilter.Value == PulseMeasurementFilter.NoFilterMaxBW; }
        }

        /// <summary>
        /// Processing with NoResults builds no plot, clears every status condition, sets the pulse
        /// total to 0 and invalidates all four traces.
        /// </summary>
        public override void ClearResults()
        {
            base.ClearResults();
            InternalProcessResults(ProcessDataResult.NoResults, false);
        }

        /// <summary>
        /// m_cells is used right after base.Initialize, so the cells exist by then; CreateCells,
        /// which assigns them, reads m_pulseMeasurement and m_notifyHelper, so both are set before
        /// the base call.
        /// </summary>
        public override void Initialize(IAnalysis analysis)
        {
            m_pulseMeasurement = Implementation as PulseMeasurement;
            MakeDisposable(m_notifyHelper = new IsdbNotifyHelper());
            m_pulseParameters = MeasurementsFactory.GetPulseParameters(analysis);
            base.Initialize(analysis);

            // Result type and pulse number changes always flag a reprocess; histogram unit and bin
            // changes flag one only while the histogram plot is active.
            m_notifyHelper.Add(m_pulseParameters.ResultType, ParamsForResultChanged, false);
            m_notifyHelper.Add(m_pulseParameters.ZeroBasedPulseNumber, ParamsForResultChanged, false);
            m_notifyHelper.Add(m_cells.ParameterCells.HistogramVertUnit, HistogramParamsForResultChanged, false);
            m_notifyHelper.Add(m_cells.ParameterCells.ManualHistogramBins, HistogramParamsForResultChanged, false);
            // Switching the bin count between auto and manual raises its own event, separate from
            // a change of value, so it is subscribed directly.
            m_cells.ParameterCells.ManualHistogramBins.AutoChanged += new EventHandler(HistogramParamsForResultChanged);
            m_notifyHelper.Initialize();
        }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            // The cells take the pulse measurement, which Initialize has already set at this
            // point.
            m_cells = new StatisticsCells(m_system, db, Analysis, Type.MeasurementIdentifier, m_pulseMeasurement);
            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);
            // The marker trace array is built as soon as the result cells exist, so Traces returns
            // the live time-trend cell.
            SetMarkerTraces(m_cells.ResultCells);

            // Plot type and power unit changes flag a reprocess whatever plot is shown; Initialize
            // is called again here to pick up the two additions.
            m_notifyHelper.Add(m_cells.ParameterCells.PlotType, ParamsForResultChanged, false);
            m_notifyHelper.Add(m_cells.ParameterCells.PowerUnits, ParamsForResultChanged, false);
            m_notifyHelper.Initialize();
        }

        /// <summary>
        /// A normal pass (reprocess false), so a record the pulse measurement marks as skipped is
        /// ignored; the result is stored and returned unchanged.
        /// </summary>
        protected override ProcessDataResult ProcessResults(ProcessDataResult result)
        {
            m_lastResult = result;
            InternalProcessResults(result, false);
            return result;
        }

        public override bool Primary
        {
            set
            {
                // The base setter runs first; when this view becomes primary, the shared pulse
                // parameters are then forced to AllPulses off and TrainResults on so plugged data
                // sources stay in single mode.
                base.Primary = value;

                // Workaround Pulse application VM-21357 by ensuring plugged data
                // sources stay in single mode.      
                if (value)
                {
                    m_pulseMeasurement.Parameters.AllPulses.Value = false;
                    m_pulseMeasurement.Parameters.TrainResults.Value = true;
                }
            }
            get
            {
                return base.Primary;
            }
        }


        /// <summary>
        /// Returns the array built by SetMarkerTraces, which is null before CreateCells has run.
        /// </summary>
        public override IMarkerTrace[] Traces
        {
            get {
                return m_markerTraces;
            }
        }

        public override IMeasurementViewInformation Type
        {
            get
            {
                return Information;
            }
        }

        /// <summary>
        /// Snapshots the settings, marks what changed since the last Setup, picks the marker search
        /// support for the plot type, then reprocesses if a watched parameter changed.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            PulseStatisticsPlotType plotType;
            PulseResultType resType;
            PulseStatisticsHistogramVerticalType histogramVertUnit;
            int numHistogramBins;
            bool numHistogramBinsAuto;
            AnalysisPowerUnits powerUnit;

            // All values are read in one transaction so the snapshot is consistent.
            using (Sys.ISDB.BeginTransaction())
            {
                plotType = m_cells.ParameterCells.PlotType.Value;
                resType = m_cells.ParameterCells.ResultType.Value;
                numHistogramBins = (int)m_cells.ParameterCells.ManualHistogramBins.Value;
                numHistogramBinsAuto = m_cells.ParameterCells.ManualHistogramBins.Auto;
                histogramVertUnit = m_cells.ParameterCells.HistogramVertUnit.Value;
                powerUnit = SystemParameters.PowerUnits.Value;
            }

            // These flags are only set here; InternalProcessResults clears them after it makes a
            // plot. Example: switching Trend to Histogram sets m_plotTypeChanged, which forces
            // autoscale on the next plotted record.
            if (plotType != m_plotType) m_plotTypeChanged = true;
            m_plotType = plotType;
            if (m_resultType == null || resType != m_resultType.Value) m_resultTypeChanged = true;
            m_resultType = resType;
            if (numHistogramBins != m_numHistogramBins || numHistogramBinsAuto != m_numHistogramBinsAuto)
                m_numHistogramBinsChanged = true;
            m_numHistogramBins = numHistogramBins;
            m_numHistogramBinsAuto = numHistogramBinsAuto;
            if (m_histogramVertUnit != histogramVertUnit) m_histogramVertUnitChanged = true;
            m_histogramVertUnit = histogramVertUnit;
            if (m_powerUnit != powerUnit) m_powerUnitChanged = true;
            m_powerUnit = powerUnit;

            // Only the time trend, whose points have explicit x values, gets every marker
            // capability; the other plots get minimum and maximum search only.
            switch (m_plotType)
            {
                case PulseStatisticsPlotType.Trend:
                case PulseStatisticsPlotType.FFT:
                case PulseStatisticsPlotType.Histogram:
                    SetMarkerSearchSupport(AvailableMarkerCapabilities.MinimumMaximum);
                    break;
                case PulseStatisticsPlotType.TimeTrend:
                    SetMarkerSearchSupport(AvailableMarkerCapabilities.All);
                    break;
                default:
                    break;
            }

            // Reprocessing comes after the snapshot so it uses the new plot type, bin count and
            // units.
            if (m_reprocessNeeded)
            {
                ReprocessResults();
                m_reprocessNeeded = false;
            }
        }

        /// <summary>
        /// When the pulse measurement stopped before its analysis completed, the view is rebuilt
        /// from the results it holds, as a full pass that ignores SkipThisRecord.
        /// </summary>
        public override void EnteringStoppedState()
        {
            base.EnteringStoppedState();

            if (m_pulseMeasurement != null && m_pulseMeasurement.StopBeforeAnalysisComplete)
            {
                ReprocessResults();
            }
        }

        public override void FinishRestore(System.Xml.XmlReader reader, SaveSubset restoreWhat)
        {
            base.FinishRestore(reader, restoreWhat);
            // Starts the two-record autoscale countdown used by InternalProcessResults.
            m_finishRestore = 2;
        }

        /// <summary>
        /// Store the time trend trace in an array to expose
        /// to the display plot.
        /// </summary>
        private void SetMarkerTraces(IStatisticsResults results)
        {
            // Only the time-trend trace is exposed; the as cast leaves a null entry if the cell is
            // not an IMarkerTrace.
            m_markerTraces = new IMarkerTrace[1];

            m_markerTraces[0] = results.TraceTimeTrend as IMarkerTrace;
        }

        /// <summary>
        /// Sorts the first numData values in place and counts them into numBins equal-width bins
        /// from their minimum to their maximum, with the last bin also taking the maximum. Returns
        /// false, with zero outputs and a null histogram, for null data, a non-positive count or
        /// bin number, or an array shorter than numData.
        /// </summary>
        private bool CalcHistogram(decimal[] data, int numData, int numBins, bool percent, 
            out decimal xMin, out decimal xMax, out decimal increment, out double[] histogram)
        {
            xMin = 0;
            xMax = 0;
            increment = 0;
            histogram = null;
            if (data == null || numData <= 0 || numBins <= 0)
                return false;
            if (data.Length < numData)
                return false;
            histogram = new double[numBins];

            // Only the first numData entries are sorted and read; entries past numData are
            // ignored.
            Array.Sort<decimal>(data, 0, numData);
            xMin = data[0];
            xMax = data[numData - 1];
            // All values equal gives no span, so one is made from 1% of the value per bin.
            // Example: value 200, 5 bins gives a span of 10 and range 195 to 205; 4 bins gives 197
            // to 205; in both cases 200 falls at the center of a bin.
            if (numData == 1 ||
                xMax == xMin)
            {
                decimal value;
                decimal newSpan;

                value = data[0] * (decimal)0.01;
                newSpan = Math.Abs(value * numBins);
                if (numBins % 2 == 1)
                {
                    // odd numBins - newSpan centered  at data point
                    xMin = data[0] - 0.5m * newSpan;
                }
                else
                {
                    // even numBins - newSpan range - data point offset from left edge
                    xMin = data[0] - 0.5m * newSpan + 0.5m * value;
                }
                xMax = xMin + newSpan;
            }

            // Example: sorted data 1, 2, 3, 4 with 2 bins gives increment 1.5; the first bin
            // counts values below 2.5, which are 1 and 2, and the loop stops with i at 1.
            increment = (xMax - xMin) / numBins;
            int n = 0;
            decimal upperLim = xMin + increment;
            int i;
            for (i = 0; i < numBins - 1; i++)
            {
                histogram[i] = 0.0;
                while (n < numData && data[n] < upperLim)
                {
                    histogram[i] += 1.0;
                    n++;
                }
                upperLim += increment;
            }
            // The last bin gets every value not yet counted, including those equal to xMax, so the
            // counts always add up to numData.
            histogram[i] += numData - n;

            // Example: 2 of 4 values in a bin becomes 50.
            if (percent == true)
            {
                // Convert Counts to percentage
                for (int j = 0; j < numBins; j++)
                    histogram[j] = histogram[j] / numData * 100.0;
            }
            return true;
        }

        /// <summary>
        /// Shared by live processing, clearing and reprocessing. With reprocess true, a record the
        /// pulse measurement marks to skip is still processed.
        /// </summary>
        private void InternalProcessResults(ProcessDataResult result, bool reprocess)
        {
            if (m_pulseMeasurement == null)
                return;

            // The out-of-memory condition is updated before the skip check, so it reflects every
            // record.
            MeasurementStatusCondition(
                (int)LancerPIErrors.PulseOutOfMemory,
                m_pulseMeasurement.OutOfMemory);

            if (m_pulseMeasurement.SkipThisRecord && !reprocess)
                return;

            // These defaults are what gets published when no result is read: readout pulse numbers
            // of -1, zero pulses, result type AvgON and no plot.
            AcquisitionTimeSpan resultTimeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
            int pulseNumberOfInterest = -1;
            int zeroBasedPulseNumberOfInterest = -1;
            AcquisitionTimeSpan waveformAcquisitionTimeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
            PulseResultType resultType = PulseResultType.AvgON;
            double waveformXOriginInternal = 0;
            double waveformXIncrement = 0;
            bool plotmade = false;
            UnitsType horizontalUnit = UnitsType.None;
            int numHistogramBins = 0;
            bool useHistogramSettings = false;

            // unless set otherwise by TimeTrend/Trace/Trace FFT - need to set
            // otherwise to avoid stale data of the other waveform.
            bool TraceFftInvalid = false;
            bool TraceFftOutsideSpan = false;

            bool TriggerPositionInvalidForThisResultType = false;
            int? foundIndex = null;
            bool triggerResultInvalid = false;
            bool frequencyInvalidForCarrier = false;
            bool invalidForThisResultType = false;
            int totalNumOfPulses = 0;

            // Only full or partial complete results are read; any other result keeps the defaults
            // above.
            if (result == ProcessDataResult.FullResultsComplete || result == ProcessDataResult.PartialResultsComplete)
            {
                resultTimeSpan = m_pulseMeasurement.TimeSpan;
                waveformAcquisitionTimeSpan = m_pulseMeasurement.Results.AllPulsesTimeWindow.TimeSpan;

                IPulseTrainResults train = m_pulseMeasurement.Results.TrainResults;
                ISinglePulseResultCollection singleResults = m_pulseMeasurement.Results.SinglePulseResultsArray;
                totalNumOfPulses = (int)m_pulseMeasurement.Results.TotalNumOfPulses.ValueDecimal;

                // Note: Invalid definition - Pulse results are only valid when ZbPulseNum >= 0
                invalidForThisResultType = singleResults.PulsePulsePhaseInvalid(m_pulseMeasurement.ResultType, m_pulseMeasurement.ZeroBasedPulseNumber);

                // Pulse number zero never raises the phase condition, whatever the collection
                // reports.
                if (m_pulseMeasurement.ZeroBasedPulseNumber == 0)
                    invalidForThisResultType = false;

                // When average Tx is invalid for the result type, no plot is built for this
                // record.
                TriggerPositionInvalidForThisResultType = train.AverageTxInvalid(m_pulseMeasurement.ResultType);

                // For the two impulse-response sidelobe result types, flags an invalid result for
                // the selected pulse and any carrier type other than LINEAR_FM.
                if (m_pulseMeasurement.ResultType == PulseResultType.IPRSidelobeAmplitude ||
                    m_pulseMeasurement.ResultType == PulseResultType.IPRSidelobeOffsetTime)
                {
                    IScalarResult triggerPositionInvalidForFreq = singleResults.GetResult(m_pulseMeasurement.ResultType, m_pulseMeasurement.ZeroBasedPulseNumber);
                    if (triggerPositionInvalidForFreq.Status == ResultStatus.Invalid)
                    {
                        triggerResultInvalid = true;
                    }

                    if (m_pulseMeasurement.CarrierType != PulseCarrierType.LINEAR_FM)
                    {
                        frequencyInvalidForCarrier = true;
                    }
                }

                // Constrain search below to valid pulse results only
                switch (m_plotType)
                {
                    case PulseStatisticsPlotType.Trend:
                    case PulseStatisticsPlotType.TimeTrend:
                        // Readout pulse numbers are set only for the pulse-indexed plots and only
                        // when at least one pulse exists; otherwise they stay -1.
                        if (totalNumOfPulses > 0)
                        {
                            pulseNumberOfInterest = m_pulseMeasurement.PulseNumber;
                            zeroBasedPulseNumberOfInterest = m_pulseMeasurement.ZeroBasedPulseNumber;
                        }
                        break;
                    default:
                        break;
                }


                // Per UI spec, don't clear traces...
                // "When results are invalid, this means no valid results were available to
                // plot, and plot should consequently be blank."
                if (!TriggerPositionInvalidForThisResultType && totalNumOfPulses > 0 && result == ProcessDataResult.FullResultsComplete)
                {
                    plotmade = true;
                    switch (m_plotType)
                    {
                        case PulseStatisticsPlotType.Trend:
                            {
                                // Set up waveform
                                int pulseminimum = m_pulseMeasurement.PulseNumberMinimum;
                                int numPulses = totalNumOfPulses;                                
                                // A single pulse is drawn as two points that both read pulse 0.
                                if (totalNumOfPulses == 1) numPulses = 2; // Implicit X requires at least two points.

                                // Example: minimum pulse number 1 with 10 pulses gives x from 1 to
                                // 10, one point per pulse.
                                double xMin = (double)pulseminimum;
                                double xMax = (double)pulseminimum + (numPulses - 1);

                                if (2 <= numPulses && xMin != xMax)
                                {
                                    m_waveform.SetCount(numPulses);
                                    m_waveform.SetXScaling(xMin, xMax);

                                    WaveformPoint point = new WaveformPoint();

                                    // Tracks the pulse whose Time result is closest to the trigger
                                    // position; its index feeds the trigger readout below.
                                    double triggerPos = Double.MaxValue;
                                    for (int i = 0; i < numPulses; i++)
                                    {
                                        int pulseNum = i;
                                        if (totalNumOfPulses == 1) pulseNum = 0;
                                        IScalarResult triggerPosition = singleResults.GetResult(PulseResultType.Time, pulseNum);
                                        if (triggerPosition != null)
                                        {
                                            double diff = Math.Abs(m_pulseMeasurement.TriggerPosition -
                                                triggerPosition.Value);
                                            if (diff < triggerPos)
                                            {
                                                foundIndex = pulseNum;
                                                triggerPos = diff;
                                            }
                                        }
                                        IScalarResult data = singleResults.GetResult(
                                            m_pulseMeasurement.ResultType, pulseNum);
                                        // Invalid per-pulse values become
                                        // WaveformPoint.InvalidValue, so the point count stays
                                        // equal to the pulse count.
                                        Single iValue = (data.Status == ResultStatus.Invalid) ?
                                            WaveformPoint.InvalidValue : (Single)data.Value;
                                        point.yMaximum = point.yMinimum = iValue;
                                        m_waveform.SetPoint(i, point);
                                    }
                                    // waveformXIncrement holds the full x span (xMax - xMin), not
                                    // a per-point step; the histogram and time trend follow the
                                    // same pattern.
                                    waveformXOriginInternal = xMin;
                                    waveformXIncrement = xMax - xMin;
                                    // Links the result cells into the parameter cells each time a
                                    // trend, FFT or time-trend trace is built.
                                    m_cells.ParameterCells.ResultCells = m_cells.ResultCells;
                                    resultType = m_pulseMeasurement.ResultType;
                                }
                            }
                            break;
                        case PulseStatisticsPlotType.FFT:
                            {
                                // Fft waveform spans the entire measurement interval (all pulses),
                                // do likewise to satisfy constraint that marker amplitude must be
                                // within 70% or vertical span...

                                FFTTraceResultStatus traceResult = train.GetFFTTraceResult(
                                    m_pulseMeasurement.ResultType, m_fftWaveform,
                                    out waveformXOriginInternal, out waveformXIncrement);
                                // The train fills m_fftWaveform and the x origin and increment;
                                // the status maps to two flags that decide both the status
                                // conditions and whether TraceFft is published.
                                switch (traceResult)
                                {
                                    case FFTTraceResultStatus.OK:
                                        m_cells.ParameterCells.ResultCells = m_cells.ResultCells;
                                        resultType = m_pulseMeasurement.ResultType;

                                        // Position trace FFT invalid marker
                                        TraceFftInvalid = false;
                                        // Not necessary, set at top of method, however make sure it's false.
                                        TraceFftOutsideSpan = false;
                                        break;
                                    case FFTTraceResultStatus.InvalidResult:                                        
                                        TraceFftInvalid = true;
                                        TraceFftOutsideSpan = false;
                                        break;
                                    case FFTTraceResultStatus.NotEnoughPulses:
                                        TraceFftInvalid = false;
                                        TraceFftOutsideSpan = true;
                                        break;
                                }

                            }
                            break;
                        case PulseStatisticsPlotType.TimeTrend:
                            {
                                
                                // Set up waveform
                                // Create x axis to be just like the pulse time trend plot (doesn't matter)
                                int pInt = totalNumOfPulses;                                

                                // The x range defaults to the acquisition time span and is
                                // narrowed to the first and last pulse times when those are valid.
                                double xMin = resultTimeSpan.Start;                                
                                double xMax = resultTimeSpan.Start + resultTimeSpan.Length;

                                // Workaround for the implicit X issue (the X axis min and max can beb the same)
                                // see VR-97967.
                                IScalarResult xMinScalarResult = singleResults.GetResult(PulseResultType.Time, 0);
                                if (xMinScalarResult.Status == ResultStatus.ValidComplete)
                                {
                                    xMin = xMinScalarResult.Value; 
                                }

                                // Workaround for the implicit X issue (the X axis min and max can be the same)
                                // see VR-97967.
                                IScalarResult xMaxScalarResult = singleResults.GetResult(PulseResultType.Time, totalNumOfPulses - 1);
                                if (xMaxScalarResult.Status == ResultStatus.ValidComplete)
                                {
                                    xMax = xMaxScalarResult.Value;
                                }

                                // Workaround for the implicit X case above, duration needed to build second axis point
                                // see VR-97967.
                                if (totalNumOfPulses == 1)
                                {
                                    pInt = 2;                   
                                    // add a pulse duration to the single axis point value, to make a range [x1, x2]
                                    IScalarResult pulseDurationDataSingle = singleResults.GetResult(PulseResultType.Width, totalNumOfPulses - 1);
                                    double pulseDurationSingle = pulseDurationDataSingle.Status == ResultStatus.ValidComplete ? pulseDurationDataSingle.Value : resultTimeSpan.Length;
                                    xMax = xMin + pulseDurationSingle;
                                }                                

                                // Without two points and a nonzero range the buffer is left as it
                                // was and no x range is reported.
                                if ((2 <= pInt) && (xMin != xMax))
                                {
                                    m_timeTrendWaveform.SetCount(pInt);

                                    WaveformPoint point = new WaveformPoint();

                                    double triggerPos = Double.MaxValue;
                                    for (int i = 0; i < pInt; i++)
                                    {
                                        int pulseNum = i;
                                        if (totalNumOfPulses == 1) pulseNum = 0;
                                        IScalarResult triggerPosition = singleResults.GetResult(PulseResultType.Time, pulseNum);

                                        if (triggerPosition != null)
                                        {
                                            double diff = Math.Abs(m_pulseMeasurement.TriggerPosition -
                                                triggerPosition.Value);
                                            if (diff < triggerPos)
                                            {
                                                foundIndex = pulseNum;
                                                triggerPos = diff;
                                            }

                                            // Workaround for implicit X case above, see VR-97967.
                                            if (totalNumOfPulses == 1 && i == 1)
                                            {
                                                point.x = xMax;                                                
                                            }                                           
                                            else
                                            {
                                                // Each point sits at its pulse's Time value; the
                                                // second point of the single-pulse case uses xMax.
                                                // If the Time result is null, the point keeps the
                                                // previous x.
                                                point.x = triggerPosition.Value;
                                            }
                                        }

                                        IScalarResult dataYAxis = singleResults.GetResult(m_pulseMeasurement.ResultType, pulseNum);
                                        Single iValue = (dataYAxis.Status == ResultStatus.Invalid) ? WaveformPoint.InvalidValue : (Single)dataYAxis.Value;
                                        point.yMaximum = point.yMinimum = iValue;

                                        m_timeTrendWaveform.SetPoint(i, point);
                                    }

                                    waveformXOriginInternal = xMin;
                                    waveformXIncrement = xMax - xMin;
                                    m_cells.ParameterCells.ResultCells = m_cells.ResultCells;                         
                                    resultType = m_pulseMeasurement.ResultType;
                                }
                                break;
                            }
                        case PulseStatisticsPlotType.Histogram:
                            {
                                // Compute histogram
                                decimal[] singleResultsArray = new decimal[totalNumOfPulses];
                                // Only ValidComplete values are collected, so numData can be
                                // smaller than the pulse count and the rest of the array stays
                                // unused.
                                int numData = 0;
                                for (int i = 0; i < totalNumOfPulses; i++)
                                {
                                    IScalarResult triggerPosition = singleResults.GetResult(m_pulseMeasurement.ResultType, i);
                                    if (triggerPosition.Status == ResultStatus.ValidComplete)
                                    {
                                        singleResultsArray[numData] = RSAMath.SafeConvert(triggerPosition.Value);
                                        numData++;
                                        // The horizontal unit comes from the last valid result's
                                        // base units.
                                        horizontalUnit = triggerPosition.BaseUnits;
                                    }
                                }
                                // Emptied first, so a record with no valid values does not leave
                                // an earlier histogram in the buffer.
                                m_histogramWaveform.SetCount(0);
                                if (numData >= 1)
                                {
                                    WaveformPoint point = new WaveformPoint();
                                    if (m_numHistogramBinsAuto)
                                    {
                                        // Auto mode uses one bin per 10 values, clamped to the
                                        // bin-count cell limits. Example: 250 values give 25 bins
                                        // if 25 lies within those limits.
                                        numHistogramBins = numData / 10;
                                        if (numHistogramBins > Parameters.ManualHistogramBins.Maximum)
                                            numHistogramBins = (int)Parameters.ManualHistogramBins.Maximum;
                                        if (numHistogramBins < Parameters.ManualHistogramBins.Minimum)
                                            numHistogramBins = (int)Parameters.ManualHistogramBins.Minimum;
                                    }
                                    else
                                    {
                                        numHistogramBins = m_numHistogramBins;
                                    }

                                    decimal xMin, xMax, increment;
                                    double[] histogram;
                                    bool horzPercentage = false;
                                    if (m_histogramVertUnit == PulseStatisticsHistogramVerticalType.Percent)
                                        horzPercentage = true;
                                    bool valid = CalcHistogram(singleResultsArray, numData, numHistogramBins, 
                                        horzPercentage, out xMin, out xMax, out increment, out histogram);
                                    if (valid == true)
                                    {
                                        // A single bin is drawn as two points of equal height at
                                        // xMin and xMin plus increment, giving a flat bar of the
                                        // bin's width.
                                        if (numHistogramBins == 1)
                                        {
                                            m_histogramWaveform.SetCount(2);
                                            point.x = (double)(xMin);
                                            for (int j = 0; j < 2; j++)
                                            {
                                                point.yMaximum = point.yMinimum = (Single)histogram[0];
                                                m_histogramWaveform.SetPoint(j, point);
                                                point.x += (double)(increment);
                                            }
                                        }
                                        else
                                        {
                                            m_histogramWaveform.SetCount(numHistogramBins);
                                            // Points sit at bin centers. Example: xMin 0 and
                                            // increment 2 give x values 1, 3, 5 and so on.
                                            point.x = (double)(xMin + (decimal)0.5 * increment);
                                            for (int j = 0; j < numHistogramBins; j++)
                                            {
                                                point.yMaximum = point.yMinimum = (Single)histogram[j];
                                                m_histogramWaveform.SetPoint(j, point);
                                                point.x += (double)(increment);
                                            }
                                        }

                                        waveformXOriginInternal = (double)xMin;
                                        waveformXIncrement = (double)(xMax - xMin);
                                        useHistogramSettings = true;
                                    }
                                }
                                // The result type is published even when no histogram could be
                                // computed.
                                resultType = m_pulseMeasurement.ResultType;

                            }
                            break;
                        default:
                            break;

                    }
                }
            }

            // Every condition is rewritten on each pass, so one that no longer applies clears; the
            // two FFT conditions are touched only on full results.
            MeasurementStatusCondition((int)LancerPIErrors.PulsePhaseMeasLocErr, invalidForThisResultType);
            if (result == ProcessDataResult.FullResultsComplete) {
                MeasurementStatusCondition((int)LancerPIErrors.PulseNoFFT, TraceFftInvalid);
                MeasurementStatusCondition((int)LancerPIErrors.PulseFFTNotEnoughPulses, TraceFftOutsideSpan);
            }
            MeasurementStatusCondition((int)LancerPIErrors.AvgTxNotValidForVoltsUnits, TriggerPositionInvalidForThisResultType);
            MeasurementStatusCondition((int)LancerPIErrors.PulseImpulseResponseRequireChirp, frequencyInvalidForCarrier);
            MeasurementStatusCondition((int)LancerPIErrors.PulseImpulseResponseNoSidelobeFound, triggerResultInvalid);

            // Now set results based on plot...

            using (Sys.ISDB.BeginTransaction()) {
                // Readout pulse numbers are written only for the pulse-indexed plots; the other
                // plot types leave the earlier values.
                if (m_plotType == PulseStatisticsPlotType.Trend ||
                    m_plotType == PulseStatisticsPlotType.TimeTrend) {
                    Results.ReadoutPulseNumber.SetValue((double)pulseNumberOfInterest);
                    Results.ZeroBasedReadoutPulseNumber.SetValue((double)zeroBasedPulseNumberOfInterest);
                }
                Results.TotalNumOfPulses.Value = (double)totalNumOfPulses;
                Results.TraceResultType.SetValue(resultType);
                // Reached only when a plot was built; all four traces are then published from
                // their buffers.
                if (plotmade) {
                    if (m_plotType == PulseStatisticsPlotType.Histogram) {
                        // VR-102158 set power, time, and frequency units
                        m_cells.ParameterCells.SetHorizontalNumericDisplayAttributes(horizontalUnit, MetricPrefix.None, RoundMode.Significant, 3);                        

                        // The current bin count is published only when a histogram was actually
                        // computed.
                        if (useHistogramSettings) // qualify with results   
                            m_cells.ParameterCells.CurHistogramBins.Value = (double)numHistogramBins;
                    }
                    // The time trend reports the trigger position itself; the pulse-number trend
                    // reports the closest pulse's number, its index plus the minimum pulse number.
                    if (foundIndex.HasValue) {
                        if (m_plotType == PulseStatisticsPlotType.TimeTrend) {
                            m_cells.ResultCells.TriggerPosition.SetValue( m_pulseMeasurement.TriggerPosition, waveformAcquisitionTimeSpan);
                        } else {
                            m_cells.ResultCells.TriggerPosition.SetValue((double)(foundIndex.Value + m_pulseMeasurement.PulseNumberMinimum), waveformAcquisitionTimeSpan);
                        }
                    } else {
                        m_cells.ResultCells.TriggerPosition.Invalidate();
                    }
                    // Buffers for plot types not built this pass still hold earlier contents and
                    // are published as they are.
                    Results.Trace.SetValue(m_waveform, waveformAcquisitionTimeSpan);
                    
                    // TraceFft is written only on full results, so partial results leave it as it
                    // was.
                    if (result == ProcessDataResult.FullResultsComplete) { // TraceFFT can be updated by live updates, VR-73950
                        if (!TraceFftInvalid && !TraceFftOutsideSpan) {
                            Results.TraceFft.SetValue(m_fftWaveform, waveformAcquisitionTimeSpan);
                        } else {
                            Results.TraceFft.Invalidate();
                        }
                    }
                    
                    Results.TraceTimeTrend.SetValue(m_timeTrendWaveform, waveformAcquisitionTimeSpan);
                    if (useHistogramSettings) {
                        Results.TraceHistogram.SetValue(m_histogramWaveform, waveformAcquisitionTimeSpan);
                    } else {
                        Results.TraceHistogram.Invalidate();
                    }

                    // Any changed setting, the first record or a pending restore count requests
                    // autoscale; the request waits until a full result applies it.
                    if (m_firstRecord || m_resultTypeChanged || m_plotTypeChanged || m_histogramVertUnitChanged || m_numHistogramBinsChanged || m_powerUnitChanged || m_finishRestore != 0) {
                        // use existing autoscaling code in the results table formatting
                        m_autoScaleNeeded = true;
                    }

                    // Horizontal full scale values...
                    if (waveformXIncrement > 0.0) {
                        // A zero span, for example from a trend that built no points, leaves the
                        // horizontal full scale unchanged.
                        m_cells.ParameterCells.SetHorizontalFullScale(
                            waveformXOriginInternal,
                            waveformXIncrement, true );
                    }

                    // autoscale
                    if (result == ProcessDataResult.FullResultsComplete) {
                        // Autoscale is applied only on full results, and m_autoScaleNeeded stays
                        // set until then.
                        if (m_autoScaleNeeded == true) {
                            m_cells.ParameterCells.VerticalAutoScale.Value = true;
                            m_cells.ParameterCells.HorizontalAutoScale.Value = true;
                            m_autoScaleNeeded = false;
                        }
                    }

                    // The change flags are cleared only after a plot was made, so a record with no
                    // plot keeps them pending.
                    m_firstRecord = false;
                    m_plotTypeChanged = false;
                    m_resultTypeChanged = false;
                    m_histogramVertUnitChanged = false;
                    m_numHistogramBinsChanged = false;
                    m_powerUnitChanged = false;

                    // Counts down the two records that autoscale after a restore.
                    if (m_finishRestore > 0)
                        m_finishRestore--;

                } else if (result != ProcessDataResult.PartialResultsComplete) { // Per VR-73950
                    // Reached for results that are neither plotted nor partial, such as NoResults
                    // from ClearResults; all traces are invalidated. Partial results keep their
                    // traces.
                    m_cells.ResultCells.Trace.Invalidate();
                    m_cells.ResultCells.TraceFft.Invalidate();
                    m_cells.ResultCells.TraceTimeTrend.Invalidate();
                    m_cells.ResultCells.TraceHistogram.Invalidate();
                }
            }
        }

        /// <summary>
        /// A full pass that ignores SkipThisRecord, followed by setting the ResultsReprocessed flag
        /// cell.
        /// </summary>
        private void ReprocessResults()
        {
            InternalProcessResults(ProcessDataResult.FullResultsComplete, true);
            m_cells.ResultCells.ResultsReprocessed.Value = true;
        }

        /// <summary>
        /// Only flags the reprocess; Setup performs it after it reads the new settings.
        /// </summary>
        private void ParamsForResultChanged(object sender, EventArgs e)
        {
            m_reprocessNeeded = true;
        }

        /// <summary>
        /// Checks the plot type from the last Setup, so a histogram parameter change made while
        /// another plot is shown does not trigger a reprocess.
        /// </summary>
        private void HistogramParamsForResultChanged(object sender, EventArgs e)
        {
            if (m_plotType != PulseStatisticsPlotType.Histogram) return;
            m_reprocessNeeded = true;
        }
    }
}
