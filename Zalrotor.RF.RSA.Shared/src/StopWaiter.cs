using System;
using System.Threading;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Class StopWaiter
    /// </summary>
    public class StopWaiter : RemotableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StopWaiter"/> class.
        /// </summary>
        public StopWaiter()
        {
        }

        /// <summary>
        /// Aborts and wait for stop.
        /// </summary>
        /// <param name="analysisParameters">The analysis parameters.</param>
        /// <param name="timeoutMs">The timeout ms.</param>
        /// <param name="singleShot">if set to <c>true</c> [single shot].</param>
        /// <param name="preAbortRunState">State of the pre abort run.</param>
        /// <returns><c>true</c> if [is stop] [the specified analysis parameters]; otherwise, <c>false</c>.</returns>
        public bool AbortAndWaitForStop(IAnalysisParameters analysisParameters, int timeoutMs, bool singleShot, out bool preAbortRunState)
        {
            // Run is read before Abort is set, so the caller gets the state from before the abort
            // request.
            bool ret = false;
            preAbortRunState = analysisParameters.Run.Value;
            analysisParameters.Abort.Value = true;
            // In single-shot mode FreeRun is also cleared, so the analysis does not restart after
            // the abort.
            if (singleShot)
            {
                analysisParameters.FreeRun.Value = false;
            }
            // The run state from before the abort decides whether the wait starts with the 30 ms
            // pause.
            ret = WaitForStop(analysisParameters, timeoutMs, preAbortRunState);
            return ret;
        }

        /// <summary>
        /// Aborts and wait for stop.
        /// </summary>
        /// <param name="analysisParameters">The analysis parameters.</param>
        /// <param name="timeoutMs">The timeout ms.</param>
        /// <param name="singleShot">if set to <c>true</c> [single shot].</param>
        /// <returns><c>true</c> if [is stop] [the specified analysis parameters]; otherwise, <c>false</c>.</returns>
        public bool AbortAndWaitForStop(IAnalysisParameters analysisParameters, int timeoutMs, bool singleShot)
        {
            bool dummy = false;
            return AbortAndWaitForStop(analysisParameters, timeoutMs, singleShot, out dummy);
        }

        /// <summary>
        /// Waits for stop.
        /// </summary>
        /// <param name="analysisParameters">The analysis parameters.</param>
        /// <param name="timeoutMs">The timeout ms.</param>
        /// <returns><c>true</c> if [is stop] [the specified analysis parameters]; otherwise, <c>false</c>.</returns>
        public bool WaitForStop(IAnalysisParameters analysisParameters, int timeoutMs)
        {
            // Passing true means this overload always takes the initial 30 ms pause.
            return WaitForStop(analysisParameters, timeoutMs, true);
        }

        /// <summary>
        /// Waits for stop.
        /// </summary>
        /// <param name="analysisParameters">The analysis parameters.</param>
        /// <param name="timeoutMs">The timeout ms.</param>
        /// <param name="runState">if set to <c>true</c> [run state].</param>
        /// <returns><c>true</c> if [is stop] [the specified analysis parameters]; otherwise, <c>false</c>.</returns>
        public bool WaitForStop(IAnalysisParameters analysisParameters, int timeoutMs, bool runState)
        {
            // The start time is taken before the pause, so the pause counts against timeoutMs.
            DateTime now = DateTime.Now;

            if (runState)
            {
                Thread.Sleep(30);
            }

            // Each pass pumps messages and sleeps 30 ms before checking the time, so the wait can
            // run about 30 ms past timeoutMs. A timeout of zero or less still allows one pass.
            while (!AnalysisStopped(analysisParameters))
            {
                if (DoEventsTimeout(now, timeoutMs))
                {
                    break;
                }
            }
            // Checked again after the loop, so a stop during the last pass still returns true.
            return (AnalysisStopped(analysisParameters));
        }

        /// <summary>
        /// Stopped unless some producer is both available and not stopped; an empty
        /// ResultsConsumedParameters counts as stopped.
        /// </summary>
        private bool AnalysisStopped(IAnalysisParameters analysisParameters)
        {
            bool stopped = true;

            using (ITransaction transaction = RSASystem.System.ISDB.BeginTransaction())
            {
                foreach (IResultsCollectionParameter param in analysisParameters.ResultsConsumedParameters)
                {
                    if (param.ProducerAvailable && !param.ProducerStopped)
                    {
                        stopped = false;
                        break;
                    }
                }
            }
            return (stopped);
        }

        private bool DoEventsTimeout(DateTime then, int timeOut)
        {
            bool status = false;
            // DoEvents runs pending UI messages on this thread, so event handlers can re-enter
            // while the wait is in progress.
            Application.DoEvents();
            Thread.Sleep(30);
            if (DateTime.Now.Subtract(then).TotalMilliseconds > timeOut)
            {
                status = true;
            }

            return (status);
        }
    }
}
