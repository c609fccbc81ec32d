/*
 * Draws a horizontal marker line with a filled triangle on a spectrogram overlay, showing where
 * the re-analysis acquisition/frame start or stop falls, and lets the user drag it. The start flag
 * given to the constructor picks which end the renderer follows. It uses the start or stop
 * acquisition and frame parameters, the spectrogram result and the line mapping. Change handlers
 * cache acquisition, frame and run values and request a redraw, and Draw turns the cached
 * acquisition/frame into a display row. The nested drag activity maps the pointer row back to a
 * spectrogram line and writes its record set id into the re-analysis start or stop.
 */
using System;
using System.Drawing;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using static Zalrotor.RF.RSA.HI.Plot;
using Zalrotor.RF.Lancer.PluginsShared;

using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace Zalrotor.RF.Lancer.Measurements
{

    public class SpectrogramAcqHistoryRenderer : Renderer
    {
        /// <summary>
        /// Gives the acquisition and frame start/stop parameters that the change handlers read, so
        /// it must be set before they fire.
        /// </summary>
        private IReAnalyze reanalyseParameters;
        private IBooleanParameter runParameter;
        private ISpectrogramResult result;
        private IMapSpectrogramLine mapping;

        /// <summary>
        /// True makes this the start marker: it reads the start parameters, its arrow base lies
        /// below the tip and it defaults to the last line; false does the mirror image for stop.
        /// </summary>
        private bool start;

        /// <summary>
        /// Display row of the marker from the last Draw that got past the early returns; stays -1
        /// until then and is what MeasureProximity compares against.
        /// </summary>
        private int line = -1;
        /// <summary>
        /// Acquisition and frame stay -1 until their change handlers have run once.
        /// </summary>
        private int acq = -1;
        private int frame = -1;
        /// <summary>
        /// Mirrors the run parameter; while it is true Draw returns before drawing anything.
        /// </summary>
        private bool run = false;

        /// <summary>
        /// One buffer reused by every DrawArrow call rather than allocated on each paint.
        /// </summary>
        private Point[] arrowPoints = new Point[3];

        private Pen pen = Pens.DodgerBlue;
        private Brush brush = Brushes.DodgerBlue;

        public SpectrogramAcqHistoryRenderer(bool start)
        {
            this.start = start;
        }

        /// <summary>
        /// Draws nothing until LineMapping is set, while running, or when the result cannot place
        /// the cached acquisition/frame; otherwise maps it to a display row and draws the arrow,
        /// plus the line when the spectrogram line number is not negative.
        /// </summary>
        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            if (mapping == null || run)
                return;


            bool valid;
            // The start flag is passed through so the result can choose which line to report for
            // this acquisition/frame; valid false means no position at all.
            int l = (int)result.GetLineNumber(acq, frame, start, out valid);
            if (!valid)
                return;

            // Reduce width of selection bar to avoid line at edge.
            r.Width -= 2;

            // A negative line number means the acquisition/frame has no line of its own, so only
            // the arrow is drawn, parked at the last line for start or at the first line (never
            // below 0) for stop.
            if (l < 0)
            {
                // Default to very top or bottom (with a little bit of the 
                //  selection showing, which is why the width was reduced).
                if (start)
                    l = (int)result.RangeOfLines.Last;
                else
                    l = Math.Max(0, (int)result.RangeOfLines.First);

                // Stored in the field so MeasureProximity can still hit-test the parked arrow.
                line = mapping.MapSpectrogramLineToDisplayLine(l);
            }
            else
            {
                line = mapping.MapSpectrogramLineToDisplayLine(l);

                DrawLine(g, r, line);
            }

            DrawArrow(g, r, line);
        }

        private void DrawLine(Graphics g, Rectangle r, int y)
        {
            g.DrawLine(pen, r.Left, y, r.Right, y);
        }

        private void DrawArrow(Graphics g, Rectangle r, int y)
        {
            // Arrow height is half the reduced width; for example a width of 20 gives a tip at the
            // centre x and a base 10 pixels below it for start, or 10 above for stop.
            int height = r.Width / 2;
            if (!start)
                height = -height;

            arrowPoints[0] = new Point((r.Left + r.Right) / 2, y);
            arrowPoints[1] = new Point(r.Right, y + height);
            arrowPoints[2] = new Point(r.Left, y + height);

            // Outline and fill use the same colour, so the triangle looks solid.
            g.DrawPolygon(pen, arrowPoints);
            g.FillPolygon(brush, arrowPoints);
        }

        public int MeasureProximity(Point point)
        {
            return Math.Abs(point.Y - line);
        }


        /// <summary>
        /// Subscribes to start or stop acquisition and frame parameters, plus the run parameter,
        /// and then initializes the notify helper after all of them are added.
        /// </summary>
        public ILancerAnalysisParameters AnalysisParameters
        {
            set
            {
                reanalyseParameters = value as IReAnalyze;

                runParameter = value.Run;

                if (start)
                {
                    NotifyHelper.Add(reanalyseParameters.AcquisitionStart, OnAcqChanged, true);
                    NotifyHelper.Add(reanalyseParameters.FrameStart, OnFrameChanged, true);
                }
                else
                {
                    NotifyHelper.Add(reanalyseParameters.AcquisitionStop, OnAcqChanged, true);
                    NotifyHelper.Add(reanalyseParameters.FrameStop, OnFrameChanged, true);
                }

                NotifyHelper.Add(runParameter, OnRunChanged, true);

                NotifyHelper.Initialize();
            }
        }

        public ISpectrogramResult SpectrogramResult
        {
            set
            {
                result = value;
            }
        }

        public IMapSpectrogramLine LineMapping
        {
            set
            {
                mapping = value;
            }
        }


        /// <summary>
        /// Reads whichever acquisition parameter matches the start flag, then asks for a repaint so
        /// Draw recomputes the row.
        /// </summary>
        private void OnAcqChanged(object sender, System.EventArgs e)
        {
            if (start)
                acq = (int)reanalyseParameters.AcquisitionStart.Value;
            else
                acq = (int)reanalyseParameters.AcquisitionStop.Value;

            RequestRedraw();
        }

        private void OnFrameChanged(object sender, System.EventArgs e)
        {
            if (start)
                frame = (int)reanalyseParameters.FrameStart.Value;
            else
                frame = (int)reanalyseParameters.FrameStop.Value;

            RequestRedraw();
        }

        /// <summary>
        /// Any change of run triggers a repaint, so the marker disappears while running and returns
        /// when it stops.
        /// </summary>
        private void OnRunChanged(object sender, System.EventArgs e)
        {
            run = runParameter.Value;

            RequestRedraw();
        }


        /// <summary>
        /// Draws on the overlay plane, above the spectrogram image.
        /// </summary>
        public override RenderingPlaneType RenderingPlane
        {
            get
            {
                return RenderingPlaneType.Overlay;
            }
        }


        // =======================================================================
        public class SpectrogramAcqHistoryDragActivity : DragActivityBase, IDragActivity
        {
            /// <summary>
            /// Loads an up or down cursor from an embedded resource chosen by the renderer's start
            /// flag; the stream is only open while the cursor is built.
            /// </summary>
            public SpectrogramAcqHistoryDragActivity(Point anchor, SpectrogramAcqHistoryRenderer renderer, SpectrogramPlot plot, IReAnalyze reanalysis)
                : base(anchor)
            {
                m_renderer = renderer;
                m_plot = plot;
                m_reanalysis = reanalysis;

                string resource;

                // Set up cursor resources 
                Assembly assembly = Assembly.GetAssembly(typeof(SpectrogramAcqHistoryDragActivity));

                if (m_renderer.start)
                {
                    resource = "Zalrotor.RF.Lancer.Measurements.Resources.AcqHist32Up.cur";
                }
                else
                {
                    resource = "Zalrotor.RF.Lancer.Measurements.Resources.AcqHist32Down.cur";
                }

                // Create cursors with these 
                using (Stream sm = assembly.GetManifestResourceStream(resource))
                {
                    m_cursor = new Cursor(sm);
                }

            }

            public Cursor Cursor
            {
                get
                {
                    return m_cursor;
                }
            }

            public void BeginDrag()
            {
            }

            /// <summary>
            /// Converts the pointer row to a spectrogram line; start takes the line's first record
            /// set id and stop its last, so the whole line falls inside the selection. When no line
            /// exists there, the re-analysis range is left as it was.
            /// </summary>
            public void ContinueDrag(Point point, CoordinateTransform ct)
            {
                long l = m_plot.MapDisplayLineToSpectrogramLine(point.Y);

                SpectrogramLine line = m_renderer.result.GetLine(l);

                if (line != null)
                {
                    if (m_renderer.start)
                        m_reanalysis.SetStart(line.FirstRecordSetId);
                    else
                        m_reanalysis.SetStop(line.LastRecordSetId);
                }
            }

            public void EndDrag()
            {
            }

            // ======================Private members==========================
            private SpectrogramAcqHistoryRenderer m_renderer;
            private SpectrogramPlot m_plot;
            private IReAnalyze m_reanalysis;
            private Cursor m_cursor;
        }
    }



}
