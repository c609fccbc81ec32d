using System;
using System.Collections.Generic;
using System.Threading;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Shutdown Sequencer processes RSA shutdown process.
	/// </summary>
	public class ShutdownSequencer
	{
        #region interface functions

		/// <summary>
		/// Initialize the shutdown sequencer.
		/// </summary>
		/// <param name="name">Shutdown mutex name</param>
		/// <returns>void</returns>
		public static void Initialize(string name)
		{
			// Any mutex already held here under this name is closed and forgotten before creating
			// a new one.
			Mutex mutex = GetMutex(name);
			if (mutex != null)
			{
				mutex.Close();
				mutex = null;
				mutexes.Remove(name);
			}

			// first check if the name is already locked
			bool done = false;
			while (!done)
			{
				try
				{
                    bool createdNew;
					// Prefixed with this class's full name, so it is separate from the
					// StartupSynchronizer mutex with the same name.
					mutex = new Mutex(true, typeof(ShutdownSequencer).FullName + "," + name, out createdNew);
					if (!createdNew)
					{
						// An existing mutex of this name belongs to another process and is not
						// owned here.
						throw new System.InvalidOperationException("Failed to create mutex");
					}
                    
					done = true;
				}
				catch (System.Threading.AbandonedMutexException)
				{
					if (mutex != null)
					{
						mutex.ReleaseMutex();
						mutex.Close();
						mutex=null;
					}
					else
						done = true;
				}
				catch
				{
					if (mutex != null)
					{
						mutex.Close();
						mutex=null;
					}
					done = true;
				}
				finally
				{
					// The finally block always runs, so a null mutex throws and a created one is
					// stored for ShutdownComplete.
					if (mutex == null)
						throw new InvalidOperationException("Failed to initialize");
					else
						mutexes.Add(name, mutex);
				}
			}
		}
		/// <summary>
		/// Completes Shutdown process.
		/// </summary>
		/// <param name="name">Shutdown mutex name</param>
		/// <returns>void</returns>
		public static void ShutdownComplete(string name)
		{
			Mutex mutex = GetMutex(name);
			if (mutex != null)
			{
				// Releasing signals Wait callers in other processes that shutdown is done.
				mutex.ReleaseMutex();
				mutex.Close();

				// remove from the dictionary
				mutexes.Remove(name);
			}
		}

		/// <summary>
		/// Wait till the RSA shutsdown. Used internally.
		/// </summary>
		/// <param name="abort">Miscellaneous wait event</param>
		/// <param name="name">Shutdown mutext name</param>
		/// <returns>true if the wait ended on an abandoned mutex</returns>
		public static bool Wait(WaitHandle abort, string name)
		{
			bool aborted = false;
			bool acquired = false;

			Mutex mutex = null;
			// Mono shares no named mutex between processes: only the abort ends the wait there, so a
			// waiter sets it again for the next (an auto-reset abort ended one client's wait of several).
			if (System.Type.GetType("Mono.Runtime") != null) { abort.WaitOne(); ((EventWaitHandle)abort).Set(); return false; }
			// now try and open existing
			for (int i = 0; i < (60 * 2) && mutex == null; i++) // try for 60 seconds
			{
                Thread.Sleep(500);

				try
				{
					mutex = Mutex.OpenExisting(typeof(ShutdownSequencer).FullName + "," + name);
				}
				catch (WaitHandleCannotBeOpenedException)
				{
					mutex = null;
				}
			}

			if (mutex != null) 
			{
				try
				{
					WaitHandle[] waitHandles = new WaitHandle[]{mutex, abort};
					// Blocks with no timeout until the mutex is acquired or the abort handle is
					// signalled.
					int waitIndex = WaitHandle.WaitAny(waitHandles);
					if (waitIndex != 0)
						aborted = false;
					else
						acquired = true;
				}
				catch (System.Threading.AbandonedMutexException)
				{
					// The owning process exited without releasing; the wait still acquired the
					// mutex, so it is released below.
					aborted = true;
				}
				finally 
				{
					// The mutex is released here whenever the wait acquired it, normally or
					// abandoned.
					if (aborted || acquired)
						mutex.ReleaseMutex();
					mutex.Close();
					// Runs even when the mutex was never acquired, adding one second to every
					// return that found the mutex.
					Thread.Sleep(1000); // wait a tad to allow the shutdown to complete
				}
			}

			return aborted;
		}

		#endregion

        #region privates

		/// <summary>
        /// Gets the mutex reference with provided name if the mutext is already open
		/// </summary>
		/// <param name="name"> Name of the Mutex</param>
        /// <returns>Mutex Reference</returns>
		private static Mutex GetMutex(string name)
		{
			Mutex mutex = null;
			if (mutexes.ContainsKey(name))
				mutex = (Mutex)mutexes[name];

			return mutex;
		}
		#endregion

		#region data

        /// <summary>
        /// Dictionary to store mutext of open Mutex.
        /// </summary> 
		static Dictionary<string, Mutex> mutexes = new Dictionary<string, Mutex>();

		#endregion
	}
}
