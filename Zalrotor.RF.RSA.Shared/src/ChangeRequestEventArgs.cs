/*
 * Event data that carries a change request of type changeReasonTableEditor and, optionally, a
 * double value named DuplicateVal.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    public class ChangeRequestEventArgs : EventArgs
    {
        public ChangeRequestEventArgs(changeReasonTableEditor initRequest)
        {
            m_request = initRequest;
        }

        public ChangeRequestEventArgs(changeReasonTableEditor initRequest, double duplicateVal )
        {
            m_request = initRequest;
            m_duplicateVal = duplicateVal;
        }

        private changeReasonTableEditor m_request;
        public changeReasonTableEditor Request
        {
            get { return m_request; }
        }

        /// <summary>
        /// This stays 0 when the one-argument constructor is used.
        /// </summary>
        private double m_duplicateVal;
        public double DuplicateVal
        {
            get { return m_duplicateVal; }
        }
    }
}
