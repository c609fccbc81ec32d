/*
 * Shows the pulse frequency error readout as label text: a prefix chosen by the offset type, the
 * result value passed through the redactor, then "Manual" or "Auto". Each property setter adds its
 * source to the notify helper with a handler and then calls Initialize. A change of the offset
 * type, of the result, or of the redactor's security level rebuilds the whole text. Nothing is
 * written until both properties have been set.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
	public class FrequencyOffsetReadoutControl : System.Windows.Forms.Label
	{
		#region >>> Constructor <<<

		public FrequencyOffsetReadoutControl()
		{
			// A security level change rebuilds the text so that the redaction of the shown value
			// follows the current level.
			m_notifyHelper.Add(redactor,
				"SecurityLevelChanged",
				redactor_SecurityLevelChanged,
				false);
		}

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if(disposing)
            {
				m_notifyHelper.Dispose();
                redactor.Dispose();
            }
        }
		#endregion  // constructor


		#region >>> Properties <<<
        public IEnumParameter<PulseFrequencyOffsetType> FrequencyErrorType
        {
            set
            {
                m_frequencyErrorType = value;
                m_notifyHelper.Add(m_frequencyErrorType,
                                   FrequencyErrorTypeChanged,
                                   true);
                m_notifyHelper.Initialize();
            }
        }

        public IScalarResult FrequencyError
        {
            set
            {
                m_frequencyError = value;
                m_notifyHelper.Add(m_frequencyError,
                                   FrequencyErrorChanged,
                                   true);
                m_notifyHelper.Initialize();
            }
        }
		#endregion  // properties


		#region >>> Methods <<<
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

		protected void UpdateFrequencyOffsetReadout()
		{
            bool autoVal = true;

			// Returns early and leaves the text as it was while either source is unset, since the
			// two setters can run in any order.
			if (m_frequencyErrorType == null)
				return;
	
			if (m_frequencyError == null)
				return;

			// Trace: an Auto type gives "Freq Error: <value>, Auto"; any other type gives "Freq
			// Offset: <value>, Manual".
			if (m_frequencyErrorType.Value == PulseFrequencyOffsetType.Auto)
				Text = "Freq Error";
			else Text = "Freq Offset";

			// The result's string goes through the redactor before it is shown.
			Text = Text + ": " + redactor.RedactString(m_frequencyError.ToString()) + ", ";

            bool freqErrorAutoVal = m_frequencyErrorType.Value == PulseFrequencyOffsetType.Auto;

            if (freqErrorAutoVal == false)
            {
                Text += ("Manual");
            }
            else if (freqErrorAutoVal == autoVal)
            {
                Text += ("Auto");
            }
		}
		#endregion  // methods


		#region >>> Private Data Members <<<
		private IEnumParameter<PulseFrequencyOffsetType> m_frequencyErrorType;
		private IScalarResult m_frequencyError;
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        private Redactor redactor = new Redactor();
		#endregion  // private data members
	}
}
