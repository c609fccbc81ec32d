using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
	/// <summary>
	/// Plot that shows the ACPR spectrum trace together with its channel definitions.
	/// </summary>
	public class ACPRPlot : PowerPlot
	{
		private System.ComponentModel.Container components;
		private IACPRParameters parameters = null;

        private string measID;
        TraceRenderer rendererSpectrumTrace = new TraceRenderer();
        ChannelDefinitionRenderer channelDefinitionRenderer = new ChannelDefinitionRenderer();
        StatusRenderer statusRenderer = new StatusRenderer();
        GraticuleRenderer graticuleRenderer = new GraticuleRenderer();

        IsdbNotifyHelper helper = new IsdbNotifyHelper();

		#region construction/destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="ACPRPlot"/> class.
		/// </summary>
		public ACPRPlot()
		{
			InitializeComponent();

           // --- Trace Initialization ---
            TraceRenderers.Add(rendererSpectrumTrace);

            // Renderers
            AddRenderer(graticuleRenderer);
            AddRenderer(channelDefinitionRenderer);
            AddRenderer(statusRenderer);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True indicates the user wants to release resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                // The helper holds the parameter subscriptions made in the Parameters setter.
                // Disposing it before the base stops change callbacks from reaching a control that
                // is being torn down.
                helper.Dispose();
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

        #endregion construction/destruction

        // --- Properties ---
        /// <summary>
        /// Gets the measurement ID of this plot.
        /// </summary>
        public override string MeasurementId
        {
            get { return MeasID; }
        }

        /// <summary>
        /// Gets the x-axis enumeration that defines the sweep modes associated with this plot.
        /// </summary>
        public override IXDomainDescription XDomain
        {
            get { return MarkerX.Frequency; }
        }

        #region initialization

		/// <summary>
		/// Initializes the form.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

        /// <summary>
        /// This setter is meant to be called once. Each call adds more subscriptions to the same
        /// helper, and a null value throws on the first dereference.
        /// </summary>
        public IACPRParameters Parameters
        {
            set
            {
                parameters = value;

                // horizontalaxis parameters: frequency
                helper.Add(parameters.FrequencyOffset, FrequencyAxis_ValueChanged, true);
                helper.Add(parameters.FrequencyScale, FrequencyAxis_ValueChanged, true);

                // vertical axis paramaters: top of graph, bottom of graph
                helper.Add(parameters.TopOfGraph, VerticalAxis_ValueChanged, true);
                helper.Add(parameters.BottomOfGraph, VerticalAxis_ValueChanged, true);

                // Registration happens first so that Initialize can run each handler once with the
                // current values, which sets the axis limits before the windows and graph
                // parameters are assigned below.
                helper.Initialize();

                // spectrum trace properties and listeners
                rendererSpectrumTrace.TraceParameters = value.SpectrumTrace;
                ReferenceLevel = parameters.ReferenceLevel;

                // find and load list of traces into renderer, start listening
                TraceRenderers.Subscribe();

                // initial load of axis and render with values
                HorizontalWindow = parameters.HorizontalAxisWindow;
                VerticalWindow = parameters.VerticalAxisWindow;

                channelDefinitionRenderer.Parameters = parameters;

                GraphParameters = parameters.Graph;
                graticuleRenderer.GraphParameters = value.Graph;
            }
        }

        /// <summary>
        /// FrequencyAxis start/stop, frequency start/stop values changed
        /// </summary>
        private void FrequencyAxis_ValueChanged(object sender, EventArgs e)
        {
            // The axis is centered on the offset. For example, offset 1000 and scale 20 give XMin
            // 990 and XMax 1010.
            double halfScale = parameters.FrequencyScale.Value / 2.0;
            double offset = parameters.FrequencyOffset.Value;

            XMin = offset - halfScale;
            XMax = offset + halfScale;
            // The transform is rebuilt before Invalidate so that the repaint uses the new limits.
            UpdateTransform();
            Invalidate();
        }

        /// <summary>
        /// vertical axis axis top of graph, bottom of graph
        /// </summary>
        void VerticalAxis_ValueChanged(object sender, EventArgs e)
        {
            // YMax is the top of the graph and YMin is the bottom. Both come straight from the
            // parameters with no ordering check.
            YMax = parameters.TopOfGraph.Value;
            YMin = parameters.BottomOfGraph.Value;

            UpdateTransform();
            Invalidate();
        }
        #endregion initialization


        /// <summary>
        /// Sets the property store that contains the underlying computed data for this plot.
        /// </summary>
        /// <value>
        /// The results.
        /// </value>
        public IACPRResults Results
        {
            set
            {
                // A null value throws here, before the channel renderer is updated.
                rendererSpectrumTrace.TraceResult = value.SpectrumTrace;
                channelDefinitionRenderer.Results = value;
            }
        }


        /// <summary>
        /// Sets the status conditions.
        /// </summary>
        /// <value>The status conditions.</value>
        public IFilteredStatusConditions StatusConditions
        {
            set { statusRenderer.StatusConditions = value; }
        }

        /// <summary>
        /// Gets or sets the measurement ID.
        /// </summary>
        public string MeasID
        {
            get
            {
                return measID;
            }
            set
            {
                measID = value;
            }
        }
    }
}
