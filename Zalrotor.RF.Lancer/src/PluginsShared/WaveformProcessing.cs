using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// This class implements much of the processing needed for waveforms and associated
    /// trace processing
    /// </summary>
    public class WaveformProcessing : IDisposable
    {
        IScalarResult m_max;		// Peak power value
        IScalarResult m_maxLocation;// Peak power location
        double m_maxValue = 0.0;
        double m_maxLocationValue = 0.0;

        IScalarResult m_min;
        IScalarResult m_minLocation;
        double m_minValue = 0.0;
        double m_minLocationValue = 0.0;

        IScalarResult m_avg;
        double m_avgValue = 0.0;

        // Processed Trace params
        IWaveformResult result;
        IEnumParameter<TraceProcessing> traceProcessingParameter;
        TraceProcessing traceProcessing = TraceProcessing.None;
        INumericParameter numberAveragesParameter;
        IProcessedTraceParameters processedTraceParameters;

        IWaveform waveform; 
        ImplicitXWaveform implicitXWaveform; 
        bool m_tracePointOnlyWhenActive = true; 
        int numberAverages = 1;
        bool enabled = true;
        bool active = true;
        bool fullResultsComplete = false;
        bool m_minMax = false;
        IsdbNotifyHelper helper = new IsdbNotifyHelper();
        ITraceAlgorithm algorithm;

        /// <summary>
        /// Constructor
        /// </summary>
        public WaveformProcessing()
        {
            // Built with the default Normal processing and null parameters, so AddTrace works
            // before any parameter is assigned.
            algorithm = CreateAlgorithm(traceProcessing ,processedTraceParameters); 
        }

        /// <summary>
        /// Resets the trace processing
        /// </summary>
        public void ResetProcessing()
        {
            // Nothing is reset before a waveform is attached. This leaves completion and the
            // algorithm state as they were.
            if (waveform != null)
            {
                waveform.Invalidate();
                if (algorithm != null)
                {
                    algorithm.Reset();
                }
                if (result != null)
                    result.Invalidate();
                if (m_max != null)
                    m_max.Invalidate();
                if (m_maxLocation != null)
                    m_maxLocation.Invalidate();
                if (m_min != null)
                    m_min.Invalidate();
                if (m_minLocation != null)
                    m_minLocation.Invalidate();
                if (m_avg != null)
                    m_avg.Invalidate();
                // The counted completion flag is cleared here, so no full result is reported until
                // the target is reached again.
                fullResultsComplete = false;
            }
        }

        /// <summary>
        /// Invokes the set value methods on the waveform, associated scalar results, and min/max/marker results.
        /// Sets FullResults to true
        /// </summary>
        /// <param name="timeSpan">Corresponding etw</param>
        public void SetValue(AcquisitionTimeSpan timeSpan)
        {
            SetValue(timeSpan, true); 
        }

        /// <summary>
        /// Invokes the set value methods on the waveform, associated scalar results, and min/max/marker results.
        /// The fullResult parameter may be set to false, indicating this is a partial result and additional results
        /// following with fullResult set to true are to be expected
        /// Any items that reach their average counts invoke their set value methods regardless of fullResult; e.g.
        /// trace averages that have fullResult set to true may create a waveform result that has FullResults=false; the waveform
        /// will not invoke set value on it's associated results
        /// Partial results for average traces are "full results"
        /// </summary>
        /// <param name="timeSpan">Corresponding time span for the result</param>
        /// <param name="fullResult">Boolean for full results or not</param>
        public void SetValue(AcquisitionTimeSpan timeSpan, bool fullResult)
        {
            if (result != null)
            {
                result.SetValue(waveform, timeSpan, fullResult); 
            }
            SetTracePointValues(timeSpan, fullResult); 
        }

        /// <summary>
        /// Sets up max location results
        /// </summary>
        /// <param name="max">Max scalar result</param>
        /// <param name="maxLocation">Max location result</param>
        public void SetupMaxLocation(IScalarResult max, IScalarResult maxLocation)
        {
            m_max = max;
            m_maxLocation = maxLocation; 
        }

        /// <summary>
        /// Sets up min results
        /// </summary>
        /// <param name="min">Min scalar result</param>
        /// <param name="minLocation">Min location result</param>
        public void SetupMinLocation(IScalarResult min, IScalarResult minLocation)
        {
            m_min = min;
            m_minLocation = minLocation; 
        }

        /// <summary>
        /// Sets up average result
        /// </summary>
        /// <param name="avg">Average scalar result</param>
        public void SetupAverage(IScalarResult avg)
        {
            m_avg = avg; 
        }

        /// <summary>
        /// Gets/Sets whether trace point processing is only done when the trace is active
        /// </summary>
        public bool TracePointProcessingOnlyWhenActive
        {
            get
            {
                return m_tracePointOnlyWhenActive;
            }

            set
            {
                m_tracePointOnlyWhenActive = value;
            }
        }

        /// <summary>
        /// Gets the count
        /// </summary>
        public int Count
        {
            get
            {
                if (waveform != null)
                {
                    return waveform.Count;
                }
                else
                    return 0;
            }
        }

        /// <summary>
        /// Gets/Sets the waveform result
        /// </summary>
        public IWaveformResult Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
                // The processing writes into the prefiltered waveform. The x scaling calls need it
                // to be an ImplicitXWaveform; if it is any other type, implicitXWaveform is null.
                waveform = result.GetPrefilteredValue();
                implicitXWaveform = waveform as ImplicitXWaveform; 
            }
        }

        /// <summary>
        /// Gets/Sets the processing type directly (I.E., the trace is not backed
        /// by a parameter
        /// </summary>
        public TraceProcessing MultiTraceProcessing
        {
            get
            {
                return traceProcessing;
            }
            set
            {
                if (traceProcessing != value)
                {
                    traceProcessing = value;
                    algorithm = CreateAlgorithm(traceProcessing ,processedTraceParameters); 
                }
            }
        }

        /// <summary>
        /// Sets the parameter that backs the processing type. The processing type
        /// follows the current value of the parameter
        /// </summary>
        public IEnumParameter<TraceProcessing> MultiTraceProcessingParameter
        {
            set
            {
                if (traceProcessingParameter == value)
                    return;
                traceProcessingParameter = value;
                // Registering with false, then calling the handler directly, brings the state up
                // to the parameter's current value straight away.
                helper.Add(value, OnMultiTraceProcesssingChanged, false);
                OnMultiTraceProcesssingChanged(value, EventArgs.Empty); 
            }
        }

        /// <summary>
        /// Sets the numer average parameter
        /// </summary>
        public INumericParameter NumberAveragesParameter
        {
            set
            {
                numberAveragesParameter = value;
                helper.Add(value, OnNumberAveragesProcessedTracesChanged, false);
                OnNumberAveragesProcessedTracesChanged(value, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets the processed trace parameter (complete) set
        /// </summary>
        public IProcessedTraceParameters ProcessedTraceParameters
        {
            set
            {
                processedTraceParameters = value;
                // This replaces any average parameter set separately, so the count follows this
                // parameter set.
                numberAveragesParameter = value.NumberOfProcessedTraces;
                helper.Add(value.NumberOfProcessedTraces, OnNumberAveragesProcessedTracesChanged, false);
                helper.Add(value.Enable, OnEnabledChanged, false);
                helper.Add(value.ResetProcessing, OnResetProcessingChanged, false);
                helper.Add(value.Active, OnActiveChanged, false);
                helper.Add(value.EnableCountedTraceProcessing, OnEnableCountChanged, false);
                OnNumberAveragesProcessedTracesChanged(value.NumberOfProcessedTraces, EventArgs.Empty);
                OnEnabledChanged(value.Enable, EventArgs.Empty);
                OnActiveChanged(value.Active, EventArgs.Empty);
                OnEnableCountChanged(value.EnableCountedTraceProcessing, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets whether trace processing is enabled
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
        }

        /// <summary>
        /// Gets the numbers of traces will be averaged
        /// </summary>
        public int NumberAverages
        {
            get
            {
                return numberAverages;
            }
        }


        /// <summary>
        /// Returns whether the expected number of traces has been processed
        /// </summary>
        public bool FullResultsComplete
        {
            get
            {
                return fullResultsComplete; 
            }
        }

        /// <summary>
        /// Gets the x units for the processed trace
        /// </summary>
        public UnitsType XUnits
        {
            get
            {
                if (waveform != null)
                    return waveform.XUnits;
                return UnitsType.None; 
            }
        }

        /// <summary>
        /// Gets the Y units for the processed trace
        /// </summary>
        public UnitsType YUnits
        {
            get
            {
                if (waveform != null)
                    return waveform.YUnits;
                return UnitsType.None; 
            }
        }

        /// <summary>
        /// Sets whether or not to use min/max pairs
        /// </summary>
        public bool MinMax
        {
            set
            {
                m_minMax = value;
                if (waveform != null)
                    waveform.SetMinMax(value);
                if (result != null)
                    result.MinMax = value; 
            }
        }

        /// <summary>
        /// Resets the trace capture with a specified number of points
        /// </summary>
        /// <param name="points">Number of points in the trace</param>
        public void Reset(int points, double start, double stop)
        {
            waveform.SetCount(points);
            // This overload requires an ImplicitXWaveform to be present.
            implicitXWaveform.SetXScaling(start, stop); 
            Initialize(); 
        }

        /// <summary>
        /// Resets the trace capture with a specified number of points
        /// </summary>
        /// <param name="points">Number of points in the trace</param>
        public void Reset(int points, double start, double stop, UnitsType units)
        {
            waveform.SetCount(points);
            implicitXWaveform.SetXScaling(start, stop, units);
            Initialize();
        }

        /// <summary>
        /// Adds a trace  
        /// </summary>
        /// <param name="trace">Raw pointer. It assumes the units of the pointer are linear power</param>
        /// <param name="offset">Offset into the array</param>
        /// <param name="timeSpan">Time for the trace</param>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan)
        {
            AddTrace(trace, offset, timeSpan, 0, 1.0, true, true, false, true);
        }

        /// <summary>
        /// Adds a trace  
        /// </summary>
        /// <param name="trace">Raw pointer. It assumes the units of the pointer are linear power</param>
        /// <param name="offset">Offset into the array</param>
        /// <param name="timeSpan">Time for the trace</param>
        /// <param name="setValue">True to invoke set value</param>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, bool setValue)
        {
            AddTrace(trace, offset, timeSpan, 0, 1, setValue, true, false, true);
        }

        /// <summary>
        /// Adds a trace  
        /// </summary>
        /// <param name="trace">Raw pointer. It assumes the units of the pointer are linear power</param>
        /// <param name="offset">Offset into the array</param>
        /// <param name="timeSpan">Time for the trace</param>
        /// <param name="setValue">True to invoke set value</param>
        /// <param name="fullResult">False to indicate that additional set values are to be expected</param>
        /// <param name="enableCountIncrement">Whether or not to increment the count. Set this to false if you need multiple settings and want to 
        /// change the seetting after some invocations of add trace</param>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, bool setValue, bool fullResult, bool enableCountIncrement)
        {
            AddTrace(trace, offset, timeSpan, 0, 1, setValue, fullResult, false, enableCountIncrement);
        }

        public void SetXScaling(double start, double stop)
        {
            implicitXWaveform.SetXScaling(start, stop); 
        }

        public void SetXScaling(double start, double stop,UnitsType units)
        {
            implicitXWaveform.SetXScaling(start, stop, units);
        }
        /// <summary>
        /// Resets this object
        /// </summary>
        public void Reset()
        {
            Initialize();
            if (result != null)
            {
                // After a reset an invalid time span is published, so consumers see the cleared
                // waveform.
                result.SetValue(waveform, AcquisitionTimeSpan.InvalidTimeSpan); 
            }
        }

        public void Reset(int points)
        {
            waveform.SetCount(points);
            Initialize();
        }

        /// <summary>
        /// Adds a trace  
        /// </summary>
        /// <param name="trace">Raw pointer. It assumes the units of the pointer are linear power</param>
        /// <param name="offset">Offset into the array</param>
        /// <param name="timeSpan">Time for the trace</param>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, double start, double stop)
        {
            AddTrace(trace, offset, timeSpan, start, stop, true, true, false, true);
        }

        /// <summary>
        /// Adds a trace  
        /// </summary>
        /// <param name="trace">Raw pointer. It assumes the units of the pointer are linear power</param>
        /// <param name="offset">Offset into the array</param>
        /// <param name="timeSpan">Time for the trace</param>
        /// <param name="setValue">True to invoke set value</param>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool setValue)
        {
            AddTrace(trace, offset, timeSpan, start, stop, false, UnitsType.None, setValue, true, false, true);
        }

        /// <summary>
        /// Adds a trace  
        /// </summary>
        /// <param name="trace">Raw pointer. It assumes the units of the pointer are linear power</param>
        /// <param name="offset">Offset into the array</param>
        /// <param name="timeSpan">Time for the trace</param>
        /// <param name="setValue">True to invoke set value</param>
        /// <param name="fullResult">False to indicate that additional set values are to be expected</param>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool setValue, bool fullResult)
        {
            AddTrace(trace, offset, timeSpan, start, stop, false, UnitsType.None, setValue, fullResult, false, true);
        }


        /// <summary>
        /// Adds a trace  
        /// </summary>
        /// <param name="trace">Raw pointer. It assumes the units of the pointer are linear power</param>
        /// <param name="offset">Offset into the array</param>
        /// <param name="timeSpan">Time for the trace</param>
        /// <param name="setValue">True to invoke set value</param>
        /// <param name="fullResult">False to indicate that additional set values are to be expected</param>
        /// <param name="enableCountIncrement">Whether or not to increment the count. Set this to false if you need multiple settings and want to 
        /// change the seetting after some invocations of add trace</param>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool setValue, bool fullResult, bool notContiguous, bool enableCountIncrement)
        {
            AddTrace(trace, offset, timeSpan, start, stop, false, UnitsType.None, setValue, fullResult, notContiguous, enableCountIncrement);
        }
        /// <summary>
        /// Adds a trace  
        /// </summary>
        /// <param name="trace">Raw pointer. It assumes the units of the pointer are linear power</param>
        /// <param name="offset">Offset into the array</param>
        /// <param name="timeSpan">Time for the trace</param>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool resetXScaling, UnitsType units)
        {
            AddTrace(trace, offset, timeSpan, start, stop, resetXScaling, units, true, true, false, true);
        }

        /// <summary>
        /// Adds a trace  
        /// </summary>
        /// <param name="trace">Raw pointer. It assumes the units of the pointer are linear power</param>
        /// <param name="offset">Offset into the array</param>
        /// <param name="timeSpan">Time for the trace</param>
        /// <param name="setValue">True to invoke set value</param>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool resetXScaling, UnitsType units, bool setValue)
        {
            AddTrace(trace, offset, timeSpan, start, stop, resetXScaling, units, setValue, true, false, true);
        }

        /// <summary>
        /// Adds a trace  
        /// </summary>
        /// <param name="trace">Raw pointer. It assumes the units of the pointer are linear power</param>
        /// <param name="offset">Offset into the array</param>
        /// <param name="timeSpan">Time for the trace</param>
        /// <param name="setValue">True to invoke set value</param>
        /// <param name="fullResult">False to indicate that additional set values are to be expected</param>
        /// <param name="enableCountIncrement">Whether or not to increment the count. Set this to false if you need multiple settings and want to 
        /// change the seetting after some invocations of add trace</param>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool resetXScaling, UnitsType units, bool setValue, bool fullResult, bool notContiguous, bool enableCountIncrement)
        {
            if (algorithm != null)
            { 
                if (result != null)
                {
                    // The min/max flag is pushed to the waveform before the length is computed,
                    // because the length depends on waveform.MinMax.
                    waveform.SetMinMax(m_minMax);    
                }
                //determine increment
                int length = waveform.MinMax ? trace.Count / 2 : trace.Count; 
                // A single point has zero spacing, which avoids dividing by zero. For example, 11
                // points from 0 to 10 give an increment of 1.
                double increment = length == 1 ? 0 : (stop - start) / (length - 1);
                algorithm.AddTrace(trace, waveform, offset, start, increment,enableCountIncrement); 
                //automatically reset x scaling
                //the reset doesn't trigger recomputation, the size and scaling
                //is already computed from the X range computions in the trace builder
                if (resetXScaling)
                    implicitXWaveform.SetXScaling(start, stop, units); 
                DoTracePointProcessing(); 
                // This is read after the algorithm has counted the trace, so the value seen is the
                // updated completion state.
                fullResultsComplete = algorithm.FullResultsComplete;
                if (notContiguous)
                {
                    // The last point written by this segment is marked as the end of a contiguous
                    // run.
                    int idx = offset + length - 1; 
                    WaveformPoint pt =  waveform[idx];
                    pt.LastOfContiguous = true;
                    waveform.SetPoint(idx, pt);
                }
                if (setValue)
                {
                    // A result is only sent as full when the caller asks for it and the counted
                    // target has been reached.
                    SetValue(timeSpan, fullResult && fullResultsComplete); 
                }
            }
        }

        /// <summary>
        /// Initializes after a reset or construction
        /// </summary>
        private void Initialize()
        {
            // The units are reapplied from the internal units, which restores them after a reset.
            UnitsType yUnits = ((IWaveformInternal)waveform).YUnitsInternal;
            waveform.SetYUnits(yUnits); 
            UnitsType xUnits = ((IWaveformInternal)waveform).XUnitsInternal;
            waveform.SetXUnits(xUnits);
            ResetProcessing(); 
        }

        /// <summary>
        /// Called when number of averages processing changes
        /// </summary>
        /// <param name="sender">The parameter</param>
        /// <param name="e">Defaults</param>
        private void OnNumberAveragesProcessedTracesChanged(object sender, System.EventArgs e)
        {
            // Any change to the count or to the counting enable replaces the algorithm, which
            // discards accumulated traces and the current count.
            algorithm = CreateAlgorithm(traceProcessing ,processedTraceParameters); 
        }

        /// <summary>
        /// Called when multi processing changes
        /// </summary>
        /// <param name="sender">The parameter</param>
        /// <param name="e">Defaults</param>
        private void OnMultiTraceProcesssingChanged(object sender, System.EventArgs e)
        {
            traceProcessing = traceProcessingParameter.Value;
            algorithm = CreateAlgorithm(traceProcessing ,processedTraceParameters); 
        }

        /// <summary>
        /// Called when enabled changes
        /// </summary>
        /// <param name="sender">The parameter</param>
        /// <param name="e">Defaults</param>
        private void OnEnabledChanged(object sender, System.EventArgs e)
        {
            enabled = processedTraceParameters.Enable.Value; 
        }

        /// <summary>
        /// Called when reset processing changes
        /// </summary>
        /// <param name="sender">The parameter</param>
        /// <param name="e">Defaults</param>
        private void OnResetProcessingChanged(object sender, System.EventArgs e)
        { 
            ResetProcessing(); 
        }

        /// <summary>
        /// Called when Active changes
        /// </summary>
        /// <param name="sender">The parameter</param>
        /// <param name="e">Defaults</param>
        private void OnActiveChanged(object sender, System.EventArgs e)
        {
            active = processedTraceParameters.Active.Value;
            // When a trace becomes active, its statistics are recomputed and published as full
            // results. Values skipped while the trace was inactive are caught up here.
            if (active)
            {
                DoTracePointProcessing();
                if (result != null)
                {
                    SetTracePointValues(result.TimeSpan, true); 
                }
            }
        }

        /// <summary>
        /// Called when counted trace processing enable changes
        /// </summary>
        /// <param name="sender">The parameter</param>
        /// <param name="e">Defaults</param>
        private void OnEnableCountChanged(object sender, System.EventArgs e)
        {
            algorithm = CreateAlgorithm(traceProcessing ,processedTraceParameters); 
        }

        /// <summary>
        /// Does trace point processing
        /// </summary>
        private void DoTracePointProcessing()
        {
            DoTracePointMinMaxProcessing();
            DoTracePointAvgProcessing();
        }

        /// <summary>
        /// Does trace point min/max processing
        /// </summary>
        private void DoTracePointMinMaxProcessing()
        {
            if (m_min != null || m_max != null)
            {
                if (!m_tracePointOnlyWhenActive || active)
                {
                    // Peak and minimum are searched only when a max or min result is attached, and
                    // when the trace is active unless that restriction is turned off.
                    Search(waveform, out m_maxValue, out m_maxLocationValue, out m_minValue, out m_minLocationValue);
                }
            }
        }

        /// <summary>
        /// Does trace point average processing
        /// </summary>
        private void DoTracePointAvgProcessing()
        {
            if (m_avg != null)
            {
                if (!m_tracePointOnlyWhenActive || active)
                {
                    m_avgValue = ComputeTraceAverage(waveform);
                }
            }
        }

        /// <summary>
        /// Works out the max and min values in a waveform
        /// </summary>
        /// <param name="wfm">The waveform to search</param>
        /// <param name="max">the max value</param>
        /// <param name="maxLocationSeconds">The marker for the max</param>
        /// <param name="min">The min value</param>
        /// <param name="minLocationSeconds">The marker for the minimum</param>
        private void Search(IWaveform wfm, out double max, out double maxLocationSeconds, out double min, out double minLocationSeconds)
        {
            // The extremes start at opposite limits, so the first valid point replaces both. If
            // every point is invalid, these limits are what remain.
            max = double.MinValue;
            maxLocationSeconds = double.MinValue;
            min = double.MaxValue;
            minLocationSeconds = double.MinValue;

            if (wfm != null)
            {
                WaveformPoint pt;

                int count = wfm.Count;
                if (count > 0)
                {
                    for (int cnt = 0; cnt < count; cnt++)
                    {
                        pt = wfm[cnt];
                        // Only yMaximum is searched, so with min/max pairs the minimum reported is
                        // the lowest of the max values.
                        if (pt.yMaximum != WaveformPoint.InvalidValue && !Single.IsNaN(pt.yMaximum))
                        {
                            if (pt.yMaximum < min)
                            {
                                min = pt.yMaximum;
                                minLocationSeconds = pt.x;
                            }

                            if (pt.yMaximum > max)
                            {
                                max = pt.yMaximum;
                                maxLocationSeconds = pt.x;
                            }
                        }
                    }
                }
                else
                {
                    // For an empty waveform, all four outputs are set to the scalar invalid value.
                    min = max = ScalarResult.InvalidValue;
                    minLocationSeconds = maxLocationSeconds = ScalarResult.InvalidValue;
                }
            }
        }
        
        /// <summary>
        /// Computes the trace average
        /// </summary>
        /// <param name="wfm">Waveform to average</param>
        /// <returns>Trace average</returns>
        private double ComputeTraceAverage(IWaveform wfm)
        {
            double average = ScalarResult.InvalidValue;

            if (wfm != null)
            {
                int count = wfm.Count;

                if (count > 0)
                {
                    UnitsType units = ((IWaveformInternal)wfm).YUnitsInternal; 
                    double sum = 0;
                    int nonInvalidCount = 0; 
                    for (int cnt = 0; cnt < count; cnt++)
                    {
                        WaveformPoint pt = wfm[cnt];
                        if (pt.yMaximum != WaveformPoint.InvalidValue && !Single.IsNaN(pt.yMaximum))
                        {
                            // Points are averaged in the linear domain and converted back to the
                            // waveform's units at the end. Invalid and NaN points are skipped.
                            sum  += (double)AmplitudeConverter.convert(Zalrotor.RF.RSA.Shared.RSAMath.SafeConvert(pt.yMaximum), units, UnitsType.A);
                            nonInvalidCount += 1; 
                        }
                    }
                    // If no point is valid, the average stays at ScalarResult.InvalidValue.
                    if (0 < nonInvalidCount)
                    {
                        average = (double)AmplitudeConverter.convert(Zalrotor.RF.RSA.Shared.RSAMath.SafeConvert(sum / (double)nonInvalidCount), UnitsType.A, units);
                    }

                }
            }

            return average;
        }
        
        /// <summary>
        /// Sets the result on the max, max location, min, min location, average results
        /// </summary>
        /// <param name="timeSpan">time span of the result</param>
        /// <param name="fullResult">set full result or not</param>
        private void SetTracePointValues(AcquisitionTimeSpan timeSpan, bool fullResult)
        {
            if (waveform == null)
                return; 

            // The point results are published under the same active rule as their computation.
            // Otherwise stale values would be sent.
            if (!m_tracePointOnlyWhenActive || active)
            {  
                if (m_max != null)
                {
                    m_max.SetValue(m_maxValue, timeSpan, waveform.YUnits, fullResult); 
                }

                if (m_maxLocation != null)
                {
                    m_maxLocation.SetValue(m_maxLocationValue, timeSpan, fullResult); 
                }

                if (m_min != null) 
                {
                    m_min.SetValue(m_minValue, timeSpan, waveform.YUnits, fullResult);
                }

                if (m_minLocation != null)
                {
                    m_minLocation.SetValue(m_minLocationValue, timeSpan, fullResult);
                }

                if (m_avg != null)
                {
                    m_avg.SetValue(m_avgValue, timeSpan, waveform.YUnits, fullResult);
                }
            }
        }

        /// <summary>
        /// Creates the algorithm
        /// </summary>
        /// <param name="processing">Processing type</param>
        /// <param name="parameters">paremters to use</param>
        /// <returns>Trace algorithm</returns>
        private ITraceAlgorithm CreateAlgorithm(TraceProcessing processing, IProcessedTraceParameters parameters)
        {
            ITraceAlgorithm algo = null; 
            switch(processing)
            {
                case TraceProcessing.None: 
                    algo = new NormalTrace(parameters);
                    break; 

                case TraceProcessing.Average: 
                    algo = new AverageTrace(parameters);
                    break; 

                case TraceProcessing.MaxHold: 
                    algo = new MaxHoldTrace(parameters);
                    break; 

                case TraceProcessing.MinHold: 
                    algo = new MinHoldTrace(parameters);
                    break;

                // For an unknown processing type the algorithm is null, and AddTrace then does
                // nothing.
                default:
                    algo = null;
                    break; 
            }
            return algo; 
        }

        /// <summary>
        /// Implements dispose
        /// </summary>
        public virtual void Dispose()
        {
            // Disposing unregisters all parameter change handlers added through the helper.
            helper.Dispose(); 
        }

        #region Normal
        /// <summary>
        /// Base class for the trace processing algorithms
        /// </summary>
        private abstract class ProcessedTraceBase
        {
            const int firstSegmentOffsetReset = int.MinValue; 
            IProcessedTraceParameters parameters;
            int countCurrent;
            int countTarget;
            bool countEnabled;
            int firstSegmentOffset = firstSegmentOffsetReset; 
            
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="parameters">Parameters read on perform</param>
            protected ProcessedTraceBase(IProcessedTraceParameters parameters)
            {
                this.parameters = parameters; 
                if (parameters != null)
                {
                    countEnabled = parameters.EnableCountedTraceProcessing.Value; 
                    countTarget = (int)Math.Round(parameters.NumberOfProcessedTraces.Value);
                }
                // A rounded target of zero or less is forced to 1, so the completion test and the
                // averaging weight never use 0.
                if (countTarget <= 0)
                {
                    countTarget = 1; 
                }
                Reset(); 
            }

            /// <summary>
            /// Resets the processing
            /// </summary>
            public virtual void Reset()
            {
                countCurrent = 0; 
                firstSegmentOffset = firstSegmentOffsetReset; 
            }

            /// <summary>
            /// Gets whether or not we have reached the final result
            /// </summary>
            public virtual bool FullResultsComplete
            {
                get
                {
                    // Without counting, every trace is a full result. With counting, the result is
                    // only complete once countTarget traces have been counted.
                    return !countEnabled || countCurrent >= countTarget;
                }
            }

            /// <summary>
            /// Updates the trace count for a trace added to the waveform
            /// </summary>
            /// <param name="offset">Offset into the trace</param>
            /// <param name="enableCountIncrement">Whether or not to increment the count</param>
            /// <returns>Current count affter</returns>
            protected int AddTraceBase(int offset, bool enableCountIncrement)
            {
                // The first offset seen after a reset marks the start of a sweep. Only traces at
                // that offset count as a new trace, so the later segments of a split sweep do not
                // inflate the count.
                if (firstSegmentOffset == firstSegmentOffsetReset)
                {
                    firstSegmentOffset = offset; 
                }
                int increment = countCurrent; 
                // With counting disabled the target is int.MaxValue. The count still grows, which
                // keeps the averaging weight correct, but a full result is never withheld.
                int target = countEnabled ? countTarget : int.MaxValue;
                // Once the target is reached the count stops growing. Averaging then continues
                // with a fixed weight n equal to the target.
                if (countCurrent < target)
                {
                    if (offset == firstSegmentOffset)
                    {
                        if (enableCountIncrement)
                        {
                            increment = ++countCurrent; 
                        }
                    }
                }
                if (parameters != null)
                {
                    if (countEnabled)
                    {
                        // The published trace number only reflects progress when counting is
                        // enabled. Otherwise it is held at 0.
                        parameters.CurrentProcessedTraceNumber.Value = increment;
                    }
                    else
                    {
                        parameters.CurrentProcessedTraceNumber.Value = 0;
                    }
                }
                return increment;
            }

            /// <summary>
            /// Gets the end condition of a loop
            /// </summary>
            /// <param name="minmax"></param>
            /// <param name="traceCount"></param>
            /// <returns></returns>
            protected int GetEndInteration(bool minmax, int traceCount)
            {
                if (minmax)
                {
                    // In min/max mode an odd trailing sample is dropped, so that every pair read
                    // by trace[i], trace[++i] stays in bounds. For example, a count of 7 gives 6.
                    return traceCount - (traceCount % 2); 
                }
                else
                {
                    return traceCount;
                }
            }
        }

        /// <summary>
        /// Normal trace processing
        /// </summary>
        private class NormalTrace : ProcessedTraceBase, ITraceAlgorithm
        {
            /// <summary>
            /// Initializes a new instance
            /// </summary>
            /// <param name="parameters">Processed trace parameters</param>
            public NormalTrace(IProcessedTraceParameters parameters)
                : base(null)
            {
            }

            /// <summary>
            /// Resets the processing
            /// </summary>
            public override void Reset()
            {
            }

            /// <summary>
            /// Adds a trace (raw) to the waveform
            /// </summary>
            /// <param name="trace">Raw pointers</param>
            /// <param name="waveform">Waveform to put the traces into</param>
            /// <param name="offset">Offset into the trace</param>
            /// <param name="start">Start frequency</param>
            /// <param name="increment">Increment</param>
            public void AddTrace(FloatArray trace, IWaveform waveform, int offset, double start, double increment, bool enableCountIncrement)
            {
                // Any exception while copying the trace is swallowed. The waveform may be left
                // partly written.
                try
                {
                    WaveformPoint wp = new WaveformPoint();
                    bool minmax = waveform.MinMax; 
                    int endIteration = GetEndInteration(minmax,trace.Count); 
                    for (int i = 0, j = 0; i < endIteration; i++)
                    {
                        int frequencyIndex = j + offset;
                        wp.x = start + increment * j;
                        wp.yMaximum = trace[i];

                        // Normal traces will just use the max value for
                        // both min/max
                        wp.yMinimum = minmax ? trace[++i] : wp.yMaximum;

                        waveform.SetPoint(frequencyIndex, wp);
                        j++;
                    }
                }
                catch (System.Exception e)
                {

                    string s = e.Message;
                }
            }

            #region ITraceAlgorithm Members


            public override bool FullResultsComplete
            {
                get { return true; }
            }

            #endregion
        }

        /// <summary>
        /// Average trace processing
        /// </summary>
        private class AverageTrace : ProcessedTraceBase, ITraceAlgorithm
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="parameters">Processed trace parameters</param>
            public AverageTrace(IProcessedTraceParameters parameters)
                : base(parameters)
            {
            }

            /// <summary>
            /// Adds a trace to this object. The traces
            /// should be in Watts
            /// </summary>
            /// <param name="trace">Raw pointers</param>
            /// <param name="waveform">Waveform to add the trace to</param>
            /// <param name="offset">Offset into pointers</param>
            /// <param name="start">Starting X</param>
            /// <param name="increment">X pixel increment</param>
            public void AddTrace(FloatArray trace, IWaveform waveform, int offset, double start, double increment,bool enableCountIncrement)
            {
                // The returned count is the weight n for this trace. It only advances on the first
                // segment's offset, so every segment of one sweep is averaged with the same n.
                int thisTrace = AddTraceBase(offset, enableCountIncrement); 
                WaveformPoint wp = new WaveformPoint();
                bool minmax = waveform.MinMax;
                UnitsType units = ((IWaveformInternal)waveform).YUnitsInternal; 
                int endIteration = GetEndInteration(minmax, trace.Count);
                for (int i = 0, j = 0; i < endIteration; i++)
                {
                    int frequencyIndex = j + offset;
                    wp.x = start + increment * j;

                    // The stored point is read before it is overwritten, because it holds the
                    // average of the previous traces at this index.
                    WaveformPoint currentPt = waveform[frequencyIndex]; 
                    float currentY = trace[i]; 
                    // In min/max mode the trace holds interleaved pairs (max, min). The
                    // pre-increment consumes the min sample, so i steps by two per output point
                    // while j steps by one.
                    float currentYMin = minmax ? trace[++i] : currentY;

                    wp.yMaximum = AddToRunningAverage(currentY, currentPt.yMaximum, thisTrace, units);
                    wp.yMinimum = minmax ? AddToRunningAverage(currentYMin, currentPt.yMinimum, thisTrace, units) : wp.yMaximum; 

                    waveform.SetPoint(frequencyIndex, wp);
                    j++;
                }
            }
            
            /// <summary>
            /// Adds a value to a running average. Invalid inputs leave the average unchanged;
            /// an invalid average is replaced by the input
            /// </summary>
            /// <param name="yInput">Next value to add</param>
            /// <param name="yAverage">Current building average</param>
            /// <param name="n">The number of things to average</param>
            /// <returns>next average value</returns>
            private float AddToRunningAverage(float yInput, float yAverage, int n, UnitsType units)
            {
                // An invalid or NaN input leaves the running average unchanged. An invalid current
                // average is replaced by the input, so the first valid value seeds the average.
                if (yInput == WaveformPoint.InvalidValue || Single.IsNaN(yInput))
                {
                    return yAverage; 
                }
                if (yAverage == WaveformPoint.InvalidValue || Single.IsNaN(yAverage))
                {
                    return yInput; 
                }
                float rtn; 
                if (AmplitudeConverter.SupportsUnits(units) && units != UnitsType.A)
                {
                    double dInput = (double)AmplitudeConverter.convert(Zalrotor.RF.RSA.Shared.RSAMath.SafeConvert(yInput), units, UnitsType.A); 
                    double dAverage = (double)AmplitudeConverter.convert(Zalrotor.RF.RSA.Shared.RSAMath.SafeConvert(yAverage), units, UnitsType.A); 
                    // The running mean is taken in the linear domain, not in the display units.
                    // Each value is converted to Amps and combined as (input + (n-1)*average)/n,
                    // then converted back. For example, with n=3, average 2 and input 5 (both in
                    // Amps), the result is (5 + 2*2)/3 = 3.
                    rtn = (float)AmplitudeConverter.convert(Zalrotor.RF.RSA.Shared.RSAMath.SafeConvert((dInput + ((n-1) * dAverage)) / n), UnitsType.A, units);
                }
                else
                {
                    // Units the converter cannot handle, and values already in Amps, are averaged
                    // directly in their own units.
                    rtn = (yInput + ((n-1) * yAverage)) / n;
                }
                return rtn;
            }
        }

        /// <summary>
        /// Max hold trace processing
        /// </summary>
        private class MaxHoldTrace : ProcessedTraceBase, ITraceAlgorithm
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="parameters">Processed trace parameters</param>
            public MaxHoldTrace(IProcessedTraceParameters parameters)
                : base(parameters)
            {
            }

            /// <summary>
            /// Adds a trace to this object. The traces
            /// should be in Watts
            /// </summary>
            /// <param name="trace">Raw pointers</param>
            /// <param name="waveform">Waveform to add the trace to</param>
            /// <param name="offset">Offset into pointers</param>
            /// <param name="start">Starting X</param>
            /// <param name="increment">X pixel increment</param>
            public void AddTrace(FloatArray trace, IWaveform waveform, int offset, double start, double increment, bool enableCountIncrement)
            {
                AddTraceBase(offset, enableCountIncrement); 
                WaveformPoint wp = new WaveformPoint();
                bool minmax = waveform.MinMax;
                int endIteration = GetEndInteration(minmax, trace.Count);
                for (int i = 0, j = 0; i < endIteration; i++)
                {
                    int frequencyIndex = j + offset;
                    wp.x = start + increment * j;
                    WaveformPoint currentPt = waveform[frequencyIndex]; 
                    wp.yMaximum = GetMax(trace[i], currentPt.yMaximum);
                    wp.yMinimum = minmax ? GetMax(trace[++i], currentPt.yMinimum) : wp.yMaximum; 
                    waveform.SetPoint(frequencyIndex, wp);
                    j++;
                }
            }

            /// <summary>
            /// Gets max. It handles invalid points
            /// </summary>
            /// <param name="newY">New Y</param>
            /// <param name="current">Current Y</param>
            /// <returns></returns>
            private float GetMax(float newY, float current)
            {
                float max = newY; 
                // An invalid or NaN new value keeps the held value, and an invalid held value is
                // replaced by the new one. This stops the sentinel from ever winning the
                // comparison.
                if (newY == WaveformPoint.InvalidValue || Single.IsNaN(newY))
                {
                    max = current; 
                }
                else if (current != WaveformPoint.InvalidValue && !Single.IsNaN(current))
                {
                    max = Math.Max(current, newY); 
                }
                return max; 
            }
        }

        /// <summary>
        /// Min hold trace processing
        /// </summary>
        private class MinHoldTrace : ProcessedTraceBase, ITraceAlgorithm
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="parameters">Processed trace parameters</param>
            public MinHoldTrace(IProcessedTraceParameters parameters)
                : base(parameters)
            {
            }

            /// <summary>
            /// Adds a trace to this object. The traces
            /// should be in Watts
            /// </summary>
            /// <param name="trace">Raw pointers</param>
            /// <param name="waveform">Waveform to add the trace to</param>
            /// <param name="offset">Offset into pointers</param>
            public void AddTrace(FloatArray trace, IWaveform waveform, int offset, double start, double increment, bool enableCountIncrement)
            {
                AddTraceBase(offset, enableCountIncrement); 
                WaveformPoint wp = new WaveformPoint();
                bool minmax = waveform.MinMax;
                int endIteration = GetEndInteration(minmax, trace.Count);
                for (int i = 0, j = 0; i < endIteration; i++)
                {
                    int frequencyIndex = j + offset;
                    wp.x = start + increment * j;
                    WaveformPoint currentPt = waveform[frequencyIndex];
                    wp.yMaximum = GetMin(trace[i], currentPt.yMaximum);
                    wp.yMinimum = minmax ? GetMin(trace[++i], currentPt.yMinimum) : wp.yMaximum; 
                    waveform.SetPoint(frequencyIndex, wp);
                    j++;
                }
            }

            /// <summary>
            /// Gets min. It handles invalid points
            /// </summary>
            /// <param name="newY">New Y</param>
            /// <param name="current">Current Y</param>
            /// <returns></returns>
            private float GetMin(float newY, float current)
            {
                float min = newY;
                // Invalid handling mirrors GetMax, so the InvalidValue sentinel never becomes the
                // held minimum.
                if (newY == WaveformPoint.InvalidValue || Single.IsNaN(newY))
                {
                    min = current;
                }
                else if (current != WaveformPoint.InvalidValue && !Single.IsNaN(current))
                {
                    min = Math.Min(current, newY);
                }
                return min;
            }
        }

        /// <summary>
        /// Interface for trace processing algorithms
        /// </summary>
        private interface ITraceAlgorithm
        {
            /// <summary>
            /// Resets the trace processing
            /// </summary>
            void Reset(); 

            /// <summary>
            /// Adds to the trace at the specific index
            /// </summary>
            /// <param name="trace">Data to add</param>
            /// <param name="offset">Offset into pointers</param>
            void AddTrace(FloatArray trace, IWaveform waveform, int offset, double start, double increment, bool enableCountIncrement);
            
            /// <summary>
            /// Gets whether we're done or not
            /// </summary>
            bool FullResultsComplete { get; }
        }
        #endregion
    }
}
