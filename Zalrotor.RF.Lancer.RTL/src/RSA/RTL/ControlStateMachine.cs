using System;
using System.Collections;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RTL
{
	/// <summary>
	/// <para>An abstract base class from which derives more specific objects.</para>
	/// </summary>
	public abstract partial class ControlStateMachine : ThreadStateMachine, ITimeContext
	{
		/// <summary>
		/// <para>An <see cref="EventHandler"/> to support the notification of any observers that the machine has stopped.</para>
		/// </summary>
		public event EventHandler Stopped;

		protected class DataMachinesInfo
		{
			public DataStateMachine Machine;
			public bool Stopped;
			public bool ControlRunStopSent;

			public DataMachinesInfo(DataStateMachine machine)
			{
				Machine = machine;
				Stopped = true;
			}
		}

		/// <summary>
		/// <para>The valid control state machine states.</para>
		/// </summary>
		public enum ControlAnState
		{
			None = 0,
			Init,
			Exit,
			Dispatch,
			Setup,
			Run,
			WaitSourcesStopped,
			WaitDataMachines
		}

		protected ControlStateMachine()
		{
			// State table is indexed by casting the state to int, so it holds a row for every
			// ControlAnState value in enum order, None, Init and Exit running the base functions.
			m_stateTbl = new StateTbl []
			{
				new StateTbl( AnState.None,                               AnState.None, new OnWhileDelegate( this.OnWhileNoneState ),              null,                      this.OnExitNoneState,    null               ),
				new StateTbl( (AnState)ControlAnState.Init,               AnState.None, new OnWhileDelegate( this.OnWhileInitState ),              this.OnEnterInitState,     this.OnExitInitState,    null               ),
				new StateTbl( (AnState)ControlAnState.Exit,               AnState.None, new OnWhileDelegate( this.OnWhileExitState ),              this.OnEnterExitState,     this.OnExitExitState,    null               ),
				new StateTbl( (AnState)ControlAnState.Dispatch,           (AnState)ControlAnState.Init, new OnWhileDelegate( this.OnWhileDispatchState ),       this.OnEnterDispatchState, this.OnExitDispatchState, "Idle"             ),
				new StateTbl( (AnState)ControlAnState.Setup,              (AnState)ControlAnState.Init, new OnWhileDelegate( this.OnWhileSetupState ),          this.OnEnterSetupState,    this.OnExitSetupState,    "Setting Up"      ),
				new StateTbl( (AnState)ControlAnState.Run,                (AnState)ControlAnState.Init, new OnWhileDelegate( this.OnWhileRunState ),            this.OnEnterRunState,      this.OnExitRunState,      "Starting"        ),
				new StateTbl( (AnState)ControlAnState.WaitSourcesStopped, (AnState)ControlAnState.Init, new OnWhileDelegate( this.OnWhileWaitSourcesStoppedState ), this.OnEnterWaitSourcesStoppedState, this.OnExitWaitSourcesStoppedState,     "Waiting for Sources to Stop" ),
				new StateTbl( (AnState)ControlAnState.WaitDataMachines,   (AnState)ControlAnState.Init, new OnWhileDelegate( this.OnWhileWaitForDataMachinesState ), this.OnEnterWaitForDataMachinesState, this.OnExitWaitForDataMachinesState,     "Waiting for Data Machines to Stop" ),
			};
		}

		#region Standard interface
		// Standard access method to attach to event chain.
		//
		public void AddDataMachine(DataStateMachine machine)
		{
			if(!HaveDataMachine(machine))
			{
				InternalAddDataMachine(machine);
			}
		}

		// Standard access method to attach to event chain.
		//
		public void RemoveDataMachine(DataStateMachine machine)
		{
			// The machine is disposed even if it was never added.
			machine.Dispose();

			if(HaveDataMachine(machine))
			{
				InternalRemoveDataMachine(machine);
			}
		}

		/// <summary>
		/// <para>Notify this state machine from any thread that a data machine has stopped.</para>
		/// </summary>
		/// <param name="machineId"></param>
		/// <param name="stopMessageId"></param>
		internal void SendDataMachineStoppedMessage(int machineId, int stopMessageId)
		{
			BlindInvoke(m_dataMachineStoppedDelegate, new object[] { machineId, stopMessageId });
		}

		#endregion Standard interface

		#region Private variables

		private delegate void IntIntDelegate(int dataMachineIndex, int stopMessageId);

		// Dictate the workings of the state machine.
		//
		private int m_goingAroundAgainCount = 0;
		private ControlAnState m_curState       = ControlAnState.Init;
		private ControlAnState m_prevState      = ControlAnState.None;
		private StateTbl[]     m_stateTbl;

		// Determine the state of the state machine flags.
		//
		private int      m_runRcv = 0;
		private int      m_suspend = 0;
		private int      m_resume = 0;
		private int      m_abort = 0;
		private int      m_endNotify = 0;
		private volatile int      m_notifyMsgId;
		private int      m_paramChanged = 0;
		private int      m_paramChangedSetupOnly = 0;
		private int      m_runChanged = 0;
		private int      m_singleShot = 0;
		private int      m_reanalysisActive = 0;
		private ReanalysisSelection m_reanalyseWhat = ReanalysisSelection.None; // affects Setup and Run state

		private bool     m_reanalysisNotifyReceived = false;
		private bool     m_reanalyseStop = false;
		private bool     m_reanalysePause = false;
		private bool     m_reanalysisContinue = false;
		private bool     m_reanalysisRestart = false;

		private bool     m_externalAbort = false;
		private bool     m_readyForSetup = false;
		private int      m_stopMessageId = 0;
		private bool     m_setupParamChanged = true;
		private bool     m_setupOnlyParamChanged = true;
		private bool     m_stoppedMyself = false;
		private ClientContext m_paramChangedOriginator = null; // who did the param change

		private DataStateMachine.StopWhen m_dataMachinesLatestStopSent = DataStateMachine.StopWhen.Invalid;
		private ArrayList m_dataMachines = new ArrayList();
		private IntIntDelegate m_dataMachineStoppedDelegate;
		#endregion

		/// <summary>
		/// <para>Override Name and return the thread name.</para>
		/// </summary>
		public override string Name
		{
			get
			{
				return "Control" + this.Index;
			}
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>Return the starting state of the state machine.</para>
		/// </summary>
		/// <returns><para>If <see cref="StateMachineBase.InitializationCompleteFlag"/> is true, return <see cref="ControlAnState.Dispatch"/>.</para>
		/// <para>Otherwise return <see cref="ControlAnState.Init"/>.</para></returns>
		protected override AnState NextInitState()
		{
			if(this.InitializationCompleteFlag)
			{
				return (AnState)ControlAnState.Dispatch;
			}
			else
			{
				return (AnState)ControlAnState.Init;
			}
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>The getter and setter for the Current State member of the .</para>
		/// </summary>
		public override AnState CurState
		{ 
			get
			{ 
				return (AnState)m_curState;
			} 
			set
			{ 
				m_curState = (ControlAnState)value;
			} 
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>The getter and setter for the Prev State member of the .</para>
		/// </summary>
		public override AnState PrevState
		{ 
			get
			{ 
				return (AnState)m_prevState;
			} 
			set
			{ 
				m_prevState = (ControlAnState)value;
			} 
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>Accessor function to return the state table entry for the specified .</para>
		/// </summary>
		/// <param name="state">The state machine state for which to provide a state table entry</param>
		/// <returns><para>The state table entry corresponding to the current state of the state machine.</para><para>Each state machine
		/// must provide this function.</para></returns>
		protected override StateTbl StateTableEntry(AnState state)
		{
			return m_stateTbl[(int)state];
		}

		/// <summary>
		/// <para>Get the name of the current state of this state machine.</para>
		/// </summary>
		public override string CurStateName
		{
			get
			{
				return ((ControlAnState)m_curState).ToString();
			}
		}

		/// <summary>
		/// <para>Get the name of the previous state of this state machine.</para>
		/// </summary>
		public override string PrevStateName
		{
			get
			{
				return ((ControlAnState)m_prevState).ToString();
			}
		}



		/// <summary>
		/// <para><b>STATIC</b></para> <para>
		/// The virtual pure function to return <b>true</b> if the state represents a miscellaneous
		/// (sub-atomic ) wait.</para>
		/// </summary>
		/// <param name="state">An <see cref="AnState"/> value</param>
		/// <returns><para>Return <b>true</b> if the state represents a miscellaneous
		/// (sub-atomic ) wait.</para></returns>
		public override bool IsWaitState(AnState state)
		{
			ControlAnState stateEnum = (ControlAnState)state;

			switch(stateEnum)
			{
				case ControlAnState.Init:
					if(this.InitializationCompleteFlag)
					{
						return false;
					}
					else
					{
						return true;
					}

				case ControlAnState.Dispatch:
				case ControlAnState.Run:
				case ControlAnState.WaitSourcesStopped:
				case ControlAnState.WaitDataMachines:
					return true;

				default:
					return false;
			}
		}

		#region Base state machine framework

		/// <summary>
		/// <para><b>VIRTUAL</b></para> <para><b>STATIC</b></para> <para>A virtual function to allow derived classes to perform common actions on every
		/// state transition. Please note. If you want the actions to occur once on Entry to 
		/// a state, check the entering state. If you want the actions to occur once on exit 
		/// from a state, check the prevous state. </para>
		/// </summary>
		/// <param name="enteringState">The state being entered</param>
		/// <param name="prevState">The state being exited</param>
		protected override void MeasOnEnterState(AnState enteringState, AnState prevState)
		{
			base.MeasOnEnterState(enteringState, prevState);
			// Entering Exit disposes every data machine; MeasExit disposes them again and clears
			// the list.
			if(enteringState == (AnState)ControlAnState.Exit)
			{
				SendExitToDataMachines();
			}
		}

		/// <summary>
		/// <para><b>VIRTUAL</b></para> <para><b>STATIC</b></para> <para>
		/// A virtual function called to allow derived classes to cleanup in preparation for exiting the state machine.</para>
		/// </summary>
		protected override void MeasExit()
		{
			for(int i = 0; i < this.DataMachines.Count; i++)
			{
				DataMachinesInfo info = this.DataMachines[i] as DataMachinesInfo;
				DataStateMachine machine = null;
				if(info != null && (machine = info.Machine) != null)
				{
					machine.Dispose();
				}
			}
			this.DataMachines.Clear();

			base.MeasExit();
		}

		/// <summary>
		/// <para><b>VIRTUAL</b> <b>STATIC</b></para> <para>A virtual function to be overridden by a derived class to provide companion state machine initialization.</para>
		/// </summary>
		/// <returns><para>Returns <see cref="ControlAnState.Dispatch"/>.</para></returns>
		protected override AnState MeasInit()
		{
			base.MeasInit();
			m_dataMachineStoppedDelegate = new IntIntDelegate(OnDataMachineStopped);
			
			// ALWAYS ADD *CODE* IN THIS METHOD.
			return (AnState)ControlAnState.Dispatch;
		}

		/// <summary>
		/// <para><b>VIRTUAL</b></para> <para><b>STATIC</b></para> <para>A virtual function to be called from _MeasDispatch() to allow derived classes
		/// to perform custom Dispatch state processing.</para>
		/// </summary>
		protected virtual void MeasDispatch()
		{
			//
			// Insert control derived room custom code here...
			//
			// No call to base class or needed.
			//
			if(!RunRcvFlag)
			{
				SendControlStopToDataMachines();
			}
		}

		/// <summary>
		/// <para><b>VIRTUAL</b></para> <para><b>STATIC</b></para> <para>A virtual function to be called from _MeasSetup() to allow derived classes
		/// to do custom Setup stuff.</para>
		/// </summary>
		protected virtual ControlAnState MeasSetup()
		{
			//
			// Insert control derived room custom code here...
			//
			// NOTE: No RevertToBase and No CALL BACK TO BASE CLASS.
			//
			return ControlAnState.Setup;
		}

		/// <summary>
		/// <para><b>VIRTUAL</b></para> <para><b>STATIC</b></para> <para>A virtual function to be called from _MeasRun() to allow derived classes
		/// to do custom "Run" stuff.</para>
		/// </summary>
		protected virtual void MeasRun()
		{
			//
			// Insert control derived room custom code here...
			//
			// No call to base class needed.
			//
		}

		/// <summary>
		/// <para><b>VIRTUAL</b></para> <para><b>STATIC</b></para> <para>A virtual function to be called from _MeasWaitSourcesStopped() to allow derived classes
		/// to do custom "WaitSourcesStopped" stuff.</para>
		/// </summary>
		protected virtual ControlAnState MeasWaitSourcesStopped()
		{
			//
			// Insert control derived room custom code here...
			//
			// No call to base class needed. Return 'WaitSourcesStopped'.
			//
			return ControlAnState.WaitSourcesStopped;
		}

		/// <summary>
		/// <para><b>VIRTUAL</b></para> <para><b>STATIC</b></para> <para>A virtual function to be called from
		/// _MeasWaitForDataMachines() to allow derived classes to do custom "WaitForDataMachines"
		/// stuff.</para>
		/// </summary>
		protected virtual void MeasWaitForDataMachines()
		{
			//
			// Insert control derived room custom code here...
			//
			// No call to base class or needed.
			//
		}

		/// <summary>
		/// <para><b>VIRTUAL</b></para> <para><b>STATIC</b></para> <para>A virtual function to call MeasDispatch()</para>
		/// </summary>
		/// <returns><para>Returns <see cref="ControlAnState.Dispatch"/>.</para></returns>
		protected virtual ControlAnState _MeasDispatch()
		{
			MeasDispatch();
			return ControlAnState.Dispatch;
		}

		/// <summary>
		/// <para><b>VIRTUAL</b></para> <para><b>STATIC</b></para> <para>A virtual function to call MeasSetup()</para>
		/// </summary>
		/// <returns><para>Returns the state returned by MeasSetup().</para></returns>
		protected virtual ControlAnState _MeasSetup()
		{
			return MeasSetup();
		}

		/// <summary>
		/// <para><b>VIRTUAL</b></para> <para><b>STATIC</b></para> <para>A virtual function to call MeasRun()</para>
		/// </summary>
		/// <returns><para>Returns <see cref="ControlAnState.Run"/>.</para></returns>
		protected virtual ControlAnState _MeasRun()
		{
			MeasRun();
			return ControlAnState.Run;
		}

		/// <summary>
		/// <para><b>VIRTUAL</b></para> <para><b>STATIC</b></para> <para>A virtual function to call MeasWaitSourcesStopped()</para>
		/// </summary>
		/// <returns><para>Returns the state returned by MeasWaitSourcesStopped().</para></returns>
		protected virtual ControlAnState _MeasWaitSourcesStopped()
		{
			return MeasWaitSourcesStopped();
		}

		/// <summary>
		/// <para><b>VIRTUAL</b></para> <para><b>STATIC</b></para> <para>A virtual function to call MeasWaitForDataMachines()</para>
		/// </summary>
		/// <returns><para>Returns <see cref="ControlAnState.WaitDataMachines"/>.</para></returns>
		protected virtual ControlAnState _MeasWaitForDataMachines()
		{
			MeasWaitForDataMachines();
			return ControlAnState.WaitDataMachines;
		}
		#endregion Base state machine framework

		#region Message Handling

		// Control the state machine from any thread.
		//
		/// <summary>
		/// <para>
		/// Toggle the boolean flags necessary to run this state machines.  
		/// Called from the application layer. </para>
		/// </summary>
		public void OnBeginNotify()
		{
			EndNotifyFlag = false;
		}

		// Signal end of task
		//
		/// <summary>
		/// <para>Toggle the boolean flags necessary to signal the end of processing.</para>
		/// </summary>
		/// <param name="notifyMessageId"></param>
		public void OnEndNotify(int notifyMessageId)
		{
			EndNotifyFlag = true;
			NotifyMessageId = notifyMessageId;
		}

		/// <summary>
		/// <para>
		/// Toggle the boolean flags necessary to run this state machine when sent a toggle run/stop message.
		/// </para>
		/// </summary>
		/// <param name="runstop"></param>
		public void OnRunStopNotify(bool runstop)
		{
			// Only a real change sets the run-changed flag, so repeated identical requests do not
			// restart anything.
			if(runstop != RunRcvFlag)
			{
				RunRcvFlag = runstop;
				RunChangedFlag = true;
			}
		}

		/// <summary>
		/// <para>
		/// Toggle the boolean flags necessary to run/not run this state machine when sent a suspend/resume message.
		/// </para>
		/// </summary>
		/// <param name="suspend"></param>
		public void OnSuspendNotify(bool suspend)
		{
			SuspendFlag = suspend;

			// Leaving suspension is treated as an external abort so the current run is discarded
			// and restarted with fresh settings.
			if( !suspend )
			{
				ExternalAbort = true;
				AbortFlag  = true;
			}
		}

		/// <summary>
		/// <para>
		/// Toggle the boolean flags necessary to run/not run this state machine when sent a suspend/resume message.
		/// </para>
		/// </summary>
		/// <param name="resume"></param>
		public void OnResumeNotify(bool resume)
		{
			// A resume is ignored while an abort is pending, unless this machine stopped itself.
			if(!AbortFlag || m_stoppedMyself)
			{
				ResumeFlag = resume;
			}
		}

		/// <summary>
		/// <para>
		/// Toggle the boolean flags necessary to run/not run this state machine when sent a suspend/resume message.
		/// </para>
		/// </summary>
		/// <param name="abort"></param>
		public void OnAbortNotify(bool abort)
		{
			if(abort)
			{
				ExternalAbort = true;
				AbortFlag = abort;
			}
		}

		/// <summary>
		/// <para>Set up reanalysis</para>
		/// </summary>
		public void OnReAnalysisActive(ReanalysisSelection which, bool restart)
		{
			// Reanalysis is accepted only while stopped; the external abort forces the current
			// cycle back to Dispatch.
			if( !RunRcvFlag )
			{
				ReanalyseWhat = which;
				ReAnalysisActiveFlag = true;
				// A stop asked of the replay this request replaces is done by the abort below;
				// kept, Dispatch would carry it into this replay and abort it.
				ReanalyseStopFlag = false;
				m_reanalysisNotifyReceived = true;

				if(restart)
				{
					ReanalysePauseFlag = false;
				}

				ExternalAbort = true;
				AbortFlag = true;
			}
		}

		/// <summary>
		/// <para>Turn off reanalysis</para>
		/// </summary>
		public void OnReanalyseStop(bool pause)
		{
			if(ReAnalysisActiveFlag || ReanalysePauseFlag)
			{
				ReanalyseStopFlag = true;
				ReanalysePauseFlag = pause;

				RunStateMachine();
			}
		}

		/// <summary>
		/// <para>Handle receipt of single shot message</para>
		/// </summary>
		public void OnSingleShotNotify(bool val)
		{
			// Repeated identical single-shot settings are not resent to the data machines.
			if(val != SingleShotFlag)
			{
				SingleShotFlag = val;
				SendSingleShotToDataMachines(val);
			}
		}

		/// <summary>
		/// <para>
		/// Toggle the boolean flags necessary to run this state machines.
		/// Called from the application layer.
		/// </para>
		/// </summary>
		/// <param name="setupOnly"></param>
		/// <param name="abort"></param>
		public void OnParamChangedNotify(bool setupOnly, bool abort)
		{
			// The setup-only flag is only ever lowered here; a setup-only change keeps any earlier
			// full change pending.
			if(!setupOnly)
			{
				ParamChangedSetupOnlyFlag = setupOnly;
			}
			ParamChangedFlag = true;
			if(abort)
			{
				AbortFlag = abort;
			}
		}

		/// <summary>
		/// <para>Handle notification that a data machine has stopped.</para>
		/// </summary>
		/// <param name="dataMachineIndex"></param>
		/// <param name="stopMessageId"></param>
		public void OnDataMachineStopped(int dataMachineIndex, int stopMessageId)
		{
			foreach(DataMachinesInfo info in m_dataMachines)
			{
				if(info.Machine.Index == dataMachineIndex)
				{
					// A stop report carrying an older id belongs to a run that has since been
					// restarted, so it must not mark the machine stopped; the state machine is
					// still kicked either way.
					if(m_stopMessageId != stopMessageId)
					{
						break; // Message out of date.
					}
					info.Stopped = true;
					break;
				}
			}
			RunStateMachine();
		}

		#region Control

		/// <summary>
		/// <para>
		/// Toggle the boolean flags necessary to indicate exit. 
		/// Called from the application layer.
		/// </para>
		/// </summary>
		public void OnExitNotify()
		{
			ExitRcvFlag = true;
			ParamChangedFlag = true;
		}
		#endregion Control

		#endregion Message Handling

		#region Attributes

		#region Leave these in Control.cs (see comments)

		/// <summary>
		/// <para>QA Access function to determine if re-analysis is enabled</para>
		/// </summary>
		public virtual bool ReAnalysisEnabledFlag
		{
			get
			{
				return true;
			}
		}

		// Called from Host Program
		//
		/// <summary>
		/// <para>
		/// True... if we are reanalyzing.
		/// </para>
		/// </summary>
		public bool ReAnalysisActiveFlag
		{
			get
			{
				return ThreadSafeGet(ref m_reanalysisActive);
			}
			set
			{
				ThreadSafeSet(ref m_reanalysisActive, value);
			}
		}

		/// <summary>
		/// <para>
		/// True... if we are continuing reanalyzing.
		/// </para>
		/// </summary>
		public bool ReAnalysisContinueFlag
		{
			get
			{
				return m_reanalysisContinue;
			}
			set
			{
				m_reanalysisContinue = value;
			}
		}

		/// <summary>
		/// <para>
		/// Pause/Stop for re-analysis.
		/// </para>
		/// </summary>
		public bool ReAnalysisRestartFlag
		{
			get
			{
				return m_reanalysisRestart;
			}
			set
			{
				m_reanalysisRestart = value;
			}
		}

		/// <summary>
		/// <para>
		/// What to reAnalyse.
		/// </para>
		/// </summary>
		public ReanalysisSelection ReanalyseWhat
		{
			get
			{
				return m_reanalyseWhat;
			}
			set
			{
				m_reanalyseWhat = value;
			}
		}

		/// <summary>
		/// <para>
		/// True... if re-analysis is to be stopped.
		/// </para>
		/// </summary>
		public bool ReanalyseStopFlag
		{
			get
			{
				return m_reanalyseStop;
			}
			set
			{
				m_reanalyseStop = value;
			}
		}

		/// <summary>
		/// <para>
		/// True... if re-analysis is to be paused.
		/// </para>
		/// </summary>
		public bool ReanalysePauseFlag
		{
			get
			{
				return m_reanalysePause;
			}
			set
			{
				m_reanalysePause = value;
			}
		}

		/// <summary>
		/// <para>
		/// True... if the user requested a parameter ( user requested a parameter other than 'Run/Stop'
		/// (sampling or acquisition settings typically).
		/// </para>
		/// </summary>
		public bool SetupParameterHasChanged
		{
			get
			{
				return m_setupParamChanged;
			}
			set
			{
				m_setupParamChanged = value;
			}
		}

		/// <summary>
		/// <para>
		/// True... if the user requested a parameter  ( user requested a parameter other than 'Run/Stop'
		/// (only sampling or acquisition settings typically)).
		/// </para>
		/// </summary>
		public bool SetupOnlyFlag
		{
			get
			{
				return m_setupOnlyParamChanged;
			}
			set
			{
				m_setupOnlyParamChanged = value;
			}
		}

		// Control the state machine from any thread.
		//
		/// <summary>
		/// <para>
		/// True... if the user requests that the state machines are to be run.
		/// </para>
		/// </summary>
		public bool RunRcvFlag
		{
			get
			{
				return ThreadSafeGet(ref m_runRcv);
			}
			set
			{
				ThreadSafeSet(ref m_runRcv, value);
			}
		}

		/// <summary>
		/// <para>
		/// True... if the user suspends the state machine.
		/// </para>
		/// </summary>
		public bool SuspendFlag
		{
			get
			{
				return ThreadSafeGet(ref m_suspend);
			}
			set
			{
				ThreadSafeSet(ref m_suspend,value);
			}
		}

		/// <summary>
		/// <para>
		/// True... if the user resumes the state machine.
		/// </para>
		/// </summary>
		public bool ResumeFlag
		{
			get
			{
				return ThreadSafeGet(ref m_resume);
			}
			set
			{
				ThreadSafeSet(ref m_resume, value);
			}
		}

		/// <summary>
		/// <para>
		/// True... if processing is prematurely aborted by the user.
		/// </para>
		/// </summary>
		public bool AbortFlag
		{
			get
			{
				return ThreadSafeGet(ref m_abort);
			}
			set
			{
				ThreadSafeSet(ref m_abort, value);
			}
		}

		/// <summary>
		/// <para>Whether this abort was initiated externally.</para>
		/// </summary>
		public bool ExternalAbort
		{
			get { return m_externalAbort; }
			set { m_externalAbort = value; }
		}

		// Statemachine messages
		//
		/// <summary>
		/// <para>True... if the user has indicated that processing is complete.</para>
		/// </summary>
		public bool EndNotifyFlag
		{
			get
			{
				return ThreadSafeGet(ref m_endNotify);
			}
			set
			{
				ThreadSafeSet(ref m_endNotify,value);
			}
		}

		/// <summary>
		/// <para>Contains the ID of the completed processing message.</para>
		/// </summary>
		public int NotifyMessageId
		{
			get
			{
				return m_notifyMsgId;
			}
			set
			{
				m_notifyMsgId = value;
			}
		}

		/// <summary>
		/// <para>
		/// True... if the user has changed a parameter.
		/// </para>
		/// </summary>
		public bool ParamChangedFlag
		{
			get
			{
				return ThreadSafeGet(ref m_paramChanged);
			}
			set
			{
				ThreadSafeSet(ref m_paramChanged, value);
			}
		}

		/// <summary>
		/// <para>
		/// True... if the change to a parameter should cause the acq hardware parameters
		/// to be re-computed.
		/// </para>
		/// </summary>
		public bool ParamChangedSetupOnlyFlag
		{
			get
			{
				return ThreadSafeGet(ref m_paramChangedSetupOnly);
			}
			set
			{
				ThreadSafeSet(ref m_paramChangedSetupOnly, value);
			}
		}

		/// <summary>
		/// <para>
		/// True... if the user changes the run control ( RunRcvFlag).
		/// </para>
		/// </summary>
		public bool RunChangedFlag
		{
			get
			{
				return ThreadSafeGet(ref m_runChanged);
			}
			set
			{
				ThreadSafeSet(ref m_runChanged, value);
			}
		}

		/// <summary>
		/// <para>
		/// True... if user requests a single shot operation.
		/// </para>
		/// </summary>
		public bool SingleShotFlag
		{
			get
			{
				return ThreadSafeGet(ref m_singleShot);
			}
			set
			{
				ThreadSafeSet(ref m_singleShot, value);
			}
		}

		/// <summary>
		/// <para>
		/// True... if ready for setup, false otherwise.
		/// </para>
		/// </summary>
		public bool ReadyForSetupFlag
		{
			get
			{
				return m_readyForSetup;
			}
			set
			{
				m_readyForSetup = value;
			}
		}
		#endregion Leave these in Control.cs (see comments)

		#endregion Attributes

		#region State Machine Private Methods

		#region Dispatch State

		/// <summary>
		/// <para><b>STATIC</b></para> <para>Set up the Dispatch state</para>
		/// </summary>
		/// <param name="prevState">The preceding state</param>
		/// <returns><para>Returns <see cref="ControlAnState.Dispatch"/>.</para></returns>
		private AnState OnEnterDispatchState(AnState prevState)
		{
			// A fresh reanalysis request must not be cleared here, since OnReAnalysisActive sets
			// its own abort flags just before Dispatch is entered.
			if(!m_reanalysisNotifyReceived)
			{
				// Reanalysis state is dropped unless it is continuing, not stopped, and not
				// externally aborted.
				if(!ReAnalysisContinueFlag || ReanalyseStopFlag || ((ReAnalysisActiveFlag && AbortFlag) && ExternalAbort))
				{
					// Timings for these ReanalFlag turnings is VITAL to be the last thing set 
					// in DISPATCH or we will EXIT in MeasInit().
					ReAnalysisActiveFlag = false;
					ReAnalysisContinueFlag = false;
					ReAnalysisRestartFlag = false;
				}
				ReanalyseStopFlag = false;
			}

			// Data machines are told to stop only when not running or suspended, and not while a
			// reanalysis is continuing through Dispatch.
			if(!RunRcvFlag || SuspendFlag)
			{
				if(!ReAnalysisContinueFlag)
				{
					SendStoppingMessageToDataMachines();
					SendControlStopToDataMachines();
				}
			}

			// Perform the generic state functionality.
			//
			this.MeasOnEnterState((AnState)ControlAnState.Dispatch, prevState);
			return (AnState)ControlAnState.Dispatch;
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>Execute the Dispatch state</para>
		/// </summary>
		/// <returns><para>Return ControlAnState.Setup if the <see cref="EndNotifyFlag"/> is true or a re-analysis
		/// is being performed.</para>
		/// <para>Return ControlAnState.Exit if an exit was requested.</para><para>Otherwise return ControlAnState.Dispatch.</para></returns>
		private AnState OnWhileDispatchState()
		{
			// An external abort during a continuing reanalysis ends it here, since Dispatch is
			// where new configurations take effect.
			if(ReAnalysisActiveFlag && AbortFlag && ExternalAbort && ReAnalysisContinueFlag)
			{
				// I'm a change-on-the-fly hack - remember this is the state where new configurations take effect.
				// As such this is where I clear my stopping flag.
				SendStoppingMessageToDataMachines();
				SendControlStopToDataMachines();
				ReAnalysisActiveFlag = false;
				ReAnalysisContinueFlag = false;
				ReAnalysisRestartFlag = false;
			}

			// Perform the custom state functionality.
			//
			_MeasDispatch();

			// Compute the next state.
			//
			return NextDispatchState();
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>Clean up prior to exiting the Dispatch state</para>
		/// </summary>
		/// <param name="nextState">The state about to be entered</param>
		private void OnExitDispatchState(AnState nextState)
		{
			// Reset the end notify flag.
			//
			EndNotifyFlag = false;
			// Abort flags live for one Dispatch cycle only; leaving Dispatch clears them so the
			// next run starts unaborted.
			ExternalAbort = false;
			AbortFlag = false;
			m_stoppedMyself = false;
			m_reanalysisNotifyReceived = false;

			if(RunRcvFlag)
			{
				ReAnalysisActiveFlag = false; // moved from OnWhileDispatchState().
				ReanalysePauseFlag = false;
				ReanalyseStopFlag = false;
				// Starting messages go out only when running and not suspended.
				if(!SuspendFlag)
				{
					SendStartingMessageToDataMachines();
				}
			}

			// Perform the generic state functionality.
			//
			this.MeasOnExitState((AnState)ControlAnState.Dispatch,nextState);
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>
		/// NextDispatchState() is called when the state machine is in the Dispatch state and needs to know what
		/// the next state should be. </para>
		/// </summary>
		/// <returns><para>Returns ControlAnState.Setup if the <see cref="EndNotifyFlag"/> is true and 
		/// <see cref="ParamChangedFlag"/> or <see cref="RunRcvFlag"/> or <see cref="ParamChangedFlag"/> is true. </para>
		/// <para> Returns <see cref="ControlAnState.Exit"/> if <see cref="ThreadStateMachine.ExitRcvFlag"/> is true</para>
		/// <para>Otherwise return ControlAnState.Dispatch.</para></returns>
		private AnState NextDispatchState()
		{
			// STATIC
			// NextStateWhileDispatch is called only when in the dispatch state.
			//
			if(ExitRcvFlag)
			{
				return (AnState)ControlAnState.Exit;
			}

			// Setup waits for both the end of the current task (or a reanalysis continuation) and
			// the ready-for-setup flag, then needs a run, parameter change or enabled reanalysis
			// to proceed.
			if((EndNotifyFlag || ReAnalysisContinueFlag) && ReadyForSetupFlag)
			{
				// The currently running application has finished it current task
				// and is be ready to take on the new task.
				// Go configure ourselves for the next run now.
				if(RunRcvFlag || ParamChangedFlag || (ReAnalysisActiveFlag && ReAnalysisEnabledFlag))
				{
					return (AnState)ControlAnState.Setup;
				}
			}

			// Normal...
			return (AnState)ControlAnState.Dispatch;
		}
		#endregion Dispatch State

		#region Setup State
		/// <summary>
		/// <para><b>STATIC</b></para> <para>Set up the Setup state</para>
		/// </summary>
		/// <param name="prevState">The preceding state</param>
		/// <returns><para>Returns <see cref="ControlAnState.Setup"/>.</para></returns>
		private AnState OnEnterSetupState(AnState prevState)
		{
			// We enter Setup with possible pending ParamChangedFlag info and ReAnalysisActiveFlag
			// (requiring reconfiguration).
			// Save any pending parameter change.
			SetupParameterHasChanged = ParamChangedFlag;
			SetupOnlyFlag = ParamChangedSetupOnlyFlag;
			ParamChangedFlag = false;
			// Setup-only is the resting value; OnParamChangedNotify only ever lowers it to false.
			ParamChangedSetupOnlyFlag = true;

			// Reset the run changed flag.
			//
			RunChangedFlag = false;

			// Reset the originator of the current parameter change.
			//
			m_paramChangedOriginator = null;

			// Perform the generic state functionality.
			//
			this.MeasOnEnterState((AnState)ControlAnState.Setup, prevState);
			return (AnState)ControlAnState.Setup;
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>Execute the Setup state</para>
		/// </summary>
		/// <returns><para>Return <see cref="NextSetupState"/>.</para></returns>
		private AnState OnWhileSetupState()
		{
			// Perform the custom state functionality.
			//
			ControlAnState ret = _MeasSetup();

			// Compute the next state.
			//
			if(ret == ControlAnState.Setup)
			{
				return NextSetupState();
			}
			else
			{
				return (AnState)ret;
			}
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>Clean up prior to exiting the Setup state</para>
		/// </summary>
		/// <param name="nextState">The state about to be entered</param>
		private void OnExitSetupState(AnState nextState)
		{
			// Reset the setup flag.
			//
			SetupParameterHasChanged = false;
			SetupOnlyFlag = true;

			// Perform the generic state functionality.
			//
			this.MeasOnExitState((AnState)ControlAnState.Setup,nextState);
		}

		private AnState NextSetupState()
		{
			// STATIC
			// NextStateWhileSetup is called when in the Setup state and need to know
			// the next state the state machine should be running in.
			//
			if(SuspendFlag || (!RunRcvFlag && !ReAnalysisActiveFlag))
			{
				return (AnState)ControlAnState.Dispatch;
			}
			else
			{
				return (AnState)ControlAnState.Run;
			}
		}
		#endregion Setup State

		#region Run State

		/// <summary>
		/// <para><b>STATIC</b></para> <para>Set up the Run state</para>
		/// </summary>
		/// <param name="prevState">The preceding state</param>
		/// <returns><para>Returns <see cref="ControlAnState.Run"/>.</para></returns>
		private AnState OnEnterRunState(AnState prevState)
		{
			SendRunToDataMachines(ReAnalysisActiveFlag, ReanalyseWhat);
			// Clearing the sent marks lets the next control-stop reach every machine exactly once.
			ResetControlRunStopDataMachines();

			// Perform the generic state functionality.
			//
			this.MeasOnEnterState((AnState)ControlAnState.Run,prevState);
			return (AnState)ControlAnState.Run;
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>Execute the Run state</para>
		/// </summary>
		/// <returns><para>Return <see cref="NextRunState"/>.</para></returns>
		private AnState OnWhileRunState()
		{
			// Perform the custom state functionality.
			//
			ControlAnState ret = _MeasRun();

			// Compute the next state.
			// Polled for this state.
			//
			if(ret == ControlAnState.Run)
			{
				return NextRunState();
			}
			else
			{
				return (AnState)ret;
			}
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>Clean up prior to exiting the Run state</para>
		/// </summary>
		/// <param name="nextState">The state about to be entered</param>
		private void OnExitRunState(AnState nextState)
		{
			// Perform the generic state functionality.
			//
			this.MeasOnExitState((AnState)ControlAnState.Run,nextState);
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>
		/// NextRunState() is called when the state machine is in the Run state and needs to know what
		/// the next state should be. </para>
		/// </summary>
		/// <returns><para>Returns <see cref="ControlAnState.WaitDataMachines"/> if <see cref="SingleShotFlag"/>
		/// is true or <see cref="ParamChangedFlag"/> or <see cref="RunRcvFlag"/> is false or 
		/// ThreadStateMachine.ExitRcvFlag is true. </para>
		/// <para> Returns <see cref="ControlAnState.Run"/> where appropriate.</para></returns>
		private AnState NextRunState()
		{
			// STATIC
			// NextRunState is called to find out what to next state is.
			//
			if(SingleShotFlag || ReAnalysisActiveFlag || ParamChangedFlag || ExitRcvFlag || !RunRcvFlag || SuspendFlag)
			{
				return (AnState)ControlAnState.WaitDataMachines;
			}
			else
			{
				return (AnState)ControlAnState.Run;
			}
		}
		#endregion Run State

		#region WaitSourcesStopped State

		/// <summary>
		/// <para><b>STATIC</b></para> <para>Set up the WaitSourcesStopped state</para>
		/// </summary>
		/// <param name="prevState">The preceding state</param>
		/// <returns><para>Returns <see cref="ControlAnState.WaitSourcesStopped"/>.</para></returns>
		private AnState OnEnterWaitSourcesStoppedState(AnState prevState)
		{
			// Perform the generic state functionality.
			//
			this.MeasOnEnterState((AnState)ControlAnState.WaitSourcesStopped, prevState);
			return (AnState)ControlAnState.WaitSourcesStopped;
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>
		/// Execute the WaitSourcesStopped state
		/// </para>
		/// </summary>
		/// <returns><para>Return <see cref="NextWaitSourcesStoppedState"/>.</para></returns>
		private AnState OnWhileWaitSourcesStoppedState()
		{
			// Perform the custom state functionality.
			//
			ControlAnState ret = _MeasWaitSourcesStopped();

			// Compute the next state if we found all data sources are stopped.
			//
			if(ret == ControlAnState.WaitSourcesStopped)
			{
				return NextWaitSourcesStoppedState();
			}
			else
			{
				return (AnState)ret;
			}
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>Clean up prior to exiting the WaitSourcesStopped state</para>
		/// </summary>
		/// <param name="nextState">The state about to be entered</param>
		private void OnExitWaitSourcesStoppedState(AnState nextState)
		{
			bool paramChangedForThisClient =
				ParamChangedFlag &&
				(m_paramChangedOriginator == null || m_paramChangedOriginator.Equals(ClientContext.ClientID));

			// Going around again only applies while running in single-shot mode with a parameter
			// change meant for this client (or with no recorded originator); any other exit resets
			// the loop counter to zero.
			if(RunRcvFlag && SingleShotFlag && paramChangedForThisClient) 
			{
				// Basically we are being signalled from the Run to go around this state machine again.
				// But if we we go around to Dispatch... (see below) and there is a bug, it's possible
				// the ReadyForSetupFlag stuff takes care of going around again... possibly hanging us in
				// a naughty loop.  So, I am dealing with it explicitly right here by going around only
				// 50 times before popping an exception.  I think if this gets hit the problem is at the
				// other end of the quagmire.
				m_goingAroundAgainCount++;
				// Caps consecutive single-shot re-runs at 50; the 51st pass in a row throws
				// instead of looping forever between Dispatch and Setup.
				if(m_goingAroundAgainCount > 50)
				{
					throw new InvalidOperationException("going around too many times");
				}
			}
			else
			{
				if(!ReAnalysisContinueFlag)
				{
					SendStoppingMessageToDataMachines();
				}
				m_goingAroundAgainCount = 0;
			}

			bool runChangedToRunning =
				RunChangedFlag && RunRcvFlag;

			// Single-shot or reanalysis runs stop the machine after this pass unless the user just
			// switched to running; a single-shot that was aborted by this client's own parameter
			// change keeps running so the new settings are acquired.
			if(!runChangedToRunning && ((SingleShotFlag && !(paramChangedForThisClient && AbortFlag)) || (ReAnalysisActiveFlag && !runChangedToRunning)))
			{
				// This would cause us to stop after the next acquisition.
				StopOurself();
			}
			this.MeasOnExitState((AnState)ControlAnState.WaitSourcesStopped, nextState);
		}

		private AnState NextWaitSourcesStoppedState()
		{
			// STATIC
			// On exit the wait is skipped, as for the data machines: the exit runs the machine
			// once, so it must reach Exit (through Dispatch) without a source's stop event.
			if(ExitRcvFlag)
			{
				return (AnState)ControlAnState.Dispatch;
			}
			return (AnState)ControlAnState.WaitSourcesStopped;
		}
		#endregion WaitSourcesStopped State

		#region WaitForDataMachines State

		/// <summary>
		/// <para><b>STATIC</b></para> <para>Set up the WaitForDataMachines state</para>
		/// </summary>
		/// <param name="prevState">The preceding state</param>
		/// <returns><para>Returns <see cref="ControlAnState.WaitDataMachines"/>.</para></returns>
		private AnState OnEnterWaitForDataMachinesState(AnState prevState)
		{
			// The stop kind sent is remembered so later polls only resend when a stronger stop
			// becomes due, such as an abort arriving after a record-complete stop.
			m_dataMachinesLatestStopSent = ShouldStopWhen();
			SendStopToDataMachines(m_dataMachinesLatestStopSent);

			// Perform the generic state functionality.
			//
			this.MeasOnEnterState((AnState)ControlAnState.WaitDataMachines, prevState);
			return (AnState)ControlAnState.WaitDataMachines;
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>
		/// Execute the WaitForDataMachines state
		/// </para>
		/// </summary>
		/// <returns><para>Return <see cref="NextWaitForDataMachinesState"/>.</para></returns>
		private AnState OnWhileWaitForDataMachinesState()
		{
			// Perform the custom state functionality.
			//
			ControlAnState ret = _MeasWaitForDataMachines();

			// Check for a better stop.
			//
			DataStateMachine.StopWhen ws;
			// Polled every pass: a parameter change or abort arriving while waiting can raise the
			// stop from MeasurementComplete to CurrentRecordComplete or Abort.
			if(this.NeedToUpgradeStop(out ws))
			{
				m_dataMachinesLatestStopSent = ws;
				this.SendStopToDataMachines(m_dataMachinesLatestStopSent);
			}

			// Compute the next state if we found all data sources are stopped and spectrum is not 
			// yet ready.
			//
			if(ret == ControlAnState.WaitDataMachines)
			{
				return NextWaitForDataMachinesState();
			}
			else
			{
				return (AnState)ret;
			}
		}

		/// <summary>
		/// <para>Set up the preferred ending situation.</para>
		/// </summary>
		/// <returns>The preferred stop</returns>
		private DataStateMachine.StopWhen ShouldStopWhen()
		{
			// Priority is exit or abort, then parameter change, then reanalysis stop; with none of
			// these the data machines finish the whole measurement.
			DataStateMachine.StopWhen ws = DataStateMachine.StopWhen.MeasurementComplete;
			if(this.ExitRcvFlag || AbortFlag)
			{
				ws = DataStateMachine.StopWhen.Abort;
			}
			else if(ParamChangedFlag)
			{
				ws = DataStateMachine.StopWhen.CurrentRecordComplete;
			}
			else if(ReAnalysisActiveFlag && ReanalyseStopFlag)
			{
				// Pausing reanalysis lets the current record finish so it can continue later;
				// stopping it aborts at once.
				if(ReanalysePauseFlag)
				{
					ws = DataStateMachine.StopWhen.CurrentRecordComplete;
				}
				else
				{
					ws = DataStateMachine.StopWhen.Abort;
				}
			}
			return ws;
		}

		/// <summary>
		/// <para>Determine whether there is a better stop.</para>
		/// </summary>
		/// <param name="upgradedStop">The better stop</param>
		/// <returns>Whether there is a new stop</returns>
		private bool NeedToUpgradeStop(out DataStateMachine.StopWhen upgradedStop)
		{
			upgradedStop = this.ShouldStopWhen();

			return DataStateMachine.IsUpgradedStop(upgradedStop, m_dataMachinesLatestStopSent);
		}

		/// <summary>
		/// <para><b>STATIC</b></para> <para>Clean up prior to exiting the WaitForDataMachines state</para>
		/// </summary>
		/// <param name="nextState">The state about to be entered</param>
		private void OnExitWaitForDataMachinesState(AnState nextState)
		{
			// determine re-analysis stuff
			bool reAnalysisContinueFlag = false;
			bool reAnalysisRestartFlag = false;

			if(this.ReAnalysisActiveFlag)
			{
				// A record-complete stop during reanalysis continues only if some runnable machine
				// has not completed its measurement; an abort the control raised itself (not
				// external) continues and restarts, while an external abort ends reanalysis.
				switch(m_dataMachinesLatestStopSent)
				{
				case DataStateMachine.StopWhen.CurrentRecordComplete: // pause or continue re-analysis
					foreach(DataMachinesInfo info in m_dataMachines)
					{
						if(info.Machine.RunnableFlag && !info.Machine.MeasCompleteFlag)
						{
							reAnalysisContinueFlag = true;
							break;
						}
					}
					break;

				case DataStateMachine.StopWhen.Abort: // stop or restart re-analysis
					if(!this.ExternalAbort)
					{
						reAnalysisContinueFlag = true;
						reAnalysisRestartFlag = true;
					}
					break;
				}
			}
			this.ReAnalysisContinueFlag = reAnalysisContinueFlag;
			this.ReAnalysisRestartFlag = reAnalysisRestartFlag;

			// Reset so the next wait starts from Invalid and the first ShouldStopWhen result is
			// always sent.
			m_dataMachinesLatestStopSent = DataStateMachine.StopWhen.Invalid;

			// Perform the generic state functionality.
			//
			this.MeasOnExitState((AnState)ControlAnState.WaitDataMachines, nextState);
		}

		private AnState NextWaitForDataMachinesState()
		{
			// STATIC
			if(this.AllDataMachinesStopped())
			{
				return (AnState)ControlAnState.WaitSourcesStopped;
			}
			return (AnState)ControlAnState.WaitDataMachines;
		}
		#endregion WaitForDataMachines State

		#endregion State Machine Private Methods

		#region Context (Now moved to subclass, but Public in this class for QA purposes.)

		/// <summary>
		/// <para>Gets the Context ID.</para> <para>Context Ids
		///   are an ever-incrementing unique(ish) integer value for identifying a particular
		///   point in time.</para>
		/// </summary>
		public int ContextId
		{
			get
			{
				return StateCounter;
			}
		}

		/// <summary>
		/// Hopefully a convenience method to impersonate a parameter change notification on
		/// behalf of somebody else.  For example, for datasink, when current record is completed
		/// so we can immediately re-analyze.
		/// </summary>
		protected void ImpersonateParameterChangeNotify()
		{
			ImpersonateParameterChangeNotify(true, true, null);
		}

		/// <summary>
		/// Hopefully a convenience method to impersonate a parameter change notification on
		/// behalf of somebody else.  For example, for datasink, when current record is completed
		/// so we can immediately re-analyze.
		/// </summary>
		/// <param name="setupOnly"></param>
		/// <param name="abort"></param>
		/// <param name="originator"></param>
		protected void ImpersonateParameterChangeNotify(bool setupOnly, bool abort, ClientContext originator)
		{
			// The originator is cleared on entering Setup, so it only filters the single-shot loop
			// for the current change.
			m_paramChangedOriginator = originator;

			// Request this ASR reanalyses.
			OnParamChangedNotify(setupOnly, abort);

			// Stop waiting for pending DMs and take the framework straight back through Setup().
			EndNotifyFlag = true;
		}

		/// <summary>
		/// <para>Internally stop this state machine.</para>
		/// </summary>
		protected void StopOurself()
		{
			// The stopped event fires only on an actual running-to-stopped change; m_stoppedMyself
			// then lets OnResumeNotify accept a resume despite the abort flag.
			bool notify = RunRcvFlag;
			RunRcvFlag = false;
			if(notify)
			{
				m_stoppedMyself = true;
				FireStoppedEvent();
			}
		}

		#endregion Context

		#region Data machines

		/// <summary>
		/// <para>Provide access to the data machines.</para>
		/// </summary>
		protected ArrayList DataMachines
		{
			get { return m_dataMachines; }
		}

		/// <summary>
		/// <para>Tell our observers that we have stopped.</para>
		/// </summary>
		private void FireStoppedEvent()
		{
			if(Stopped != null)
			{
				Stopped(this, EventArgs.Empty);
			}
		}

		private bool HaveDataMachine(DataStateMachine machine)
		{
			bool have = false;
			foreach(DataMachinesInfo info in m_dataMachines)
			{
				if(info.Machine == machine)
				{
					have = true;
					break;
				}
			}
			return have;
		}

		private void InternalAddDataMachine(DataStateMachine machine)
		{
			// The new machine is given the current single-shot setting before it joins the list,
			// so later toggles reach it through SendSingleShotToDataMachines.
			machine.SendSingleShotMessage(SingleShotFlag);
			// A machine added in Setup missed the starting message that leaving Dispatch sent; it gets
			// it now, or its results count as stopped while the run it joins starts.
			if(RunRcvFlag && !SuspendFlag)
			{
				machine.ControlMachineStarting();
			}
			lock(m_dataMachines.SyncRoot)
			{
				m_dataMachines.Add(new DataMachinesInfo(machine));
			}
		}

		private void InternalRemoveDataMachine(DataStateMachine machine)
		{
			for(int i = 0; i < m_dataMachines.Count; i++)
			{
				DataMachinesInfo info = m_dataMachines[i] as DataMachinesInfo;
				if(info != null && info.Machine == machine)
				{
					m_dataMachines.RemoveAt(i);
					break;
				}
			}
		}

		private bool AllDataMachinesStopped()
		{
			// On exit the wait is skipped and all machines count as stopped; with no data machines
			// the answer is also true.
			bool stopped = true;
			if(!ExitRcvFlag)
			{
				foreach(DataMachinesInfo info in m_dataMachines)
				{
					if(!info.Stopped)
					{
						stopped = false;
						break;
					}
				}
			}
			return stopped;
		}

		private void SendRunToDataMachines(bool reanalysisActive, ReanalysisSelection reanalyseWhat)
		{
			// Each run gets a fresh id so that late stop reports from the previous run are
			// rejected in OnDataMachineStopped.
			m_stopMessageId++;
			foreach(DataMachinesInfo info in m_dataMachines)
			{
				// Every machine is marked running before it is told to run, so
				// AllDataMachinesStopped cannot see a stale stopped flag from the previous cycle.
				info.Stopped = false;
				info.Machine.SendRunMessage(reanalysisActive, reanalyseWhat, m_stopMessageId, RunRcvFlag);
			}
		}

		/// <summary>
		/// <para>Find out whether the control state machine is going to stop.</para>
		/// </summary>
		protected bool IsSystemStopping
		{
			get { return !this.RunRcvFlag || this.SingleShotFlag; }
		}

		private void SendStopToDataMachines(DataStateMachine.StopWhen stopWhen)
		{
			foreach(DataMachinesInfo info in m_dataMachines)
			{
				// Cleared before sending so the wait state holds until each machine reports back,
				// including on an upgraded stop resent while already waiting.
				info.Stopped = false;
				info.Machine.SendStopMessage(stopWhen, this.IsSystemStopping);
			}
		}

		private void SendSingleShotToDataMachines(bool singleShot)
		{
			foreach(DataMachinesInfo info in m_dataMachines)
			{
				info.Machine.SendSingleShotMessage(singleShot);
			}
		}

		private void SendControlStopToDataMachines()
		{
			foreach(DataMachinesInfo info in m_dataMachines)
			{
				// The control stop is sent at most once per machine between runs, although
				// Dispatch calls this on every pass while stopped.
				if(!info.ControlRunStopSent)
				{
					info.Machine.SendControlRunStopMessage(false);
					info.ControlRunStopSent = true;
				}
			}
		}

		private void ResetControlRunStopDataMachines()
		{
			foreach(DataMachinesInfo info in m_dataMachines)
			{
				info.ControlRunStopSent = false;
			}
		}

		private void SendExitToDataMachines()
		{
			foreach(DataMachinesInfo info in m_dataMachines)
			{
				info.Machine.Dispose();
			}
		}

		private void SendStoppingMessageToDataMachines()
		{
			foreach(DataMachinesInfo info in this.DataMachines)
			{
				AnalysisDataStateMachine machine = info.Machine as AnalysisDataStateMachine;
				if(machine != null)
				{
					machine.ControlMachineStopping();
				}
			}
		}

		private void SendStartingMessageToDataMachines()
		{
			foreach(DataMachinesInfo info in this.DataMachines)
			{
				AnalysisDataStateMachine machine = info.Machine as AnalysisDataStateMachine;
				if(machine != null)
				{
					machine.ControlMachineStarting();
				}
			}
		}
		#endregion
	}
}
