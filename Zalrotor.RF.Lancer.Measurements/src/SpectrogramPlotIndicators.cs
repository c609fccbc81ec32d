/*
 * Draws acquisition-history start and stop markers and a trigger indicator over a spectrogram, and
 * lets the user drag the start or stop marker. The Result, LineMapping and AnalysisParameters
 * setters pass the same object to each renderer that uses it, so all markers draw from one
 * spectrogram result and one line mapping.
 */
using System;
using System.Drawing;
using System.Linq;
using Zalrotor.RF.RSA.HI;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using static System.Math;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// This class implements the SpectrogramPlotIndicators.
    /// </summary>
    public class SpectrogramPlotIndicators : Subplot
    {
        private IReAnalyze m_reanalysis;
        private SpectrogramTriggerRenderer trenderer = new SpectrogramTriggerRenderer();
        private SpectrogramAcqHistoryRenderer startRenderer = new SpectrogramAcqHistoryRenderer(start: true);
        private SpectrogramAcqHistoryRenderer stopRenderer = new SpectrogramAcqHistoryRenderer(start: false);

        /// <summary>
        /// Constructor
        /// </summary>
        public SpectrogramPlotIndicators()
        {
            AddRenderer(startRenderer);
            AddRenderer(stopRenderer);
            AddRenderer(trenderer);
        }

        protected override Plot.IDragActivity DetermineSelectDragActivity(Point point)
        {
            Plot.IDragActivity dragger = null;
            var startDist = (this.startRenderer.MeasureProximity(point));
            var endDist = (this.stopRenderer.MeasureProximity(point));
            // A drag starts only within 20 of a marker; the nearer one wins and a tie picks the
            // stop marker. For example, start 5 and stop 12 gives the start marker, while both at
            // 20 or more return null.
            var minDist = Math.Min(startDist, endDist);
            if (minDist < 20)
            {
                var renderer = (startDist < endDist) ? startRenderer : stopRenderer;
                // m_reanalysis stays null until AnalysisParameters is set to an object
                // implementing IReAnalyze, and the plot cast yields null when MainPlot is not a
                // SpectrogramPlot.
                dragger = new SpectrogramAcqHistoryRenderer.SpectrogramAcqHistoryDragActivity(point, renderer, MainPlot as SpectrogramPlot, m_reanalysis);
            }
            return dragger;
        }

        /// <summary>
        /// Value object
        /// </summary>
        public ISpectrogramResult Result
        {
            set
            {
                trenderer.Result = value;
                startRenderer.SpectrogramResult = value;
                stopRenderer.SpectrogramResult = value;
            }
        }

        /// <summary>
        /// Value Object
        /// </summary>
        public IMapSpectrogramLine LineMapping
        {
            set
            {
                trenderer.LineMapping = value;
                startRenderer.LineMapping = value;
                stopRenderer.LineMapping = value;
            }
        }

        public Lancer.ILancerAnalysisParameters AnalysisParameters
        {
            set
            {
                startRenderer.AnalysisParameters = value;
                stopRenderer.AnalysisParameters = value;
                // The trigger renderer takes no analysis parameters.
                m_reanalysis = value as IReAnalyze;
            }
        }
    }

}
