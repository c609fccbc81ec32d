/*
 * Signals operation complete for all commands through Module1.gpibOpcOperationComplete when an
 * overlapped results wait ends. AbortWait signals at once, disposes the held waiter and sets a
 * flag, so the next OnSendOPCDone only clears that flag. Otherwise OnSendOPCDone disposes any
 * waiter and then signals. Progress is traced through the TraceFunc given at construction.
 */
using System;
using Zalrotor.RF.RSA.PiNativeWrapperdll;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public partial class ResultsCompleteOverlappedCommand : IOverlappedCommand
    {
        private ResultsCompleteWait m_waiter;

        /// <summary>
        /// Set only by AbortWait; the next OnSendOPCDone resets it to false and skips its own
        /// signal.
        /// </summary>
        private bool m_abortSignalled;

        TraceFunc m_tracer;

        public bool DoneWaiting;

        public ResultsCompleteOverlappedCommand(TraceFunc traceDel)
        {
            m_tracer = traceDel;

            DoneWaiting = false;
        }

        #region IOverlappedCommand Members

        public virtual void AbortWait()
        {
            if (m_waiter != null)
            {
                Module1.gpibOpcOperationComplete(OpcCommandType.AllCommands);
                m_tracer("ResultsCompleteOverlappedCommand.AbortWait");
                m_abortSignalled = true;
                this.DisposeWaiter();
            }
        }

        #endregion

        public void OnSendOPCDone(object sender, System.EventArgs args)
        {
            m_tracer("ResultsCompleteOverlappedCommand.OnSendOPCDone");

            if (m_abortSignalled)
            {
                m_abortSignalled = false;
                return;
            }

            if (m_waiter != null)
            {
                this.DisposeWaiter();
            }

            // Signals operation complete even when no waiter was held, unless an abort already signalled it.
            Module1.gpibOpcOperationComplete(OpcCommandType.AllCommands);
        }

        private void DisposeWaiter()
        {
            if (m_waiter != null)
                m_waiter.Dispose();
            // Clearing the reference turns later AbortWait calls into no-ops.
            m_waiter = null;
        }
    }
}
