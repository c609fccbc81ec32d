/*
 * Shows a one-line frequency error readout in a label. The text is rebuilt whenever the error-type
 * parameter, the error result or the redactor's security level changes. The helper listens to the
 * redactor from construction, and each property setter adds its own listener. Nothing is shown
 * until both the parameter and the result have been assigned.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using System.Drawing.Drawing2D;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class FrequencyOffsetReadoutControl : Label
    {
        private IEnumParameter<GPFrequencyErrorType> m_frequencyErrorType;
        private IScalarResult m_frequencyError;
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        private Redactor redactor = new Redactor();

        #region Constructor
        public FrequencyOffsetReadoutControl()
        {
            // The redactor's event is subscribed by name, so a change in security level re-renders
            // the value with the new redaction applied.
            m_notifyHelper.Add(redactor, "SecurityLevelChanged", new EventHandler(redactor_SecurityLevelChanged), false);
        }
        #endregion //constructor

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // The base label is disposed first. The helper is disposed next, detaching its
            // listeners, and the redactor last.
            base.Dispose(disposing);

            if (disposing)
            {
                m_notifyHelper.Dispose();
                redactor.Dispose();
            }
        }
        #endregion //Dispose

        #region Parameters
        public IEnumParameter<GPFrequencyErrorType> FrequencyErrorType
        {
            set
            {
                m_frequencyErrorType = value;
                m_notifyHelper.Add(
                    m_frequencyErrorType, new EventHandler(FrequencyErrorTypeChanged), true);
                m_notifyHelper.Initialize();
            }
        }

        public IScalarResult FrequencyError
        {
            set
            {
                m_frequencyError = value;
                m_notifyHelper.Add(
                    m_frequencyError, new EventHandler(FrequencyErrorChanged), true);
                m_notifyHelper.Initialize();
            }
        }
        #endregion //Parameters

        #region Event Handlers
        protected void FrequencyErrorTypeChanged(object sender, EventArgs e)
        {
            UpdateFrequencyOffsetReadout();
        }
        protected void FrequencyErrorChanged(object sender, EventArgs e)
        {
            UpdateFrequencyOffsetReadout();
        }
        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            UpdateFrequencyOffsetReadout();
        }
        #endregion

        #region General methods
        /// <summary>
        /// Updates the frequency offset text displayed
        /// </summary>
        protected void UpdateFrequencyOffsetReadout()
        {
            // Returns quietly until both setters have run, whichever order they are called in.
            if (m_frequencyErrorType == null)
            {
                return;
            }

            if (m_frequencyError == null)
            {
                return;
            }

            // The prefix reads "Freq Error" for Auto and "Freq Offset" for every other type.
            if (m_frequencyErrorType.Value == GPFrequencyErrorType.Auto)
            {
                Text = "Freq Error";
            }
            else
            {
                Text = "Freq Offset";
            }

            // The value passes through the redactor before display. For Auto the result reads
            // "Freq Error: <value>, Auto".
            Text += ": " + redactor.RedactString(m_frequencyError.ToString()) + ", ";

            // Only Auto and Manual append a label. For any other enum value the text ends with the
            // trailing ", ".
            switch (m_frequencyErrorType.Value)
            {
                case GPFrequencyErrorType.Auto:
                    Text += "Auto";
                    break;

                case GPFrequencyErrorType.Manual:
                    Text += "Manual";
                    break;
            }
        }
        #endregion //General Methods
    } //class
} //namespace
