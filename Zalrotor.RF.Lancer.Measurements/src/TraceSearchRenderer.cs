/*
 * Overlay renderer that shades, across the full plot height, each match of the current search
 * whose source is one of the assigned traces. It subscribes to the current search's
 * results-changed event to request a redraw. When the search system is replaced it moves the
 * subscription, and on dispose it removes it.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Shades the x ranges where the current search found matches on one of the plot's traces.
    /// </summary>
    public class TraceSearchRenderer : Renderer
    {
        private ISearchSystem m_searchSystem;
        /// <summary>
        /// Never null, because the setter replaces null with an empty array; OnTrace then finds no
        /// match.
        /// </summary>
        private IWaveformResult[] m_traces = new IWaveformResult[0];
        /// <summary>
        /// An alpha of 64 out of 255 keeps the traces visible under the shading.
        /// </summary>
        private Brush m_brush = new SolidBrush(Color.FromArgb(64, Color.Red));

        public IWaveformResult[] Traces
        {
            set { m_traces = value ?? new IWaveformResult[0]; }
        }

        public ISearchSystem SearchSystem
        {
            set
            {
                // Unsubscribes from the previous search first, so that search's events stop
                // triggering redraws here.
                if (m_searchSystem != null && m_searchSystem.CurrentSearch != null)
                {
                    m_searchSystem.CurrentSearch.SearchResultsChanged -= OnSearchResultsChanged;
                }
                m_searchSystem = value;
                if (m_searchSystem != null && m_searchSystem.CurrentSearch != null)
                {
                    m_searchSystem.CurrentSearch.SearchResultsChanged += OnSearchResultsChanged;
                }
            }
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Overlay; }
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // There is nothing to draw until a search system exists with a current search that has
            // results.
            if (m_searchSystem == null || m_searchSystem.CurrentSearch == null || m_searchSystem.CurrentSearch.LatestSearchResults == null)
            {
                return;
            }
            foreach (ISearchResult result in m_searchSystem.CurrentSearch.LatestSearchResults)
            {
                if (!OnTrace(result.Source))
                {
                    continue;
                }
                foreach (ISearchContext match in result.Matches)
                {
                    // Match bounds are world x values and are mapped to client pixels here.
                    int x1 = ct.MapWorldXToClientX(match.Begin);
                    int x2 = ct.MapWorldXToClientX(match.End);
                    // Min and Abs allow Begin to lie after End, and the minimum width of 1 keeps a
                    // zero-width match visible. Example: x1 = 120 and x2 = 117 fill from 117 with
                    // width 3.
                    g.FillRectangle(m_brush, Math.Min(x1, x2), r.Top, Math.Max(Math.Abs(x2 - x1), 1), r.Height);
                }
            }
        }

        private bool OnTrace(ResultLimitInformation source)
        {
            foreach (IWaveformResult trace in m_traces)
            {
                // A search result belongs to a trace when its source equals that trace's result
                // information.
                if (trace != null && trace.ResultInformation == source)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnSearchResultsChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        protected override void DoDispose()
        {
            // Setting null runs the setter's unsubscribe path.
            SearchSystem = null;
            m_brush.Dispose();
            base.DoDispose();
        }
    }
}
