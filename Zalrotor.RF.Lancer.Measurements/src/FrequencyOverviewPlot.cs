using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Plot for the Frequency Overview measurement
    /// </summary>
    public class FrequencyOverviewPlot : Plot
    {
        public FrequencyOverviewPlot()
        {
            // Renderers/Resizers for Plots:
            TraceRenderers.Add(spectrogramRenderer);
            // Only the spectrogram is a trace renderer; the time window and status layers are
            // plain overlays.
            AddRenderer(timeWindowRenderer);
            AddRenderer(statusRenderer);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Resizing while the window is minimised gives an empty client area, and skipping it
            // keeps the existing spectrogram strips.
            Rectangle r = this.ClientRectangle;
            if (r.IsEmpty == false)
            {
                // The full client size is passed; the renderer takes its own border from it.
                this.spectrogramRenderer.ResizeBitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
            }
        }

        #region IMeasurementView

        public override string MeasurementId
        {
            get { return "frequencyoverview"; }
        }

        public override IXDomainDescription XDomain
        {
            // Frequency Overview really doesn't use or care about the X-Domain,
            // so 'Frequency' is pretty arbitrary that we used it.
            get { return MarkerX.Frequency; }
        }

        #endregion

        // Pass the parameters into the plot so it knows everything it needs about how to configure itself
        [Browsable(false)]
        public IFrequencyOverviewParameters Parameters
        {
            get
            {
                return this.parameters;
            }
            set
            {
                // Null is ignored, so the plot keeps its previous parameters.
                if (value == null)
                {
                    return;
                }

                this.parameters = value;

                // Setting trace parameters also subscribes the trace renderers, so this must
                // happen after the parameters are stored.
                this.TraceParameters = this.parameters.Traces;
                this.GraphParameters = this.parameters.Graph;

                this.timeWindowRenderer.Parameters = this.parameters;
            }
        }

        // Set the results to plot
        [Browsable(false)]
        public IFrequencyOverviewResults Results
        {
            set
            {
                // A null result set is ignored and the last image stays on screen.
                if (value == null)
                {
                    return;
                }

                this.timeWindowRenderer.Results = value;
                this.spectrogramRenderer.Result = value.SpectrogramResult;
            }
        }


        #region Private members

        private IFrequencyOverviewTraces TraceParameters
        {
            set
            {
                // value must not be null; this property is only set from Parameters, after that
                // null check.
                this.spectrogramRenderer.TraceParameters = value.SpectrogramTrace;
                this.TraceRenderers.Subscribe();
            }
        }

        #endregion

        #region Private members

        // The settings cacted by this view
        private IFrequencyOverviewParameters parameters;

        // helper objects to render overlays
        private SpectrogramRenderer spectrogramRenderer = new SpectrogramRenderer();
        private FrequencyOverviewTimeWindowRenderer timeWindowRenderer = new FrequencyOverviewTimeWindowRenderer();
        private StatusRenderer statusRenderer = new StatusRenderer();

        #endregion

        #region IPlot

        // displays fail message or off message if an error occurs
        public IFilteredStatusConditions StatusConditions
        {
            set { this.statusRenderer.StatusConditions = value; }
        }

        #endregion
    }
}
