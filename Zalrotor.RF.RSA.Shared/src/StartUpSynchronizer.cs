using System;
using System.Threading;
using System.Collections.Generic;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Defins StartupSynchronizer interface
    /// </summary>
	public class StartupSynchronizer
	{
		#region interface functions

		/// <summary>
		/// Initialize the startup synchronizer.
		/// </summary>
		/// <param name="name">Mutex name</param>
		public static void Initialize(string name)
		{
			// A mutex this process already holds under the same name is closed and dropped before
			// a new one is created.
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
					// The name is prefixed with this class's full name so it cannot collide with a
					// ShutdownSequencer mutex of the same name.
					mutex = new Mutex(true, typeof(StartupSynchronizer).FullName + "," + name, out createdNew);  
					if (!createdNew)
					{
						mutex.Close();
						mutex = null;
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
						mutex.ReleaseMutex();
						mutex.Close();
						mutex=null;
					}
					done = true;
				}
				finally
				{
					// Runs after every try and catch path; a null mutex always ends the loop with
					// an exception, otherwise the mutex is recorded under the caller's name.
					if (mutex == null)
						throw new InvalidOperationException("Failed to initialize");
					else
						mutexes.Add(name, mutex);
				}
			}
		}
		
		/// <summary>
		/// Completes Startup process..
		/// </summary>
		/// <param name="name">Mutex name</param>
		public static void StartupCompleted(string name)
		{
			// Releasing lets a waiter in Wait take the mutex; unknown names are ignored.
			Mutex mutex = GetMutex(name);
			if (mutex != null)
			{
				mutex.ReleaseMutex();
				mutexes.Remove(name);
			}
		}

		/// <summary>
		/// Do not use this function.
		/// This function is used internally for abort.
		/// </summary>
		/// <returns>true/ false based on pass/ fail status</returns>
		public static bool Wait(string name)
		{
			bool aborted = false;

			Mutex mutex = null;
			
			// now try and open existing
			for (int i = 0; i < (60 / 30) && mutex == null; i++)
			{
                Thread.Sleep(500);

				try
				{
					mutex = Mutex.OpenExisting(typeof(StartupSynchronizer).FullName + "," + name);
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
					// Returns true if the mutex was acquired within 60000 ms, that is, once the
					// owner has called StartupCompleted.
					aborted = mutex.WaitOne(60000, false); // wait for 60 seconds
				}
				finally 
				{
					// Only release a mutex actually acquired; releasing one not owned throws.
					if (aborted)
						mutex.ReleaseMutex();
					mutex.Close();
				}
			}

			// False both when the mutex never appeared and when the wait timed out.
			return aborted;
		}

		#endregion

		#region privates

		/// <summary>
		/// Gets mutex with provided name.
		/// </summary>
		/// <param name="name">Mutex name</param>
		/// <returns>Mutex</returns>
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
		/// Stores all active mutex names.
		/// </summary>
		static Dictionary<string, Mutex> mutexes = new Dictionary<string, Mutex>();

		#endregion
	}
}
