/*
 * Draws pulse traces over time, using the inherited TimePlot plus a dimensional-arrows renderer
 * and, for amplitude result types, a reference-level renderer. The Parameters and Results setters
 * pass data to the arrows renderer and register ResultType and ResultsReprocessed handlers. A
 * result-type change rebuilds the scale subscriptions, applies both axis windows and adds or
 * removes the reference-level renderer. Later scale changes copy parameter values into the axis
 * limits and repaint without reprocessing data. Reprocessed results also trigger a repaint. A
 * disposable container owns both notify helpers and both renderers and is released in Dispose.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class PulseTraceTimePlot : TimePlot
    {
        #region GUI Controls
        private System.ComponentModel.Container components = null;
        #endregion

        #region Data
        IPulseTraceParameters m_parameters;
        IPulseTraceResults m_results;

        private DimensionalArrowsRenderer m_dimensionalArrowsRenderer = new DimensionalArrowsRenderer();
        private ReferenceLevelRenderer m_reflevRenderer = new ReferenceLevelRenderer();

        IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        /// <summary>
        /// Kept separate from m_notifyHelper so that OnResultTypeChanged can clear the scale
        /// subscriptions with RemoveAll without dropping the ResultType and ResultsReprocessed
        /// handlers.
        /// </summary>
        IsdbNotifyHelper m_scaleNotifyHelper = new IsdbNotifyHelper();

        private DisposableContainer m_disposables = new DisposableContainer();
        #endregion

        #region Constructor
        public PulseTraceTimePlot()
        {
			// This initializes the GUI components of the objects in accordance with the Microsoft components model.
            InitializeComponent();

            // Both renderers start attached; OnResultTypeChanged later removes the reference-level
            // one for non-amplitude types.
            AddRenderer(m_dimensionalArrowsRenderer);
            AddRenderer(m_reflevRenderer);

            m_disposables.Add(m_dimensionalArrowsRenderer);
            m_disposables.Add(m_reflevRenderer);
            m_disposables.Add(m_notifyHelper);
            m_disposables.Add(m_scaleNotifyHelper);
        }
        #endregion

        #region Public Members

        public IPulseTraceParameters Parameters
        {
            set
            {
                m_parameters = value;
                m_dimensionalArrowsRenderer.Parameters = value;

                // The reference level is handed over once, when Parameters is assigned.
                m_reflevRenderer.ReferenceLevel = value.ReferenceLevel;

                m_notifyHelper.Add(value.ResultType, new EventHandler(OnResultTypeChanged), true); // Delayed notification.
                m_notifyHelper.Initialize();
            }
        }

        public IPulseTraceResults Results
        {
            set
            {
                m_results = value;

                m_dimensionalArrowsRenderer.Results = value;

                // Shares the helper with Parameters, so Initialize is called again after this
                // handler is added.
                m_notifyHelper.Add(value.ResultsReprocessed, new EventHandler(ResultsReprocessed), false);
                m_notifyHelper.Initialize();
            }
        }

        #endregion

        #region Private Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_disposables.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Repaints only; the results themselves are drawn by the renderers and the base plot.
        /// </summary>
        private void ResultsReprocessed(object sender, EventArgs e)
        {
            if (m_results == null)
                return;

            Invalidate();
        }

        private void OnResultTypeChanged(object sender, EventArgs e)
        {
            if (m_parameters == null)
                return;

            // Clearing first keeps handlers from piling up when the result type changes
            // repeatedly.
            m_scaleNotifyHelper.RemoveAll();
            // Top and bottom both route to VerticalChanged, and scale and offset both route to
            // HorizontalChanged.
            m_scaleNotifyHelper.Add(m_parameters.TopOfGraph, new EventHandler(VerticalChanged), false);
            m_scaleNotifyHelper.Add(m_parameters.BottomOfGraph, new EventHandler(VerticalChanged), true);
            m_scaleNotifyHelper.Add(m_parameters.HorizontalScale, new EventHandler(HorizontalChanged), false);
            m_scaleNotifyHelper.Add(m_parameters.HorizontalOffset, new EventHandler(HorizontalChanged), true);
            m_scaleNotifyHelper.Initialize();

            // Apply status.
            this.VerticalWindow = m_parameters.VerticalAxisWindow;
            // The axis windows come from the parameters for the new result type.
            this.HorizontalWindow = m_parameters.HorizontalAxisWindow;

            // For amplitude plots, include the ref level renderer.
            if (AmplitudePlot(m_parameters.ResultType.Value))
                AddRenderer(m_reflevRenderer);
            else
                RemoveRenderer(m_reflevRenderer);

        }

        /// <summary>
        /// Ignored until both results and parameters have been assigned.
        /// </summary>
        private void VerticalChanged(object sender, EventArgs e)
        {
            if (m_results == null || m_parameters == null)
                return;

            // Represent Y-Axis parameter changes graphically without requiring any data reprocessing.
            YMax = m_parameters.TopOfGraph.Value;
            YMin = m_parameters.BottomOfGraph.Value;
            // The transform is rebuilt after both limits are set, so it never sees a half-updated
            // range.
            UpdateTransform();

            Invalidate();
        }

        private void HorizontalChanged(object sender, EventArgs e)
        {
            if (m_results == null || m_parameters == null)
                return;

            // Represent X-Axis parameter changes graphically without requiring any data reprocessing.
            XMin = m_parameters.HorizontalOffset.Value;
            // Offset is the left edge and scale is the width: an offset of 2 and a scale of 10
            // give XMin 2 and XMax 12.
            XMax = XMin + m_parameters.HorizontalScale.Value;
            UpdateTransform();

            Invalidate();
        }

        /// <summary>
        /// Returns false for the frequency and phase error types, the deviation types and both IPR
        /// sidelobe types; any other value, including one not listed, counts as amplitude.
        /// </summary>
        private bool AmplitudePlot(PulseResultType resultType)
        {
            switch (resultType)
            {
                case PulseResultType.RMSFreqErr:
                case PulseResultType.PkFreqErr:
                case PulseResultType.RMSPhaseErr:
                case PulseResultType.PkPhaseErr:
                case PulseResultType.FreqDev:
                case PulseResultType.PhaseDev:
                case PulseResultType.IPRSidelobeAmplitude:
                case PulseResultType.IPRSidelobeOffsetTime:
                    return false;
                default:
                    break;
            }
            return true;
        }
    }
}
