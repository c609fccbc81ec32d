/*
 * Builds the acquisition source state machine. It records whether the machine starts suspended,
 * starts its suspend and resume bookkeeping lists empty, and fills a state table of enter, while,
 * exit and next handlers indexed by each AcquisitionSourceState value. StateName turns a state
 * back into its enum name.
 */
using System.Collections.Generic;
using System.Threading;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public partial class AcquisitionSourceStateMachine
    {
        /// <summary>
        /// Builds the state table (one row per AcquisitionSourceState, in enum order); a machine
        /// made suspended stays in Stopped until resumed.
        /// </summary>
        public AcquisitionSourceStateMachine(bool suspended)
        {
            m_initiallySuspended = suspended;
            m_dataSourceMachines = new DataSourceMachinesInfoList();
            m_dataSourceStateMachineLatestStopSent = DataSourceStateMachine.StopWhen.Invalid;
            m_waitingForSuspendEvents = new List<AutoResetEvent>();
            m_suspendReasons = new List<int>();
            m_pendingSuspendReasons = new List<int>();
            m_pendingResumeReasons = new List<int>();
            // The table is as long as the highest state value plus one, and a row is found by
            // casting the state to int, so the table relies on WaitForDataSources being the last
            // value.
            m_stateTbl = new StateTbl[(int)AcquisitionSourceState.WaitForDataSources + 1];
            // The None row has no enter handler, only while, exit and next handlers.
            m_stateTbl[(int)AcquisitionSourceState.None].Init(null, OnWhileNoneState, OnExitNoneState, NextNoneState);
            m_stateTbl[(int)AcquisitionSourceState.Init].Init(OnEnterInitState, OnWhileInitState, OnExitInitState, NextInitState);
            m_stateTbl[(int)AcquisitionSourceState.Exit].Init(OnEnterExitState, OnWhileExitState, OnExitExitState, NextExitState);
            m_stateTbl[(int)AcquisitionSourceState.Stopped].Init(OnEnterStoppedState, OnWhileStoppedState, OnExitStoppedState, NextStoppedState);
            m_stateTbl[(int)AcquisitionSourceState.SetupHardware].Init(OnEnterSetupHardwareState, OnWhileSetupHardwareState, OnExitSetupHardwareState, NextSetupHardwareState);
            m_stateTbl[(int)AcquisitionSourceState.Run].Init(OnEnterRunState, OnWhileRunState, OnExitRunState, NextRunState);
            m_stateTbl[(int)AcquisitionSourceState.WaitForDataSources].Init(OnEnterWaitForDataSourcesState, OnWhileWaitForDataSourcesState, OnExitWaitForDataSourcesState, NextWaitForDataSourcesState);
        }

        /// <summary>Name of a state: the name of its AcquisitionSourceState value.</summary>
        public override string StateName(AnState state)
        {
            // An AnState value that matches no AcquisitionSourceState name comes back as its
            // number, as enum ToString does.
            return ((AcquisitionSourceState)state).ToString();
        }
    }
}
