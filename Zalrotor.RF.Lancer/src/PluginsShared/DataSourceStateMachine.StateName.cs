/*
 * Builds the data source state machine. It keeps its acquisition source machine as parent, starts
 * with no suspend reasons and an Invalid stop setting, and binds each notification handler to a
 * delegate field. It then fills a state table of enter, while, exit and next handlers indexed by
 * each DataSourceState value. StateName turns a state back into its enum name.
 */
using System.Collections.Generic;
using System.Threading;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public partial class DataSourceStateMachine
    {
        /// <summary>
        /// A data source machine of the given acquisition source machine (may be null): the
        /// notification delegates run on the machine's thread; one state table row per
        /// DataSourceState, in enum order.
        /// </summary>
        public DataSourceStateMachine(AcquisitionSourceStateMachine parent)
        {
            m_parentMachine = parent;
            // Starts unsignalled; as an AutoResetEvent, each Set releases one waiter and then
            // resets itself.
            m_initializedEvent = new AutoResetEvent(false);
            m_suspendReasons = new List<int>();
            m_stopWhen = StopWhen.Invalid;
            // Each notification handler is wrapped in a delegate once, here at construction.
            m_runDelegate = OnRunNotify;
            m_stopDelegate = OnStopNotify;
            m_acqSrcRunStopDelegate = OnAcqSourceRunStop;
            m_dataSyncCompleteDelegate = OnDataSyncComplete;
            m_dataSyncEnableDelegate = OnDataSyncEnabled;
            m_actionEnableDelegate = OnActionEnabled;
            m_suspendDelegate = OnRequestSuspend;
            m_resumeDelegate = OnRequestResume;
            m_digitizerStoppedDelegate = OnDigitizerStopped;
            m_dataAvailableDelegate = OnDataAvailable;
            m_actionCompleteDelegate = OnActionComplete;
            m_finishedWithDataDelegate = OnFinishedWithData;
            // The table is as long as the highest state value plus one and is indexed by casting a
            // state to int, so it relies on WaitForAction being the last value.
            m_stateTbl = new StateTbl[(int)DataSourceState.WaitForAction + 1];
            // The None row has no enter handler, only while, exit and next handlers.
            m_stateTbl[(int)DataSourceState.None].Init(null, OnWhileNoneState, OnExitNoneState, NextNoneState);
            m_stateTbl[(int)DataSourceState.Init].Init(OnEnterInitState, OnWhileInitState, OnExitInitState, NextInitState);
            m_stateTbl[(int)DataSourceState.Exit].Init(OnEnterExitState, OnWhileExitState, OnExitExitState, NextExitState);
            m_stateTbl[(int)DataSourceState.WaitForDigitizerStop].Init(OnEnterWaitForDigitizerStopState, OnWhileWaitForDigitizerStopState, OnExitWaitForDigitizerStopState, NextWaitForDigitizerStopState);
            m_stateTbl[(int)DataSourceState.Stopped].Init(OnEnterStoppedState, OnWhileStoppedState, OnExitStoppedState, NextStoppedState);
            m_stateTbl[(int)DataSourceState.WaitForAcquisition].Init(OnEnterWaitForAcquisitionState, OnWhileWaitForAcquisitionState, OnExitWaitForAcquisitionState, NextWaitForAcquisitionState);
            m_stateTbl[(int)DataSourceState.GetData].Init(OnEnterGetDataState, OnWhileGetDataState, OnExitGetDataState, NextGetDataState);
            m_stateTbl[(int)DataSourceState.WaitForFinishedWithData].Init(OnEnterWaitForFinishedWithDataState, OnWhileWaitForFinishedWithDataState, OnExitWaitForFinishedWithDataState, NextWaitForFinishedWithDataState);
            m_stateTbl[(int)DataSourceState.WaitForSync].Init(OnEnterWaitForSyncState, OnWhileWaitForSyncState, OnExitWaitForSyncState, NextWaitForSyncState);
            m_stateTbl[(int)DataSourceState.WaitForAction].Init(OnEnterWaitForActionState, OnWhileWaitForActionState, OnExitWaitForActionState, NextWaitForActionState);
        }

        /// <summary>Name of a state: the name of its DataSourceState value.</summary>
        public override string StateName(AnState state)
        {
            // Values that match no DataSourceState name come back as their number.
            return ((DataSourceState)state).ToString();
        }
    }
}
