using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// This class is a subplot with a time domain plot, to be displayed in the instrument UI.
    /// </summary>
    public class SignalVsTimeTimePlot : TimePlot
    {
        /// <summary>
        /// The demod's parameters
        /// </summary>
        private IAnalogDemodVsTimeParameters parameters;
        /// <summary>
        /// The demod's results
        /// </summary>
        private IAnalogDemodVsTimeResults results;

        /// <summary>
        /// A renderer to display the time zoom window.
        /// </summary>
        private PMWindowRenderer timeWindowRenderer;
        /// <summary>
        /// Renderer to display a horizontal bar to show the reference level in the plot 
        /// (for AM demod's Power results).
        /// </summary>
        private ReferenceLevelRenderer reflevRenderer = new ReferenceLevelRenderer();

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalVsTimeTimePlot"/> class.
        /// </summary>
        public SignalVsTimeTimePlot()
        {
            // The reference level bar is added once here, so it is drawn for every instance
            // whatever units the parameters use.
            this.AddRenderer(this.reflevRenderer);
        }

        /// <summary>
        /// Sets the reference level parameter.
        /// </summary>
        /// <value>The reference level parameter.</value>
        public INumericParameter ReferenceLevel
        {
            set
            {
                this.reflevRenderer.ReferenceLevel = value;
            }
        }

        /// <summary>
        /// Gets or sets the demod's parameters.  Must be set before any data is displayed.
        /// </summary>
        /// <value>The parameters.</value>
        public IAnalogDemodVsTimeParameters Parameters
        {
            get
            {
                return this.parameters;
            }

            set
            {
                // A null value is ignored and the previous parameters stay in place, so this
                // setter cannot clear them.
                if (value == null)
                {
                    return;
                }

                this.parameters = value;

                // The window renderer is only created when the vertical offset is in degrees, and
                // only once per instance; other units leave it null and no window is drawn.
                if (this.parameters.VerticalOffset.BaseUnits == UnitsType.deg && this.timeWindowRenderer == null)
                {
                    // We're always going to be used for PM, so create time window zoom renderer here.
                    this.timeWindowRenderer = new PMWindowRenderer();
                }

                if (this.timeWindowRenderer != null)
                {
                    // This runs on every non-null assignment once the renderer exists; the plot
                    // ignores a renderer it already has, so it is added once.
                    this.AddRenderer(this.timeWindowRenderer);
                }

                if (this.timeWindowRenderer != null)
                {
                    // The renderer gets the parameters after it is added, so it always reads the
                    // latest value passed here.
                    this.timeWindowRenderer.Parameters = this.parameters;
                }
            }
        }

        /// <summary>
        /// Gets or sets the demod's results.  Must be set before any data is displayed.
        /// </summary>
        /// <value>The results.</value>
        public IAnalogDemodVsTimeResults Results
        {
            get
            {
                return this.results;
            }

            set
            {
                // As with the parameters, a null value is ignored and the last results are kept.
                if (value == null)
                {
                    return;
                }

                this.results = value;
                // Results set before radian parameters have created the renderer are stored here
                // but never passed to it, so set the parameters first.
                if (this.timeWindowRenderer != null)
                {
                    this.timeWindowRenderer.Results = this.results;
                }
            }
        }
    }
}
