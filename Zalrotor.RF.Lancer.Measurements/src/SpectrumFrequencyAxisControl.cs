/*
 * Switches a frequency-axis control between two parameter sets, following the spectrum analyzer's
 * FrequencyAxisControlsSelection value. Setting Parameters replaces the single subscription to
 * that value and initializes the helper. On each change the handler either binds center, offset,
 * span and scale, or binds start, display start, stop and display stop to the same four entry
 * slots and relabels them. In StartStop mode a span focus request is ignored.
 */
using System;
using System.ComponentModel;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA;


namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// User control that provides access to frequency controls for the 
    /// spectrum analyzer.
    /// </summary>
    public class SpectrumFrequencyAxisControl : FrequencyHorizontalControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The notify helper is disposed before the designer components and the base cleanup.
            if (disposing)
            {
                this.helper.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SpectrumFrequencyAxisControl
            // 
            this.Name = "SpectrumFrequencyAxisControl";
            this.ResumeLayout(false);

        }

        #endregion

        public SpectrumFrequencyAxisControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is null until the Parameters setter runs, and both the change handler and SpanFocus
        /// read it.
        /// </summary>
        private ISpectrumAnalyzerParameters parameters = null;

        public ISpectrumAnalyzerParameters Parameters
        {
            set
            {
                parameters = value;
                // RemoveAll runs first, so assigning Parameters again replaces the earlier
                // subscription rather than adding a second one.
                this.helper.RemoveAll();
                this.helper.Add(parameters.FrequencyAxisControlsSelection,
                                "ValueChanged", 
                                new EventHandler(this.FrequencyAxisControlsSelection_ValueChanged),
                                true);
                this.helper.Initialize();
            }
        }

        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        /// <summary>
        /// Called when [frequency axis controls selection_ value changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void FrequencyAxisControlsSelection_ValueChanged(object sender, EventArgs e)
        {
            // The mode is read from the parameter each time instead of being cached.
            FrequencyControlsType freqControlsType = parameters.FrequencyAxisControlsSelection.Value;
            
            switch(freqControlsType)
            {
                case FrequencyControlsType.CenterFrequencySpan:
                {
                    this.SetParameters(parameters.CenterFrequency, parameters.FrequencyOffset,
                        parameters.Span,
                        parameters.FrequencyScale, 
                        parameters.FrequencyZoomed);

                    this.tecCenter.LabelText = "CF:";
                    this.tecSpan.LabelText = "Span:";
                    this.tecOffset.LabelText = "Position:";
                    this.tecScale.LabelText = "Scale:";
                    break;
                }
                case FrequencyControlsType.StartStop:
                {
                    // The start/stop values reuse the center/span slots in order: StartFrequency
                    // goes to the center slot, FrequencyDisplayStart to the offset slot,
                    // StopFrequency to the span slot and FrequencyDisplayStop to the scale slot;
                    // the labels below rename each slot to match.
                    this.SetParameters(parameters.StartFrequency, parameters.FrequencyDisplayStart,
                        parameters.StopFrequency, parameters.FrequencyDisplayStop, 
                        parameters.FrequencyZoomed);

                    this.tecCenter.LabelText = "Start:";
                    this.tecSpan.LabelText = "Stop:";
                    this.tecOffset.LabelText = "ZStart:";
                    this.tecScale.LabelText = "ZStop:";
                    break;
                }
                // For UnSet or any other value, the previous bindings and labels stay in place.
                case FrequencyControlsType.UnSet:
                default:
                    // Do nothing.
                    break;
            }
        }

        #region IFrequencyControl Members

        public override void SpanFocus()
        {
            FrequencyControlsType freqControlsType = parameters.FrequencyAxisControlsSelection.Value;
            // In StartStop mode the span slot holds the stop frequency, so a span request returns
            // without moving focus.
            if (freqControlsType == FrequencyControlsType.StartStop)
            {
                // Ignore all keypresses.
                return;
            }

            base.SpanFocus();
        }

        #endregion
    }

}
