using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// This class is a label control which can be used to tell whether Q Offset is removed
    /// so users are aware of 180 flip due to Q Offset.
    /// </summary>
    public class QoffsetRemovedReadoutControl : Label
    {

        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        protected IBooleanParameter m_isRemovedQOffset, m_qTraceUserCheckEnable;

        protected override void Dispose(bool disposing)
        {
            // The helper is disposed only on explicit disposal, which drops the parameter
            // subscriptions.
            base.Dispose(disposing);

            if (disposing)
            {
                m_notifyHelper.Dispose();
            }
        }

        public IBooleanParameter IsRemovedQOffset
        {
            set
            {
                m_isRemovedQOffset = value;
                if (m_isRemovedQOffset != null)
                {
                    // Each setter registers again, so assigning the same parameter twice adds a
                    // second subscription.
                    m_notifyHelper.Add(m_isRemovedQOffset, IsRemovedQOffsetChanged, true);
                    m_notifyHelper.Initialize();
                }
            }
        }

        public IBooleanParameter QTraceUserCheckEnable
        {
            set
            {
                m_qTraceUserCheckEnable = value;
                if (m_qTraceUserCheckEnable != null)
                {
                    m_notifyHelper.Add(m_qTraceUserCheckEnable, QTraceUserCheckEnableChanged, true);
                    m_notifyHelper.Initialize();
                }
            }
        }

        private void IsRemovedQOffsetChanged(object sender, EventArgs e)
        {
            UpdateQoffsetRemovedReadout();
        }

        private void QTraceUserCheckEnableChanged(object sender, EventArgs e)
        {
            UpdateQoffsetRemovedReadout();
        }

        private void UpdateQoffsetRemovedReadout()
        {
            // Without the Q offset parameter the label is always blank.
            if (m_isRemovedQOffset == null)
            {
                this.Text = "";
                return;
            }

            // If checkbox is not defined, RemoveQOffset is effective when it is true.
            if (m_qTraceUserCheckEnable == null)
            {
                // Only show "Q offset removed" mode is removed
                if (m_isRemovedQOffset.Value)
                {
                    this.Text = "Q offset removed";
                }
                else
                {
                    this.Text = "";
                }
                return;
            }

            // If checkbox is defined, RemoveQOffset is effective when both are true.
            if (m_isRemovedQOffset.Value && m_qTraceUserCheckEnable.Value)
            {
                this.Text = "Q offset removed";
            }
            else
            {
                this.Text = "";
            }
            
        }

    }
}
