/*
 * Runs a worker state machine that takes real-valued time records from the parent acquisition
 * source's data object, downconverts each one to I/Q with a digital downconverter, and stores the
 * result as an IQ record that the registered analysis is told about through DataReady. The data
 * object's DataAvailable notice sets m_dataIsAvailable. The GetData state then converts the record
 * under m_dataCacheLock. The analysis's FinishedWithData call lets WaitForAcknowledge return to
 * WaitForAcquisition, and entering that state hands the record back to the data object. Run, Stop,
 * Abort and the digitizer's RunningChanged event only set flags, which the Next...State methods
 * read on their next pass. The same record path also saves records to data files and restores them
 * from files or from a normalized scope vector, with m_saving, m_restoring and m_recalledData
 * keeping live transfers out while that happens.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Threading;
using Beltara.Scope.WaveformIO;
using Zalrotor.Data;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Data Source class, a thread state machine classs 
    /// </summary>
    public partial class DataSource : ThreadStateMachine, IDataSource, IDisposable, IProvideAcquisitionHistory
    {
        const double s_scalingFactor = 0.00000001;  
        
        // events to communicate with owner/analysis
        private EventHandler m_stopped;
        private EventHandler m_activeChanged;

        /// <summary>
        /// Set by OnDataAvailable when the data object reports a finished transfer, and cleared by
        /// AcknowledgeAndClearDataAvailable; while it is set, NextWaitForAcquisitionState moves to
        /// GetData.
        /// </summary>
        private bool m_dataIsAvailable;
        /// <summary>
        /// Cleared by FireDataReady just before DataReady goes out, and set again by
        /// FinishedWithData or by an acknowledgement; NextWaitForAcknowledgeState returns to
        /// WaitForAcquisition once it is set.
        /// </summary>
        private bool m_finishedWithData;
 
        /// <summary>
        /// Set through Run and cleared by OnEnterStoppedState, so after any stop the owner must set
        /// Run to true again to leave Stopped.
        /// </summary>
        private bool m_running;
        /// <summary>
        /// Read by the WaitForAcquisition and WaitForAcknowledge transition checks; both entry to
        /// and exit from Stopped clear it.
        /// </summary>
        private bool m_stop;// indicates stop being requested
        /// <summary>
        /// Checked throughout GetAcqData and RestoreRecord to leave a transfer early, and in the
        /// wait states to release data; Stop sets it only when asked to abort, Abort whenever the
        /// machine is not in Stopped.
        /// </summary>
        private bool m_abort;// indicates abort being requested
        /// <summary>
        /// Set on entering WaitForAcquisition and cleared only when the digitizer's RunningChanged
        /// event reports it stopped; WaitForDigitizerStop stays put until it is false.
        /// </summary>
        private bool m_digitizerRunning = false;

        private Identifier m_id;
        private IAcqSource m_parent;
        private int m_reanalysisCount;
        
        // Records State
        private State m_curState;
        private State m_prevState;
        /// <summary>
        /// Indexed by StateTableEntry with the numeric value of a State, so table positions must
        /// match the enum values.
        /// </summary>
        private StateTbl[] m_stateTbl;

        private IAnalysis m_analysis;
        private DataSourceEvents m_eventObject;
        /// <summary>
        /// Working buffer reused for every record: each pass appends the downconverter output here,
        /// and CopyToTransferBuffer copies it out; m_realArray holds the current chunk of digitizer
        /// samples as floats.
        /// </summary>
        private IQArray m_iqBuffer;
        private IQRecordSetCollection m_recordSets;
        private DataCache m_dataCache;
        private DigitalIQDownconverterDSP m_dif;
        // Answers the settings' queries, so that they leave m_dif as the transfer set it up
        private DigitalIQDownconverterDSP m_queryDif;
        /// <summary>
        /// Null until Register runs; until then every StatusCondition call does nothing, including
        /// the update of the local list.
        /// </summary>
        private IStatusConditions m_statusConditions;
        private IFilteredStatusConditions m_sourceConditions;

        private List<IStatusCondition> m_statusConditionList;
        /// <summary>
        /// Array copy of m_statusConditionList, rebuilt on every add or remove; GetDataHeader
        /// places it into each new record header.
        /// </summary>
        private IStatusCondition[] m_localStatusConditionArray;
        
        private IProvideAcquisitionHistory m_acqHistoryImpl;
        private FormattedDoubleNumber m_formatter;

        private ITimeData m_data;
        /// <summary>
        /// ID from the latest DataAvailable notice, handed back through m_data.FinishedWithData
        /// when the record is acknowledged.
        /// </summary>
        private long m_currentDataId;
        private long m_numSamples;
        /// <summary>
        /// True only after the last SetParameters call on m_dif succeeded and the band passed
        /// validation; GetAcqData and RestoreScope drop the data when it is false.
        /// </summary>
        private bool m_difParametersValid;
        /// <summary>
        /// Marks that the records came from a restore; GetAcqData then ignores live data, and
        /// entering WaitForAcquisition clears the history and this flag.
        /// </summary>
        private bool m_recalledData;
        /// <summary>
        /// Set by PrepForNewData for the length of a restore, so live GetAcqData calls return at
        /// once.
        /// </summary>
        private bool m_restoring;
        /// <summary>
        /// While set, GetSampleFreqAndSpanLimit uses m_restoringDigitizerDataSamplingFrequency in
        /// place of the digitizer's own rate, so settings worked out during a scope restore match
        /// the recalled data.
        /// </summary>
        private bool m_restoringDigitizerData;
        private double m_restoringDigitizerDataSamplingFrequency;
        /// <summary>
        /// Data conditions keyed by error number; SetupRecordHeader attaches all of them to every
        /// record it sets up.
        /// </summary>
        private List<IStatusCondition> m_dataConditions;
        private FloatArray m_realArray;
        /// <summary>
        /// Counts consecutive multi-acquisition transfers whose length differs from m_recordLength;
        /// it is reset when the lengths match or multi-acquisition is off.
        /// </summary>
        private int m_multiAcqRetryCount;
        private int m_previousDestSamples;
        /// <summary>
        /// Set for the length of a Save, so live transfers in GetAcqData return without touching
        /// the records being written.
        /// </summary>
        private bool m_saving;
        /// <summary>
        /// Computed by AdjustAcquisition from the downconverter's sample rate and centre frequency,
        /// and published as DigitizerMinLF.
        /// </summary>
        private double m_maxLF_ToAvoidImage;
        /// <summary>
        /// Signalled by OnSettingsChanged; ForceAndWaitForNewSettings blocks on it for up to two
        /// seconds.
        /// </summary>
        private AutoResetEvent m_settingsChanged;
        /// <summary>
        /// Written as the Version of each saved data sets header.
        /// </summary>
        private static string s_IQDataSaveRestoreVersion = "0";
        /// <summary>
        /// Taken by the GetData state around GetAcqData and by both Restore overloads, so a live
        /// transfer and a restore never add records at the same time.
        /// </summary>
        private object m_dataCacheLock;

        // Settings
        private double m_cf;
        private double m_span;
        private double m_srcPrechargeSamples;
        /// <summary>
        /// Rate from the last configuration with destSamples above zero; GetDataHeader falls back
        /// to span × 1.2 while it is still 0.
        /// </summary>
        private double m_destSamplingFreq;
        /// <summary>
        /// Pre- and post-acquisition times from the settings, cached by CacheSettings and turned
        /// into sample counts in GetDataHeader.
        /// </summary>
        private double m_preChargeTime;
        private double m_postChargeTime;
        private int m_settingsVersion;
        /// <summary>
        /// Record length the digitizer is expected to deliver in multi-acquisition mode; GetAcqData
        /// asks the digitizer for it again when a transfer has a different length.
        /// </summary>
        private int m_recordLength;
        private bool m_multiAcq;

       // holds info that allows RSAThread::InstantiateDataSource to launch instance of this class
        public static DataSourceInfo s_dataInfoType = new DataSourceInfo(
            "RFInputSource.RF", 
            "RF",
            (Icon)null, 
            false, 
            1);
                
        // state transition enum
        public enum State
        {
            /// <summary>
            /// Values must match positions in m_stateTbl, since StateTableEntry casts the state
            /// straight to an index.
            /// </summary>
            None = 0,
            Init = 1,
            Exit = 2,
            Stopped = 3,
            WaitForAcquisition = 4,
            GetData = 5,
            WaitForAcknowledge = 6,
            WaitForDigitizerStop = 7,
        };

        /// <summary>
        /// Adapts a normalized scope vector to the time data interface, so RestoreScope can push it
        /// through GetAcqData like a digitizer record. Only reading is implemented: run, abort,
        /// acknowledgement and setter members do nothing, and Analysis always returns null.
        /// </summary>
        private class TimeData : ITimeData, ITimeDataRecord
        {
            private DataAvailableDelegate m_dataAvailable;
            private INormalizedVector m_vector;
            private string m_dataSource;
            private long m_offset;
            private TimeStamp m_timestamp;

            public TimeData(INormalizedVector vector, TimeStamp timestamp)
            {
                m_vector = vector;
                m_timestamp = timestamp;
            }

            //Methods
            public void InitClass()
            {
            }
            public void Initialize()
            {
            }

            //Properties
            public IAnalysis Analysis
            {
                get
                {
                    return null;
                }
                set
                {
                }
            }

            //Methods
            public void FinishedWithData(long dataID)
            {
            }
            /// <summary>
            /// Ignores length and returns this same object after storing offset, so indexer reads
            /// start at that sample; each call moves the offset for every reference obtained
            /// earlier.
            /// </summary>
            public ITimeDataRecord GetData(long offset, long length)
            {
                m_offset = offset;
                return (ITimeDataRecord)this;
            }
            public void Abort()
            {
            }
            public void Dispose()
            {
            }

            //Properties
            public string DataSource
            {
                get
                {
                    return m_dataSource;
                }
                set
                {
                    m_dataSource = value;
                }
            }
            /// <summary>
            /// GetAcqData compares its transfer size, never below 5,000,000 samples, against this
            /// value, so a vector with a smaller window is refused as insufficient.
            /// </summary>
            public int MaximumDataWindow
            {
                get
                {
                    return m_vector.WindowSize;
                }
            }
            public Int64 Count
            {
                get
                {
                    return m_vector.Count;
                }
            }
            public bool Run
            {
                get
                {
                    return false;
                }
                set
                {
                }
            }
            public TimeStamp Timestamp
            {
                get
                {
                    return m_timestamp;
                }
            }
            public long ExpectedRecordLength
            {
                set
                {
                }
            }

            //Events
            public event DataAvailableDelegate DataAvailable
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add
                {
                    m_dataAvailable = (DataAvailableDelegate)System.Delegate.Combine(m_dataAvailable, value);
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    m_dataAvailable = (DataAvailableDelegate)System.Delegate.Remove(m_dataAvailable, value);
                }
            }
            public IAcqControl Control
            {
                set
                {
                }
            }

            //Indexers
            public double this[long index]
            {
                get
                {
                    // Index 0 reads the sample at the offset set by the last GetData call.
                    return m_vector[index + m_offset];
                }
            }

            //Properties
            public double SamplingInterval
            {
                get
                {
                    return m_vector.Horizontal.Spacing;
                }
            }
            /// <summary>
            /// Time from the first sample to the zero index; for example, ZeroIndex 500 with a
            /// spacing of 1e-8 s gives 5 µs.
            /// </summary>
            public double TriggerPosition
            {
                get
                {
                    return m_vector.Horizontal.ZeroIndex * m_vector.Horizontal.Spacing;
                }
            }
        }

        /// <summary>
        /// Requests a stop. When not yet Stopped, it also sets m_abort and aborts the
        /// downconverter, so GetAcqData quits at its next check and the wait states release any
        /// data they hold.
        /// </summary>
        public void Abort()
        {
            m_stop = true;
            if (m_curState != State.Stopped)
            {
                m_abort = true;
                m_dif.Abort();
            }
            ScheduleRerunStateMachine();
        }

        /// <summary>
        /// Always sets m_stop; abort decides whether the running transfer is cut short and the
        /// downconverter aborted. In Stopped only m_stop changes, and leaving Stopped clears it.
        /// </summary>
        public void Stop(bool abort)
        {
            m_stop = true;
            if (m_curState != State.Stopped)
            {
                m_abort = abort;
                if (abort)
                {
                    m_dif.Abort();
                }
            }
            ScheduleRerunStateMachine();
        }

        /// <summary>
        /// Setting false also requests a plain stop without abort, so a transfer in progress
        /// finishes; setting true moves the machine from Stopped to WaitForAcquisition on its next
        /// pass.
        /// </summary>
        public bool Run
        {
            get
            {
                return m_running;
            }
            set
            {
                // Setting the current value again does nothing, so repeated sets request no extra
                // passes.
                if (value != m_running)
                {
                    m_running = value;
                    if (!m_running)
                    {
                        m_stop = true;
                        m_abort = false;
                    }
                    ScheduleRerunStateMachine();
                }
            }
        }

        // Do various functions related to the digital IF
        public void SetDigitalIFParameters(double cf, double srcSampleRate, double span, int destSamples, out double destSampleRate, out int srcSamples, out double srcPreChargeSamples)
        {
            // Public calls pass internalCall false, so the band may be moved by AdjustAcquisition
            // and DigitizerMinLF is published.
            SetDigitalIFParametersInternal(cf, srcSampleRate, span, destSamples, false, out destSampleRate, out srcSamples, out srcPreChargeSamples);
        }

        /// <summary>
        /// Configures the DIF for a centre frequency, span and IQ sample count, then validates the
        /// band. A band starting below 0 Hz is shifted up; for non-internal calls it may also shift
        /// the centre frequency and span. It then reconfigures and publishes the minimum LF. If
        /// SetParameters throws, the parameters are marked invalid rather than passing the
        /// exception on. The rates and precharge are cached only when
        /// destSamples is above zero.
        /// </summary>
        private void SetDigitalIFParametersInternal(double cf, double srcSampleRate, double span, int destSamples, bool internalCall, out double destSampleRate, out int srcSamples, out double srcPreChargeSamples)
        {
            destSampleRate = 0.0;
            srcSamples = 0;
            srcPreChargeSamples = 0.0;

            m_cf = cf;
            m_span = span;
            // Cleared before the try, so an exception from SetParameters leaves the configuration
            // marked invalid.
            m_difParametersValid = false;

            try
            {
                m_dif.SetParameters(m_cf, srcSampleRate, m_span, destSamples, !internalCall, out destSampleRate, out srcSamples, out srcPreChargeSamples);
                m_difParametersValid = true;
            }
            catch
            {
            }

            bool invalidStartFreq = false;
            bool invalidStopFreq = false;
                                    
            // m_cf is passed by ref, so a band starting below 0 Hz is shifted before the second
            // SetParameters uses it; short-circuiting means AdjustAcquisition runs only for
            // non-internal calls.
            if (m_difParametersValid && ValidateParameters(ref m_cf, srcSampleRate, destSampleRate, m_span, out invalidStartFreq, out invalidStopFreq))
            {
                // Only do this for non-internal calls (GetMaxSamplingInfo); a centre moved by the
                // validation is applied too
                if ((!internalCall && AdjustAcquisition(destSampleRate, ref m_cf, ref m_span, internalCall)) || invalidStartFreq)
                {
                    // Params changed, recompute
                    m_difParametersValid = false;
                    // Second configuration, using the moved centre and, for public calls, the span
                    // AdjustAcquisition widened; if it fails, the parameters are again left
                    // invalid.
                    try
                    {
                        m_dif.SetParameters(m_cf, srcSampleRate, m_span, destSamples, !internalCall, out destSampleRate, out srcSamples, out srcPreChargeSamples);
                        m_difParametersValid = true;
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // Zeroing the local count stops the rate and precharge caching below from running
                // for a band that failed.
                destSamples = 0;
                m_difParametersValid = false;
            }

            // Code 2048 is raised when the stop edge is above Nyquist, or when the band was in
            // range but the DIF still refused it. Code 2051 is raised when only the start edge
            // fell below 0 Hz (the centre was moved up so that the band starts at 0 Hz).
            bool cannotDoValidConfiguration = (invalidStopFreq || (!invalidStartFreq && !invalidStopFreq && !m_difParametersValid));
            bool CF_Adjusted = invalidStartFreq && !invalidStopFreq;
            StatusCondition((int)LancerPIErrors.StopFrequencyLimitExceeded, cannotDoValidConfiguration);
            StatusCondition((int)LancerPIErrors.StartFrequencyLimitExceeded, CF_Adjusted);
            
            // Keeps the last good rate for GetDataHeader; a call with zero destSamples only probes
            // and leaves the cache alone.
            if (destSamples > 0)
            {
                m_destSamplingFreq = destSampleRate;
                m_srcPrechargeSamples = srcPreChargeSamples;
            }
        }

        // this method exists for use prior to GetMaxSamplingInfo, to determine optimal IQ sample rate
        // The GetMaxSamplingInfo function checks if changing attenuation is needed
        public void QueryIQParameters(double cf, double srcSampleRate, double span, out double iqSampleRate)
        {
            int sampleCount;

            // The lock serializes queries from different threads on the shared query
            // downconverter; 0 output samples are requested.
            lock (m_queryDif)
            {
                QueryIQParameters(m_queryDif, cf, srcSampleRate, span, 0, out iqSampleRate, out sampleCount);
            }
  
        }

        /// <summary>
        /// Copies acquisition settings that the transfer path reads later. A digitizerRecordLength
        /// of 0 or less keeps the earlier m_recordLength; when not controlling the length, the data
        /// object's ExpectedRecordLength is set to -1.
        /// </summary>
        public void CacheSettings(int digitizerRecordLength, bool controllingRecordLength)
        {
            m_preChargeTime = m_parent.Settings.PreAcquisitionLength;
            m_postChargeTime = m_parent.Settings.PostAcquisitionLength;

            // set the data.Record length if analysis is requesting the change
            // for first Frame record of multiple acquisitions
            if (digitizerRecordLength > 0)
            {
                m_recordLength = digitizerRecordLength;
                m_data.ExpectedRecordLength = controllingRecordLength ? m_recordLength : -1;
            }

            m_multiAcq = m_parent.Settings.MultipleAcquisitions.Value;

            // Track settings changes
            if (m_parent.SettingsVersion != m_settingsVersion)
            {
                m_settingsVersion = m_parent.SettingsVersion;
            }

            IRFInputSourceSettingsInternal settings = m_parent.Settings;
            int selectedInput = (int)settings.SelectedInput.Value;
            // The input ID is copied only when the selected index lies inside the inputs list;
            // otherwise the data source name keeps its previous value.
            if (selectedInput < settings.Inputs.Count)
            {
                m_data.DataSource = settings.SelectedInputID.Value;
            }
        }

        /// <summary>
        /// Asks the query downconverter how many I/Q samples digitizerSamples input samples yield.
        /// A configuration it rejects returns 0, which GetAcqData treats as nothing to transfer and
        /// RestoreScope as an error.
        /// </summary>
        public int GetIQRecordLength(double cf, double sf, double span, int digitizerSamples)
        {
            try
            {
                int destSamples;
                lock (m_queryDif)
                {
                    m_queryDif.GetIQSamples(cf, sf, span, digitizerSamples, out destSamples);
                }
                return destSamples;
            }
            catch
            {
                // Delay filter can not handle the number of samples and chunk size            
                return 0;
            }
        }
	
        /// <summary>
        /// Works out rate and span limits for a desired span. Recalled data reports the latest
        /// record's own rate and bandwidth. Live data starts from the digitizer rate, or from the
        /// recalled scope rate during a restore, and the board span is that rate / NyquistPlus.
        /// </summary>
        public void GetSampleFreqAndSpanLimit(double desiredSpan, double desiredCenterFreq, out double sampleFreq, out double maxSpan, out double maxBoardSpan)
        {
            sampleFreq = desiredSpan * AcqSource.NyquistPlus;
            maxSpan = desiredSpan;
            maxBoardSpan = desiredSpan;

            if (RecalledData)
            {
                IRFInputDataSettings dataSettingsObject = GetLatestRecordDataSettings();
                if (dataSettingsObject != null)
                {
                    sampleFreq = dataSettingsObject.SamplingFrequency;
                    maxSpan = dataSettingsObject.AcquisitionBandwidth;
                    maxBoardSpan = maxSpan;
                }
            }
            else if (m_parent.AcqControl != null)
            {
                double currentSampleRate;
                if (m_restoringDigitizerData)
                {
                    currentSampleRate = m_restoringDigitizerDataSamplingFrequency;
                }
                else
                {
                    currentSampleRate = m_parent.AcqControl.SamplingFrequency;
                }
                maxBoardSpan = currentSampleRate / AcqSource.NyquistPlus;
                // In both branches maxSpan equals desiredSpan; only maxBoardSpan and the rate
                // passed on differ.
                if (desiredSpan > maxBoardSpan)
                {
                    maxBoardSpan = desiredSpan;
                    maxSpan = desiredSpan;
                    currentSampleRate = desiredSpan * AcqSource.NyquistPlus;
                }
                else
                {
                    maxSpan = Math.Min(desiredSpan, maxBoardSpan);
                }
                // sampleFreq becomes the query downconverter's output rate for maxSpan, or maxSpan
                // × NyquistPlus when that downconverter rejects the settings.
                QueryIQParameters(desiredCenterFreq, currentSampleRate, maxSpan, out sampleFreq);
            }
        }

        /// <summary>
        /// Unlike GetSampleFreqAndSpanLimit, the live branch uses the full board span (digitizer
        /// rate / NyquistPlus) and the centre frequency from the settings.
        /// </summary>
        public void GetMaxSamplingInfo(double span, out double maxSamplingFrequency, out double maxSpan)
        {
            maxSamplingFrequency = span * AcqSource.NyquistPlus;
            maxSpan = span;

            if (RecalledData)
            {
                IRFInputDataSettings dataSettingsObject = GetLatestRecordDataSettings();
                if (dataSettingsObject != null)
                {
                    maxSamplingFrequency = dataSettingsObject.SamplingFrequency;
                    maxSpan = dataSettingsObject.AcquisitionBandwidth;
                }
            }
            else
            {
                double currentSampleRate = m_parent.AcqControl.SamplingFrequency;
                maxSpan = currentSampleRate / AcqSource.NyquistPlus;
                this.QueryIQParameters(m_parent.Settings.CenterFrequency.Value, currentSampleRate, maxSpan, out maxSamplingFrequency);
            }
        }

        /// <summary>
        /// Raised from OnEnterStoppedState after the flags and acquisition state have been reset.
        /// </summary>
        public event EventHandler Stopped
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_stopped = (EventHandler)System.Delegate.Combine(m_stopped, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_stopped = (EventHandler)System.Delegate.Remove(m_stopped, value);
            }
        }		
			
        #region Stopped State Support

        /// <summary>
        /// Each entry into Stopped first returns any held record to the data object, then resets
        /// the run and request flags, so data is released before Stopped listeners are called.
        /// </summary>
        private AnState OnEnterStoppedState(AnState prevState)
        {
            AnState retState;

            // invalidate out-bound resources
            AcknowledgeAndClearDataAvailable();

            // setup conditions
            m_running = false;
            m_stop = false;
            m_abort = false; ;
            m_data.Run = false;
            m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.Stopped;

            if (m_stopped != null)
            {
                m_stopped(this, EventArgs.Empty);
            }

            MeasOnEnterState((AnState)State.Stopped, prevState);

            retState = (AnState)State.Stopped;
            return retState;
        }

        /// <summary>
        /// Acknowledges on every pass, so a record reported while stopped is handed back on the
        /// next pass instead of being held.
        /// </summary>
        private AnState OnWhileStoppedState()
        {
            AnState retState;

            AcknowledgeAndClearDataAvailable();

            retState = NextStoppedState();
            return retState;
        }

        private void OnExitStoppedState(AnState nextState)
        {
            m_stop = false;
            m_abort = false;
            MeasOnExitState((AnState)State.Stopped, nextState);
        }

        /// <summary>
        /// Exit takes priority over Run; with m_running set, the machine goes to
        /// WaitForAcquisition.
        /// </summary>
        private AnState NextStoppedState()
        {
            AnState retState;

            if (this.ExitRcvFlag == true)
            {
                retState = AnState.Exit;
            }
            else if (m_running)
            {
                retState = (AnState)State.WaitForAcquisition;
            }
            else
            {
                retState = (AnState)State.Stopped;
            }

            return retState;
        }

        #endregion

        #region Wait For Acquisition width Support

        /// <summary>
        /// Restored data is discarded from the history here because live acquisition resumes; any
        /// held record is acknowledged, which also marks it finished for the WaitForAcknowledge
        /// check.
        /// </summary>
        private AnState OnEnterWaitForAcquisitionState(AnState prevState)
        {
            AnState retState;

            if (m_recalledData)
            {
                Clear();
                m_recalledData = false;
            }
            // invalidate out-bound resources
            AcknowledgeAndClearDataAvailable();

            // Armed here, so that WaitForDigitizerStop later waits for the digitizer's
            // RunningChanged report.
            m_digitizerRunning = true;
            m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.Acquiring;
            m_data.Run = true;
            MeasOnEnterState((AnState)State.WaitForAcquisition, prevState);

            retState = (AnState)State.WaitForAcquisition;
            return retState;
        }

        /// <summary>
        /// An abort is passed on to the data object on each pass until the transition check sees
        /// m_stop and leaves.
        /// </summary>
        private AnState OnWhileWaitForAcquisitionState()
        {
            if (m_abort)
            {
                m_data.Abort();
            }

            return NextWaitForAcquisitionState();
        }

        private void OnExitWaitForAcquisitionState(AnState nextState)
        {
            MeasOnExitState((AnState)State.WaitForAcquisition, nextState);
        }

        /// <summary>
        /// A stop or exit takes priority over new data, so a record arriving together with a stop
        /// request is not converted; the Stopped state releases it later.
        /// </summary>
        private AnState NextWaitForAcquisitionState()
        {
            AnState nextState = (AnState)State.WaitForAcquisition;

            if (this.ExitRcvFlag == true || m_stop)
            {
                nextState = (AnState)State.WaitForDigitizerStop;
            }
            else if (m_dataIsAvailable)
            {
                nextState = (AnState)State.GetData;
            }

            return nextState;
        }

        #endregion

        #region Get Data Support

        /// <summary>
        /// Publishes AcqState Transferring for the length of the conversion.
        /// </summary>
        private AnState OnEnterGetDataState(AnState prevState)
        {
            AnState retState = (AnState)State.GetData;
            m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.Transferring;
            MeasOnEnterState((AnState)State.GetData, prevState);
            return retState;
        }

        /// <summary>
        /// The single working state: it records the digitizer rate and length, converts the record
        /// under m_dataCacheLock, then moves to WaitForAcknowledge whether or not a record was
        /// produced.
        /// </summary>
        private AnState OnWhileGetDataState()
        {
            // GetData(0, 0) is used here only to read the sampling interval; GetAcqData fetches
            // the samples itself in chunks.
            ITimeDataRecord timedataRecord = m_data.GetData(0, 0);
            double sampleRate = 1 / timedataRecord.SamplingInterval;
            RecordSourceDataProperties(sampleRate, m_data.Count);

            lock (m_dataCacheLock)
            {
                GetAcqData(m_data, false);
            }
            SaveOnTrigger();

            return NextGetDataState();
        }

        private void OnExitGetDataState(AnState nextState)
        {
            MeasOnExitState((AnState)State.GetData, nextState);
        }

        private AnState NextGetDataState()
        {
            return (AnState)State.WaitForAcknowledge;
        }

        #endregion

        #region Wait For Acknowledge Support

        private AnState OnEnterWaitForAcknowledgeState(AnState prevState)
        {
            AnState retState = (AnState)State.WaitForAcknowledge;
            m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.WaitingForAnalysis;
            MeasOnEnterState((AnState)State.WaitForAcknowledge, prevState);
            return retState;
        }

        /// <summary>
        /// On abort, the held record is released at once rather than waiting for the analysis to
        /// acknowledge it.
        /// </summary>
        private AnState OnWhileWaitForAcknowledgeState()
        {
            if (m_abort)
            {
                AcknowledgeAndClearDataAvailable();
            }

            return NextWaitForAcknowledgeState();
        }

        private void OnExitWaitForAcknowledgeState(AnState nextState)
        {
            MeasOnExitState((AnState)State.WaitForAcknowledge, nextState);
        }

        /// <summary>
        /// Stop, exit or Run false all lead to WaitForDigitizerStop; otherwise the state waits for
        /// m_finishedWithData, which FireDataReady cleared before notifying the analysis.
        /// </summary>
        private AnState NextWaitForAcknowledgeState()
        {
            AnState nextState = (AnState)State.WaitForAcknowledge;
            if (this.ExitRcvFlag == true || m_stop || !m_running)
            {
                nextState = (AnState)State.WaitForDigitizerStop;
            }
            else if (m_finishedWithData)
            {
                nextState = (AnState)State.WaitForAcquisition;
            }

            return nextState;
        }

        #endregion

        #region Wait For Digitizer Stop Support

        /// <summary>
        /// Goes straight to Stopped when the digitizer is already idle; otherwise it waits for
        /// OnDigitizerRunningChanged to clear m_digitizerRunning.
        /// </summary>
        private AnState OnEnterWaitForDigitizerStopState(AnState prevState)
        {
            MeasOnEnterState((AnState)State.WaitForDigitizerStop, prevState);
            if (m_parent.AcqControl.Running)
            {
                return (AnState)State.WaitForDigitizerStop;
            }

            return (AnState)State.Stopped;
        }

        private AnState OnWhileWaitForDigitizerStopState()
        {
            return NextWaitForDigitizerStopState();
        }

        private void OnExitWaitForDigitizerStopState(AnState nextState)
        {
            MeasOnExitState((AnState)State.WaitForDigitizerStop, nextState);
        }

        private AnState NextWaitForDigitizerStopState()
        {
            if (this.ExitRcvFlag == true || m_digitizerRunning == false)
            {
                return (AnState)State.Stopped;
            }

            return (AnState)State.WaitForDigitizerStop;
        }
        #endregion

        #region IDataSource Members

        //Methods

        public IDataSourceEvents Register(IAnalysisInternal analysis)
        {
            if (null == analysis)
            {
                throw new ArgumentException("analysis must not be null");
            }

            // Only the first analysis is kept; later calls only run the ID check and return the
            // event object made for the first.
            if (null != m_analysis)
            {
                CheckRegistration(analysis.ID);
            }
            else
            {
                m_analysis = analysis;
                m_eventObject = new DataSourceEvents(this, analysis.ID);
                m_data.Analysis = analysis;
                // Status conditions take effect from here on; StatusCondition calls made before
                // Register do nothing.
                m_statusConditions = m_analysis.SystemParameters.StatusManager.GetInterfaceForSourceConditions(ID);
                m_sourceConditions = m_analysis.SystemParameters.StatusManager.GetFilteredConditionsInterface();
                m_sourceConditions.SetSourceFilter(ID);
                m_sourceConditions.SetGroupFilter(1, 1);

                // Raised after the condition interfaces are set, because StatusCondition ignores
                // calls while m_statusConditions is null.
                if (m_parent.AcqControl.IsSimulation)
                {
                    StatusCondition((int)LancerPIErrors.SimulatedData, true);
                }
            }

            return m_eventObject;
        }

        public void UnRegister(Identifier ID)
        {
        }

        public IRecordSetCollection GetDataSetObject()
        {
            return m_recordSets;
        }

        /// <summary>
        /// Only sets the flag; the record itself goes back to the data object when
        /// WaitForAcquisition is next entered.
        /// </summary>
        public void FinishedWithData(Identifier ID, int recordSetId)
        {
            // we want to acknowledge that we have completed the current data transfer.
            m_finishedWithData = true;
            ScheduleRerunStateMachine();
        }

        public void BeginRecordSet(Identifier ID, string measurementId, int recordSetSize)
        {
            m_recordSets.BeginRecordSet(recordSetSize, measurementId);
        }

        public void EndRecordSet(Identifier ID, int recordSetNumber)
        {
            m_recordSets.EndRecordSet(recordSetNumber);
        }

        /// <summary>
        /// Returns null for any ID other than the registered analysis.
        /// </summary>
        public IDataSourceEvents GetEventsObject(Identifier id)
        {
            IDataSourceEvents theEvent = null;

            if (CheckRegistration(id))
            {
                theEvent = m_eventObject;
            }

            return theEvent;
        }

        /// <summary>
        /// Ignores the ID and always reports success.
        /// </summary>
        public bool Stop(Identifier id, bool abort)
        {
            Stop(abort);
            return true;
        }

        //Properties
        public bool Active
        {
            get
            {
                return true;
            }
        }

        public Identifier ID
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        /// <summary>
        /// The value must be an IAcqSource. The setter wires the history provider's settings
        /// callback and subscribes to the digitizer's RunningChanged event; MeasInit later relies
        /// on this parent being set.
        /// </summary>
        public IAcquisitionSource ParentSource
        {
            get
            {
                return m_parent;
            }
            set
            {
                m_parent = value as IAcqSource;
                m_acqHistoryImpl = m_parent.Settings.AcqHistoryProvider;
                // The provider must be an AcquisitionHistoryCell; MeasInit later hands it the
                // record set collection as well.
                if (m_acqHistoryImpl != null)
                {
                    (m_acqHistoryImpl as AcquisitionHistoryCell).GetSettings = OnGetSettings;
                }
                m_parent.AcqControl.RunningChanged += OnDigitizerRunningChanged;
            }
        }

        public IDataSourceInformation Info
        {
            get
            {
                return s_dataInfoType;
            }
        }

        public int InstanceNumber
        {
            get
            {
                return 0;
            }
        }

        public int ReanalysisCount
        {
            get
            {
                return m_reanalysisCount;
            }
            set
            {
                m_reanalysisCount = value;
            }
        }

        //Events
        public event EventHandler ActiveChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_activeChanged = (EventHandler)System.Delegate.Combine(m_activeChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_activeChanged = (EventHandler)System.Delegate.Remove(m_activeChanged, value);
            }
        }
        #endregion

        #region IAcquisitionSource Members

        public IEnumSetting<MultipleAcquisitionStatus> MultiAcqStatus
        {
            get
            {
                return m_parent.Settings.MultiAcqStatus;
            }
        }

        public IBooleanParameter ActiveClient
        {
            get
            {
                return m_parent.Settings.ActiveClient;
            }
        }

        //Methods
        public void Restore(RSA6100DataFile dataFile, DataFile.SaveFormat format, SourceRecordsetRange[] sources)
        {
            // Files with anything other than one data set are refused before any state changes.
            if (dataFile.NumberDataSets != 1)
            {
                throw new System.ArgumentException("Multiple DataSets not supported");
            }

            try
            {
                lock (m_dataCacheLock)
                {
                    // Clears the history and sets m_restoring so live transfers stay out;
                    // FinishNewData in the finally block undoes the restoring state even when a
                    // step throws.
                    PrepForNewData(true);
                    ClearStatusConditions();
            
                    // Restore data and complete the application of the cache
                    if (!RestoreRecords(dataFile))
                    {
                        throw new System.ApplicationException("Error in restoring data");
                    }

                    // Need to force any dependent settings to be recalculated
                    m_recalledData = true;
                }
            }
            finally
            {
                FinishNewData();
            }
        }
        
        public void Restore(INormalizedVector vector, TimeStamp timestamp, SourceRecordsetRange[] sources)
        {
            try
            {
                lock (m_dataCacheLock)
                {
                    PrepForNewData(true);
                    // RestoreScope throws its own exceptions for an unusable rate or band, and
                    // these pass through after the finally block runs.
                    if (!RestoreScope(vector, timestamp))
                    {
                        throw new System.ApplicationException("Current settings not compatabile with sampling frequency of recalled data");
                    }
                    // Set only after success, so from now on GetAcqData ignores live data and
                    // RecalledData can report the recalled settings.
                    m_recalledData = true;
                }
            }
            finally
            {
                FinishNewData();
            }
        }

        
        /// <summary>
        /// Writes the chosen record sets to a data file in two passes. The first builds the data
        /// sets header from the first record and adds one data set header per record; the second
        /// writes the samples. offsetSamples and lengthSamples come from the first record and are
        /// applied to every record.
        /// </summary>
        public void Save(RSA6100DataFile df, DataFile.SaveFormat saveFormat, SourceRecordsetRange[] sources)
        {
            try
            {
                m_saving = true;
                df.NumberDataSets = 1;

                SourceRecordsetRange range = sources[0];

                //This determines RecordSetIds to be saved. If all saving - StartID will be 0 and EndID will be numRecords - 1
                int startRecordsetRange;
                int endRecordsetRange;
                if (!DetermineRecordSetRange(range, saveFormat, out startRecordsetRange, out endRecordsetRange))
                {
                    throw new System.InvalidOperationException("No data to save");
                }

                // BuildDataSetsHeader relies on the number of digitizer samples being set
                DataSetsHeader bundleHeader = null;
                // Base timestamp of the first record; each data set header stores its record's
                // time relative to it.
                decimal baseRecordTimeStampInSeconds = 0;
                int offsetSamples = 0;    // The offset from the start of the record
                int lengthSamples = 0;    //Length of the data to save in samples
                for (int id = startRecordsetRange; id <= endRecordsetRange; ++id)
                {
                    IQRecord record = GetRecord(id);
                    // Built once from the first record; later records reuse its sampling frequency
                    // for their window times.
                    if (bundleHeader == null)
                    {
                        bundleHeader = df.GetDataSetsHeader(0);
                        baseRecordTimeStampInSeconds = BuildDataSetsHeader(bundleHeader, record, range.TimeOffset, range.TimeLength, out offsetSamples, out lengthSamples);
                    }
                    // The window is passed in seconds by converting the first record's sample
                    // counts at the header's sampling frequency; for example, 50,000 samples at 50
                    // MHz is 1 ms.
                    bundleHeader.AddDataSet(BuildDataSetHeader(record, baseRecordTimeStampInSeconds, offsetSamples / bundleHeader.SamplingFrequency, lengthSamples / bundleHeader.SamplingFrequency));
                }

                // Samples are written in the same record order as the headers added above.
                for (int id = startRecordsetRange; id <= endRecordsetRange; ++id)
                {
                    IQRecord record = GetRecord(id);
                    if (record == null)
                    {
                        throw new System.InvalidOperationException("There is no acquisition data");

                    }
                    // Write the data which already depends on the span being known
                    if (!record.WriteData(df, null, offsetSamples, lengthSamples))
                    {
                        throw new System.InvalidOperationException("There is no acquisition data");
                    }
                }
            }
            finally
            {
                m_saving = false;
            }
        }

        /// <summary>
        /// Exports exactly one real-time record; this format does not use the pre and post sample
        /// counts from GetOffsetLength.
        /// </summary>
        public void Save(VSAFileWriterWrapper dataFile, DataFile.SaveFormat format, SourceRecordsetRange[] sources)
        {
            try
            {
                m_saving = true;
                
                SourceRecordsetRange range = sources[0];

                //This determines RecordSetIds to be saved. If all saving - StartID will be 0 and EndID will be numRecords - 1
                int startRecordsetRange;
                int endRecordsetRange;
                // false limits the range to one record set, chosen by SingleRecordSetId, or the
                // latest one when that ID is negative.
                if (!DetermineRecordSetRange(range, false, out startRecordsetRange, out endRecordsetRange))
                {
                    throw new System.InvalidOperationException("No data to save");
                }

                if (startRecordsetRange != endRecordsetRange)
                {
                    // VSA files do not support multiple records
                    throw new System.ArgumentException("Export in this format does not support more than one record");
                }

                IQRecord record = GetRecord(startRecordsetRange);
                if (record == null)
                {
                    throw new System.InvalidOperationException("There is no acquisition data");
                }

                int offsetSamples;
                int lengthSamples;
                int dummyPreSamples;
                int dummyPostSamples;
                GetOffsetLength(record, range.TimeOffset, range.TimeLength, out offsetSamples, out lengthSamples, out dummyPreSamples, out dummyPostSamples);

                // ReadData relies on the number of digitizer samples being set
                // Write the data which already depends on the span being known
                if (!record.WriteData(dataFile, null, offsetSamples, lengthSamples))
                {
                    throw new System.InvalidOperationException("There is no acquisition data");
                }
            }
            finally
            {
                m_saving = false;
            }
        }
        #endregion

        #region IProvideAcquisitionHistory Members

        /// <summary>
        /// These members forward to the history provider taken from the parent settings in
        /// ParentSource, and they need that provider to be present.
        /// </summary>
        IBooleanParameter IProvideAcquisitionHistory.Enabled
        {
            get
            {
                return m_acqHistoryImpl.Enabled;
            }
        }

        public INumericParameter LatestAcquisitionID
        {
            get
            {
                return m_acqHistoryImpl.LatestAcquisitionID;
            }
        }

        public INumericParameter OldestAcquisitionID
        {
            get
            {
                return m_acqHistoryImpl.OldestAcquisitionID;
            }
        }

        public INumericParameter LatestFrameID
        {
            get
            {
                return m_acqHistoryImpl.LatestFrameID;
            }
        }

        public INumericParameter OldestFrameId
        {
            get
            {
                return m_acqHistoryImpl.OldestFrameId;
            }
        }

        public INumericParameter NumberAcquisitions
        {
            get
            {
                return m_acqHistoryImpl.NumberAcquisitions;
            }
        }

        public INumericParameter NumberFastFramesPerAcquisition
        {
            get
            {
                return m_acqHistoryImpl.NumberFastFramesPerAcquisition;
            }
        }

        public IBooleanParameter FastFrameEnabled
        {
            get
            {
                return m_acqHistoryImpl.FastFrameEnabled;
            }
        }

        public IArrayParameter<Setting> AcqSettingsInfo
        {
            get
            {
                return m_acqHistoryImpl.AcqSettingsInfo;
            }
        }

        public void GetAcquisitionInformation(int recordSetId, out int numberFastFrames, out int firstRecordSetId, out int lastRecordSetId, out int fastFrameRecordId, out int acquisitionId)
        {
            m_acqHistoryImpl.GetAcquisitionInformation(recordSetId, out numberFastFrames, out firstRecordSetId, out lastRecordSetId, out fastFrameRecordId, out acquisitionId);
        }

        public int GetRecordSetId(int acquisitionId, int fastFrameRecordId, WhichRecordSetId which)
        {
            return m_acqHistoryImpl.GetRecordSetId(acquisitionId, fastFrameRecordId, which);
        }

        public TimeStamp GetTimestamp(int acquisitionId, int fastFrameId)
        {
            return m_acqHistoryImpl.GetTimestamp(acquisitionId, fastFrameId);
        }

        /// <summary>
        /// Clears the acquisition history; ClearCache and entry into WaitForAcquisition after a
        /// restore both go through here.
        /// </summary>
        public void Clear()
        {
            m_acqHistoryImpl.Clear();
        }

        public void Refresh()
        {
            m_acqHistoryImpl.Refresh();
        }

        #endregion

        //Properties
        public override string Name
        {
            get
            {
                return "DigSrcWorker" + this.Index.ToString();
            }
        }

        #region ThreadStateMachine abstract members

        /// <summary>
        /// As with MeasInit and StartedState, start-up leads to WaitForDigitizerStop, which passes
        /// to Stopped once the digitizer is idle.
        /// </summary>
        protected override StateMachineBase.AnState NextInitState()
        {
            return (AnState)State.WaitForDigitizerStop;
        }

        public override StateMachineBase.AnState CurState
        {
            get
            {
                return (AnState)m_curState;
            }
            set
            {
                m_curState = (State)value;
            }
        }

        public override StateMachineBase.AnState PrevState
        {
            get
            {
                return (AnState)m_prevState;
            }
            set
            {
                m_prevState = (State)value;
            }
        }

        protected override StateMachineBase.StateTbl StateTableEntry(StateMachineBase.AnState state)
        {
            return m_stateTbl[(int)state];
        }

        public override string CurStateName
        {
            get
            {
                return m_curState.ToString();
            }
        }

        public override string PrevStateName
        {
            get
            {
                return m_prevState.ToString();
            }
        }

        /// <summary>
        /// Init waits until initialization completes, and Stopped and the three wait states idle
        /// until an event sets a flag; GetData, Exit and None run without waiting.
        /// </summary>
        public override bool IsWaitState(StateMachineBase.AnState state)
        {
            {
                State currentState = (State)state;

                switch (currentState)
                {

                    case State.Init:
                        if (InitializationCompleteFlag)
                        {
                            return false;
                        }
                        return true;
                        
                    case State.Stopped:
                    case State.WaitForAcquisition:
                    case State.WaitForAcknowledge:
                    case State.WaitForDigitizerStop:
                        {
                            return true;
                        }

                    default:
                        {
                            return false;
                        }
                }
            }
        }

        /// <summary>
        /// Succeeds only when the base initializes and notification registration works. A
        /// registration failure builds an Error from the exception with the FatalError code, closes
        /// the thread and returns false.
        /// </summary>
        protected override bool InitializeThread()
        {
            bool success = false;
            if (base.InitializeThread())
            {
                try
                {
                    RSASystem.System.ISDB.RegisterForNotifies();
                    success = true;
                }
                catch (Exception e)
                {
                    Error err = new Error(e, (int)LancerPIErrors.FatalError);
                    CloseAnalysisThread();
                }
            }
            return success;
        }

        /// <summary>
        /// Unregisters after the base has closed the thread, matching the registration in
        /// InitializeThread.
        /// </summary>
        protected override void CloseAnalysisThread()
        {
            base.CloseAnalysisThread();
            RSASystem.System.ISDB.UnregisterForNotifies();
        }

        protected override void Disposing()
        {
            base.Disposing();
            if (m_recordSets != null)
            {
                m_recordSets.Dispose();
            }

            if (m_data != null)
            {
                m_data.Dispose();
            }

            // Both downconverters are disposed together under the check on m_dif.
            if (m_dif != null)
            {
                m_dif.Dispose();
                m_queryDif.Dispose();
            }
        }

        /// <summary>
        /// Prepares the worker: takes the parent's data object and subscribes to DataAvailable,
        /// builds the cache and record set collection and gives them to the history provider,
        /// resets the handshake and run flags, and stops the digitizer. ParentSource must have been
        /// set first.
        /// </summary>
        protected override StateMachineBase.AnState MeasInit()
        {
            base.MeasInit();

            m_data = m_parent.DataObject;
            m_data.Initialize();
            m_data.DataAvailable += OnDataAvailable;

            m_dataCache = new DataCache();
            m_recordSets = new IQRecordSetCollection(m_dataCache, 10000000);

            if (m_acqHistoryImpl != null)
            {
                (m_acqHistoryImpl as AcquisitionHistoryCell).RecordSets = m_recordSets;
            }

            AcknowledgeAndClearDataAvailable();
            m_finishedWithData = false;
            m_running = false;

            m_settingsVersion = -1;

            // Stop the board
            m_parent.AcqControl.Run = false;

            return (AnState)State.WaitForDigitizerStop;
        }

        protected override StateMachineBase.AnState StartedState
        {
            get
            {
                return (AnState)State.WaitForDigitizerStop;
            }
        }

        #endregion

        // Do parameter validation tests
        private bool ValidateParameters(ref double cf, double srcSampleRate, double destSampleRate, double span, out bool invalidStartFreq, out bool invalidStopFreq)
        {
            // The band cf ± span/2 must lie within 0 to srcSampleRate/2. For example, with cf =
            // 100 MHz, span = 40 MHz and fs = 250 MHz, the band is 80–120 MHz against a limit of
            // 125 MHz, so it is valid. A band starting below 0 Hz is moved up to start at 0 Hz.
            double bandwidth = span / 2;
            // Example of a shifted start: cf 10 MHz with span 40 MHz starts at -10 MHz, so cf
            // becomes 20 MHz and the band is 0–40 MHz before the stop edge is checked.
            invalidStartFreq = cf - bandwidth < 0;
            if (invalidStartFreq)
            {
                cf = bandwidth;
            }
            invalidStopFreq = cf + bandwidth > srcSampleRate / 2;

            // Only the stop edge decides the result; a start-edge problem is repaired, not
            // refused.
            return !invalidStopFreq;
        }

        /// <summary>
        /// Moves a band whose centre lies below the downconverter's Nyquist so that it is centred
        /// on Nyquist, or, if that would overrun 0.9 fs, pulls it back to a span of 0.8 fs. It also
        /// computes m_maxLF_ToAvoidImage and returns true when cf and span were changed.
        /// </summary>
        private bool AdjustAcquisition(double fs, ref double cf, ref double span, bool internalCall)
        {
            bool adjusted = false;
            double nyquist = fs / 2;

            if (!internalCall)
            {
                // Example with fs 250 MHz (Nyquist 125 MHz): cf 100 MHz gives 25 MHz, cf 140 MHz
                // gives 25 − 15 = 10 MHz, and cf 150 MHz or above gives 0.
                if (cf < nyquist)
                {
                    m_maxLF_ToAvoidImage = 0.1*fs;
                }
                else if (cf < 0.6 * fs)
                {
                    m_maxLF_ToAvoidImage = 0.1 * fs - (cf - nyquist);
                }
                else
                {
                    m_maxLF_ToAvoidImage = 0.0;
                }
            }

            // Example with fs 250 MHz, cf 100 MHz and span 40 MHz: start is 80 MHz, span becomes
            // (125 − 80) × 2 = 90 MHz, and stop is 125 + 45 = 170 MHz, under 225 MHz, so cf
            // becomes 125 MHz and the band stays 80–170 MHz.
            if (cf < nyquist)
            {
                adjusted = true;
                double start = cf - span / 2;
                span = (nyquist - start) * 2;
                double stop = nyquist + span / 2;
                // Example with fs 250 MHz, cf 20 MHz and span 10 MHz: start is 15 MHz, span 220
                // MHz, and stop 235 MHz overruns 225 MHz by 10 MHz, so cf becomes 115 MHz, span
                // 200 MHz, and the published limit 150 − 115 = 35 MHz.
                if (stop > fs * 0.9)
                {
                    double overrun = stop - fs * 0.9;
                    cf = nyquist - overrun;
                    span = fs * 0.8;
                    if (!internalCall)
                    {
                        m_maxLF_ToAvoidImage = 0.6*fs - cf;
                    }
                }
                else
                {
                    cf = nyquist;
                }
            }

            // Internal calls change neither the published limit nor m_maxLF_ToAvoidImage.
            if (!internalCall)
            {
                m_parent.Settings.AcquisitionSettings.DigitizerMinLF.SetValue(m_maxLF_ToAvoidImage, AcquisitionTimeSpan.InvalidTimeSpan);
            }

            return adjusted;
        }

        /// <summary>
        /// Does nothing when no record is held; otherwise it marks the record finished and hands
        /// its ID back to the data object, so each record is returned at most once.
        /// </summary>
        private void AcknowledgeAndClearDataAvailable()
        {
            if (m_dataIsAvailable)
            {
                m_finishedWithData = true;
                m_dataIsAvailable = false;
                m_data.FinishedWithData(m_currentDataId);
            }
        }

        // This gets called at the end of the data transfer
        private void OnDataAvailable(long dataId, long numSamples)
        {
            // m_DataIsAvailable flag is reset only when downstream analysis FinishedWithData Event is fired.
            // when this dependent condition is not satisfied for any reason, 
            // let DSP acknowledge with the layer behind before requesting any new data transfer
            if (m_dataIsAvailable)
            {
                // Only the newest ID is kept: an earlier unacknowledged record is marked finished
                // here, and m_data.FinishedWithData is later called with the newer ID.
                m_finishedWithData = true;
                m_dataIsAvailable = false;
            }

            // There is data coming available
            m_currentDataId = dataId;
            m_numSamples = numSamples;
            m_dataIsAvailable = true;
            ScheduleRerunStateMachine();
        }

        /// <summary>
        /// Converts one digitizer record into an IQ record. It decides how many I/Q samples the
        /// record yields and configures m_dif for that count, then pulls samples in chunks,
        /// converting and copying each pass into the record transfer buffer, and fires DataReady if
        /// the record completes. The finally block applies the status flags gathered along the way,
        /// so any return inside the try updates them; the three early returns before it leave them
        /// unchanged.
        /// </summary>
        private void GetAcqData(ITimeData data, bool calledFromRestore)
        {
            if (m_abort)
            {
                return;
            }
            
            // Live data is ignored during a save, and during any restore other than this call's
            // own.
            if (m_saving || (!calledFromRestore && m_restoring))
            {
                return;
            }

            // if we are recalling data, and this IF is to restore the recalled data, return
            if (m_recalledData && !calledFromRestore)
            {
                return;
            }

            bool incorrectMultiRecordSize = false;
            bool didNotFillRecord = false;
            bool insufficientRecord = false;
            bool lastMultiAcqRecord = false;
            bool comException = false;
            bool insufficientMemory = false;
            string exceptionString = null;

            try
            {
                m_parent.Settings.AcquisitionSettings.TransferProgress.Value = 0;
                // The count is narrowed to int here; every later sample count in this method is an
                // int.
                int digitizerSamples = (int)data.Count;

                // determine if multimode adjust is required
                if (m_multiAcq)
                {
                    // With multi-acquisition, the controlling transfer must match m_recordLength;
                    // the non-controlling one is the last record and is used as delivered.
                    bool controllingRecordLength = m_parent.Settings.AcquisitionSettings.ControlAcquisitionParameters.Value;
                    if (!controllingRecordLength)
                    {
                        // this indicates last multi IF, numSamples reflects
                        // number of remaining samples in the acquisition
                        // to be used as recordLength of the last multiIF call
                        // so that no filter residual remains in the last record
                        lastMultiAcqRecord = true;
                    }
                    else if (digitizerSamples != m_recordLength)
                    {
                        // NOTE: Request analysis to set DigitizerRecordLength to this number and re-analysis/wait for next transfer
                        // The m_recordLength is set at time of Apply
                        m_parent.AcqControl.RecordLength = m_recordLength;

                        // Example: the first three mismatches each request the length again,
                        // acknowledge the record and return; the fourth sets
                        // incorrectMultiRecordSize and continues with zero samples, so the status
                        // condition is raised.
                        m_multiAcqRetryCount++;
                        incorrectMultiRecordSize = m_multiAcqRetryCount > 3;
                        if (incorrectMultiRecordSize)
                        {
                            digitizerSamples = 0;
                        }
                        else
                        {
                            // skip updating X-data and drawing, don't yet have good data
                            FinishedWithData(m_analysis.ID, 0);
                            return;
                        }
                    }
                    else
                    {
                        m_multiAcqRetryCount = 0;
                    }
                }
                else
                {
                    m_multiAcqRetryCount = 0;
                }

                ITimeDataRecord record = data.GetData(0, 0);
                int destSamples = 0;
                double destSampleRate;
                double precharge = 0.0;
                // Despite its name, this is the digitizer record's rate, which is the
                // downconverter's input rate.
                double iqSampleRate = 1/record.SamplingInterval;

                if (digitizerSamples > 0)
                {
                    // Every path below that zeroes destSamples also zeroes digitizerSamples, so
                    // with destSamples 0 no chunk is read and the progress division never runs.
                    destSamples = GetIQRecordLength(m_cf, iqSampleRate, m_span, digitizerSamples);
                }

                // don't want exception status conditions when no data
                // also don't want exception status condition when break out of data transfer early
                // (abort or settings changed)
                didNotFillRecord = destSamples == 0 && !incorrectMultiRecordSize;

                if (didNotFillRecord)
                {
                    digitizerSamples = destSamples = 0;
                }

                int DIFDigitizerSamples = 0;
                if (destSamples > 0)
                {
                    // An internal call sets m_dif up for exactly destSamples I/Q samples without
                    // moving the band; m_cf and m_span stay as the last public call left them
                    // unless the start edge lies below 0 Hz.
                    SetDigitalIFParametersInternal(m_cf, iqSampleRate, m_span, destSamples, true, out destSampleRate, out DIFDigitizerSamples, out precharge);
                    if (!m_difParametersValid)
                    {
                        // not able to apply parameters, probably span too small, don't want to record data
                        digitizerSamples = destSamples = 0;
                    }
                }
                //the following might not be exactly right, but very close, and over-estimate is better than underestimate
                int chunkSize = destSamples > 0 ? (int)((double)digitizerSamples / destSamples) : 1;
                // Example: 1,000,000 digitizer samples giving 100,000 I/Q samples makes chunkSize
                // 10 and requiredMemory 200 plus the precharge, so transferSize stays at the
                // 5,000,000 floor; it rises above the floor only when 20 × chunkSize + precharge
                // is larger.
                int requiredMemory = (int) (20 * chunkSize + precharge);        //20*chunkSize to account for the delays created by the DownConverter
                int transferSize = Math.Max(5000000, requiredMemory);
                // Moves the trigger back by the precharge time: 1000 precharge samples at 100 MHz
                // is 10 µs, so a 1 ms trigger position becomes 0.99 ms.
                double triggerPoint = record.TriggerPosition - precharge / iqSampleRate;

                // Here we check if are required memory is too large
                insufficientRecord = transferSize > data.MaximumDataWindow;
                if (insufficientRecord)
                {
                    digitizerSamples = destSamples = 0;
                }

                // Live single acquisitions drop the history when the parent reports changed
                // settings; multi-acquisition transfers and restores keep it.
                if (!calledFromRestore && !m_multiAcq)
                {
                    if (m_parent.SettingsChanged)
                    {
                        ClearCache();
                    }
                }

                m_previousDestSamples = destSamples;
                // A record is created and opened for transfer even when there are no samples, so a
                // zero-length record can still carry the status conditions.
                IQRecord iqRecord = CreateEmptyIQRecord();
                RecordSet recordSet = null;
                using (IQRecordSetCollection.IRecordTransfer setup = m_recordSets.BeginAddRecord(iqRecord))
                {
                    // Acquire the IF transfer buffer
                    int[] destToTransfer;
                    int transferCount;
                    int chunkSizeOut;
                    int totalIQSamplesNeeded = destSamples;
                    int totalDigitizerSamplesNeeded = digitizerSamples;
                    setup.PrepareForDataTransfer(totalIQSamplesNeeded, out destToTransfer, out transferCount, out chunkSizeOut);
                    int totalSamplesTransferred = 0;
                    long dataOffset = 0;
                    while (true)
                    {
                        if (m_abort)
                        {
                            return;
                        }

                        int samples;
                        int passDigitizerSamples;
                        // When the remaining I/Q count exceeds one buffer, a pass takes
                        // transferCount samples and asks m_dif how many digitizer samples feed
                        // them, which reconfigures m_dif for that pass size. The final pass takes
                        // all remaining digitizer samples.
                        if (totalIQSamplesNeeded > transferCount)
                        {
                            samples = transferCount;
                            double unusedSamplingFrequency;
                            QueryIQParameters(m_dif, m_cf, iqSampleRate, m_span, samples, out unusedSamplingFrequency, out passDigitizerSamples);
                        }
                        else
                        {
                            samples = totalIQSamplesNeeded;
                            passDigitizerSamples = totalDigitizerSamplesNeeded;
                        }

                        int remainingDigitizerSamples = passDigitizerSamples;
                        int filterPreloadSamples = 0;
                        int converted = 0;
                        // Reads the pass's digitizer samples in chunks of at most transferSize,
                        // appending each chunk's output after the previous one in m_iqBuffer
                        // through filterPreloadSamples.
                        while (remainingDigitizerSamples > 0)
                        {
                            if (m_abort)
                            {
                                return;
                            }

                            int chunkSamples;
                            if (remainingDigitizerSamples > transferSize)
                            {
                                chunkSamples = transferSize;
                            }
                            else
                            {
                                chunkSamples = remainingDigitizerSamples;
                            }

                            // A chunk that would read beyond digitizerSamples ends the pass with
                            // what has been converted so far.
                            if (dataOffset + chunkSamples > digitizerSamples)
                            {
                                break; // digitizer end of data
                            }

               
                            // The TimeData adapter serves this call by moving its read offset to
                            // dataOffset.
                            record = data.GetData(dataOffset, chunkSamples);

                            // prepare chunk for data conversion
                            GetTimeDataFromDigitizer(record, chunkSamples, m_realArray);
                            if (m_abort)
                            {
                                return;
                            }
                            // convert chunk
                            int outCount = 0;
                            try
                            {
                                // dataOffset 0 marks the record's first chunk, which flushes m_dif
                                // so filter state from an earlier record is not carried in.
                                outCount = ConvertToIQ(m_realArray, m_iqBuffer, filterPreloadSamples, dataOffset == 0);
                            }
                            catch (Exception e)
                            {
                                // Out-of-memory errors and other errors set different status
                                // flags; in either case Abort sets m_abort, so the next loop check
                                // returns, and the digitizer is stopped.
                                if (e is OutOfMemoryException)
                                {
                                    insufficientMemory = true;
                                    GC.Collect();
                                }
                                else
                                {
                                    comException = true;
                                    exceptionString = e.Message;
                                }
                                // Abort and set analysis errors
                                Abort();
                                m_parent.AcqControl.Run = false;
                            }
                            // analyze counts for pass completion, source metrics
                            dataOffset += chunkSamples;
                            filterPreloadSamples += outCount;
                            converted += outCount; // total for pass
                            remainingDigitizerSamples -= chunkSamples;
                            // No output while input remains ends the transfer without completing
                            // the record, so no DataReady is fired for it.
                            if (outCount <= 0 && remainingDigitizerSamples > 0)
                            {
                                // dif memory has been used during conversion, forget this pass, don't have
                                // enough samples to get all I/Q Samples needed by chunkSizeIn
                                return;
                            }

                            // Percentage of the whole record; for example, 30,000 already
                            // transferred plus 10,000 in this pass, out of 100,000, gives 40.
                            m_parent.Settings.AcquisitionSettings.TransferProgress.Value =
                                100.0 * (totalSamplesTransferred + converted) / destSamples;
                        }

                        // marshal I/Q buffer into the output transfer buffer
                        if (!CopyToTransferBuffer(m_iqBuffer, destToTransfer, converted, 1e8))
                        {
                            return;
                        }

                        // transfer it
                        setup.TransferData(totalSamplesTransferred, converted);
                        // The counters advance by what was converted, not by what was requested,
                        // so the loop can end with fewer samples than destSamples.
                        totalSamplesTransferred += converted;
                        totalIQSamplesNeeded -= converted;
                        totalDigitizerSamplesNeeded -= passDigitizerSamples;

                        // loop until framework has their source buffer filled, or acquisition length is completed
                        if (converted == 0 || totalIQSamplesNeeded == 0 || totalIQSamplesNeeded < 0)
                        {
                            break;
                        }
                    }

                    // Applied before the header is built, so these two conditions are in the
                    // record's condition snapshot; the conditions in the finally block are applied
                    // after it.
                    StatusCondition((int)LancerPIErrors.OutOfMemoryDownconverter, insufficientMemory);
                    StatusCondition((int)LancerPIErrors.DownconversionFailure, comException, exceptionString, false);

                    // A record counts as valid if anything was transferred or nothing was wanted;
                    // a transfer cut off before anything moved is left incomplete and never fired.
                    if (totalSamplesTransferred > 0 || destSamples == 0)
                    {
                        // Valid record
                        recordSet = setup.RecordSet;
                        IQDataHeader header = GetDataHeader(totalSamplesTransferred, triggerPoint);
                        
                        SetupRecordHeader(iqRecord, header, data.Timestamp);
                        iqRecord.Completed = true;
                    }
                }

                // Fired after the transfer object is disposed; when an analysis is registered,
                // this also clears m_finishedWithData, so WaitForAcknowledge waits for the
                // analysis.
                if (iqRecord.Completed)
                {
                    FireDataReady(recordSet, m_settingsVersion, iqRecord, SrcDataReadyEventArgs.DataReadyReason.NewRecord | SrcDataReadyEventArgs.DataReadyReason.RecordSetComplete);
                }
            }
            finally
            {
                // These conditions pass retainForMultiacq false, except DecimationRateTooHigh,
                // which takes the default of true.
                StatusCondition((int)LancerPIErrors.InsufficientDigitizerSamples, incorrectMultiRecordSize, false);
                StatusCondition((int)LancerPIErrors.MultiAcqNotSupported, lastMultiAcqRecord, false);
                // Code 2049 is set twice here with the same number. The second call decides the
                // final state, so it shows incorrectMultiRecordSize or didNotFillRecord.
                StatusCondition((int)LancerPIErrors.InsufficientDigitizerSamples, incorrectMultiRecordSize || didNotFillRecord, false);
                StatusCondition((int)LancerPIErrors.DecimationRateTooHigh, insufficientRecord);
            }
        }

        private IQDataHeader GetDataHeader(int samples, double triggerPosition)
        {
            // Without a cached rate, as before any successful configuration, the header assumes
            // span × 1.2; a 40 MHz span gives 48 MHz.
            double adjustedSampleRate = m_destSamplingFreq == 0 ? m_span * 1.2 : m_destSamplingFreq;
            IQDataHeader iqDataHdr = new IQDataHeader();

            iqDataHdr.AcquisitionBandwidth = m_span;
            iqDataHdr.Attenuation = 0.0;
            iqDataHdr.CenterFrequency = m_cf;
            iqDataHdr.DitherOn = false;
            iqDataHdr.MaxBoardSamplingFrequency = adjustedSampleRate;
            iqDataHdr.MaxBoardSpan = m_parent.AcqControl.Bandwidth;
            iqDataHdr.NumSamples = samples;
            // Times become sample counts at the header rate; 10 µs at 50 MHz rounds to 500
            // samples.
            iqDataHdr.PostAcqSamples = RSAMath.RoundInt(m_postChargeTime * adjustedSampleRate);
            iqDataHdr.PreAcqSamples = RSAMath.RoundInt(m_preChargeTime * adjustedSampleRate);
            iqDataHdr.Preamp = false;
            iqDataHdr.ReferenceLevel = m_parent.Settings.ReferenceLevel.Value;
            iqDataHdr.SamplingFrequency = adjustedSampleRate;
            iqDataHdr.ScalingFactor = s_scalingFactor;
            iqDataHdr.Span = m_span;
            iqDataHdr.FastFrameID = -1;
            iqDataHdr.FastFrameRecordID = -1;
            iqDataHdr.NumRecordsInFastFrame = 0;
            // Only records made without multiple acquisitions are RealTime, and GetRecord refuses
            // to save the others.
            iqDataHdr.RealTime = !m_parent.Settings.MultipleAcquisitions.Value;
            iqDataHdr.StatusConditions = m_localStatusConditionArray;
            iqDataHdr.TriggerPosition = RSAMath.SafeConvert(triggerPosition);

            return iqDataHdr;
        }

        private IQRecord CreateEmptyIQRecord()
        {
            // Recordset data
            return new IQRecord(m_dataCache);
        }

        /// <summary>
        /// Copies header values onto the record and its RF data settings, turning lengths back into
        /// seconds; for example, 100,000 samples at 50 MHz is 2 ms. The data settings object must
        /// be an RFDataSettings.
        /// </summary>
        private void SetupRecordHeader(IQRecord record, IQDataHeader header, TimeStamp ts)
        {
            record.ID = 0;  // per recordset
            record.AddStatusConditions(header.StatusConditions);
            record.Length = header.NumSamples / header.SamplingFrequency;
            record.PreAcquisitionLength = header.PreAcqSamples / header.SamplingFrequency;
            record.PostAcquisitionLength = header.PostAcqSamples / header.SamplingFrequency;
            record.TriggerPosition = header.TriggerPosition;
            record.Timestamp = ts;
            record.FastFrameID = header.FastFrameID;
            record.NumberRecordsInFastFrame = header.NumRecordsInFastFrame;
            record.FastFrameRecordID = header.FastFrameRecordID;

            record.ScalingFactor = header.ScalingFactor;
            record.RealTime = header.RealTime;

            // Data conditions are added on top of the header's conditions for every record built
            // here, whether live or restored.
            if (m_dataConditions.Count > 0)
            {
                record.AddStatusConditions(m_dataConditions);
            }

            // setup data object
            RFDataSettings dataObj = record.GetDataSettingsObject() as RFDataSettings;
            dataObj.AcquisitionSamples = (uint)header.NumSamples;
            dataObj.PreAcquisitionSamples = (uint)header.PreAcqSamples;
            dataObj.PostAcquisitionSamples = (uint)header.PostAcqSamples;
            dataObj.Attenuation = header.Attenuation;
            dataObj.CenterFrequency = header.CenterFrequency;
            dataObj.DitherOn = header.DitherOn;
            dataObj.Preamp = header.Preamp;
            dataObj.ReferenceLevel = header.ReferenceLevel;
            dataObj.Span = header.Span;
            dataObj.SamplingFrequency = header.SamplingFrequency;
            dataObj.AcquisitionBandwidth = header.AcquisitionBandwidth;
            dataObj.MaxBoardSamplingFrequency = header.MaxBoardSamplingFrequency;
            dataObj.MaxBoardSpan = header.MaxBoardSpan;
            dataObj.MultipleAcquisitions = false;
        }

        /// <summary>
        /// Returns null for null or empty input; otherwise it returns a new array of fresh
        /// StatusCondition copies, each built from its source cast to StatusCondition.
        /// </summary>
        private IStatusCondition[] Copy(IStatusCondition[] src)
        {
            IStatusCondition[] dest = null;

            if (src != null && src.Length > 0)
            {
                dest = new IStatusCondition[src.Length];
                int i = 0;
                foreach (IStatusCondition sc in src)
                {
                    dest[i++] = new Zalrotor.RF.RSA.Shared.StatusCondition(sc as StatusCondition);
                }
            }

            return dest;
        }

        /// <summary>
        /// Does nothing before an analysis has registered. A null record produces a record ID of -1
        /// with zero lengths and a zero timestamp, but recordSet must not be null.
        /// </summary>
        private void FireDataReady(RecordSet recordSet, int curSV, IRecord record, SrcDataReadyEventArgs.DataReadyReason reason)
        {
            if (m_eventObject != null)
            {
                SrcDataReadyEventArgs args;
                if (record != null)
                {
                    args = new SrcDataReadyEventArgs(this, curSV, recordSet.ID, record.ID, reason,
                                                     record.Length, record.PreAcquisitionLength,
                                                     record.PostAcquisitionLength, record.TriggerPosition,
                                                     record.Timestamp);
                }
                else
                {
                    args = new SrcDataReadyEventArgs(this, curSV, recordSet.ID, -1, reason, 0, 0, 0, 0, new TimeStamp(0));
                }
                // Cleared before firing, so an acknowledgement raised from inside the handler is
                // not overwritten.
                m_finishedWithData = false;
                m_eventObject.FireDataReady(args);
                // RecordSetReadyFired is set only after the event returns.
                if ((reason & SrcDataReadyEventArgs.DataReadyReason.RecordSetComplete) != 0)
                {
                    recordSet.RecordSetReadyFired = true;
                }
            }
        }

        // Check caller has registration rights
        private bool CheckRegistration(Identifier id)
        {
            if ((m_analysis != null) && (m_analysis.ID == id))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies numSamples values through the record's indexer into dest as floats; any exception
        /// stops the copy, leaves dest partly filled and returns false.
        /// </summary>
        private bool GetTimeDataFromDigitizer(ITimeDataRecord src, long numSamples, FloatArray dest)
        {
            bool success = false;
            try
            {
                dest.Count = (int)numSamples;
                for (int i = 0; i < numSamples; ++i)
                {
                    dest[i] = (float)src[i];
                }
                success = true;
            }
            catch (Exception)
            {
            }
            return success;
        }

        /// <summary>
        /// Returns the number of I/Q samples written from destOffset onward; any error code from
        /// Apply gives 0, which GetAcqData reads as no output.
        /// </summary>
        private int ConvertToIQ(FloatArray src, IQArray dest, int destOffset, bool firstTime)
        {
            if (firstTime)
            {
                m_dif.Flush();
            }
            
            int outputCount;
            DSPLErrorCode result = m_dif.Apply(src, dest, destOffset, out outputCount);
            if (result != DSPLErrorCode.DSPLSuccess)
            {
                outputCount = 0;
            }

            return outputCount;    // Count of samples in the destination buffer
        }

        private bool CopyToTransferBuffer(IQArray src, int[] dest, int srcCount, double scaling)
        {
            int destLength = (dest == null) ? 0 : dest.Length;

            if (destLength < srcCount * 2)
            {
                return false;
            }

            IQ sample = new IQ();
            float scale = (float)scaling;
            for (int index = 0; index < srcCount; ++index)
            {
                sample = src[index];
                dest[index * 2] = (int)(sample.I * scale);
                dest[index * 2 + 1] = (int)(sample.Q * scale);
            }

            return true;
        }

        /// <summary>
        /// Only the digitizer stopping matters: it requests a stop and clears m_digitizerRunning so
        /// WaitForDigitizerStop can end, while a start is ignored.
        /// </summary>
        private void OnDigitizerRunningChanged(object sender, EventArgs e)
        {
            bool running = m_parent.AcqControl.Running;
            if (running == false)
            {
                m_stop = true;
                m_digitizerRunning = false;
                ScheduleRerunStateMachine();
            }
        }

        /// <summary>
        /// Adds or removes the condition with the status manager and keeps the local list in step;
        /// both are skipped until Register has run.
        /// </summary>
        private void StatusCondition(int errorNum, bool add, string additionalMsg, bool retainForMultiacq)
        {
            if (m_statusConditions != null)
            {
                if (add)
                {
                    StatusConditionInformation info = new StatusConditionInformation(errorNum);
                    info.RetainForMultiAcq = retainForMultiacq;
                    m_statusConditions.AddStatusCondition(info, additionalMsg);
                    AddToLocalList(info);
                }
                else
                {
                    m_statusConditions.RemoveStatusCondition(errorNum);
                    RemoveFromLocalList(errorNum);
                }
            }
        }

        /// <summary>
        /// Removes each condition held locally, iterating over a copy because each removal rebuilds
        /// the local list and array.
        /// </summary>
        private void ClearStatusConditions()
        {
            if (m_localStatusConditionArray != null && m_localStatusConditionArray.Length > 0)
            {
                IStatusCondition[] conditionArray = new IStatusCondition[m_localStatusConditionArray.Length];
                m_localStatusConditionArray.CopyTo(conditionArray, 0);

                foreach (IStatusCondition condition in conditionArray)
                {
                    StatusCondition(condition.ErrorInformation.ErrorNumber, false);
                }
            }            
        }

        private void StatusCondition(int errorNum, bool add, bool retainForMultiacq)
        {
            StatusCondition(errorNum, add, null, retainForMultiacq);
        }

        /// <summary>
        /// The two-argument form keeps the condition for multi-acquisition; the three-argument form
        /// lets the caller choose.
        /// </summary>
        private void StatusCondition(int errorNum, bool add)
        {
            StatusCondition(errorNum, add, null, true);
        }

        /// <summary>
        /// Keeps at most one local entry per error number; a second add with the same number keeps
        /// the first entry.
        /// </summary>
        private void AddToLocalList(StatusConditionInformation info)
        {
            IStatusCondition condition = FindInLocalList(info.PIErrorNumber);
            if (condition == null)
            {
                StatusCondition sc = new StatusCondition();
                sc.SetSourceCondition(info, ID, null);
                m_statusConditionList.Add(sc);
                m_localStatusConditionArray = m_statusConditionList.ToArray();
            } 
        }

        private void RemoveFromLocalList(int errorNum)
        {
            IStatusCondition condition = FindInLocalList(errorNum);
            if (condition != null)
            {
                m_statusConditionList.Remove(condition);
                m_localStatusConditionArray = m_statusConditionList.ToArray();
            }
        }

        /// <summary>
        /// Linear search that returns the first entry with that error number, or null.
        /// </summary>
        private IStatusCondition FindInLocalList(int errorNum)
        {
            IStatusCondition foundSC = null;
            foreach (IStatusCondition sc in m_statusConditionList)
            {
                if (sc.ErrorInformation.ErrorNumber == errorNum)
                {
                    {
                        foundSC = sc;
                        break;
                    }
                }
            }

            return foundSC;
        }

        /// <summary>
        /// Adds a data condition once per error number and removes it by number; additionalMsg is
        /// used only when creating the entry and plays no part in the match.
        /// </summary>
        private void DataStatusCondition(int errorNum, bool add, string additionalMsg)
        {
            IStatusCondition condition = FindStatusCondition(errorNum, additionalMsg);
            if (add && condition == null)
            {
                StatusCondition sc = new StatusCondition();
                StatusConditionInformation info = new StatusConditionInformation(errorNum);
                sc.SetDataCondition(info, string.Empty, additionalMsg);
                m_dataConditions.Add(sc);
            }
            else if (!add && condition != null)
            {
                m_dataConditions.Remove(condition);
            }
        }

        private IStatusCondition FindStatusCondition(int errorNum, string additionalMsg)
        {
            IStatusCondition foundSC = null;
            foreach (IStatusCondition sc in m_dataConditions)
            {
                if (sc.ErrorInformation.ErrorNumber == errorNum)
                {
                {
                    foundSC = sc;
                    break;
                }
                }
            }

            return foundSC;
        }

        /// <summary>
        /// Resets abort so the restore loops can run, and clears the history before new records
        /// arrive.
        /// </summary>
        private void PrepForNewData(bool restoring)
        {
            m_abort = false;
            ClearCache();
            if (restoring)
            {
                m_restoring = true;
                m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.Transferring;
            }
        }

        /// <summary>
        /// Returns the acquisition state to Stopped only when PrepForNewData marked a restore.
        /// </summary>
        private void FinishNewData()
        {
            if (m_restoring)
            {
                m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.Stopped;
                m_restoring = false;
            }
        }

        /// <summary>
        /// Probes the DIF and returns the input sample count needed for outputSamples. On failure
        /// it falls back to span × NyquistPlus and 0 input samples. This call also reconfigures
        /// the DIF given.
        /// </summary>
        private void QueryIQParameters(DigitalIQDownconverterDSP dif, double cf, double srcSampleRate, double span, int outputSamples, out double iqSampleRate, out int inputSamples)
        {
            iqSampleRate = span * AcqSource.NyquistPlus;
            inputSamples = 0;

            try
            {
                double prechargeSamples;
                dif.SetParameters(cf, srcSampleRate, span, outputSamples, true, out iqSampleRate, out inputSamples, out prechargeSamples);
            }
            catch
            {
            }
        }

        private double QueryDIFMinimumSpan(double srcSampleRate)
        {

            return m_dif.GetMinRequiredSpan(srcSampleRate);
        }


        private void ClearCache()
        {
            Clear();
        }

        /// <summary>
        /// Reads the data settings of record 0 in the latest record set; returns null when there is
        /// no set, no record, or settings of another kind.
        /// </summary>
        private IRFInputDataSettings GetLatestRecordDataSettings()
        {
            IRFInputDataSettings dataSettings = null;
            IRecordSet recordSet = m_recordSets.GetLatestRecordSet();
            if (recordSet != null)
            {
                IRecord record = recordSet.GetRecord(0);
                if (record != null)
                {
                    dataSettings = record.GetDataSettingsObject() as IRFInputDataSettings;
                }
            }
            return dataSettings;
        }

        private void RecordSourceDataProperties(double sf, long recordLength)
        {
            // A non-positive rate invalidates both published values instead of recording them.
            if (sf > 0)
            {
                m_parent.Settings.AcquisitionSettings.DigitizerDataSampleRate.SetValue(sf, AcquisitionTimeSpan.InvalidTimeSpan);
                m_parent.Settings.AcquisitionSettings.DigitizerDataRecordLength.SetValue(recordLength, AcquisitionTimeSpan.InvalidTimeSpan);
            }
            else
            {
                m_parent.Settings.AcquisitionSettings.DigitizerDataSampleRate.Invalidate();
                m_parent.Settings.AcquisitionSettings.DigitizerDataRecordLength.Invalidate();
            }
        }

        /// <summary>
        /// True only when records were restored and reanalysis is not disabled; with reanalysis
        /// off, live limits are reported even for recalled data.
        /// </summary>
        private bool RecalledData
        {
            get
            {
                bool recalledData = false;
                if (m_recalledData && m_parent.Settings.Reanalysis.Value != ReanalysisState.Disabled)
                {
                    recalledData = true;
                }

                return recalledData;
            }
        }
  
        /// <summary>
        /// Supplies the history view with five formatted settings of the newest record, or an empty
        /// list when there is none. Acq Length is samples / rate; for example, 100,000 at 50 MHz is
        /// 2 ms.
        /// </summary>
        private List<Setting> OnGetSettings()
        {
            List<Setting> settingList = new List<Setting>();

            if (m_recordSets != null)
            {
                IRecordSet recordSet = m_recordSets.GetLatestRecordSet();
                if (recordSet != null)
                {
                    IRecord record = recordSet.GetLatestRecord();
                    if (record != null)
                    {
                        IRFInputDataSettings dataSettings = record.GetDataSettingsObject() as IRFInputDataSettings;
                        if (dataSettings != null)
                        {
                            settingList.Add(new Setting("Center Frequency", m_formatter.ToString(dataSettings.CenterFrequency, UnitsType.Hz)));
                            settingList.Add(new Setting("Acq Bandwidth", m_formatter.ToString(dataSettings.AcquisitionBandwidth, UnitsType.Hz)));
                            settingList.Add(new Setting("Sampling Rate", m_formatter.ToString(dataSettings.SamplingFrequency, UnitsType.Hz)));
                            settingList.Add(new Setting("Ref Level", m_formatter.ToString(dataSettings.ReferenceLevel, UnitsType.dBm)));
                            settingList.Add(new Setting("Acq Length", m_formatter.ToString(dataSettings.AcquisitionSamples / dataSettings.SamplingFrequency, UnitsType.s)));
                        }
                    }
                }
            }
            return settingList;
        }

        /// <summary>
        /// Only the Internal save format may cover several record sets.
        /// </summary>
        private bool DetermineRecordSetRange(SourceRecordsetRange src, DataFile.SaveFormat saveFormat, out int startRecordsetId, out int endRecordsetId)
        {
            return DetermineRecordSetRange(src, (saveFormat == DataFile.SaveFormat.Internal), out startRecordsetId, out endRecordsetId);
        }

        private bool DetermineRecordSetRange(SourceRecordsetRange src, bool supportMultipleRecordsets, out int startRecordsetId, out int endRecordsetId)
        {
            startRecordsetId = src.StartRecordsetId;
            endRecordsetId = src.EndRecordsetId;
            bool validRecord = false;

            // A start after the end, or no record sets at all, fails before any ID is chosen.
            if (src.StartRecordsetId > src.EndRecordsetId)
            {
                return false;   // Invalid Range
            }

            if (m_recordSets == null || m_recordSets.GetLatestRecordSet() == null || m_recordSets.NumRecordSets < 1)
            {
                return false;   // No data
            }

            if (!supportMultipleRecordsets)
            {
                startRecordsetId = src.SingleRecordSetId;
                endRecordsetId = src.SingleRecordSetId;
            }

            // Negative IDs select the latest record set, so -1 saves just the newest; otherwise
            // both end IDs must name existing sets.
            if (startRecordsetId < 0 || endRecordsetId < 0)
            {
                IRecordSet latestRecordSet = m_recordSets.GetLatestRecordSet();
                if (latestRecordSet != null)
                {
                    startRecordsetId = endRecordsetId = latestRecordSet.ID;
                    validRecord = true;
                }
            }
            else if (m_recordSets.GetRecordSet(startRecordsetId) != null && (m_recordSets.GetRecordSet(endRecordsetId) != null))
            {
                validRecord = true;
            }
            return validRecord;
        }

        /// <summary>
        /// Returns the single real-time IQ record of a set. It throws for a negative ID, a missing
        /// or empty set, a set with several records, or a non-real-time record.
        /// </summary>
        private IQRecord GetRecord(int recordSetID)
        {
            if (recordSetID < 0)
            {
                throw new System.ArgumentException("There is no acquisition data");
            }

            IRecordSet recordSet = m_recordSets.GetRecordSet(recordSetID);
            if (recordSet == null || recordSet.NumRecords == 0)
            {
                throw new System.InvalidOperationException("There is no acquisition data");
            }

            if (recordSet.NumRecords > 1)
            {
                throw new System.InvalidOperationException("Unable to save data in swept mode");
            }

            IQRecord record = recordSet.GetLatestRecord() as IQRecord;
            if (record == null)
            {
                throw new System.InvalidOperationException("There is no acquisition data");
            }

            if (!record.RealTime)
            {
                throw new System.ArgumentException("Unable to save data in swept mode");
            }

            return record;
        }

        /// <summary>
        /// Fills the file header from the record's data settings and returns the record's timestamp
        /// in seconds as the base for data set offsets. The product-specific element names written
        /// here are the ones RestoreRecords and the restore SetupRecordHeader read back, with pre
        /// and post lengths stored in seconds.
        /// </summary>
        private decimal BuildDataSetsHeader(DataSetsHeader dataSetsHeader, IQRecord record, double offset, double length, out int offsetSamples, out int lengthSamples)
        {
            offsetSamples = -1;
            lengthSamples = -1;
            decimal baseRecordTimeStampInSeconds;

            RFDataSettings dataObj = record.GetDataSettingsObject() as RFDataSettings;
            if (dataObj == null)
            {
                throw new System.ApplicationException("Unable to save data");
            }

            // calculateOffset
            int preSamples;
            int postSamples;
            GetOffsetLength(record, offset, length, out offsetSamples, out lengthSamples, out preSamples, out postSamples);
           
            dataSetsHeader.Version = s_IQDataSaveRestoreVersion;
            dataSetsHeader.SamplingFrequency = dataObj.SamplingFrequency;
            dataSetsHeader.NumberSamples = lengthSamples;
            dataSetsHeader.SampleType = DataSamplesType.IQ;
            dataSetsHeader.NumberFormat = DataNumberFormat.Int32;
            dataSetsHeader.Endian = DataNumberEndian.Little;
            dataSetsHeader.Scaling = record.ScalingFactor;
            dataSetsHeader.Timestamp = record.Timestamp.Time;
            dataSetsHeader.ProductSpecificIdentifer = RSASystem.System.ProductNomenclature;

            baseRecordTimeStampInSeconds = record.Timestamp.Seconds;

            IRSASystemInternal system = RSASystem.System as IRSASystemInternal;

            // The Source element must equal the parent's source type for RestoreRecords to accept
            // the file.
            dataSetsHeader.AddProductSpecificElement("Source", m_parent.Info.SourceType, Units.None);
            // Without a hardware configuration read (no IProvideConfigurationPersistence), the system
            // has no serial number or option key; the header requires both elements.
            dataSetsHeader.AddProductSpecificElement("SerialNumber", RSASystem.System.SerialNumber ?? "", Units.None);
            dataSetsHeader.AddProductSpecificElement("FirmwareVersion", "2.1.0091", Units.None);
            dataSetsHeader.AddProductSpecificElement("OptionKey", system.OptionKey ?? "", Units.None);
            dataSetsHeader.AddProductSpecificElement("Frequency", dataObj.CenterFrequency, Units.Hz);
            dataSetsHeader.AddProductSpecificElement("AcquisitionBandwidth", dataObj.Span, Units.Hz);
            dataSetsHeader.AddProductSpecificElement("MaxBoardSpan", dataObj.MaxBoardSpan, Units.Hz);
            dataSetsHeader.AddProductSpecificElement("MaxBoardSamplingFrequency", dataObj.MaxBoardSamplingFrequency, Units.Hz);
            dataSetsHeader.AddProductSpecificElement("MaxSpan", dataObj.Span, Units.Hz);
            dataSetsHeader.AddProductSpecificElement("HighResolutionMode", false, Units.None);
            dataSetsHeader.AddProductSpecificElement("PreAcquisitionLength", (double)preSamples / dataObj.SamplingFrequency, Units.Seconds);
            dataSetsHeader.AddProductSpecificElement("PostAcquisitionLength", (double)postSamples / dataObj.SamplingFrequency, Units.Seconds);
            dataSetsHeader.AddProductSpecificElement("RFAttenuation", 0, Units.dB);
            dataSetsHeader.AddProductSpecificElement("DitherOn", false, Units.None);
            dataSetsHeader.AddProductSpecificElement("Preamp", false, Units.None);
            dataSetsHeader.AddProductSpecificElement("ReferenceLevel", dataObj.ReferenceLevel, Units.Volts);
            dataSetsHeader.AddProductSpecificElement("TriggerOutputOffset", 0, Units.Seconds);
            dataSetsHeader.AddProductSpecificElement("Status", (decimal)system.UniqueId, Units.None);

            return baseRecordTimeStampInSeconds;
        }

        /// <summary>
        /// Times are relative to the first saved record: a record 5 s after the base with a 1 ms
        /// window offset gets a time offset of 5.001 s, and a 2 ms trigger position becomes 1 ms.
        /// Only StatusCondition instances become errors.
        /// </summary>
        private DataSetHeader BuildDataSetHeader(IQRecord record, decimal baseRecordTimeStampInSeconds, double offsetSeconds, double lengthSeconds)
        {
            if (record == null)
            {
                return null;  // Not supported
            }

            decimal triggerPosition = record.TriggerPosition;
            decimal timeOffset = record.Timestamp.Seconds - baseRecordTimeStampInSeconds;

            // Adjust triggerPosition and timeOffset only if timeOffset and length are valid
             if (offsetSeconds >= 0 && lengthSeconds >= 0)
            {
                decimal offset = RSAMath.SafeConvert(offsetSeconds);
                triggerPosition -= offset;
                timeOffset += offset;
            }

            DataSetHeader hdr = new DataSetHeader(triggerPosition, timeOffset, -1, -1, 0);

            if (record.StatusConditions != null)
            {
                for (int i = 0; i < record.StatusConditions.Length; ++i)
                {
                    StatusCondition sc = record.StatusConditions[i] as StatusCondition;
                    if (null != sc)
                    {
                        hdr.AddError(sc.ConditionIdentifier, sc.Message);
                    }
                }
            }

            return hdr;
        }

        /// <summary>
        /// Without a window (offset or length negative), the whole record is saved with its pre and
        /// post sample counts. With a window, both values are converted at the record rate and
        /// clamped: 100,000 samples at 50 MHz with offset 1 ms and length 2 ms give offset 50,000
        /// and length 50,000, and pre and post become 0.
        /// </summary>
        private void GetOffsetLength(IQRecord record, double offset, double length, 
            out int offsetSamples, out int lengthSamples, out int preSamples, out int postSamples)
        {
            // Initialize
            offsetSamples = 0;
            lengthSamples = -1;
            preSamples = 0;
            postSamples = 0;

            RFDataSettings dataObj = record.GetDataSettingsObject() as RFDataSettings;
            if (null == dataObj)
            {
                throw new System.ApplicationException("Unable to save data");
            }

            // lengthSamples is bound by the number of digitizer samples
            lengthSamples = (int)dataObj.AcquisitionSamples;
            int maxSamples = lengthSamples;
            preSamples = (int)dataObj.PreAcquisitionSamples;
            postSamples = (int)dataObj.PostAcquisitionSamples;

            // Determine how many digitizer samples to save
            if (offset >= 0 && length >= 0)
            {
                offsetSamples = RSAMath.RoundInt(offset * dataObj.SamplingFrequency);
                offsetSamples = Math.Min(offsetSamples, maxSamples);
                lengthSamples = RSAMath.RoundInt(length * dataObj.SamplingFrequency);
                lengthSamples = Math.Min(lengthSamples, maxSamples - offsetSamples);
                preSamples = 0;
                postSamples = 0;
            }
        }

        /// <summary>
        /// Restores every data set of the file, in order, each as its own record set. It refuses a
        /// header with no data sets or more than 1048575, and a file whose Source element is
        /// missing or names another source type.
        /// </summary>
        private bool RestoreRecords(RSA6100DataFile dataFile)
        {
            if (dataFile == null)
            {
                return false;
            }

            DataSetsHeader dataSetsHeader = dataFile.GetDataSetsHeader(0);
            if (null == dataSetsHeader || 
                null == dataSetsHeader.DataSets || 
                dataSetsHeader.DataSets.Length < 1 || 
                dataSetsHeader.DataSets.Length > 1048575)
            {
                string message = "Restore error";
                if (null != dataSetsHeader && null != dataSetsHeader.DataSets)
                {
                    message += " - " + dataSetsHeader.DataSets.Length + " frames not supported";
                }

                throw new System.InvalidOperationException(message);
            }
            string source;
            Units sourceUnits;
            if (!dataSetsHeader.GetProductSpecificElement("Source", out source, out sourceUnits))
            {
                throw new System.InvalidOperationException("Restore error");
            }

            if (!SourceTypeCompatabile(source))
            {
                throw new System.InvalidOperationException("Source type in file (" + source + ") is not valid");
            }

            // Restore data
            m_parent.Settings.AcquisitionSettings.TransferProgress.Value = 0;
            for (int frame = 0; frame < dataSetsHeader.DataSets.Length; ++frame)
            {
                if (RestoreRecord(dataFile, dataSetsHeader, frame) == null)
                {
                    throw new System.InvalidOperationException("Restore error");
                }
            }

            // Only gets here if complete successfully
            return true;
        }

        /// <summary>
        /// Reads NumberSamples I/Q pairs for one data set in buffer-sized passes and ends the
        /// record set itself; returns null on abort, a missing data set header, or an incomplete
        /// record.
        /// </summary>
        private IQRecord RestoreRecord(RSA6100DataFile dataFile, DataSetsHeader dataSetsHeader, int recordNum)
        {
            if (null == dataSetsHeader || null == dataSetsHeader.DataSets[recordNum])
            {
                return null;
            }

            RecordSet recordSet = null;
            IQRecord record = CreateEmptyIQRecord();
            using (IQRecordSetCollection.IRecordTransfer setup = m_recordSets.BeginAddRecord(record))
            {
                int[] destToTransfer;
                int transferCount;
                int chunkSize;
                int totalIQSamplesNeeded = dataSetsHeader.NumberSamples;
                setup.PrepareForDataTransfer(totalIQSamplesNeeded, out destToTransfer, out transferCount, out chunkSize);
                int totalSamplesTransferred = 0;
                while (totalIQSamplesNeeded > 0)
                {
                    if (m_abort)
                    {
                        return null;
                    }

                    int needed;
                    if (totalIQSamplesNeeded <= transferCount)
                    {
                        needed = totalIQSamplesNeeded;
                    }
                    else
                    {
                        needed = transferCount;
                    }

                    // ReadSamples counts ints, two per I/Q sample, so the request is doubled and
                    // the result halved; the file is read sequentially, so data sets must be
                    // restored in order.
                    int converted = dataFile.ReadSamples(destToTransfer, 0, needed * 2) / 2;

                    // A short file ends the loop, and whatever was read still makes a valid
                    // record.
                    if (converted <= 0)
                    {
                        break; // There were no more samples available
                    }

                    setup.TransferData(totalSamplesTransferred, converted);
                    totalSamplesTransferred += converted;
                    totalIQSamplesNeeded -= converted;
                    m_parent.Settings.AcquisitionSettings.TransferProgress.Value = 100.0 * totalSamplesTransferred / dataSetsHeader.NumberSamples;
                }

                if (totalSamplesTransferred > 0 || dataSetsHeader.NumberSamples == 0)
                {
                    // Valid record
                    recordSet = setup.RecordSet;

                    DataSetHeader dsHdr = dataSetsHeader.DataSets[recordNum];
                    SetupRecordHeader(dataSetsHeader, dsHdr, recordNum, record, totalSamplesTransferred);
                    record.Completed = true;
                    m_recordSets.EndRecordSet(recordSet.ID);
                }
            }

            if (record.Completed)
            {
                // Fired with settings version -1; the digitizer rate and length are invalidated
                // because this record did not come from the digitizer.
                FireDataReady(recordSet, -1, record, SrcDataReadyEventArgs.DataReadyReason.NewRecord | SrcDataReadyEventArgs.DataReadyReason.RecordSetComplete);
                m_parent.Settings.AcquisitionSettings.DigitizerDataSampleRate.Invalidate();
                m_parent.Settings.AcquisitionSettings.DigitizerDataRecordLength.Invalidate();
            }

            return record.Completed ? record : null;
        }

        /// <summary>
        /// Rebuilds an IQ data header from the product-specific elements written by
        /// BuildDataSetsHeader, plus the data set's own trigger, fast frame values and errors, then
        /// sets up the record as for live data. Span is taken from the acquisition bandwidth.
        /// </summary>
        private void SetupRecordHeader(DataSetsHeader dataSetsHeader, DataSetHeader dsHdr, int recordNum, IQRecord iqRecord, int numSamples)
        {
            double tmpd;
            bool tmpb;
            Units units;

            IQDataHeader iqDataHdr = new IQDataHeader();
            iqDataHdr.RealTime = true;
            dataSetsHeader.GetProductSpecificElement("AcquisitionBandwidth", out tmpd, out units);       
            iqDataHdr.AcquisitionBandwidth = tmpd;
            dataSetsHeader.GetProductSpecificElement("RFAttenuation", out tmpd, out units);            
            iqDataHdr.Attenuation = tmpd;
            dataSetsHeader.GetProductSpecificElement("Frequency", out tmpd, out units);                
            iqDataHdr.CenterFrequency = tmpd;
            dataSetsHeader.GetProductSpecificElement("DitherOn", out tmpb, out units); 
            iqDataHdr.DitherOn = tmpb;
            dataSetsHeader.GetProductSpecificElement("MaxBoardSamplingFrequency", out tmpd, out units);  
            iqDataHdr.MaxBoardSamplingFrequency = tmpd;
            dataSetsHeader.GetProductSpecificElement("MaxBoardSpan", out tmpd, out units);   
            iqDataHdr.MaxBoardSpan = tmpd;
            iqDataHdr.NumSamples = numSamples;
            iqDataHdr.SamplingFrequency = dataSetsHeader.SamplingFrequency;
            dataSetsHeader.GetProductSpecificElement("PreAcquisitionLength", out tmpd, out units);     
            // Lengths saved in seconds turn back into samples at the file rate; for example, 10 µs
            // at 50 MHz is 500.
            iqDataHdr.PreAcqSamples = RSAMath.RoundInt(tmpd * iqDataHdr.SamplingFrequency);
            dataSetsHeader.GetProductSpecificElement("PostAcquisitionLength", out tmpd, out units);          
            iqDataHdr.PostAcqSamples = RSAMath.RoundInt(tmpd * iqDataHdr.SamplingFrequency);
            dataSetsHeader.GetProductSpecificElement("Preamp", out tmpb, out units);   
            iqDataHdr.Preamp = tmpb;
            dataSetsHeader.GetProductSpecificElement("ReferenceLevel", out tmpd, out units);     
            iqDataHdr.ReferenceLevel = tmpd;
            iqDataHdr.ScalingFactor = dataSetsHeader.Scaling;
            iqDataHdr.Span = iqDataHdr.AcquisitionBandwidth;
            iqDataHdr.StatusConditions = BuildDataStatusConditions(dsHdr.Errors);
            iqDataHdr.TriggerPosition = dsHdr.TriggerPosition;
            iqDataHdr.FastFrameID = dsHdr.FastFrameID;
            iqDataHdr.FastFrameRecordID = dsHdr.FastFrameDataSetID;
            iqDataHdr.NumRecordsInFastFrame = dsHdr.NumberDataSetsInFastFrame;

            // The record time is the file timestamp plus this data set's offset.
            TimeStamp ts = new TimeStamp(dataSetsHeader.Timestamp, dsHdr.TimestampOffset);

            SetupRecordHeader(iqRecord, iqDataHdr, ts);
        }

        /// <summary>
        /// Returns null when there are no errors; otherwise only errors with an identifier above 0
        /// become data conditions, so the array can be empty.
        /// </summary>
        private IStatusCondition[] BuildDataStatusConditions(ErrorInformation[] errors)
        {
            List<IStatusCondition> conditionList;
    
            if (0 == errors.Length)
            {
                return null;
            }

            conditionList = new List<IStatusCondition>();
            foreach (ErrorInformation err in errors)
            {
                StatusCondition sc = new StatusCondition();
                if (err.Identifier > 0)
                {
                    sc.SetDataCondition(
                        new StatusConditionInformation(err.Identifier), string.Empty, string.Empty);
                    conditionList.Add(sc);
                }
            }

            return conditionList.ToArray();
        }

        private bool SourceTypeCompatabile(string sourceType)
        {
             return sourceType == m_parent.Info.SourceType;
        }

        /// <summary>
        /// Pushes a scope vector through the live conversion path. It takes the vector's rate,
        /// forces a settings pass while that rate stands in for the digitizer's, sizes and
        /// configures the downconverter for the current span and centre frequency, then calls
        /// GetAcqData as a restore. It throws when the rate cannot yield I/Q samples or the band is
        /// refused, and otherwise returns true.
        /// </summary>
        private bool RestoreScope(INormalizedVector vector, TimeStamp timestamp)
        {
            bool success = true;

            // create an object to adapt scope data to DigitizerSource format
            TimeData data = new TimeData(vector, timestamp);
            
            try
            {
                // get the frequency of the scope data
                m_restoringDigitizerDataSamplingFrequency = 1/data.SamplingInterval;
                double currentSamplingFreq = m_restoringDigitizerDataSamplingFrequency;
                // While set, GetSampleFreqAndSpanLimit works from the scope rate during the forced
                // settings pass; the finally block clears it.
                m_restoringDigitizerData = true;
                // Cleared so that RecalledData is false and the settings pass takes the live
                // branch; Restore sets it again after success.
                m_recalledData = false;

                
                // make sure our settings FORCE a new acqAnalysis to prepare to process the data
                ForceAndWaitForNewSettings();
                // A setup brings the span the displays share to the source only while running;
                // stopped, it is committed here, so the record is made at it.
                SpanAccomodation.Commit(m_parent.RegisteredAnalysis.ID);
                
                // update the recorded data characteristics based on the scope data.
                RecordSourceDataProperties(currentSamplingFreq, data.Count);

                // Determine IQ record size parameters needed
                double span = m_parent.Settings.Span.Value;
                double centerFreq = m_parent.Settings.CenterFrequency.Value;
                
                // determine how many samples will be needed in the IQ record, to determine properties of the DIF
                int iqRecordSamples = GetIQRecordLength(centerFreq, currentSamplingFreq, span, (int)data.Count);
                // Zero means the query downconverter refused this rate and span.
                if (iqRecordSamples == 0)
                {
                    throw new System.InvalidOperationException("Recalled data with sampling rate " +
                        m_parent.Settings.AcquisitionSettings.DigitizerDataSampleRate + " \n" +
                        "cannot be downconverted to Acq BW bandwidth of " + m_parent.Settings.Span);
                }

                // initialize the DIF with the recalled data's sampling rate and DigitizerRecordLength
                double destSampleRate;
                int  DIFDigitizerSamples;
                double preCharge;
                // Uses the public form, so the band may be moved and DigitizerMinLF published just
                // as for live settings.
                SetDigitalIFParameters(centerFreq, currentSamplingFreq, span, iqRecordSamples, out destSampleRate, out DIFDigitizerSamples, out preCharge);
                
                if (m_difParametersValid)
                {
                    // put settings into "do not modify during data transfer" state
                    m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.Transferring;
                    
                    try
                    {
                        // transfer the recalled data through the existing functionality.
                        GetAcqData(data, true);
                    }
                    finally
                    {
                        // return to retunable state
                        m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.Stopped;
                    }
                }
                else
                {
                     throw new System.InvalidOperationException("Current Freq/Acq BW not supported with recalled data sampling rate of " + 
                         m_parent.Settings.AcquisitionSettings.DigitizerDataSampleRate);
                }
            }
            finally
            {
                m_restoringDigitizerData = false;
            }

            return success;
        }

        private void ForceAndWaitForNewSettings()
        {
            // Subscribing before the settings are made to look changed means a quick
            // SettingsChanged event is not missed.
            m_parent.Settings.SettingsChanged += OnSettingsChanged;
            
            m_parent.Settings.AppearChanged();
            m_parent.RegisteredAnalysis.SystemParameters.RefreshHardwareSettings.Value = true;
            // The result of WaitOne is not checked, so the restore carries on after two seconds
            // whether or not the settings arrived.
            m_settingsChanged.WaitOne(2000, false);
            
            m_parent.Settings.SettingsChanged -= OnSettingsChanged;
        }
        
        private void OnSettingsChanged(object sender, EventArgs e)
        {
            m_settingsChanged.Set();
        }
    }
}
