/*
 * Chooses one acquisition span for an RF input source shared by the measurements of an analysis.
 * At most one accommodator per analysis identifier is kept in a static table, reached through
 * Create, GetAccomodator and the other static helpers. Each measurement contributes a SourceProxy
 * carrying its requested span and center frequency. Adding or removing proxies and changing the
 * active measurement recompute the span from those spans and the source's maximum realtime span.
 * Commit recomputes once more, writes a positive result to the source's Span parameter and raises
 * CommitOccurred with it.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources 
{
    public class SpanAccomodation : IDisposable
    {
        #region Private Members

        /// <summary>
        /// SourceProxy objects of the participating measurements, without duplicates; searched
        /// linearly by measurement.
        /// </summary>
        private ArrayList       m_proxies = new ArrayList();

        private IRSASystem      m_system;

        volatile object         m_active;
        
        /// <summary>
        /// Last computed span: -1 before any successful computation and 0 after
        /// MakeAccomodatedSpanInvalid. Commit applies only values above zero.
        /// </summary>
        private double          m_accomodatedSpan = -1.0; 
        
        private IRFInputSourceSettings m_source;

        public delegate void    VoidDelegate();
        public delegate void    DoubleDelegate(double d);

        private bool            m_maxRealtimeSpanChanged;
        
        /// <summary>
        /// Maximum realtime span last reported by the source; a different value sets
        /// m_maxRealtimeSpanChanged.
        /// </summary>
        private double          m_maxRealtimeSpan        = -1.0;
        
        private DoubleDelegate  m_commitOccurred;

        private bool            m_accomodatedSpanChanged;

        /// <summary>
        /// Stays null if the analysis is not found at construction.
        /// </summary>
        private ILancerAnalysisParameters m_systemParameters;

        private bool            m_disableComputeAccomodatedSpan;
        
        /// <summary>
        /// Accommodators keyed by analysis identifier; every access locks its SyncRoot.
        /// </summary>
        private static ListDictionary s_instances = new ListDictionary();

        #endregion


        #region Public Members
        
        public SpanAccomodation(IRSASystem system, IRFInputSourceSettings sourceSettings, Identifier analysisId)
        {
            m_system  = system;

            m_source = sourceSettings;

            IAnalysis analysis = system.Analyses.GetAnalysisInstance(analysisId);

            if (analysis != null)
            {
                m_systemParameters = analysis.SystemParameters as ILancerAnalysisParameters;
            }
        }
        
        public void Dispose()
        {
        }

        /// <summary>
        /// A proxy already present is ignored without recomputing; a new one triggers a
        /// recomputation inside a transaction.
        /// </summary>
        public void AddProxy(SourceProxy proxy)
        {			
			using (m_system.ISDB.BeginTransaction())
			{				
				if (m_proxies.Contains(proxy) == false)
				{			
					m_proxies.Add(proxy);
                    Reevaluate();
				}
			}
        }
        
        /// <summary>
        /// Clears the active measurement if it matches, even when no proxy is found; that setter
        /// recomputes on its own. Removing the last proxy leaves the previous span in place rather
        /// than recomputing.
        /// </summary>
        public void RemoveProxy(IMeasurementInternal measurement)
        {
			using (m_system.ISDB.BeginTransaction())
			{
				SourceProxy proxy = null;
			
				foreach (SourceProxy p in m_proxies)
				{
					if (p.Measurement == measurement)
					{
						proxy = p;
						break;
					}
				}

				if (ActiveMeasurement == measurement) 
				{
					ActiveMeasurement = null;
				}
			
				if (proxy != null)
				{
					m_proxies.Remove(proxy);

                    if (m_proxies.Count > 0)
                    {
                        Reevaluate();
                    }
				}
			}
        }
       
        public void Commit()
        {
			double span;
			
			// Spans the proxies took in this setup reach the accomodator through their cells'
			// updates only when the setup's transaction ends, after this commit.
			Reevaluate();

			using (m_system.ISDB.BeginTransaction())
			{
				span = m_accomodatedSpan;
			}
			
            // A non-positive span, such as -1 before any computation or 0 after
            // MakeAccomodatedSpanInvalid, leaves the source untouched, the changed flag as it was
            // and subscribers unnotified.
            if (span > 0.0)
            {
				SetVal sv = m_source.Span.SetValue(span);
				// OK and Quantized both count as applied; any other result overwrites a flag left
				// true by an earlier commit.
				m_accomodatedSpanChanged = ((sv == SetVal.OK) || (sv == SetVal.Quantized));                    
                
                if (m_commitOccurred != null)
                {
                    m_commitOccurred(span);
                }
            }
        }        

        public IMeasurementInternal ActiveMeasurement
        {
            get
            {
                return GetActive();
            }

            set
            {
                IMeasurementInternal oldActive = GetActive();				
				SetActive(value);
                                
				// Recomputes when the measurement changes and whenever null is set, even if it was
				// already null; setting the same non-null measurement again does nothing more.
				if (oldActive != value || value == null)
                {
                    Reevaluate();
                }
            }
        }

        public double AccomodatedSpan
        {
            get
            {
                return m_accomodatedSpan;
            }
        }

        /// <summary>
        /// Takes effect only when the active measurement has a proxy. Its span is marked invalid,
        /// so later computations stop early while that non-overview measurement is active. The
        /// stored span drops to 0, so Commit skips it until a computation succeeds.
        /// </summary>
        public void MakeAccomodatedSpanInvalid()
        {
            IMeasurementInternal measurement = this.GetActive();

            SourceProxy proxy = FindProxyForMeasurement(measurement);

            if (proxy != null)
            {
                proxy.SpanValid = false;
                
                m_accomodatedSpan = 0.0;

                Disabled = false;                
            }
        }

        public bool Disabled
        {
            set
            {
                using (m_system.ISDB.BeginTransaction())
                {
                    m_disableComputeAccomodatedSpan = value;
                }
            }
        }
        
        public IRFInputSourceSettings Source
        {
            get
            {
                return m_source;
            }
        }

        /// <summary>
        /// Read-and-clear: returns whether the realtime limit changed since the last read, then
        /// resets, so a second read returns false until another change.
        /// </summary>
        public bool MaxRealtimeSpanChanged
        {
            get
            {
                bool changed = m_maxRealtimeSpanChanged;

                m_maxRealtimeSpanChanged = false;

                return changed;
            }
        }

        /// <summary>
        /// Same read-and-clear pattern for whether the last Commit's SetValue was accepted.
        /// </summary>
        public bool AccomodatedSpanChanged
        {
            get
            {
                bool changed = m_accomodatedSpanChanged;

                m_accomodatedSpanChanged = false;

                return changed;
            }
        }

        public event DoubleDelegate CommitOccurred
        {
            // Add and remove are synchronized on this instance and combine delegates into the
            // field that Commit invokes.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_commitOccurred = (DoubleDelegate)Delegate.Combine(m_commitOccurred, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_commitOccurred = (DoubleDelegate)Delegate.Remove(m_commitOccurred, value);
            }
        }


        #endregion
        
        #region Private Members 
        
        private IMeasurementInternal GetActive()
        {
            return m_active as IMeasurementInternal;
        }
        
        private void SetActive(IMeasurementInternal newActive)
        {
            m_active = newActive;
        }

        private void OnNewActiveMeasurement(IMeasurementInternal active)
        {
            ActiveMeasurement = active;
        }

        /// <summary>
        /// Returns false and leaves the stored span unchanged when the active non-overview
        /// measurement's proxy has an invalid span.
        /// </summary>
        private bool ComputeAccomodatedSpan()
        {
            using (ITransaction transaction = m_system.ISDB.BeginTransaction())
            {
				bool accomodated = false;
				
                double step = -1.0;
                
                IMeasurementInternal active = GetActive();

                double span;

                double centerFreq;
                
                SourceProxy proxy = FindProxyForMeasurement(active);
                
                if (proxy != null && proxy.Measurement.IsOverview == false)
	            {
	                if (proxy.SpanValid == false)
	                {
						return accomodated;
	                }

		            span = proxy.Span.Value;
	                centerFreq = proxy.CenterFrequency.Value;
	            }
	            else
	            {
	                // The overview span hasn't been able to set its span yet.  
	                // Do not base monitor span on overview span.  Monitor span
	                // will end up in realtime.
                    span = double.MaxValue;
	                centerFreq = m_source.CenterFrequency.Value;
	            }

                double sampleRate, possibleSpanMax, maxSpan;

                // The candidate span and center frequency go to the source, which returns a sample
                // rate, a possible span limit and the maximum realtime span; only the last is used
                // here.
                m_source.GetSampleFreqAndSpanLimit(span, centerFreq, out sampleRate, out possibleSpanMax, out maxSpan);

                if (m_maxRealtimeSpan != maxSpan)
                {
                    m_maxRealtimeSpanChanged = true;
                    
                    m_maxRealtimeSpan = maxSpan;

                }

                double maxSpectrumSpan = 0;
                
                // Example: with non-overview, single-acquisition proxies at 40 and 100 and a
                // maximum realtime span of 80, 40 is accepted and 100 skipped, giving 40. A
                // primary, non-overview proxy needing several acquisitions instead sets the span
                // to its own value and stops the scan, overriding any earlier maximum.
                foreach (SourceProxy p in m_proxies)
                {
                    double s = p.Span.Value;

                    IMeasurementInternal m = p.Measurement;
					
					if (m.NumberAcquisitionsNeeded > 1)
					{
						if (m.Primary is false || m.IsOverview)
						{
							continue;
						}
						
						step = s;
						accomodated = true;
						
						break;
					}
					
                    if (p.Measurement.IsOverview is false)
                    {
                        if (s <= m_maxRealtimeSpan)
                        {
                            step = Math.Max(step, s); 

                            // Spectrum-overview measurements still count toward the span but not
                            // toward the bandwidth written below.
                            if (!p.Measurement.IsSpectrumOverview)
                            {
                                maxSpectrumSpan = Math.Max(maxSpectrumSpan, s);
                            }

                            accomodated = true;
                        }
                    }
                }

                //This is used for calculating the sample rate
                m_systemParameters.MaxNonSpectrumMeasurementBandwidth.Value = maxSpectrumSpan;

                // If all measurements are overview, set the accomodated span to max realtime.
                // ComputeAccomodatedSpan is believed to be called only when
                // the frequency band of a measurement hasn't been able to accomodate a change in the 
                // center frequency or the acquisition span setting.  Other configuration provided,
                // all measurement are overview, it makes sense to set the span to max realtime.
                if (accomodated is false)
                {
                    // With no proxies nothing is chosen and the stored span keeps its value.
                    if (m_proxies.Count > 0)
                    {
                        step = m_maxRealtimeSpan;
                        accomodated = true;
                    }
                }

                if (accomodated)
                {
                    m_accomodatedSpan = step;
                }
                
                return accomodated;
            }
        }
        
        /// <summary>
        /// Matches by reference and returns the first proxy found, or null for a null or unknown
        /// measurement.
        /// </summary>
        private SourceProxy FindProxyForMeasurement(IMeasurement measurement)
        {
            SourceProxy p = null;
            
            if (measurement != null)
            {
                foreach (SourceProxy proxy in m_proxies)
                {
                    if (proxy.Measurement == measurement)
                    {
                        p = proxy;
                        break;
                    }
                }
            }

            return p;
        }

        /// <summary>
        /// Discards the success flag, so callers cannot tell whether the span changed.
        /// </summary>
        public void Reevaluate()
        {
            ComputeAccomodatedSpan();
        }

        /// <summary>
        /// Does nothing for settings that are not RF input settings. An existing accommodator for
        /// another source is disposed and replaced; one for the same source is kept with its
        /// proxies.
        /// </summary>
        public static void Create(IRSASystem sys, ISourceSettings settings, Identifier analysisId)
        {
            IRFInputSourceSettings frameSettings = settings as IRFInputSourceSettings;

            if (frameSettings != null)
            {
                SpanAccomodation accomodator = GetAccomodator(analysisId);

                if (accomodator != null)
                {
                    if (accomodator.Source != frameSettings)
                    {
                        accomodator.Dispose();

	                    lock (s_instances.SyncRoot)
	                    {
                            s_instances.Remove(analysisId);
                        }
                    }
                }
                
                lock (s_instances.SyncRoot)
                {
                    if (s_instances.Contains(analysisId) == false)
                    {
                        accomodator = new SpanAccomodation(sys, frameSettings, analysisId);
                    
                        s_instances.Add(analysisId, accomodator);
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns null when no accommodator is registered, in which case the other static helpers
        /// do nothing or return false.
        /// </summary>
        public static SpanAccomodation GetAccomodator(Identifier analysisId)
        {
            SpanAccomodation accomodator;
			
			lock (s_instances.SyncRoot)
			{
				if (s_instances.Contains(analysisId))
				{
					accomodator = s_instances[analysisId] as SpanAccomodation;
				}
				else
				{	
					accomodator = null;
				}
			}

            return accomodator;
        }

        public static void SetActiveMeasurement(Identifier analysisId, IMeasurementInternal active)
        {
            SpanAccomodation accomodator = GetAccomodator(analysisId);

            if (accomodator != null)
            {
                accomodator.ActiveMeasurement = active;
            }
        }
        
        public static void Commit(Identifier analysisId)
        {
            SpanAccomodation accomodator = GetAccomodator(analysisId);

            if (accomodator != null)
            {
                accomodator.Commit();
            }
        }

        public static void Dispose(Identifier analysisId)
        {
            SpanAccomodation accomodator = GetAccomodator(analysisId);

            if (accomodator != null)
            {
                accomodator.Dispose();

                // This locks SyncRoot as the other accesses do.
                lock (s_instances.SyncRoot)
                {
                    s_instances.Remove(analysisId);
                }
            }
        }

        /// <summary>
        /// Reading clears the flag, so only the first call after a change returns true.
        /// </summary>
        public static bool HasMaxRealtimeSpanChanged(Identifier analysisId)
        {
            SpanAccomodation accomodator = GetAccomodator(analysisId);

            return accomodator != null && accomodator.MaxRealtimeSpanChanged;
        }

        #endregion
    }
}
