/*
 * Adds a choice between an unfiltered measurement BW and a time-domain BW filter to the inherited
 * frequency and BW control. The Parameters setter binds the time-domain entry and its actual-value
 * label, then registers BandwidthMethodChanged with the helper and initializes it. The two radio
 * handlers write BandwidthMethod, and BandwidthMethodChanged mirrors that value back into the
 * radio buttons and into which controls are enabled or shown. Every handler returns early until
 * Parameters has been set.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using System.Windows.Forms;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Describes the RTSA frequency and BW controls
    /// </summary>
    public partial class AVTFreqAndBWControl : Zalrotor.RF.Lancer.Measurements.FrequencyAndBWControl
    {
        
        private IMagnitudeVsTimeParameters parameters;
        /// <summary>
        /// Holds the BandwidthMethod subscription made in the Parameters setter and is released in
        /// Dispose.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        /// <summary>
        /// Constructor
        /// </summary>
        public AVTFreqAndBWControl()
        {
            InitializeComponent();
            // BandwidthMethodChanged only toggles this label's Enabled, never its Visible, so it
            // stays hidden for the life of the control.
            labelMBW.Visible = false;
        }


        /// <summary>
        /// IMagnitudeVsTimeParameters including LO Offset settings
        /// </summary>
        public IMagnitudeVsTimeParameters Parameters
        {
            set
            {
                parameters = value;
                necTimeDomainBW.Parameter = parameters.TimeDomainBW;
                labelActualTDBW.Parameter = parameters.ActualTimeDomainBW;

                helper.Add(parameters.BandwidthMethod, BandwidthMethodChanged, true);
                helper.Initialize();

            }
        }

        protected override void SetBWToMax()
        {
            if (parameters == null)
                return;

            var UseTimeDomainBW = parameters.BandwidthMethod.Value == BandwidthMethodType.TimeDomainBW;

            // With the time-domain method, Max writes the entry's own Maximum into TimeDomainBW;
            // with Span the inherited measurement-BW behavior runs instead.
            if (UseTimeDomainBW)
            {
                // Setting "max" time domain BW based on current center frequency,
                // let it handle the proper behavior for receiving the number, since this is how the NEC works.
                parameters.TimeDomainBW.Value = parameters.TimeDomainBW.Maximum;
            }
            else
                base.SetBWToMax();
        }

        /// <summary>
        /// Bandwidth method changed, in cases explicitly through command or by user interacting with GUI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BandwidthMethodChanged(object sender, EventArgs e)
        {
            if (parameters == null)
                return;

            var UseTimeDomainBW = parameters.BandwidthMethod.Value == BandwidthMethodType.TimeDomainBW;

            var radarioButtonToSelect = UseTimeDomainBW ? radioButtonTDBW : radioButtonMBW;
            // Checking one radio button unchecks the other, whose handler then sees Checked false
            // and writes nothing. An already checked button raises no CheckedChanged, so a change
            // made from the GUI does not loop back into the parameter.
            radarioButtonToSelect.Checked = true;

            necMBW.Enabled = !UseTimeDomainBW;
            labelMBW.Enabled = !UseTimeDomainBW;
            pcbLinkSpanToMBW.Enabled = !UseTimeDomainBW;

            necTimeDomainBW.Enabled = UseTimeDomainBW ;
            label3.Visible = UseTimeDomainBW;
            labelActualTDBW.Visible = UseTimeDomainBW;
        }

        private void radioButtonMBW_CheckedChanged(object sender, EventArgs e)
        {
            if (parameters == null)
                return;

            if (radioButtonMBW.Checked)
                parameters.BandwidthMethod.Value = BandwidthMethodType.Span;
        }

        private void radioButtonTDBW_CheckedChanged(object sender, EventArgs e)
        {
            if (parameters == null)
                return;

            if (radioButtonTDBW.Checked)
                parameters.BandwidthMethod.Value = BandwidthMethodType.TimeDomainBW;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The helper is released before the designer components and the base control.
                helper.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
    }
}
