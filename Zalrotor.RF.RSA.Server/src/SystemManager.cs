using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;
using System.Security.Policy;
using System.Threading;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// SystemManager has responsibility for the starting and stopping of all of the RSA Subsystems.
    /// It is independant from COM and has no remotable interface because it is entirely internal to
    /// the server.
    /// </summary>
    public class SystemManager : RemotableObject, ISystemShutdown
    {
        // IF YOU ADD A DISPOSABLE member, please dispose in ShutdownSubsystem()!

        #region Delegates and Private Members

        #region Fields

        private List<IRSASubsystem> m_waitingForStartup = new List<IRSASubsystem>();
        private bool m_timeToShutdown;
        private STADelegate m_shutdownDelegate;

        /// <summary>
        /// the RSA.System implementation
        /// </summary>
        private IRSASystem m_system;

        /// <summary>
        /// Holds STA delegates for COM clients that are registered for a shutdown event.
        /// For each client interested in shutdown, they are mapped to a delegate for that client's
        /// event handler.
        /// </summary>
        private ListDictionary m_clientEventHandlers;

        /// <summary>
        /// the copy of the RSA.Subsystems() on shutdown
        /// </summary>
        private IRSASubsystem[] m_subSystems;

        /// <summary>
        /// An event used to signal the shutdown monitor to quit
        /// </summary>
        private AutoResetEvent m_shutdownMonitorEvent;

        /// <summary>
        /// A thread to monitor the shutdown and kill the server
        /// if it does not complete in a timely manner
        /// </summary>
        private Thread m_shutdownMonitorThread;

        /// <summary>
        /// Helper used to startup RSA subsystems asynchronously.
        /// </summary>
        private IsdbNotifyHelper m_startupHelper = new IsdbNotifyHelper();

        private bool m_shutdownCompleted;

        private int m_myTid;

        #endregion

        #endregion

        #region Run
        /// <summary>
        /// Entry point to the SystemManager. Starts up RSA system, and
        /// sits until it is time the application should go away.
        /// </summary>
        /// <param name="systemObject">The RSASystem object</param>
        /// <param name="startedDelegate">Delegate to fired when system is done stating up</param>
        /// <param name="systemRestoreCompleteDelegate">Delegate fired when the system restore is complete</param>
        public static void Run(IRSASystem systemObject,
            EventHandler startedDelegate,
            EventHandler systemRestoreCompleteDelegate)
        {
            // Only Run creates a SystemManager, because the constructor is private; the instance
            // is handed to the system object so clients can reach ShutdownTheSystem.
            SystemManager sys = new SystemManager();
            sys.m_system = systemObject;
            (systemObject as IRSASystemInternal).SetShutdown(sys);

            // Startup failures that return false become an exception here, so the message loop
            // never starts on a half-started system.
            if (!StartupSystem(sys, startedDelegate, systemRestoreCompleteDelegate))
				throw new InvalidOperationException("Cant startup the system");

            Application.ThreadException += Application_ThreadException;

            // The id of the thread that runs the message loop; ShutdownTheSystem compares against
            // it to decide whether it may shut down directly or must marshal the request.
            sys.m_myTid = System.Threading.Thread.CurrentThread.ManagedThreadId;

            // Application.Run can return without shutdown being requested, so the loop re-enters
            // it until ShuttingDown is set by InitiateShutdown or ShutdownTheSystem.
            while (!sys.ShuttingDown)
            {
                Application.Run();
            }

            Application.ThreadException -= Application_ThreadException;

            // Runs after the loop exits; if ShutdownTheSystem already shut down on this thread,
            // ShutdownComplete makes this call return at once.
            ShutdownSystem(sys);
        }

        private delegate void ShutdownHandler();

        #endregion // Run

        #region ISystemShutdown Members

        public event EventHandler ShutYourselfDown
        {
            add
            {
                addEventHandler(value);
            }
            remove
            {
                removeEventHandler(value);
            }
        }

        public void ShutdownTheSystem()
        {
            if (!ShuttingDown)
            {
                // On the loop thread the shutdown runs inline and then the loop is exited; from
                // any other thread the request is posted through the STA delegate so
                // InitiateShutdown runs on the loop thread.
                if (m_myTid == System.Threading.Thread.CurrentThread.ManagedThreadId)
                {
                    ShuttingDown = true;
                    ShutdownSystem(this);
                    Application.ExitThread();
                }
                else
                {
                    // Posts the request without waiting for it to run, so a remote caller is not
                    // blocked by the shutdown it started.
                    m_shutdownDelegate.BlindInvoke(null);
                }
            }
        }

        public bool ShuttingDown
        {
            get
            {
                return m_timeToShutdown;
            }
            set
            {
                m_timeToShutdown = value;
            }
        }

        public bool ShutdownComplete
        {
            get { return m_shutdownCompleted; }
            set 
            {
                // The event fires only on a real change, so setting true twice notifies once.
                if (value != m_shutdownCompleted)
                {
                    m_shutdownCompleted = value;
                    if (ShutdownCompleteChanged != null)
                        ShutdownCompleteChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ShutdownCompleteChanged;

        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize the SystemManager object
        /// </summary>
        private SystemManager()
        {
            m_timeToShutdown = false;
            m_shutdownDelegate = new STADelegate();
            // InitiateShutdown only flags and exits the loop; the actual shutdown work runs
            // afterwards in Run.
            m_shutdownDelegate.Target = new ShutdownHandler(InitiateShutdown);
            m_clientEventHandlers = new ListDictionary();
        }

        private void InitiateShutdown()
        {
            if (!ShuttingDown)
            {
                ShuttingDown = true;
                Application.ExitThread();
            }
        }

        /// <summary>
        /// Helper function which starts up the system manager.
        /// </summary>
        /// <param name="sys">The object being started</param>
        /// <param name="startedDelegate">The startedDelegate to invoke</param>
        /// <param name="systemRestoreCompleteDelegate">The system restore delegate</param>
        /// <returns>True if successful, false otherwise</returns>
        private static bool StartupSystem(SystemManager sys,
            EventHandler startedDelegate,
            EventHandler systemRestoreCompleteDelegate)
        {
            // Make sure the StartYourselfUp is the first exit
            // condition to check as this call ads a StartyYourselfDown
            // event handler to the shutdown subsystem.  If we fail
            // before it is added, the exception handling will try to call
            // ShutdownTheSystem and crash

            if (!sys.StartupSubsystems())
                return false;

            // A throwing started callback still shuts the subsystems down before the exception
            // goes on, so none are left running.
            try
            {
                if (startedDelegate != null)
                    startedDelegate(null, EventArgs.Empty);
            }
            catch (Exception e)
            {
                sys.ShutdownSubsystems();
                // Rethrowing with "throw e" resets the stack trace to this line.
                throw e;
            }

            // RestoreSystemState always returns true, so this branch is never taken as the code
            // stands.
            if (!sys.RestoreSystemState())
                return false;

            try
            {
                if (systemRestoreCompleteDelegate != null)
                    systemRestoreCompleteDelegate(null, EventArgs.Empty);
            }
            catch (Exception e)
            {
                sys.ShutdownSubsystems();
                // State is saved here because restore has already run, unlike the failure after
                // the started callback.
                sys.SaveSystemState();
                throw e;
            }

            // Subsystems with CreationOrder 1000 or more start only after saved settings are
            // restored.
            if (!sys.StartupPostRestoreSubsystems())
                return false;

            return true;
        }

        /// <summary>
        /// Generic function to shutdown the system.
        /// </summary>
        /// <param name="sys">The SystemManager object</param>
        /// <returns>True if we shutdown properly</returns>
        private static bool ShutdownSystem(SystemManager sys)
        {
            // Make sure we dont shutdown multiple times
            if (sys.ShutdownComplete == true)
                return true;

            bool success = true;
            // The order matters: state is saved before clients are notified and subsystems are
            // torn down, and only the steps from notification onward are guarded by the kill
            // timer.
            sys.PrepareSystemForShutdown();

            if (!sys.SaveSystemState())
                success = false;

            // From here the monitor kills the process if notifying clients and shutting down
            // subsystems take longer than the configured wait.
            sys.StartShutdownMonitor();

            if (!sys.ShutdownExternalClients())
                success = false;

            try
            {
                if (!sys.ShutdownSubsystems())
                    success = false;
            }
            finally
            {
                // The monitor is stopped even if ShutdownSubsystems throws.
                sys.StopShutdownMonitor();
            }

            sys.ShutdownComplete = true;
            return success;
        }

        /// <summary>
        /// Shut down each of the subsystems in the RSA Server in the opposite order that
        /// they are started up in.
        /// </summary>
		/// <returns>True if all subsystem were shutdown</returns>
		/// <exception cref="SystemManagerException">A required subsystem failed to shutdown</exception>
		private bool ShutdownSubsystems()
		{
			// shutdown returns false if fail
			bool result = true;
			SystemManagerException failure = null;
			// Reverses m_subSystems in place, so a second call would run them in start order
			// again; ShutdownComplete normally keeps ShutdownSystem to one run.
			Array.Reverse(m_subSystems);
			foreach (IRSASubsystem sub in m_subSystems)
			{
				if (sub != null)
				{
					if (!sub.Shutdown(m_system))
					{
						SystemManagerException e = new SystemManagerException("Cant shutdown subsystem: " + sub.Name, null);
						// The first subsystem that refuses to shut down is reported once the
						// subsystems after it have been shut down too.
						if (failure == null)
							failure = e;
					}
				}
			}
			if (failure != null)
				throw failure;
			return result;
		}

        /// <summary>
        /// Start up each of the RSA Subsystems in the RSA Server according to their CreationOrder
        /// which will have been set in the subsystem constructor.
        /// </summary>
		/// <returns>True if all subsystem were started up</returns>
		/// <exception cref="SystemManagerException">A required subsystem failed to start up</exception>
		private bool StartupSubsystems()
		{
			DiscoverSubsystems();
			return StartupDiscoveredSubsystems(true);
		}

		private bool StartupPostRestoreSubsystems()
		{
			return StartupDiscoveredSubsystems(false);
		}

		private bool RestoreSystemState()
		{
			try
			{
				// If loading saved settings fails, the error is logged and the system falls back
				// to Preset; a failing Preset is only logged too, so startup always continues.
				m_system.Unpersist();
			}
			catch (Exception e)
			{
				m_system.Error.LogError(new Error(e));
				try
				{
					m_system.Preset();
				}
				catch (Exception ex)
				{
					m_system.Error.LogError(new Error(ex));
				}
			}
			return true;
		}

		/// <summary>
		/// Sequence the shutdown of the RSA Server subsystems ahead of shutting down the server itself.
		/// </summary>
		private void PrepareSystemForShutdown()
		{
			try
			{
				(m_system as IRSASystemInternal).PrepareForShutdown();
			}
			catch (Exception e)
			{
				m_system.Error.LogError("Trouble in preparing system for shutdown: " + e.Message);
			}
		}


		/// <summary>
		/// Save the system state to the InstrumentStateDatabase
		/// </summary>
		/// <returns>TRUE</returns>
		private bool SaveSystemState()
		{
            try
            {
                m_system.Persist();
            }
            catch (Exception e)
            {
                string message = "Cant persist system state: " + e.Message;
                m_system.Error.LogError(message);
            }
			return true;
		}

		/// <summary>
		/// Notify all the remote clients that the server is shutting down
		/// </summary>
        private bool ShutdownExternalClients()
        {
			object[] args = new object[2];
			args[1] = EventArgs.Empty;
            // Handlers are grouped per client; the caller's own handlers run directly on this
            // thread, and other clients' handlers are posted through their STA delegate.
            foreach (DictionaryEntry e in m_clientEventHandlers)
			{
				STADelegate d = (STADelegate)e.Value;
				if (d != null)
				{
					try
					{
						object clientContext;
						STADelegator delegator;
						// Throws if this thread has no client context; the empty catch below then
						// skips every client.
						getClientObjectsSafe(out clientContext, out delegator);
                        ClientContext client = (ClientContext)e.Key;
						if (client.Equals(clientContext))
						{
							EventHandler evh = d.Target as EventHandler;
							if (evh != null)
								evh(null, EventArgs.Empty);
						}
						else
							d.Invoke(args);
					}
					catch (Exception)
					{
					}
				}
			}
			return true;
		}

        private void StartShutdownMonitor()
        {
            m_shutdownMonitorEvent = new AutoResetEvent(false);
            m_shutdownMonitorThread = new Thread(new ThreadStart(ShutdownMonitor));
            // The thread is registered with ManagedThreads before it starts.
            ManagedThreads.Threads.Add(m_shutdownMonitorThread);
            m_shutdownMonitorThread.Start();
        }

        private void StopShutdownMonitor()
        {
            m_shutdownMonitorEvent.Set();
            // Blocks until the monitor has seen the signal and returned, so it cannot kill the
            // process after a normal shutdown.
            m_shutdownMonitorThread.Join();
        }

        /// <summary>
        /// Thread function to monitor the server shutdown.  If the server has not shutdown
        /// within the allocated timeout, the process will be killed.
        /// </summary>
        private void ShutdownMonitor()
        {
            int delay = GetShutdownWait();
            // Wait for the event to be signalled
            bool quitSignaled = m_shutdownMonitorEvent.WaitOne(delay, false);
            if (!quitSignaled)
            {
                // We timed out - kill thread
                try
                {
                    string message = "ShutdownMonitor killed process after " + (delay / 1000) + " seconds";
                    ErrorLog.LogError(message, Severity.Warning, "SystemManager");
                    // The debug file is closed first so its contents are flushed before the
                    // process is killed without running finalizers.
                    DebugFile.dfile.Close();
                    Process.GetCurrentProcess().Kill();
                }
                catch
                {
                }
            }
        }

        private int GetShutdownWait()
        {
            int delay = 20000;
            // A ShutdownTimeout registry value overrides the 20000 ms default; it is cast straight
            // to int and taken as milliseconds, so 30000 gives a 30 second wait.
            object value = RSARegistry.GetValueFromRSAKey("ShutdownTimeout");
            if (value != null)
            {
                delay = (int)value;
            }
            return delay;
        }

		/// <summary>
		/// Discover the subsystems in the Subsystems folder and construct the m_subsystems indexed collection
		/// </summary>
		private void DiscoverSubsystems()
		{
            PluginManager.PluginPath = RSASystem.RSADirectoryRelative + "Subsystems";
            AppDomainSetup appSetup = AppDomain.CurrentDomain.SetupInformation;
            // Setting PrivateBinPath on the copy returned by SetupInformation does not change the
            // probing path of the domain that is already running.
            appSetup.PrivateBinPath = PluginManager.PluginPath;
            Type[][] types = PluginManager.LoadPluginTypes(new Type[] {typeof(IRSASubsystem)});
            // Plugin subsystems must exist; the subsystems built into this server are added below
            // in addition to them.
            if (types == null || types[0] == null)
                throw new ApplicationException("No Subsystems found");

			ArrayList systems = new ArrayList(types[0]);

            // Add the Server subsystems
            Assembly serverAssembly = Assembly.GetExecutingAssembly();
            Type[] serverTypes = serverAssembly.GetTypes();
            Type subsystemInterface = typeof(IRSASubsystem);
			foreach (Type serverType in serverTypes)
            {
                // Abstract classes and interfaces derived from IRSASubsystem also pass this test
                // and would be handed to CreateInstance.
                if (serverType != subsystemInterface && subsystemInterface.IsAssignableFrom(serverType))
                {
                    systems.Add(serverType);
                }

            }
			// I'll create an instance of the IRSASubsystem subsystem types, so
			// everyone has a way to identify the subsystems by name.
			m_subSystems = new IRSASubsystem[systems.Count];
		    int i = 0;
		    foreach (object o in systems)
		    {
		        Type t = o as Type;
		        if (t != null)
		        {
		            object subSystemInstance = PluginManager.CreateInstance(t);
		            IRSASubsystem subSystem = subSystemInstance as IRSASubsystem;
		            // A type that does not yield an IRSASubsystem leaves a null entry; the start
		            // and stop loops skip nulls.
		            m_subSystems[i++] = subSystem;
		        }
			}
			// sort the subsystem list by the CreationOrder property
            if (m_subSystems.Length > 0)
            {
				// Array.Sort is not stable, so subsystems with the same CreationOrder may start in
				// any order relative to each other.
				Array.Sort(m_subSystems, new CompareCreationOrder());
			}
		}

		private class CompareCreationOrder : IComparer
		{
			public int Compare(object x, object y)
			{
				// A null is treated as equal to anything, so where null entries end up after
				// sorting is not defined.
				if (x == null || y == null)
					return 0;

				IRSASubsystem sub1 = x as IRSASubsystem;
				IRSASubsystem sub2 = y as IRSASubsystem;
				if (sub1 == null || sub2 == null)
					throw new ArgumentException();
				
				if (sub1.CreationOrder < sub2.CreationOrder)
					return -1;
				else if (sub1.CreationOrder > sub2.CreationOrder)
					return 1;
				return 0;
			}
		}

		private bool StartupDiscoveredSubsystems(bool preRestore)
		{
			bool retval = false;

			foreach (IRSASubsystem sub in m_subSystems)
			{
				if (sub != null)
				{
					// CreationOrder 1000 is the boundary: the pre-restore pass stops at the first
					// subsystem at or above it, which relies on the array being sorted.
					if (preRestore && sub.CreationOrder >= 1000)
                        break;
					
                    if (!preRestore && sub.CreationOrder < 1000)
						continue;
				}
				else
					continue;

                // The subsystem is registered as waiting and subscribed to its completion event
                // before Startup, so a completion raised during Startup is not missed.
                m_waitingForStartup.Add(sub);
                IDisposable eventHandle = m_startupHelper.Add(
                    sub,
                    "StartupCompletedChanged",
                    new EventHandler(OnFactoryStartupCompleted),
                    false);

				// Startup returns false if it fails
				if (sub != null)
				{
					if (false == sub.Startup(m_system))
					{
						retval = false;
						SystemManagerException e = new SystemManagerException("Failed to start subsystem: " + sub.Name, null);
						throw e;
					}
				}
                // Set to true when at least one subsystem started; if a pass starts none, the
                // method returns false and startup is treated as failed.
                retval = true;

                // Sometimes a subsystem can skip the asynchronous process.
                // in this case, we need to remove it from the waiting list,
                // and then dispose of our notification.
                if (sub.StartupCompleted)
                {
                    // Synchronous subsystems finish inside Startup, so they are taken off the
                    // waiting list here.
                    m_waitingForStartup.Remove(sub);
                    eventHandle.Dispose();
                }
			}
			return retval;
		}

        /// <summary>
        /// Called when a subsystem completes its startup.
        /// </summary>
        /// <param name="sender">Object (subsystem) that completed its startup</param>
        /// <param name="e">Event args</param>
        private void OnFactoryStartupCompleted(object sender, EventArgs e)
        {
            IRSASubsystem subsystem = null;
            foreach (IRSASubsystem waitingSubsystem in m_waitingForStartup)
            {
                // Senders that were never waiting, or that are already removed, are ignored.
                if (waitingSubsystem.Equals(sender))
                {
                    subsystem = waitingSubsystem;
                    break;
                }
            }

            if (subsystem != null)
            {
                m_waitingForStartup.Remove(subsystem);
                // Startup is reported complete when the waiting list first becomes empty; this
                // only happens through the event, never through the synchronous path above.
                if (m_waitingForStartup.Count == 0)
                {
                    (m_system as IRSASystemInternal).SystemStartupCompleted();
                    m_startupHelper.Dispose();
                }
            }
        }

        /// <summary>
        /// Add an EventHandler to the list of client event handlers
        /// for the shutdown event.
        /// This implementation differs from the ATTune SystemManager in
        /// that instead of an STADelegate all client event handler are
        /// mapped to one STADelegate per client.
        /// </summary>
        /// <param name="eh"></param>
        private void addEventHandler(EventHandler eh)
        {
			object clientContext;
			STADelegator delegator;
			getClientObjectsSafe(out clientContext, out delegator);
			// One STADelegate is kept per client context; further handlers from the same client
			// are combined into its Target.
			STADelegate std = (STADelegate)m_clientEventHandlers[clientContext];
			if (std == null)
			{
				std = new STADelegate(delegator);
                std.Target = eh;
				m_clientEventHandlers.Add(clientContext, std);
			}
			else
                // This is a workaround for a weird stupid compile error
				std.Target = (EventHandler)std.Target + eh;

        }


        /// <summary>
        /// Remove an EventHandler from the list of client event handlers
        /// for the shutdown event.
        /// </summary>
        /// <param name="eh"></param>
        private void removeEventHandler(EventHandler eh)
        {

			object clientContext;
			STADelegator delegator;
			getClientObjectsSafe(out clientContext, out delegator);
			if (m_clientEventHandlers.Contains(clientContext))
			{
				STADelegate std = (STADelegate)m_clientEventHandlers[clientContext];
                // Another annoying compiler workaround
				std.Target = (EventHandler)std.Target - eh;
				// The client's entry is dropped once its last handler is removed.
				if (std.Target == null)
					m_clientEventHandlers.Remove(clientContext);
			}
        }


		/// <summary>
		/// Get the clientContextObjects from the System Manger via the ClientContext static field.
		/// Throws if we think the caller forgot to pass it along through ClientContext.Initialize.
		/// Probably only going to fail when a remotable object is talking within the context of a thread
		/// other than the one that initiated it.
		/// </summary>
		/// <param name="clientID">the ProxyID object for the clientContext</param>
		/// <param name="delegator">STADelegator associated with this ProxyID</param>
		private void getClientObjectsSafe(out object clientID, out STADelegator delegator)
		{
			// The caller's identity comes from a static ClientContext; threads that never called
			// ClientContext.Initialize get an exception instead of a null.
			clientID = ClientContext.ClientID;
			if (clientID == null)
				throw new InvalidOperationException("Did you forget to call ClientContext.Initialize?");
			delegator = ClientContext.ClientID.Delegator;
			if (delegator == null)
				throw new InvalidOperationException("Did you forget to call ClientContext.Initialize?");
		}

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Exceptions that reach the message loop are reported as errors instead of ending the
            // server.
            Error error = new Error(e.Exception, (int)RSAError.ExceptionCaughtInMessageLoop);
            error.Fire(null);
        }

		#endregion // Private Methods
	}

	internal class SystemManagerException : ApplicationException
	{
		public SystemManagerException(string msg, Exception inner)
			: base(msg, inner)
		{}
	}
}
