using System;
using System.Collections;
using System.Threading;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// The message loop of a worker thread whose messages are only the calls of its delegators
	/// (the state machines, the RTL client). Under Mono every Windows Forms message loop reads the
	/// one X connection, so a worker running Application.Run took the window thread's X events: the
	/// NoExpose that a scrolling text box waits for (the window hung for good), and Expose events
	/// whose areas it added while the window's thread changed them. Delegators made on a thread
	/// after Initialize post their calls here and make no window.
	/// </summary>
	public class DelegatorLoop
	{
		[ThreadStatic]
		private static DelegatorLoop s_current;

		private readonly Thread m_thread = Thread.CurrentThread;
		private readonly Queue m_calls = new Queue();
		private bool m_exit;

		private class Call
		{
			public Delegate Method;
			public object[] Args;
			public object Result;
			public Exception Exception;
			public ManualResetEvent Done;
		}

		/// <summary>
		/// Gives the calling thread a loop; call it before the thread's client context is made.
		/// </summary>
		public static void Initialize()
		{
			s_current = new DelegatorLoop();
		}

		/// <summary>
		/// The calling thread's loop, or null on a thread that runs Windows Forms.
		/// </summary>
		public static DelegatorLoop Current
		{
			get { return s_current; }
		}

		/// <summary>
		/// Queues a call; an exception it throws stays with it, as with Control.BeginInvoke on Mono.
		/// </summary>
		public void BeginInvoke(Delegate d, object[] args)
		{
			Post(new Call { Method = d, Args = args });
		}

		/// <summary>
		/// Runs a call on the loop's thread (at once when called there) and returns its result; an
		/// exception it throws is thrown here.
		/// </summary>
		public object Invoke(Delegate d, object[] args)
		{
			if (Thread.CurrentThread == m_thread)
			{
				return d.DynamicInvoke(args);
			}
			Call call = new Call { Method = d, Args = args, Done = new ManualResetEvent(false) };
			Post(call);
			call.Done.WaitOne();
			call.Done.Close();
			if (call.Exception != null)
			{
				throw call.Exception;
			}
			return call.Result;
		}

		/// <summary>
		/// Runs the queued calls on the calling thread until ExitThread.
		/// </summary>
		public void Run()
		{
			while (true)
			{
				Call call;
				lock (m_calls)
				{
					while (m_calls.Count == 0 && !m_exit)
					{
						Monitor.Wait(m_calls);
					}
					if (m_exit)
					{
						return;
					}
					call = (Call)m_calls.Dequeue();
				}
				try
				{
					call.Result = call.Method.DynamicInvoke(call.Args);
				}
				catch (Exception e)
				{
					call.Exception = e;
				}
				if (call.Done != null)
				{
					call.Done.Set();
				}
			}
		}

		/// <summary>
		/// Ends Run once the call that is running returns.
		/// </summary>
		public void ExitThread()
		{
			lock (m_calls)
			{
				m_exit = true;
				Monitor.Pulse(m_calls);
			}
		}

		private void Post(Call call)
		{
			lock (m_calls)
			{
				m_calls.Enqueue(call);
				Monitor.Pulse(m_calls);
			}
		}
	}
}
