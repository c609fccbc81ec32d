namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System.Collections.Generic;
    using System.Threading;
    using Zalrotor.RF.Lancer.DSPLWrapper;
    using Zalrotor.RF.RSA.Shared;

    public partial class DataSource
    {
        /// <summary>
        /// The state table holds a row for every State value, in enum order; the downconverters
        /// (the transfer's and the settings' queries'), the buffers, the status condition lists
        /// and the locks are made here.
        /// </summary>
        public DataSource()
        {
            m_dif = new DigitalIQDownconverterDSP();
            m_queryDif = new DigitalIQDownconverterDSP();
            m_realArray = new FloatArray();
            m_iqBuffer = new IQArray();
            m_statusConditionList = new List<IStatusCondition>();
            m_dataConditions = new List<IStatusCondition>();
            m_formatter = new FormattedDoubleNumber();
            m_settingsChanged = new AutoResetEvent(false);
            m_dataCacheLock = new object();
            m_stateTbl = new StateTbl[(int)State.WaitForDigitizerStop + 1];
            m_stateTbl[(int)State.None].Init(null, OnWhileNoneState, OnExitNoneState, NextNoneState);
            m_stateTbl[(int)State.Init].Init(OnEnterInitState, OnWhileInitState, OnExitInitState, NextInitState);
            m_stateTbl[(int)State.Exit].Init(OnEnterExitState, OnWhileExitState, OnExitExitState, NextExitState);
            m_stateTbl[(int)State.Stopped].Init(OnEnterStoppedState, OnWhileStoppedState, OnExitStoppedState, NextStoppedState);
            m_stateTbl[(int)State.WaitForAcquisition].Init(OnEnterWaitForAcquisitionState, OnWhileWaitForAcquisitionState, OnExitWaitForAcquisitionState, NextWaitForAcquisitionState);
            m_stateTbl[(int)State.GetData].Init(OnEnterGetDataState, OnWhileGetDataState, OnExitGetDataState, NextGetDataState);
            m_stateTbl[(int)State.WaitForAcknowledge].Init(OnEnterWaitForAcknowledgeState, OnWhileWaitForAcknowledgeState, OnExitWaitForAcknowledgeState, NextWaitForAcknowledgeState);
            m_stateTbl[(int)State.WaitForDigitizerStop].Init(OnEnterWaitForDigitizerStopState, OnWhileWaitForDigitizerStopState, OnExitWaitForDigitizerStopState, NextWaitForDigitizerStopState);
        }

        /// <summary>
        /// Starts the state machine thread; Init waits for InitializationCompleteFlag, so it is set
        /// first, as the analysis state machines do.
        /// </summary>
        public override bool Initialize()
        {
            InitializationIsComplete();
            return base.Initialize();
        }
    }
}
