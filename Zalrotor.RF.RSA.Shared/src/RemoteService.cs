using System.Threading;
using System.Diagnostics;


namespace Zalrotor.RF.RSA.Shared
{
	public class RemoteService
	{
		public static bool Wait(string serverExeName, WaitHandle abort, string syncName)
		{
			// Mono shares no named kernel objects between processes: the caller's connection attempts wait instead.
			if (System.Type.GetType("Mono.Runtime") != null) return !abort.WaitOne(0);
			bool success = true;

			// NOTE: Normally we here when the remote server is not running
			Process[] instances = Process.GetProcessesByName(serverExeName);
			// The semaphore handshake is used only when no server process is running; otherwise
			// only the startup synchronizer is waited on.
			if (instances.Length == 0)
			{
				// NOTE: Wait for either the other process to start it up, or for it to abort
				//		 If we're the first, we'll get to start it up
				//		 This is basically a distributed lock/semaphore like the .NET one
				bool created;
				// The semaphore starts at count 0, so the creator blocks until Started releases it
				// or abort is signalled.
				Semaphore sem = CreateOrOpen(syncName, out created);
				try
				{
					if (sem != null)
					{
						if (created)
						{
							try
							{
								if (0 != WaitHandle.WaitAny(new WaitHandle[] { sem, abort }))
								{
									success = false;
								}
							}
							catch (AbandonedMutexException)
							{
							}
							finally
							{
								if (sem != null)
								{
									// Released again so any other waiter holding the same
									// semaphore can pass too.
									sem.Release();
								}
							}
						}
					}
				}
				finally
				{
					if (sem != null)
					{
						sem.Close();
					}
				}
			}

			if (success)
			{
				// NOTE: Wait for remote server to have started before continuing
                StartupSynchronizer.Wait(syncName);
            }

			return success;
		}

		public static void Started(string syncName)
		{
            bool created;
            Semaphore sem = CreateOrOpen(syncName, out created);
            // Releases only an existing semaphore; creating one here would leave no waiter to
            // wake.
            if (sem != null)
			{
				if (!created)
				{
					sem.Release();
				}
				sem.Close();
			}
		}

		private static Semaphore CreateOrOpen(string syncName, out bool created)
		{
			Semaphore sem = null;
			created = false;
			string semaName = SemaphoreName(syncName);
			try
			{
				sem = Semaphore.OpenExisting(semaName);
			}
			catch (WaitHandleCannotBeOpenedException)
			{
				// Losing a creation race to another process yields null, and the caller then skips
				// the handshake.
				sem = new Semaphore(0, 1, semaName, out created);
                if (!created)
                {
                    sem = null;
                }
			}
			return sem;
		}

		private static string SemaphoreName(string name)
		{
			return typeof(RemoteService).FullName + "," + name;
		}
	}
}
