namespace Zalrotor.RF.RSA.RTL
{
    using Zalrotor.RF.RSA.Shared;

    public partial class DataStateMachine
    {
        /// <summary>
        /// Initializes a new instance of the DataStateMachine class, a data machine of the given
        /// control machine (may be null). The state table holds a row for every DataAnState value
        /// in enum order. The machine starts runnable; derived machines add their own conditions.
        /// </summary>
        /// <param name="parent">The parent control machine.</param>
        public DataStateMachine(ControlStateMachine parent)
        {
            this.m_parentMachine = parent;
            this.ThreadSafeSet(ref this.m_runnable, true);
            this.m_stateTbl = new StateTbl[(int)DataAnState.Sync + 1];
            this.m_stateTbl[(int)DataAnState.None].Init(null, this.OnWhileNoneState, this.OnExitNoneState, this.NextNoneState);
            this.m_stateTbl[(int)DataAnState.Init].Init(this.OnEnterInitState, this.OnWhileInitState, this.OnExitInitState, this.NextInitState);
            this.m_stateTbl[(int)DataAnState.Exit].Init(this.OnEnterExitState, this.OnWhileExitState, this.OnExitExitState, this.NextExitState);
            this.m_stateTbl[(int)DataAnState.Stopped].Init(this.OnEnterStoppedState, this.OnWhileStoppedState, this.OnExitStoppedState, this.NextStoppedState);
            this.m_stateTbl[(int)DataAnState.Run].Init(this.OnEnterRunState, this.OnWhileRunState, this.OnExitRunState, this.NextRunState);
            this.m_stateTbl[(int)DataAnState.RunWaitData].Init(this.OnEnterRunWaitDataState, this.OnWhileRunWaitDataState, this.OnExitRunWaitDataState, this.NextRunWaitDataState);
            this.m_stateTbl[(int)DataAnState.RunProcessData].Init(this.OnEnterRunProcessDataState, this.OnWhileRunProcessDataState, this.OnExitRunProcessDataState, this.NextRunProcessDataState);
            this.m_stateTbl[(int)DataAnState.Sync].Init(this.OnEnterSyncState, this.OnWhileSyncState, this.OnExitSyncState, this.NextSyncState);
        }

        /// <summary>
        /// Gets the name of a state.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <returns>The state name.</returns>
        public override string StateName(AnState state)
        {
            return ((DataAnState)state).ToString();
        }
    }
}
