/*
 * Runs a state machine on its own thread with a DelegatorLoop message loop; other threads post
 * work to that loop through m_delegator. Initialize starts the thread and waits up to 20 seconds
 * for m_started, which MeasOnExitState sets when the machine first leaves StartedState. Dispose
 * posts Exit to the loop, marks the object disposed, and joins the thread for up to 25 seconds
 * before aborting it. The Init and m_dispose flags gate every cross-thread call: BlindInvoke and
 * Invoke do nothing once Init is false or Disposed is true.
 */
using System;
using System.Windows.Forms;
using System.Threading;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Shared
{
	public abstract class ThreadStateMachine : StateMachineBase
	{
        private const int ThreadStartupTimeout = 20000;
        private const int ThreadExitTimeout = 25000;
        
        private Thread m_thread;
		private STADelegator m_delegator;
		int m_dispose = AsInteger(false);
		int m_init = AsInteger(false);
		/// <summary>
		/// Signalled from the state machine thread when it leaves StartedState, which releases the
		/// wait in Initialize.
		/// </summary>
		AutoResetEvent m_started = new AutoResetEvent(false);

		protected delegate void VoidDelegate();
		private VoidDelegate m_rerunStateMachineDelegate;
		private VoidDelegate m_exitDelegate;

		public ThreadStateMachine()
		{
		}

		public Thread StateMachineThread { get { return m_thread; } }

		public virtual bool Initialize()
		{
			bool success = true;
			// Init must already be true, and the rerun delegate must already exist, before the
			// thread starts. Otherwise the rerun queued in InitializeThread would be dropped by
			// BlindInvoke.
			Init = true;
			m_rerunStateMachineDelegate = new VoidDelegate(RunStateMachine);
			m_exitDelegate = new VoidDelegate(Exit);
			m_thread = new Thread(new ThreadStart(ThreadProc));
			m_thread.Start();

			if (!m_started.WaitOne(ThreadStartupTimeout, false))
			{
				string msg = "Timeout waiting for control state machine thread startup";
				new Error(null, (int)RSAError.GUIThread, msg).Fire();
				m_thread.Abort();
				success = false;
			}

			// After a timeout, Init is false, so later posts to the aborted thread are ignored.
			Init = success;
			return success;
		}

		private void ThreadProc()
		{
			// If setup fails, the loop never runs; InitializeThread has already called
			// CloseAnalysisThread.
			if (InitializeThread())
			{
				Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
				try
				{
					// Blocks until ExitThread is called from Exit on this thread.
					DelegatorLoop.Current.Run();
				}
				catch (Exception exc)
				{
					new Error(exc, (int)RSAError.GUIThread).Fire();
				}
				Application.ThreadException -= new ThreadExceptionEventHandler(Application_ThreadException);
				CloseAnalysisThread();
			}
		}

		protected virtual bool InitializeThread()
		{
			bool status = false;
			try
			{
				Thread.CurrentThread.Name = this.Name;
				DelegatorLoop.Initialize();
				ClientContext.Initialize();
				// m_delegator has to be set before ScheduleRerunStateMachine, because BlindInvoke
				// posts through it.
				m_delegator = CreateDelegator();
				RunCurState();
				// Queues a rerun onto this thread's loop, which only starts pumping once
				// its Run is reached.
				ScheduleRerunStateMachine();
				ManagedThreads.Threads.Add(StateMachineThread);
				status = true;
			}
			catch (Exception exc)
			{
				new Error(exc, (int)RSAError.GUIThread).Fire();
				CloseAnalysisThread();
			}
			return status;
		}

		protected virtual STADelegator CreateDelegator()
		{
			return ClientContext.ClientID.Delegator;
		}

		protected virtual void CloseAnalysisThread()
		{
			ManagedThreads.Threads.Remove(StateMachineThread);
		}

		protected virtual void Disposing()
		{
			// The exit message is posted first, while Init is still true and Disposed is still
			// false; after the next two lines, BlindInvoke would drop it.
			SendExitMessage();
			ThreadSafeSet(ref m_dispose, true);
			//Set up this way to support all cases.  Usully this is set from the UI thread
			//but that's not necessity now
			Init = false;
			if (m_thread != null && !m_thread.Join(ThreadExitTimeout))
			{
				m_thread.Abort();
			}
		}
		
		/// <summary>
		/// Runs on the state machine thread. It gives the machine one more pass with the exit flag
		/// set, then ends the loop so ThreadProc can clean up.
		/// </summary>
		private void Exit()
		{
			ExitRcvFlag = true;
			RunStateMachine();
			ExitThread();
		}

		/// <summary>
		/// Ends this thread's message loop.
		/// </summary>
		protected void ExitThread()
		{
			DelegatorLoop.Current.ExitThread();
		}

		private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			new Error(e.Exception, (int)RSAError.GUIThread).Fire();
		}

		protected virtual void SendExitMessage()
		{
			BlindInvoke(m_exitDelegate, null);
		}

		protected virtual AnState StartedState { get { return AnState.Init; } }

		/// <summary>
		/// Posts without waiting and swallows any exception from the delegator.
		/// </summary>
		protected void BlindInvoke(Delegate d, object[] args)
		{
			if (!Disposed && Init)
			{
				try
				{
					m_delegator.BlindInvoke(d, args);
				}
				// NOTE: Ignore, disposing
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Returns the delegate's result, or null when the machine is not running. Exceptions from
		/// the call are not caught here.
		/// </summary>
		protected object Invoke(Delegate d, object[] args)
		{
			if (!Disposed && Init)
			{
				return m_delegator.Invoke(d, args);
			}
			return null;
		}

		protected bool Disposed { get { return ThreadSafeGet(ref m_dispose); } }

		protected bool Init
		{
			get { return ThreadSafeGet(ref m_init); }
			set { ThreadSafeSet(ref m_init, value); }
		}

		public override void ScheduleRerunStateMachine()
		{
			if (StateMachineThread != null)
			{
				BlindInvoke(m_rerunStateMachineDelegate, null); 
			}
		}

		protected override void MeasOnExitState(AnState exitingState, AnState nextState)
		{
			base.MeasOnExitState(exitingState, nextState);

			// NOTE: Give them a few seconds to get at least one state transition
			if (exitingState == StartedState)
			{
				m_started.Set();
			}
		}

		public override void Dispose()
		{
			// Disposing sets Disposed, so later calls do nothing.
			if (!Disposed && Init)
			{
				Disposing();
			}
		}
	}
}
