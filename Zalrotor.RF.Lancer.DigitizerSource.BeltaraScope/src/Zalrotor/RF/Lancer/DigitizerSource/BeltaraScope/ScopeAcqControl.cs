/*
 * Drives a digitizing oscilloscope as an IAcqControl acquisition source by reading and writing
 * named parameters in its parameter database. It reports sample rate, record length, run state,
 * input channel, vertical scale, coupling, termination and trigger position. The constructor wraps
 * the database object, and Initialize resolves the parameters and registers change handlers with
 * two notify helpers: one for acquisition and horizontal settings, and one rebuilt each time the
 * selected input changes. Handlers compare database values with cached copies and raise the
 * matching events only on a real change. Properties that touch parameters need Initialize to have
 * run first, because those fields stay null until then. A GPIB link is opened only while option
 * status is queried, and Dispose tears down both helpers and the link and may broadcast a shutdown
 * window message.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Beltara.Scope.ISDB;
using beltara.api.gpib;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Options;

namespace Zalrotor.RF.Lancer.DigitizerSource.BeltaraScope {
    #region ScopeAcqControl
    public partial class ScopeAcqControl : RemotableObject, IAcqControl {
        /// <summary>
        /// Used by ShutdownScope to post the registered shutdown message to the broadcast handle.
        /// </summary>
        [DllImport("user32.dll", SetLastError=true)]
        static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Returns the same message id in every process that registers the same string, which is
        /// what lets a separate process recognise the posted shutdown message.
        /// </summary>
        [DllImport("user32.dll",CharSet=CharSet.Auto, SetLastError=true)]
        static extern uint RegisterWindowMessage(string lpString);
        /// <summary>
        /// Any receiver must register exactly this string to get a matching message id.
        /// </summary>
        const string scopeShutDownMsg = "HDMESSAGE_SCOPE_SHUTTING_DOWN";
        /// <summary>
        /// Record lengths at or above this value make RecordLengthAbortChange return 1, and they
        /// are the only case in which AbortAcquisition changes the record length.
        /// </summary>
        const int s_recordLengthAbortThreshold = 1000000;

        #region Constructor
        /// <summary>
        /// Every later parameter lookup goes through m_isdb, so this wrapper must exist before
        /// Initialize or WaitForStartup runs.
        /// </summary>
        public ScopeAcqControl() {
            object isdb = new Beltara.Scope.ISDB.ISDB();
            m_isdb = new ISDBReflection();
            m_isdb.Reflect(isdb);
        }
        #endregion

        #region IAcqControl Members
        public string DigitizerType { get { return "scope"; } }
        public bool IsSimulation { get { return false; } }

        /// <summary>
        /// A written value is only a request to the spectral sample-rate parameter.
        /// SamplingFrequencyChanged and the cached range come from OnRawSampleRateChanged once the
        /// parameter reports a value.
        /// </summary>
        public double SamplingFrequency {
            get { return m_rawSampleRate.Value; }
            set { m_rawSampleRate.Value = (double)value; }
        }
        public double MaxSamplingFrequency { get { return m_rawSampleRate.MaxRange; } }
        public double MinSamplingFrequency { get { return m_rawSampleRate.MinRange; } }

        public event EventHandler SamplingFrequencyChanged;
        public event EventHandler MaxSamplingFrequencyChanged;
        public event EventHandler MinSamplingFrequencyChanged;

        /// <summary>
        /// The requested value is stored before the write so that OnRecordLengthChanged can
        /// recognise the resulting notification and suppress RecordLengthChanged for it. The value
        /// is narrowed to int on the way in.
        /// </summary>
        public long RecordLength {
            get { return m_recordLength.Value; }
            set {
                m_requestedRecordLength = value;
                m_recordLength.Value = (int)value;
            }
        }
        public long MaxRecordLength { get { return m_recordLength.MaxRange; } }
        public long MinRecordLength { get { return m_recordLength.MinRange; } }
        public event EventHandler RecordLengthChanged;
        public event EventHandler MaxRecordLengthChanged;
        public event EventHandler MinRecordLengthChanged;

        /// <summary>
        /// Ignored once Dispose has started. If writing run/stop throws, the exception is swallowed
        /// and no abort is attempted. Only a stop request goes on to AbortAcquisition.
        /// </summary>
        public bool Run {
            set {
                if (m_disposing) return;

                try {
                    m_runStop.Value = value ? EnumAcqMgrRunStop.Run : EnumAcqMgrRunStop.Stop;
                }
                catch {
                    return;
                }

                if (!value)
                    AbortAcquisition();
            }
        }
        /// <summary>
        /// Follows the instrument's run indicator parameter rather than the last value written to
        /// Run, so it can differ from Run until the indicator updates.
        /// </summary>
        public bool Running {
            get { return (m_runIndicator.Value == EnumAcqMgrRunStopIndicator.Running); }
        }
        public event EventHandler RunningChanged;

        /// <summary>
        /// Reads 0.0 whenever the selected input is not a hardware channel, because
        /// LookupChannelParameters nulls m_bwParam for math and reference inputs.
        /// </summary>
        public double Bandwidth {
            get {
                if (m_bwParam != null)
                    return (double)m_bwParam.Value;
                return 0.0;
            }
        }
        public event EventHandler BandwidthChanged;

        public string InputDescription { get { return "Channel"; } }

        public ISourceOfData[] InputsAvailable {
            get { return m_availableInputs; }
        }
        /// <summary>
        /// Index of the current input in InputsAvailable, found by ID. It is -1 if the ID is not in
        /// the array.
        /// </summary>
        public int InputSelected {
            get { return GetInput(m_selectedInput); }
        }
        /// <summary>
        /// index must be within InputsAvailable. Choosing the input that is already selected does
        /// nothing. controlVert decides whether the cached termination and scale are pushed to the
        /// new channel.
        /// </summary>
        public void SetInputSelected(int index, bool controlVert) {
            SourceOfData input = m_availableInputs[index] as SourceOfData;
            if (input != null && input.ID != m_selectedInput.ID) {
                ChangeInputSelection(input, controlVert);
            }
        }
        /// <summary>
        /// True only for the CH entries built first by GetAvailableInputs.
        /// </summary>
        public bool IsSourceHardware(int index) {
            return m_availableInputs[index].IsHardwareSource;
        }

        /// <summary>
        /// Reported as ten times the gain parameter and written back divided by ten, so setting 5.0
        /// stores 0.5. With no hardware channel selected it reads 0.0 and writes are dropped.
        /// </summary>
        public double VerticalScale {
            get {
                if (m_verticalScale != null)
                    return m_verticalScale.Value * 10.0;
                return 0.0;
            }
            set {
                if (m_verticalScale != null) {
                    m_verticalScale.Value = (float)(value / 10.0f);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when no hardware channel is selected, and "??" for any coupling
        /// value outside the four mapped ones.
        /// </summary>
        public string Coupling {
            get {
                if (m_coupling != null) {
                    switch (m_coupling.Value) {
                        case EnumSignalPathMgrCoupling.AC: return "AC";
                        case EnumSignalPathMgrCoupling.DC: return "DC";
                        case EnumSignalPathMgrCoupling.GND: return "GND";
                        case EnumSignalPathMgrCoupling.DCREJ: return "DCREJ";
                        default: return "??";
                    }
                }
                return string.Empty;
            }
        }
        public event EventHandler CouplingChanged;

        /// <summary>
        /// The getter reads the actual termination parameter, while the setter writes the separate
        /// request parameter, so a new value shows up here only after the instrument updates the
        /// termination. Undefined, and any other unlisted value, is ignored by the setter.
        /// </summary>
        public InputTermination Termination {
            get {
                if (m_termination != null)
                    return GetTermination(m_termination.Value);

                return InputTermination.Undefined;
            }
            set {
                if (m_terminationReq != null) {
                    switch (value) {
                        case InputTermination.FiftyOhms:
                            m_terminationReq.Value = EnumSignalPathMgrTerminationReq.FiftyOhms;
                            break;
                        case InputTermination.OneMegOhms:
                            m_terminationReq.Value = EnumSignalPathMgrTerminationReq.OneMegaOhm;
                            break;
                        case InputTermination.Other:
                            m_terminationReq.Value = EnumSignalPathMgrTerminationReq.FiftyOhmsCoupled;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Null until a hardware channel has been looked up. After that it is computed once and
        /// kept, even when a different channel is selected.
        /// </summary>
        public InputTermination[] SupportedTerminations {
            get { return m_supportedTerminations; }
        }
        public event EventHandler SupportedTerminationsChanged;
        public event EventHandler TerminationChanged;

        /// <summary>
        /// The snapped integer percentage kept by OnHorizPositionChanged. It reads -100 until the
        /// first position notification has been handled.
        /// </summary>
        public double TriggerPositionPercent {
            get { return (double)m_lastHorzPosition; }
        }
        public event EventHandler TriggerPositionPercentChanged;

        public event EventHandler InternalParameterChanged;
        #endregion

        #region Public Members
        /// <summary>
        /// ResetParameters runs before the control flags are stored, so any handler that runs
        /// during the reset still sees the previous m_controlAcq, m_controlVert and m_controlSF
        /// values.
        /// </summary>
        public void FinishedWithSetupChanges(bool controlSF, bool controlAcq, bool controlVert, int recordLength) {
            ResetParameters(controlSF, controlAcq, controlVert, recordLength);
            m_controlAcq = controlAcq;
            m_controlVert = controlVert;
            m_controlSF = controlSF;
        }

        /// <summary>
        /// Only the first call does any work. It registers OnPowerUpCompleted and, if power-up is
        /// not already complete, blocks for up to 600000 ms on m_started. The result is true
        /// whether or not that wait timed out.
        /// </summary>
        public bool WaitForStartup() {
            if (m_powerUp == null) {
                m_powerUp = LookupParameter("utilityMgr.scopePowerupComplete", typeof(UtilityMgrScopePowerupComplete)) as UtilityMgrScopePowerupComplete;
                m_helper.Add(m_powerUp as ParameterBase, new NotifyOnEvent(OnPowerUpCompleted), false);

                if (m_powerUp.Value != EnumUtilityMgrScopePowerupComplete.Complete) {
                    m_started.WaitOne(600000, false); // 10 min timeout
                }
            }
            return true;
        }

        /// <summary>
        /// m_initialized is set only after both steps return, so an exception from a parameter
        /// lookup leaves it false and a later call tries again. Calls after a successful one do
        /// nothing.
        /// </summary>
        public void Initialize() {
            if (!m_initialized) {
                DetermineConfiguration();
                LookupParameters();
                m_initialized = true;
            }
        }

        public void SetToDefaultSettings() {
            m_setupToDefaults.Value = EnumSetupMgrFactoryInit.FactoryInit;
        }

        /// <summary>
        /// Hands back the cached fields as they stand. The strings stay empty until something
        /// assigns them, and the result is true in every case.
        /// </summary>
        public bool GetConfiguration(out string nomenclature, out string sn, out OptionMaskWrapper optionMask) {
            nomenclature = m_nomenclature;
            sn = m_sn;
            optionMask = m_optionMask;
            return true;
        }

        public double GetVerticalScaleMargin() {
            return 0.2828;
        }

        /// <summary>
        /// m_disposing is set before the helpers are disposed, so a Run request arriving during
        /// teardown is ignored. The GPIB link is closed before the shutdown broadcast is
        /// considered.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            m_disposing = true;
            m_helper.Dispose();
            m_channelHelper.Dispose();
            TerminateGPIBDevice();
            ShutdownScope();
        }
        #endregion

        #region Notify handlers
        /// <summary>
        /// Signals m_started only when the notification carries the power-up parameter and it reads
        /// Complete, which releases the waiter in WaitForStartup. The event is auto-reset, so it
        /// releases one waiter per signal.
        /// </summary>
        private void OnPowerUpCompleted(ArrayList list) {
            if (list.Contains(m_powerUp)) {
                if (m_powerUp.Value == EnumUtilityMgrScopePowerupComplete.Complete) {
                    m_started.Set();
                }
            }
        }

        /// <summary>
        /// Raised for any notification containing the run indicator, without comparing against a
        /// previous value.
        /// </summary>
        private void OnRunIndicatorChanged(ArrayList list) {
            if (list.Contains(m_runIndicator) && RunningChanged != null) {
                RunningChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// m_bw starts at 0.0, so the first nonzero bandwidth reported always raises
        /// BandwidthChanged. Repeats of the same value are filtered out.
        /// </summary>
        private void OnBWChanged(ArrayList list) {
            if (m_bwParam != null && list.Contains(m_bwParam)) {
                double bw = (double)m_bwParam.Value;
                if (m_bw != bw) {
                    m_bw = bw;
                    if (BandwidthChanged != null) {
                        BandwidthChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Besides filtering repeats, the cached scale is what SetupChannelParameters writes onto a
        /// newly selected channel. The change is reported through InternalParameterChanged rather
        /// than through a dedicated event.
        /// </summary>
        private void OnVertScaleChanged(ArrayList list) {
            if (m_verticalScale != null && list.Contains(m_verticalScale)) {
                float scale = (float)m_verticalScale.Value;
                if (m_cachedVerticalScale != scale) {
                    m_cachedVerticalScale = scale;
                    if (null != InternalParameterChanged)
                        InternalParameterChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// No value comparison is made here, so every coupling notification raises CouplingChanged.
        /// </summary>
        private void OnCouplingChanged(ArrayList list) {
            if (m_coupling != null && list.Contains(m_coupling) && CouplingChanged != null) {
                CouplingChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The cached termination is kept so SetupChannelParameters can request the same
        /// termination on the next channel that gets selected.
        /// </summary>
        private void OnTerminationChanged(ArrayList list) {
            if (m_termination != null && list.Contains(m_termination)) {
                m_cachedTermination = m_termination.Value;
                if (TerminationChanged != null) {
                    TerminationChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The min and max caches start at -1, so the first notification raises both range events.
        /// RecordLengthChanged is suppressed when the new length equals the requested length or
        /// differs from it by RecordLengthAbortChange. For example, with 2000000 requested and a
        /// change of 1, the values 1999999, 2000000 and 2000001 stay silent, while 1500000 raises
        /// the event. Below the threshold the change is 0, so only the exact requested length is
        /// silent.
        /// </summary>
        private void OnRecordLengthChanged(ArrayList list) {
            if (list.Contains(m_recordLength)) {
                if (m_minRecordLength != m_recordLength.MinRange) {
                    m_minRecordLength = m_recordLength.MinRange;
                    if (MinRecordLengthChanged != null)
                        MinRecordLengthChanged(this, EventArgs.Empty);
                }
                if (m_maxRecordLength != m_recordLength.MaxRange) {
                    m_maxRecordLength = m_recordLength.MaxRange;
                    if (MaxRecordLengthChanged != null)
                        MaxRecordLengthChanged(this, EventArgs.Empty);
                }

                int newRL = (int)m_recordLength.Value;
                int abortChange = RecordLengthAbortChange;
                bool abortRelatedChange = (newRL == m_requestedRecordLength) || (newRL == (m_requestedRecordLength + abortChange)) || (newRL == (m_requestedRecordLength - abortChange));
                if (!abortRelatedChange && RecordLengthChanged != null)
                    RecordLengthChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The rate is cached before the DPO check, so the early return also skips the range and
        /// rate events for this value. Outside that case, min and max are compared with caches that
        /// start at -1, and SamplingFrequencyChanged is raised for every rate change.
        /// </summary>
        private void OnRawSampleRateChanged(ArrayList list) {
            if (list.Contains(m_rawSampleRate) && m_rawSampleRate.Value != m_samplingRate) {
                m_samplingRate = m_rawSampleRate.Value;
                if ((m_dpoState.Value == EnumAcqMgrDpoState.DPOOn) && (m_horzMode.Value != EnumHorzCmdrHorzModel.DPX) && m_controlAcq) {
                    return; // Sample rates will change when turning DPO on/off.
                }

                if (m_minSamplingRate != m_rawSampleRate.MinRange) {
                    m_minSamplingRate = m_rawSampleRate.MinRange;
                    if (MinSamplingFrequencyChanged != null)
                        MinSamplingFrequencyChanged(this, EventArgs.Empty);
                }
                if (m_maxSamplingRate != m_rawSampleRate.MaxRange) {
                    m_maxSamplingRate = m_rawSampleRate.MaxRange;
                    if (MaxSamplingFrequencyChanged != null)
                        MaxSamplingFrequencyChanged(this, EventArgs.Empty);
                }
                if (SamplingFrequencyChanged != null)
                    SamplingFrequencyChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The position is rounded to a whole percent, then values below 0.99 are forced to 0 and
        /// values above 99.01 to 100. For example, 0.6 would round to 1 but becomes 0, 99.4 would
        /// round to 99 but becomes 100, and 50.4 becomes 50. The event fires only when the
        /// resulting integer differs from the last one.
        /// </summary>
        private void OnHorizPositionChanged(ArrayList list) {
            if (m_horzPosition != null && list.Contains(m_horzPosition)) {
                double horzPosition = m_horzPosition.Value;
                int triggerPosition = RSAMath.RoundInt(horzPosition);
                // snap out of range values
                if (horzPosition < 0.99)
                    triggerPosition = 0;
                else if (horzPosition > (100.0-0.99))
                    triggerPosition = 100;

                if (m_lastHorzPosition != triggerPosition) {
                    m_lastHorzPosition = triggerPosition;
                    if (TriggerPositionPercentChanged != null) {
                        TriggerPositionPercentChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Acquisition setting changes are reported only while this object controls acquisition. An
        /// empty notification list is ignored.
        /// </summary>
        private void OnAcqParameterChanged(ArrayList list) {
            if (list.Count > 0 && m_controlAcq) {
                if (InternalParameterChanged != null)
                    InternalParameterChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A change to the channel display state is always reported. Other vertical parameters are
        /// reported only while m_controlVert is set.
        /// </summary>
        private void OnVerticalParameterChanged(ArrayList list) {
            if (list.Count > 0) {
                if (list.Contains(m_channelDisplay) || m_controlVert) {
                    if (InternalParameterChanged != null)
                        InternalParameterChanged(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Option and Serial Number Determination
        /// <summary>
        /// Opens the link, queries four option numbers with 100 ms pauses between queries, and
        /// closes the link again. The first three use the status query and the last uses the
        /// feature query. Bits are only ever set here, never cleared.
        /// </summary>
        private void GetEnabledOptions(OptionMaskWrapper mask) {
            InitGPIBDevice();
            GetEnabledOption(mask, 80, true);
            System.Threading.Thread.Sleep(100);
            GetEnabledOption(mask, 82, true);
            System.Threading.Thread.Sleep(100);
            GetEnabledOption(mask, 81, true);
            System.Threading.Thread.Sleep(100);
            GetEnabledOption(mask, 89, false);

            TerminateGPIBDevice();
        }

        /// <summary>
        /// A reply beginning with "PER" sets the bit for num. Any other reply leaves the mask as it
        /// was.
        /// </summary>
        private void GetEnabledOption(OptionMaskWrapper mask, int num, bool freeTrial) {
            string query = freeTrial ? "HWA:STATUS? " : "HWA:FEAT? ";
            string resp = GetGPIBDevice().getReplyForQuery(query + num);
            if (resp.StartsWith("PER")) {
                mask.Set(num, true);
            }
        }

        /// <summary>
        /// Opens board 0 and device address 2 only when no device is open yet. Headers are turned
        /// off so that replies begin with the value itself, which is what the StartsWith test in
        /// GetEnabledOption relies on.
        /// </summary>
        private void InitGPIBDevice() {
            if (null == m_gpibDevice) {
                m_myBoard = new InstGpibBus(0);
                m_gpibDevice = new GpibDevice(m_myBoard, 2);//GPIB0::2
                m_gpibDevice.send("HEADER OFF");
            }
        }

        private GpibDevice GetGPIBDevice() {
            InitGPIBDevice();
            return m_gpibDevice;
        }

        /// <summary>
        /// Does nothing if the link was never opened. Clearing both fields makes the next
        /// GetGPIBDevice call open a fresh link.
        /// </summary>
        private void TerminateGPIBDevice() {
            if (m_myBoard != null) {
                m_myBoard.gpibClose();
                m_myBoard = null;
                m_gpibDevice = null;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Any missing or mistyped parameter throws InvalidOperationException from LookupParameter
        /// and aborts the whole lookup. The channel parameters are resolved before the termination
        /// and scale are cached, so those caches start from the first input. The handlers are
        /// registered last and m_helper.Initialize is then called once.
        /// </summary>
        private void LookupParameters() {
            m_dpoState = LookupParameter("acqMgr.dpoState", typeof(AcqMgrDpoState)) as AcqMgrDpoState;
            m_rawSampleRate = LookupParameter("horzCmdr.mainSpectralSampleRate", typeof(DoubleListParameter)) as DoubleListParameter;
            m_recordLength = LookupParameter("horzCmdr.mainSpectralRecLength", typeof(LongListParameter)) as LongListParameter;
            m_samplingMode = LookupParameter("acqMgr.UIrepet", typeof(AcqMgrUIrepet)) as AcqMgrUIrepet;
            m_horzMode = LookupParameter("horzCmdr.horzModel", typeof(HorzCmdrHorzModel)) as HorzCmdrHorzModel;
            m_runStop = LookupParameter("acqMgr.runStop", typeof(AcqMgrRunStop)) as AcqMgrRunStop;
            m_runIndicator = LookupParameter("acqMgr.runStopIndicator", typeof(AcqMgrRunStopIndicator)) as AcqMgrRunStopIndicator;
            m_singleShot = LookupParameter("acqMgr.stopAfter", typeof(AcqMgrStopAfter)) as AcqMgrStopAfter;
            m_setupToDefaults = LookupParameter("setupMgr.factoryInit", typeof(SetupMgrFactoryInit)) as SetupMgrFactoryInit;
            m_horzPosition = LookupParameter("tposMgr.mainHRef", typeof(DoubleParameter)) as DoubleParameter;
            m_fastAcq = LookupParameter("acqMgr.dpoState", typeof(AcqMgrDpoState)) as AcqMgrDpoState;
            m_acqMode = LookupParameter("horzCmdr.acqMode", typeof(HorzCmdrAcqMode)) as HorzCmdrAcqMode;
            m_fastFrame = LookupParameter("acqMgr.fastFrameMode", typeof(AcqMgrFastFrameMode)) as AcqMgrFastFrameMode;

            m_numChannels = GetNumberChannels();
            m_availableInputs = GetAvailableInputs();
            m_selectedInput = m_availableInputs[0] as SourceOfData;  //start with ch1 which  is the one that will always be there
            LookupChannelParameters();

            if (m_termination != null) {
                m_cachedTermination = m_termination.Value;
            }
            if (m_verticalScale != null) {
                m_cachedVerticalScale = m_verticalScale.Value;
            }

            m_helper.Add(m_runIndicator, new NotifyOnEvent(OnRunIndicatorChanged), false);
            m_helper.Add(m_recordLength, new NotifyOnEvent(OnRecordLengthChanged), false);
            m_helper.Add(m_rawSampleRate, new NotifyOnEvent(OnRawSampleRateChanged), false);
            m_helper.Add(m_horzPosition, new NotifyOnEvent(OnHorizPositionChanged), true);
            m_helper.Add(m_samplingMode, new NotifyOnEvent(OnAcqParameterChanged), false);
            m_helper.Add(m_singleShot, new NotifyOnEvent(OnAcqParameterChanged), false);
            m_helper.Add(m_horzMode, new NotifyOnEvent(OnAcqParameterChanged), false);
            m_helper.Add(m_fastAcq, new NotifyOnEvent(OnAcqParameterChanged), false);
            m_helper.Add(m_acqMode, new NotifyOnEvent(OnAcqParameterChanged), false);
            m_helper.Add(m_fastFrame, new NotifyOnEvent(OnAcqParameterChanged), false);

            m_helper.Initialize();
        }

        /// <summary>
        /// The channel number is the input's position in InputsAvailable, so math and reference
        /// inputs look up their display state with numbers above the hardware channels. The
        /// previous channel's registrations are removed first. For non-hardware inputs, the
        /// signal-path fields are nulled so that the properties fall back to their empty defaults.
        /// </summary>
        private void LookupChannelParameters() {
            m_channelDisplay = null;
            int channelNumber = m_selectedInput.ChannelNumber;
            if (channelNumber >= 0) {

                m_channelHelper.RemoveAll();

                m_channelDisplay = LookupParameter("wfmMgr.state", channelNumber, typeof(WfmMgrState)) as WfmMgrState;
                m_channelHelper.Add(m_channelDisplay, new NotifyOnEvent(OnVerticalParameterChanged));

                if (m_selectedInput.IsHardwareSource) {
                    m_DSPFilterEnable = LookupParameter("calFilter.allowed", channelNumber, typeof(CalFilterAllowed)) as CalFilterAllowed;
                    m_bwParam = LookupParameter("signalPathMgr.bandwidth", channelNumber, typeof(FloatParameter)) as FloatParameter;
                    m_bwRequest = LookupParameter("signalPathMgr.bandwidthReq", channelNumber, typeof(FloatParameter)) as FloatParameter;
                    m_termination = LookupParameter("signalPathMgr.termination", channelNumber, typeof(SignalPathMgrTermination)) as SignalPathMgrTermination;
                    m_terminationReq = LookupParameter("signalPathMgr.terminationReq", channelNumber, typeof(SignalPathMgrTerminationReq)) as SignalPathMgrTerminationReq;
                    m_verticalScale = LookupParameter("signalPathMgr.UIgain", channelNumber, typeof(FloatParameter)) as FloatParameter;
                    m_coupling = LookupParameter("signalPathMgr.coupling", channelNumber, typeof(SignalPathMgrCoupling)) as SignalPathMgrCoupling;
                    m_probeType = LookupParameter("signalPathMgr.probeType", channelNumber, typeof(StringParameter)) as StringParameter;
                    m_bwSelect = LookupParameter("signalPathMgr.UIbandwidth2Select", channelNumber, typeof(LongParameter)) as LongParameter;

                    // Computed only for the first hardware channel seen, and
                    // SupportedTerminationsChanged is raised once when a non-null list results.
                    if (m_supportedTerminations == null) {
                        m_supportedTerminations = GetSupportedTerminations();
                        if (m_supportedTerminations != null && SupportedTerminationsChanged != null) {
                            SupportedTerminationsChanged(this, EventArgs.Empty);
                        }
                    }

                    m_channelHelper.Add(m_bwParam, new NotifyOnEvent(OnBWChanged), true);
                    m_channelHelper.Add(m_verticalScale, new NotifyOnEvent(OnVertScaleChanged), false);
                    m_channelHelper.Add(m_coupling, new NotifyOnEvent(OnCouplingChanged), true);
                    m_channelHelper.Add(m_termination, new NotifyOnEvent(OnTerminationChanged), false);
                    m_channelHelper.Add(m_DSPFilterEnable, new NotifyOnEvent(OnVerticalParameterChanged), false);
                    m_channelHelper.Add(m_bwSelect, new NotifyOnEvent(OnVerticalParameterChanged), false);

                    m_channelHelper.Initialize();
                }
                else {
                    m_DSPFilterEnable = null;
                    m_bwParam = null;
                    m_bwRequest = null;
                    m_termination = null;
                    m_terminationReq = null;
                    m_verticalScale = null;
                    m_coupling = null;
                    m_probeType = null;
                    m_channelHelper.Initialize();
                }
            }
        }

        /// <summary>
        /// The order matters. ResetOldChannelParameters must run while m_channelDisplay still
        /// refers to the old channel, before LookupChannelParameters replaces it, and the setup
        /// then writes to the new channel's parameters.
        /// </summary>
        private void ChangeInputSelection(SourceOfData input, bool controlVert) {
            if (m_selectedInput.ID != input.ID) {
                m_selectedInput = input;
                ResetOldChannelParameters(controlVert);
                LookupChannelParameters();
                SetupChannelParameters(controlVert);
            }
        }

        /// <summary>
        /// When controlling acquisition, this forces the fixed acquisition settings and sets the
        /// record length through the property so it is remembered as requested. A recordLength of 0
        /// or less leaves the length alone. controlSF moves the sample rate to the top of its
        /// current range. The channel reset runs in every case.
        /// </summary>
        private void ResetParameters(bool controlSF, bool controlAcq, bool controlVert, int recordLength) {
            if (controlAcq) {
                m_samplingMode.Value = EnumAcqMgrUIrepet.Auto;
                m_singleShot.Value = EnumAcqMgrStopAfter.RunStop;
                m_horzMode.Value = EnumHorzCmdrHorzModel.Spectral;
                m_fastAcq.Value = EnumAcqMgrDpoState.DPOOff;
                m_acqMode.Value = EnumHorzCmdrAcqMode.Normal;
                m_fastFrame.Value = EnumAcqMgrFastFrameMode.Off;
                if (recordLength > 0)
                    RecordLength = recordLength;
            }
            if (controlSF) {
                m_rawSampleRate.Value = (double)m_rawSampleRate.MaxRange;
            }
            ResetChannelParameters(controlVert, false);
        }

        /// <summary>
        /// Turns off the display of the channel being left. controlVert has no effect here.
        /// </summary>
        private void ResetOldChannelParameters(bool controlVert) {
            if (null != m_channelDisplay) {
                // These params dont have 'reset' values, so test requests for them will probably fail
                m_channelDisplay.Value = EnumWfmMgrState.Off;
            }
        }

        /// <summary>
        /// Filter enable and the bandwidth request are written only under controlVert. The display
        /// state is set to Device in every case, after them.
        /// </summary>
        private void ResetChannelParameters(bool controlVert, bool channelChanged) {
            if (controlVert) {
                if (null != m_DSPFilterEnable) {
                    m_DSPFilterEnable.Value = EnumCalFilterAllowed.On;
                }
                if (null != m_bwRequest) {
                    m_bwRequest.Value = 1.0e15f;
                }
            }

            // These must be last or the drivers wont be able to make the requested changes correctly
            if (null != m_channelDisplay) {
                m_channelDisplay.Value = EnumWfmMgrState.Device;
            }
        }

        /// <summary>
        /// The cached termination and scale come from the previously selected channel through the
        /// change handlers, so the new channel inherits them only when controlVert is true.
        /// </summary>
        private void SetupChannelParameters(bool controlVert) {
            ResetChannelParameters(controlVert, true);
            if (controlVert) {
                if (null != m_terminationReq) {
                    m_terminationReq.Value = GetTerminationRequest(m_cachedTermination);
                }
                if (null != m_verticalScale) {
                    m_verticalScale.Value = m_cachedVerticalScale;
                }
            }
        }

        /// <summary>
        /// Takes the first element of the array returned by the lookup. The method throws rather
        /// than returning null, so callers' casts to the expected type always succeed.
        /// </summary>
        private object LookupParameter(string name, Type t) {
            object parameter = ((object[])m_isdb.Lookup(name))[0];
            if (null == parameter)
                throw new System.InvalidOperationException("parameter " + name + " not found");
            if (!(t.IsInstanceOfType(parameter)))
                throw new System.InvalidOperationException("parameter " + name + " is not a " + t.Name);
            return parameter;
        }

        /// <summary>
        /// Indexed form used for per-channel parameters, where index is the channel number from
        /// SourceOfData.
        /// </summary>
        private object LookupParameter(string name, long index, Type t) {
            object parameter = m_isdb.Lookup(name, index);
            if (null == parameter)
                throw new System.InvalidOperationException("parameter " + name + " not found");
            if (!(t.IsInstanceOfType(parameter)))
                throw new System.InvalidOperationException("parameter " + name + " is not a " + t.Name);
            return parameter;
        }

        private int GetNumberChannels() {
            ShortParameter numChannels = LookupParameter("hwAccount.Acq_numChannels", typeof(ShortParameter)) as ShortParameter;
            return numChannels.Value;
        }

        /// <summary>
        /// The array holds the hardware channels first, then four math inputs, then four reference
        /// inputs, and each entry's channel number equals its position in the array. For example,
        /// with 4 channels there are 12 entries, MATH1 sits at index 4 and REF1 at index 8. IDs are
        /// upper case, while the math and reference descriptions are mixed case.
        /// </summary>
        private ISourceOfData[] GetAvailableInputs() {
            ISourceOfData[] result = new ISourceOfData[m_numChannels + 4 + 4];
            for (int channelNumber = 0; channelNumber < m_numChannels; channelNumber++) {
                string name = "CH" + (channelNumber + 1).ToString(),
                    id = name;
                result[channelNumber] = new SourceOfData(name, id, channelNumber, true);
            }

            for (int channelNumber = 0; channelNumber < 4; channelNumber++) {
                string id = "MATH" + (channelNumber + 1).ToString(),
                    name = "Math" + (channelNumber + 1).ToString();
                result[channelNumber + m_numChannels] = new SourceOfData(name, id, channelNumber + m_numChannels, false);
            }

            for (int channelNumber = 0; channelNumber < 4; channelNumber++) {
                string id = "REF" + (channelNumber + 1).ToString(),
                    name = "Ref" + (channelNumber + 1).ToString();
                result[channelNumber + m_numChannels + 4] = new SourceOfData(name, id, channelNumber + m_numChannels + 4, false);
            }

            return result;
        }

        /// <summary>
        /// Sample rate divided by AcqSource.NyquistPlus.
        /// </summary>
        private double GetBW() {
            return m_rawSampleRate.Value / AcqSource.NyquistPlus;
        }

        /// <summary>
        /// Linear search comparing IDs, stopping at the first match. Returns -1 when nothing
        /// matches.
        /// </summary>
        private int GetInput(SourceOfData input) {
            int result = -1;
            for (int i = 0; i < m_availableInputs.Length; i++)
                if (input.ID == m_availableInputs[i].ID) {
                    result = i;
                    break;
                }
            return result;
        }

        /// <summary>
        /// Returns the request value that matches the current termination, so a caller can later
        /// restore it. If the termination is already 50 ohms, or either parameter is null, it
        /// returns FiftyOhms and changes nothing. Otherwise it requests 50 ohms and polls every 100
        /// ms until the reported termination leaves its old value.
        /// </summary>
        private EnumSignalPathMgrTerminationReq SetTerminationForMaxBW() {
            EnumSignalPathMgrTerminationReq result = EnumSignalPathMgrTerminationReq.FiftyOhms;
            if (m_termination != null && m_terminationReq != null && m_termination.Value != EnumSignalPathMgrTermination.FiftyOhms) {
                // We're supposed to leave it 50ohm so that the HAL calibration is right.
                EnumSignalPathMgrTermination oldTerm = m_termination.Value;
                switch (oldTerm) {
                    case EnumSignalPathMgrTermination.OneMegaOhm:
                        result = EnumSignalPathMgrTerminationReq.OneMegaOhm;
                        break;
                    case EnumSignalPathMgrTermination.FiftyOhmsCoupled:
                        result = EnumSignalPathMgrTerminationReq.FiftyOhmsCoupled;
                        break;
                }

                m_terminationReq.Value = EnumSignalPathMgrTerminationReq.FiftyOhms;

                while (m_termination.Value == oldTerm) {
                    System.Threading.Thread.Sleep(100);
                }
            }
            return result;
        }

        /// <summary>
        /// Only enabled items are kept, each parsed by its name into the termination enum. Items
        /// outside the three known terminations are added as Undefined. The result is null when
        /// there is no termination parameter.
        /// </summary>
        private InputTermination[] GetSupportedTerminations() {
            List<InputTermination> list = null;
            if (m_termination != null) {
                list = new List<InputTermination>();
                EnumerationParameter parameter = m_termination as EnumerationParameter;
                foreach (IEnumerationItem item in parameter.EnumItems) {
                    if (item.Enabled) {
                        EnumSignalPathMgrTermination term = (EnumSignalPathMgrTermination)Enum.Parse(typeof(EnumSignalPathMgrTermination), item.Value.ToString());
                        list.Add(GetTermination(term));
                    }
                }
            }
            if (list != null)
                return list.ToArray();
            return null;
        }

        /// <summary>
        /// Any termination not listed maps to Undefined.
        /// </summary>
        private InputTermination GetTermination(EnumSignalPathMgrTermination term) {
            switch (term) {
                case EnumSignalPathMgrTermination.OneMegaOhm:
                    return InputTermination.OneMegOhms;
                case EnumSignalPathMgrTermination.FiftyOhms:
                    return InputTermination.FiftyOhms;
                case EnumSignalPathMgrTermination.FiftyOhmsCoupled:
                    return InputTermination.Other;
            }
            return InputTermination.Undefined;
        }

        /// <summary>
        /// Any termination not listed falls back to a 50 ohm request.
        /// </summary>
        private EnumSignalPathMgrTerminationReq GetTerminationRequest(EnumSignalPathMgrTermination term) {
            switch (term) {
                case EnumSignalPathMgrTermination.OneMegaOhm:
                    return EnumSignalPathMgrTerminationReq.OneMegaOhm;
                case EnumSignalPathMgrTermination.FiftyOhms:
                    return EnumSignalPathMgrTerminationReq.FiftyOhms;
                case EnumSignalPathMgrTermination.FiftyOhmsCoupled:
                    return EnumSignalPathMgrTerminationReq.FiftyOhmsCoupled;
                default:
                    return EnumSignalPathMgrTerminationReq.FiftyOhms;
            }
        }

        /// <summary>
        /// Applies only to record lengths at or above the threshold. The length is lowered by one
        /// and the method waits up to 100 polls of 20 ms (2 s) for it to take. It then restores the
        /// requested length when controlling acquisition, or the original length otherwise, and
        /// waits up to 2 s again. For example, 2000000 goes to 1999999 and back. Both steps fall
        /// within the window that OnRecordLengthChanged keeps silent when 2000000 was requested.
        /// </summary>
        private void AbortAcquisition() {
            if (m_abortable) {
                if (m_recordLength.Value >= s_recordLengthAbortThreshold) {
                    int oldRecordLength = m_recordLength.Value;
                    int newRecordLength = oldRecordLength - RecordLengthAbortChange;
                    m_recordLength.Value = newRecordLength;

                    for (int i = 0; i < 100 && m_recordLength.Value != newRecordLength; i++) {
                        System.Threading.Thread.Sleep(20);
                    }

                    int revertRecordLength = m_controlAcq ? (int)m_requestedRecordLength : oldRecordLength;
                    m_recordLength.Value = revertRecordLength;

                    for (int i = 0; i < 100 && m_recordLength.Value != revertRecordLength; i++) {
                        System.Threading.Thread.Sleep(20);
                    }
                }
            }
        }

        /// <summary>
        /// Either 0 or 1. It is read from the current length, not the requested one, and both
        /// AbortAcquisition and OnRecordLengthChanged depend on it agreeing between them.
        /// </summary>
        private int RecordLengthAbortChange {
            get {
                if (!m_abortable || m_recordLength.Value < s_recordLengthAbortThreshold)
                    return 0;
                return 1;
            }
        }

        /// <summary>
        /// The registered message is broadcast only when no process with the first name is found
        /// but at least one process named "scope" is running. In any other case this does nothing.
        /// </summary>
        private void ShutdownScope() {
            // If we are running in the context of Tekscope but aborted by shutting down the
            // Lancer software, send the shutdown message to tekscope to shut down the scope.
            IntPtr hWnd = new IntPtr(0xFFFF); //HWND_BROADCAST

            System.Diagnostics.Process currentP = System.Diagnostics.Process.GetCurrentProcess();
            System.Diagnostics.Process[] ps = System.Diagnostics.Process.GetProcessesByName("tekscope");
            // no tekscope processes, but there is a scope process, send the message
            if (ps.Length == 0 && System.Diagnostics.Process.GetProcessesByName("scope").Length > 0) {
                uint msgID = RegisterWindowMessage(scopeShutDownMsg);
                PostMessage(hWnd, msgID, IntPtr.Zero, IntPtr.Zero);
            }
        }
        #endregion

        #region Private Instance Variables
        /// <summary>
        /// Set by OnPowerUpCompleted and waited on by WaitForStartup.
        /// </summary>
        private AutoResetEvent m_started = new AutoResetEvent(false);
        /// <summary>
        /// Holds the registrations for non-channel parameters for the object's whole lifetime.
        /// </summary>
        private ScopeIsdbNotifyHelper m_helper = new ScopeIsdbNotifyHelper();
        /// <summary>
        /// Cleared and refilled by LookupChannelParameters on every input change.
        /// </summary>
        private ScopeIsdbNotifyHelper m_channelHelper = new ScopeIsdbNotifyHelper();

        private ISDBReflection m_isdb;
        private bool m_initialized;
        /// <summary>
        /// These three flags are false until FinishedWithSetupChanges stores them, and they gate
        /// several handlers and reset steps.
        /// </summary>
        private bool m_controlAcq;
        private bool m_controlVert;
        private bool m_controlSF;

        private InstGpibBus m_myBoard;
        private GpibDevice m_gpibDevice;

        /// <summary>
        /// Used as the termination to request on a new channel when no termination has been read
        /// yet.
        /// </summary>
        private EnumSignalPathMgrTermination m_cachedTermination = EnumSignalPathMgrTermination.FiftyOhms;

        /// <summary>
        /// The -1 values are sentinels that no real range matches, so the first notification always
        /// raises the range events.
        /// </summary>
        private int m_maxRecordLength = -1;
        private int m_minRecordLength = -1;
        private double m_maxSamplingRate = -1;
        private double m_minSamplingRate = -1;
        private double m_samplingRate = -1;
        private string m_nomenclature = string.Empty;
        private string m_sn = string.Empty;

        private bool m_disposing;
        /// <summary>
        /// Gates both AbortAcquisition and RecordLengthAbortChange. It is true from construction.
        /// </summary>
        private bool m_abortable = true;

        private AcqMgrDpoState m_dpoState;
        private DoubleListParameter m_rawSampleRate;
        private LongListParameter m_recordLength;
        private AcqMgrUIrepet m_samplingMode;
        private HorzCmdrHorzModel m_horzMode;
        private AcqMgrRunStop m_runStop;
        private AcqMgrRunStopIndicator m_runIndicator;
        private AcqMgrStopAfter m_singleShot;
        private UtilityMgrScopePowerupComplete m_powerUp;
        private SetupMgrFactoryInit m_setupToDefaults;
        private DoubleParameter m_horzPosition;

        // Acquisition Parameters
        private AcqMgrDpoState m_fastAcq;
        private HorzCmdrAcqMode m_acqMode;
        private AcqMgrFastFrameMode m_fastFrame;

        // Vertical Parameters
        private CalFilterAllowed m_DSPFilterEnable;
        private FloatParameter m_bwParam;
        private FloatParameter m_bwRequest;
        private SignalPathMgrTermination m_termination;
        private SignalPathMgrTerminationReq m_terminationReq;
        private FloatParameter m_verticalScale;
        private SignalPathMgrCoupling m_coupling;
        private WfmMgrState m_channelDisplay;
        private StringParameter m_probeType;
        private LongParameter m_bwSelect;
        /// <summary>
        /// The last seen scale of the selected channel, carried over to the next selected channel.
        /// </summary>
        private float m_cachedVerticalScale;
        private double m_bw;
        int m_numChannels;

        SourceOfData m_selectedInput;

        InputTermination[] m_supportedTerminations;
        ISourceOfData[] m_availableInputs;

        /// <summary>
        /// The last length given through RecordLength, and zero until then. It anchors the
        /// suppression window in OnRecordLengthChanged and the restore in AbortAcquisition.
        /// </summary>
        long m_requestedRecordLength;

        OptionMaskWrapper m_optionMask;

        /// <summary>
        /// The -100 value is a sentinel outside the 0 to 100 range, so the first position
        /// notification always raises the event.
        /// </summary>
        private int m_lastHorzPosition = -100;
        #endregion

        #region SourceOfData member class
        /// <summary>
        /// Holds fixed values set at construction. ID is what every selection comparison uses, and
        /// ChannelNumber is also the entry's position in InputsAvailable.
        /// </summary>
        private class SourceOfData : ISourceOfData {
            private string descr;
            private string id;
            private int channelNumber;
            private bool isHW;

            public SourceOfData(string descr, string id, int channelNumber, bool isHW) {
                this.descr = descr;
                this.id = id;
                this.channelNumber = channelNumber;
                this.isHW = isHW;
            }

            #region ISourceOfData Members

            public int ChannelNumber {
                get { return channelNumber; }
            }
            public string Description {
                get { return descr; }
            }
            public string ID {
                get { return id; }
            }

            public bool IsHardwareSource {
                get { return isHW; }
            }

            #endregion
        }
        #endregion
    }
    #endregion
}
