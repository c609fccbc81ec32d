/*
 * Draws traces against time using renderers: the graticule and status text are added at
 * construction, trace renderers later through CreateTraceRenderers. SetScaling binds four numeric
 * parameters and keeps the plot's axis limits in step with them through a notify helper: bottom
 * and top of graph give the y range, start and start plus scale give the x range, and each change
 * updates the transform and repaints. Graph parameters go to both the graticule and the base plot,
 * and the status renderer writes the current status message. The notify helper is disposed with
 * the plot.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Plot of traces against time: a graticule, one trace renderer per trace, the vertical axis
    /// from bottom to top of graph and the horizontal axis from a start over a scale, and the
    /// current status condition of the measurement.
    /// </summary>
    public partial class TimePlot : Plot
    {
        /// <summary>A trace to draw: its settings and its waveform result.</summary>
        public class TraceInformation
        {
            public ITraceParameters TraceParameters;
            public IWaveformResult Result;

            public TraceInformation(ITraceParameters traceParameters, IWaveformResult result)
            {
                TraceParameters = traceParameters;
                Result = result;
            }
        }

        private GraticuleRenderer m_graticule = new GraticuleRenderer();
        private StatusTextRenderer m_status = new StatusTextRenderer();
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        private INumericParameter m_vertMin;
        private INumericParameter m_vertMax;
        private INumericParameter m_horizStart;
        private INumericParameter m_horizScale;
        /// <summary>
        /// Returned by MeasurementId; null until SetMeasurementId is called.
        /// </summary>
        private string m_measurementId;

        public TimePlot()
        {
            AddRenderer(m_graticule);
            AddRenderer(m_status);
        }

        public override string MeasurementId
        {
            get { return m_measurementId; }
        }

        public override IXDomainDescription XDomain
        {
            // The x domain is time for every TimePlot, matching the horizontal start and scale
            // parameters.
            get { return MarkerX.Time; }
        }

        public override IGraphParameters GraphParameters
        {
            set
            {
                // The graticule gets the same graph parameters as the base plot, so the grid and
                // the plot are set up from one object.
                m_graticule.GraphParameters = value;
                base.GraphParameters = value;
            }
        }

        public IFilteredStatusConditions StatusConditions
        {
            set
            {
                m_status.StatusConditions = value;
                // Repaints so the new source's current message appears at once.
                Invalidate();
            }
        }

        public void SetMeasurementId(string measurementId)
        {
            m_measurementId = measurementId;
        }

        /// <summary>Vertical axis from bottom to top of graph; horizontal axis from start over scale.</summary>
        public void SetScaling(INumericParameter bottomOfGraph, INumericParameter topOfGraph, IAxisWindow verticalAxisWindow,
            INumericParameter horizontalStart, INumericParameter horizontalScale, IAxisWindow horizontalAxisWindow)
        {
            m_vertMin = bottomOfGraph;
            m_vertMax = topOfGraph;
            m_horizStart = horizontalStart;
            m_horizScale = horizontalScale;
            VerticalWindow = verticalAxisWindow;
            HorizontalWindow = horizontalAxisWindow;
            // The two vertical bounds share VerticalChanged and the two horizontal ones
            // HorizontalChanged, because each handler reads both values of its axis.
            m_notifyHelper.Add(m_vertMax, new EventHandler(VerticalChanged), false);
            m_notifyHelper.Add(m_vertMin, new EventHandler(VerticalChanged), true);
            m_notifyHelper.Add(m_horizScale, new EventHandler(HorizontalChanged), false);
            m_notifyHelper.Add(m_horizStart, new EventHandler(HorizontalChanged), true);
            m_notifyHelper.Initialize();
        }

        /// <summary>Adds a trace renderer for each trace and subscribes them.</summary>
        public void CreateTraceRenderers(params TraceInformation[] traces)
        {
            // Each renderer gets its result and trace settings before it is added; Subscribe runs
            // once after the loop, even when no traces are passed.
            foreach (TraceInformation info in traces)
            {
                TraceRenderer renderer = new TraceRenderer();
                renderer.TraceResult = info.Result;
                renderer.TraceParameters = info.TraceParameters;
                TraceRenderers.Add(renderer);
            }
            TraceRenderers.Subscribe();
        }

        private void VerticalChanged(object sender, EventArgs e)
        {
            // Both limits are re-read, so a change to either bound recomputes the whole y range
            // before the transform is updated.
            YMin = m_vertMin.Value;
            YMax = m_vertMax.Value;
            UpdateTransform();
            Invalidate();
        }

        private void HorizontalChanged(object sender, EventArgs e)
        {
            XMin = m_horizStart.Value;
            // The end is start plus scale: start 0.002 and scale 0.01 give an x range of 0.002 to
            // 0.012.
            XMax = XMin + m_horizScale.Value;
            UpdateTransform();
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the helper ends the parameter notifications bound in SetScaling.
                m_notifyHelper.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>Writes the message of the current status condition at the top of the plot.</summary>
        private class StatusTextRenderer : Renderer
        {
            public IFilteredStatusConditions StatusConditions;
            private Font m_font = SystemFonts.DefaultFont;

            public StatusTextRenderer()
            {
                AddDisposable(m_font);
            }

            public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
            {
                // Nothing is drawn when no status source is set or no condition is current.
                IStatusCondition condition = StatusConditions == null ? null : StatusConditions.CurrentCondition;
                if (condition != null)
                {
                    using (Brush b = new SolidBrush(CurrentPalette.StatusText))
                    {
                        // The message goes 2 pixels in from the top-left corner of the drawing
                        // area, with a brush created and disposed on each draw.
                        g.DrawString(condition.Message, m_font, b, r.Left + 2, r.Top + 2);
                    }
                }
            }

            public override RenderingPlaneType RenderingPlane
            {
                // Returns the overlay plane, so the text is drawn in the overlay pass rather than
                // with the traces.
                get { return RenderingPlaneType.Overlay; }
            }
        }
    }
}
