/*
 * Shows the current status condition for one measurement as a yellow label and hides itself when
 * there is none. Assigning Measurement drops the earlier subscriptions and tooltip. It then
 * fetches a filtered condition set from the analysis's status manager, limits that set to this
 * measurement's identifier, and routes both condition-change events to a single handler. That
 * handler rebuilds the text and the visibility. The tooltip is given the same filtered set, so
 * both show the same conditions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Control for monitoring and intelligently displaying STATUS messages
    /// 
    /// Displays one STATUS condition at a time, hiding text if no STATUS 
    /// conditions are present.
    /// </summary>
    public class StatusMessageControl : System.Windows.Forms.Label
    {
        private IFilteredStatusConditions m_statusConditions = null;

        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        /// <summary>
        /// Recreated on each Measurement assignment and disposed before it is replaced.
        /// </summary>
        private StatusMessageToolTip m_toolTip = null;

        /// <summary>
        /// Public constructor
        /// </summary>
        public StatusMessageControl()
        {
            // The colours and alignment set here are fixed, because the re-declared setters below
            // ignore assignments.
            base.ForeColor = System.Drawing.Color.Black;
            base.BackColor = System.Drawing.Color.Yellow;
            base.TextAlign = ContentAlignment.MiddleCenter;
        }


        /// <summary>
        /// Get the current measurements in order to access the Status Manager
        /// </summary>
        public IMeasurement Measurement
        {
            set
            {
                // Subscriptions and tooltip are cleared first; they are rebuilt only when the
                // measurement, its analysis and the status manager are all non-null.
                m_notifyHelper.RemoveAll();
                if (m_toolTip != null)
                {
                    m_toolTip.Dispose();
                    m_toolTip = null;
                }
                if ( value != null ) 
                {
                    IAnalysis analysis = value.Analysis;
                    if (analysis != null)
                    {
                        IStatusConditionsManager m = analysis.SystemParameters.StatusManager;

                        if (m != null)
                        {
                            m_statusConditions = m.GetFilteredConditionsInterface();
                            // Limits the conditions to this measurement's identifier, so other
                            // measurements' messages don't appear here.
                            m_statusConditions.SetMeasurementFilter(value.Type.MeasurementIdentifier);
                            m_notifyHelper.Add(m_statusConditions, "CurrentConditionChanged", new EventHandler(OnCurrentConditionChanged ), true);
                            m_notifyHelper.Add(m_statusConditions, "CurrentConditionsChanged", new EventHandler(OnCurrentConditionChanged ), false);
                            
                            // Runs after both Add calls so the helper starts with both events
                            // registered.
                            m_notifyHelper.Initialize();
                            // setup tooltip for this control
                            m_toolTip = new StatusMessageToolTip(this, "Measurement Status Message");
                            m_toolTip.StatusConditionsFilter = m_statusConditions;
                        }
                    }
                }

            }
        }


        #region Hide some base class properties

        /// <summary>
        /// Re-declared with empty setters so neither the designer nor callers can override the
        /// fixed look.
        /// </summary>
        [Browsable(false)]
        new public Color ForeColor
        {
            [DebuggerStepThroughAttribute()]
            get { return base.ForeColor; }
            set
            {
            }
        }

        [Browsable(false)]
        new public Color BackColor
        {
            [DebuggerStepThroughAttribute()]
            get { return base.BackColor; }
            set
            {
            }
        }

        [Browsable(false)]
        new public ContentAlignment TextAlign
        {
            [DebuggerStepThroughAttribute()]
            get { return base.TextAlign; }
            set
            {
            }
        }

        #endregion


        #region Handlers

        /// <summary>
        /// Dispose method
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_notifyHelper.Dispose();
                if (m_toolTip != null)
                {
                    m_toolTip.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// With no condition the text is cleared and the label hidden; with, say, three current
        /// conditions, the first one's Message is shown followed by "... More&gt;&gt;".
        /// </summary>
        private void OnCurrentConditionChanged(object sender, EventArgs e)
        {
            IStatusCondition cs = m_statusConditions.CurrentCondition;
            if (cs == null)
            {
                Text = String.Empty;
            }
            else
            {
                Text = cs.Message;
                if (m_statusConditions.CurrentConditions.Length > 1)
                {
                    Text += "... More>>";
                }
            }
            Visible = Text != String.Empty && Text != null;
        }
        #endregion

    }

}
