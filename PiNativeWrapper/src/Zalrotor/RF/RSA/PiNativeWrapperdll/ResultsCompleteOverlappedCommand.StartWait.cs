using System;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public partial class ResultsCompleteOverlappedCommand
    {
        /// <summary>
        /// Marks the operation pending and waits for the results of the active analysis; operation
        /// complete is signalled when they are complete, or at once when nothing produces results.
        /// </summary>
        public virtual void StartWait()
        {
            m_tracer("ResultsCompleteOverlappedCommand.StartWait");
            Module1.gpibSetOperationPending(OpcCommandType.AllCommands);
            m_waiter = new ResultsCompleteWait(CABase.CA.SelectedAnalysisParameters, m_tracer);
            m_waiter.WaitComplete += new EventHandler(OnSendOPCDone);
            if (!m_waiter.StartWait())
            {
                DoneWaiting = true;
                OnSendOPCDone(this, EventArgs.Empty);
            }
        }
    }
}
