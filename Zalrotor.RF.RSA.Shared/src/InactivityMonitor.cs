/*
 * Runs a background thread that dumps all managed thread stacks when a running measurement
 * produces no new results within the timeout. The one-shot timer is restarted on each results
 * change and whenever Run turns on, and it is stopped when Run turns off. After it fires it also
 * stops itself until the next restart. The thread pumps a message loop until the shutdown
 * parameter notifies it, then disposes the notify helper and unregisters from ISDB. All state is
 * static, so a second Start would overwrite the shared timer, helper and timeout.
 */
using System;
using System.Threading;
using Zalrotor.RF.RSA.Shared;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Simple helper class to monitor when isdb has been inactive and can dump the stacks to the log file when it inactivates
    /// </summary>
    public class InactivityMonitor
    {
        static IsdbNotifyHelper helper;
        static System.Threading.Timer inactivityTimer;
        static int InactivityTimeout;
        static bool m_run;

        public static void Start(int timeoutMilliseconds)
        {
            Thread t = new Thread(new ThreadStart(InactivityMonitorThread));
            t.Name = "InactivityMonitor";

            // The timeout is stored before the thread starts, because the thread reads it when it
            // creates the timer.
            InactivityTimeout = timeoutMilliseconds;
            ManagedThreads.Threads.Add(t);
            t.Start();
        }

        private static void InactivityMonitorThread()
        {
            // start context so analyses can access caches
            ClientContext.Initialize();

            RSASystem.System.ISDB.RegisterForNotifies();

            // A due time with an Infinite period fires once. The timer exists before any handler
            // is added, because the handlers call Change on it. It starts counting at once, but
            // fires harmlessly while m_run is false.
            inactivityTimer = new System.Threading.Timer(OnInactivityTimeout, null, InactivityTimeout, Timeout.Infinite);

            helper = new IsdbNotifyHelper();
            IAnalysis measAnalysis = RSASystem.System.Analyses.GetAnalysisInstance(RSASystem.System.AnalysisChains.ActiveAnalysis);
            if (measAnalysis != null)
            {
                // Diagnostics analyses are not watched. Then m_run is never set, stays false, and
                // a timeout produces no dump.
                if (measAnalysis.Info.Diagnostics == false)
                {
                    helper.Add(measAnalysis.SystemParameters.Run, new EventHandler(Run_ValueChanged), true);
                    helper.Add(measAnalysis.SystemParameters.ResultsConsumedParameters[0], "ResultsChanged", new EventHandler(MainApplication_ResultsChanged), false);
                    helper.Initialize();
                }
            }

            // The shutdown handler is added in every case; it is what ends Application.Run below.
            helper.Add(RSASystem.System.Shutdown, "ShutYourselfDown", new EventHandler(InactivityMonitorExit), false); 

            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            Application.Run();  // blocking call until exit is sent
            Application.ThreadException -= new ThreadExceptionEventHandler(Application_ThreadException);

            helper.Dispose();

            RSASystem.System.ISDB.UnregisterForNotifies();
        }

        /// <summary>
        /// Exceptions that reach this thread's message loop are routed here and ignored, so the
        /// loop keeps running.
        /// </summary>
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Run turning on restarts the countdown from the full timeout, and Run turning off stops
        /// it until the next restart.
        /// </summary>
        private static void Run_ValueChanged(object sender, EventArgs e)
        {
            IBooleanParameter p = sender as IBooleanParameter;
            if (p != null)
            {
                m_run = p.Value;

                if (m_run == true)
                {
                    inactivityTimer.Change(InactivityTimeout, Timeout.Infinite);
                }
                else
                {
                    inactivityTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }

        private static void MainApplication_ResultsChanged(object sender, EventArgs e)
        {
            inactivityTimer.Change(InactivityTimeout, Timeout.Infinite);
        }

        /// <summary>
        /// Stacks are dumped only while the measurement is running. The timer is then stopped, so
        /// one stall produces one dump.
        /// </summary>
        private static void OnInactivityTimeout(object o)
        {
            if (m_run)
                ManagedThreads.DumpStacks();
            inactivityTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private static void InactivityMonitorExit(object sender, EventArgs e)
        {
            Application.ExitThread();       // exits the thread context created with Application.Run()
        }
    }
}
