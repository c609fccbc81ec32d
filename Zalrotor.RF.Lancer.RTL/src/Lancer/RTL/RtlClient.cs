using System;
using System.ComponentModel.Design;
using System.Threading;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.RTL;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable SA1600 // Elements must be documented
namespace Zalrotor.RF.Lancer.RTL
#pragma warning restore SA1600 // Elements must be documented
{
    /// <summary>
    /// Client that runs a base algorithm.
    /// </summary>
    public class RtlClient : IRSASubsystem, IDisposable
    {
        /// <summary>
        /// A shortcut for referencing the RSA system.
        /// </summary>
        private static IRSASystem sys;

        /// <summary>
        /// A delegate invoked to shutdown the client.
        /// </summary>
        private STADelegate shutdownDelegate;

        /// <summary>
        /// Boolean to determine if we are disposed.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Analysis chain settings.
        /// </summary>
        private AnalysisChainSettings m_chainSettings;

        /// <summary>
        /// isdb notify helper
        /// </summary>
        private IsdbNotifyHelper m_isdbNotifyHelper = new IsdbNotifyHelper();

        /// <summary>
        /// Initializes a new instance of the RtlClient class. Constructor.
        /// </summary>
        public RtlClient()
        {
            m_disposed = false;
        }

        /// <summary>
        /// Gets a shortcut for accessing the IRSASystem services.
        /// </summary>
        public static IRSASystem Sys
        {
            get { return sys; }
        }

        /// <summary>
        /// Startup the client by spawning a thread for it to run in.
        /// </summary>
        /// <param name="system">A shortcut for referencing the RSA system.</param>
        /// <returns>True if the startup succeeds.</returns>
        public bool Startup(IRSASystem system)
        {
            // The system reference is static and assigned before the null check. A later Startup,
            // even one passed null, replaces it for every RtlClient instance.
            sys = system;

            if (sys == null)
            {
                return false;
            }

            Thread clientThread = new Thread(new ThreadStart(this.ClientThread));
            // The thread is registered before it starts, so it is tracked even if it ends at once.
            ManagedThreads.Threads.Add(clientThread);
            clientThread.Start();

            // The wait is 10000 ms. If initialization throws, clientStarted is never set and
            // Startup returns false only after the full timeout.
            if (!clientStarted.WaitOne(10000, false))
            {
                // Something wrong, timeout happened
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shutsdown the client.
        /// </summary>
        /// <param name="system">A shortcut for referencing the RSA system.</param>
        /// <returns>True if the shutdown succeeds.</returns>
        public bool Shutdown(IRSASystem system)
        {
            // This posts TimeToShutdown onto the client thread and returns immediately. The wait
            // below has no timeout and returns once cleanup has set clientStopped.
            shutdownDelegate.BlindInvoke(null);
            // clientStarted and clientStopped are static AutoResetEvents. Each Set releases a
            // single waiter and then resets.
            clientStopped.WaitOne();

            return true;
        }

        /// <summary>
        /// Gets an int defining when your subsystem is created in relation to others.
        /// Subsystems with lower CreationOrder number will be created first,
        /// while ones with higher numbers will be created last.
        /// Recommend that you return at least 10
        /// </summary>
        public int CreationOrder
        {
            // The value 30 makes this subsystem be created after those returning lower numbers.
            get { return 30; }
        }

        /// <summary>
        /// Gets a name for the subsystem that is the same as the class name.
        /// </summary>
        public string Name
        {
            get { return "RtlClient"; }
        }

        /// <summary>
        /// Gets a value indicating whether the subsystem is done starting up or not.
        /// </summary>
        public bool StartupCompleted
        {
            get { return true; }
        }

        /// <summary>
        /// Event that is sent when the subsystem is done starting up and can be used and when it is done shuttting down and cannot be used.
        /// </summary>
        public event EventHandler StartupCompletedChanged;

        /// <summary>
        /// Tell the client thread that it is time to shutdown.
        /// </summary>
        private delegate void ClientShutdown();

        /// <summary>
        /// AutoResetEvent to block until client thread is started.
        /// </summary>
        private static AutoResetEvent clientStarted = new AutoResetEvent(false);

        /// <summary>
        /// AutoResetEvent to block until client thread is stopped.
        /// </summary>
        private static AutoResetEvent clientStopped = new AutoResetEvent(false);

        /// <summary>
        /// Dispose resources.
        /// </summary>
        public void Dispose()
        {
            if (!m_disposed)
            {
                m_isdbNotifyHelper.Dispose();

                m_disposed = true;
            }
        }

        /// <summary>
        /// The client thread.
        /// </summary>
        private void ClientThread()
        {
            Thread.CurrentThread.Name = "RtlClient";
            bool controlInitialized = false;
            try
            {
                // The shutdown delegate is created on this thread after the context is
                // initialized, so Shutdown can reach this thread through it.
                DelegatorLoop.Initialize();
                ClientContext.Initialize();

                this.shutdownDelegate = new STADelegate();
                this.shutdownDelegate.Target = new ClientShutdown(this.TimeToShutdown);

                sys.ISDB.RegisterForNotifies();
                m_chainSettings = new AnalysisChainSettings(Sys);
                this.ConnectNotificationHandler();

                // The event is signalled only after every step above succeeded. Any exception
                // before it leaves Startup to time out.
                clientStarted.Set();
                controlInitialized = true;
            }
            catch (Exception e)
            {
                HandleException(e);
                controlInitialized = false;
            }

            if (controlInitialized)
            {
                Application.ThreadException += new ThreadExceptionEventHandler(this.Application_ThreadException);

                bool exited = false;

                // An exception escaping Run is reported, and the message loop is
                // started again. Only a normal return from Run, such as after ExitThread, ends the
                // loop.
                while (!exited)
                {
                    try
                    {
                        DelegatorLoop.Current.Run();
                        exited = true;
                    }
                    catch (Exception e)
                    {
                        HandleException(e);
                        exited = false;
                    }
                }

                // Removal with a fresh delegate instance works because delegates compare equal by
                // target and method.
                Application.ThreadException -= new ThreadExceptionEventHandler(this.Application_ThreadException);
            }

            // Cleanup runs whether or not initialization succeeded.
            if (m_chainSettings != null)
            {
                m_chainSettings.Dispose();
            }

            sys.ISDB.UnregisterForNotifies();
            sys.Error.Unregister();

            // This is set last, so Shutdown returns only after notifies and error registration are
            // released.
            clientStopped.Set();
        }

        /// <summary>
        /// A call back function to shutdown the algorithm client.
        /// </summary>
        private void TimeToShutdown()
        {
            // Request the system UI thread shutdown.
            DelegatorLoop.Current.ExitThread();
        }

        /// <summary>
        /// Hook up the event handler.
        /// </summary>
        private void ConnectNotificationHandler()
        {
            m_chainSettings.ConnectNotificationHandler();
        }

        /// <summary>
        /// Handle exception.
        /// </summary>
        /// <param name="e">The exception.</param>
        private void HandleException(Exception e)
        {
            (new Error(e, (int)LancerPIErrors.FatalError)).Fire(null);
        }

        /// <summary>
        /// Handle the unhanled exception.
        /// </summary>
        /// <param name="sender">The RtlClient.</param>
        /// <param name="e">The exception.</param>
        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Exceptions that Windows Forms routes here are reported the same way as those caught
            // around Run.
            HandleException(e.Exception);
        }
    }
}
