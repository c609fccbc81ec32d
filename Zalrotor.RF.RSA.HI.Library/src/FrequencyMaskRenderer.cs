using System;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// A renderer to display triggering mask.
    /// </summary>
    public class FrequencyMaskRenderer : Renderer
    {
        // Data
        private IBooleanSetting multiAcq;
        private ITriggerSettings ts;
        private IMask mask;
        private bool editor, fmtActive;
        private double[] maskx, masky;
        private Point[] points;
        private Pen penMask = new Pen(Color.Teal);
        private Brush brushMask;
        private Brush brushSelectedPoint = Brushes.Red;
        private INumericParameter centerFrequency;
        /// <summary>
        /// This level applies until the minimum-level setting reports a value.
        /// </summary>
        private double yDetectable = -100.0;

        // Method
        /// <summary>
        /// A class constructor
        /// </summary>
        /// <param name="editor">Editor</param>
        public FrequencyMaskRenderer(bool editor)
        {
            this.editor = editor;
        }
        /// <summary>
        /// Draw a triggering mask.
        /// </summary>
        /// <param name="g">Reference to a Graphics object</param>
        /// <param name="ct">Reference to a CoordinateTransform object</param>
        /// <param name="r">Rectangle</param>
        public override void Draw(Graphics g, CoordinateTransform ct, System.Drawing.Rectangle r)
        {
            // Nothing is drawn unless the renderer was built as an editor or frequency mask
            // triggering is active (see DetermineFMTState).
            if (!editor && !fmtActive)
                return;
            if (multiAcq != null && multiAcq.Value)
                return;  // don't draw during multi persistence
            // A null mask or one with fewer than two points draws nothing, because at least two
            // points are needed for an outline.
            if (mask == null || mask.Count < 2)
                return;
            // GetPoints fills maskx and masky by reference. The points buffer is reused while the
            // mask length is unchanged.
            mask.GetPoints(ref maskx, ref masky);
            // The buffer holds two top-edge corners, then every mask point, then a closing corner.
            // For example, 3 mask points need 6 entries.
            if (points == null || points.Length != (maskx.Length + 3))
                points = new Point[maskx.Length + 3];

            // Mask x values are offsets from the center frequency. With no CenterFrequency set,
            // they are used as absolute values.
            double centerFreqOffset = centerFrequency == null ? 0 : centerFrequency.Value;

            int maskStart = ct.MapWorldXToClientX(maskx[0] + centerFreqOffset);
            int maskEnd = ct.MapWorldXToClientX(maskx[maskx.Length - 1] + centerFreqOffset);

            // The polygon runs along the top edge from the last mask x to the first, then down
            // through the mask points, and back to the top above the last point. Everything above
            // the mask line is enclosed.
            points[0] = new Point(maskEnd, r.Top);
            points[1] = new Point(maskStart, r.Top);

            for (int i = 0; i < maskx.Length; i++)
                points[i + 2] = ct.MapWorldToClientCoordinates(maskx[i] + centerFreqOffset, masky[i]);

            points[(maskx.Length + 2)] = new Point(maskEnd, r.Top);

            g.DrawPolygon(penMask, points);
            // The clip height is the distance from the top edge to the detectable level. For
            // example, r.Top 20 with yDetectable at client y 220 gives a height of 200. The fill
            // stops there, while the outline above is drawn unclipped.
            int limit = ct.MapWorldYToClientY(yDetectable) - r.Top;
            Rectangle clip = new Rectangle(r.X, r.Y, r.Width, limit);
            // The caller's clip region is restored so that later renderers are not limited to the
            // mask area.
            Region saveClip = g.Clip;
            g.SetClip(clip);
            g.FillPolygon(brushMask, points);
            g.Clip = saveClip;

            // The editor marks every point with a gray circle. The selected point also gets a red
            // ring and a filled red dot.
            if (editor)
            {
                for (int i = 0; i < maskx.Length; i++)
                {
                    Point p = ct.MapWorldToClientCoordinates(maskx[i] + centerFreqOffset, masky[i]);
                    g.DrawEllipse(Pens.Gray, p.X - 4, p.Y - 4, 7, 7);
                    // A SelectedIndex outside 0..Count-1 highlights no point.
                    if (i == mask.SelectedIndex)
                    {
                        g.DrawEllipse(Pens.Red, p.X - 6, p.Y - 6, 11, 11);
                        g.FillEllipse(brushSelectedPoint, p.X - 3, p.Y - 3, 5, 5);
                    }
                }
            }
        }
        /// <summary>
        /// On Trigger Mask Renderer's rendering plane
        /// </summary>
        public override RenderingPlaneType RenderingPlane { get { return RenderingPlaneType.Background; } }
        /// <summary>
        /// On Update Colors
        /// </summary>
        protected override void UpdateColors()
        {
            base.UpdateColors();
            // Pen and brush follow the current palette's trigger colors.
            brushMask = new SolidBrush(CurrentPalette.TriggerBrush);
            penMask = new Pen(CurrentPalette.TriggerPen);
        }
        /// <summary>
        /// On Clean up Graphics Resources
        /// </summary>
        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();
            this.DisposeObject(ref brushMask);
            this.DisposeObject(ref penMask);
        }
        /// <summary>
        /// Get/Set TriggerSettings attribute.
        /// </summary>
        public ITriggerSettings TriggerSettings
        {
            get { return ts; }
            set
            {
                ts = value;
                // Notifications and the mask are wired only when a frequency violation mask input
                // exists. Otherwise ts is stored, but fmtActive and yDetectable are never updated
                // from it.
                if ((ts != null) && (ts.FrequencyViolationMaskInput != null))
                {
                    Mask = ts.FrequencyViolationMaskInput;
                    NotifyHelper.Add(ts.SelectionSetting, "ValueChanged", SelectionSetting_ValueChanged, true);
                    NotifyHelper.Add(ts.FreeRunModeSetting, "ValueChanged", FreeRunMode_ValueChanged, true);
                    NotifyHelper.Add(ts.FrequencyMaskMinLevelSetting, "ValueChanged", FrequencyMaskMinLevelSetting_ValueChanged, true);
                    NotifyHelper.Add(ts.Source, "ValueChanged", Source_ValueChanged, true);
                    NotifyHelper.Initialize();
                }
            }
        }
        /// <summary>
        /// Get/Set CenterFrequency attribute.
        /// </summary>
        public INumericParameter CenterFrequency
        {
            set { centerFrequency = value; }
        }
        /// <summary>
        /// Get/Set MultiAcquisition attribute.
        /// </summary>
        public IBooleanSetting MultiAcquisition
        {
            set { multiAcq = value; }
        }
        /// <summary>
        /// A mask_ValueChanged method
        /// </summary>
        /// <param name="sender">An object reference to the sender</param>
        /// <param name="e">Event</param>
        void mask_ValueChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }
        /// <summary>
        /// A mask_SelectedIndexChanged method
        /// </summary>
        /// <param name="sender">An object reference to the sender</param>
        /// <param name="e">Event</param>
        void mask_SelectedIndexChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }
        /// <summary>
        /// On SelectionSetting_ValueChanged
        /// </summary>
        /// <param name="sender">An object reference to the sender</param>
        /// <param name="e">Event</param>
        void SelectionSetting_ValueChanged(object sender, EventArgs e) // <-- FreqMaskTrig
        {
            DetermineFMTState();
            RequestRedraw();
        }
        /// <summary>
        /// On Trigger FreeRunMode_ValueChanged
        /// </summary>
        /// <param name="sender">An object reference to the sender</param>
        /// <param name="e">Event</param>
        void FreeRunMode_ValueChanged(object sender, EventArgs e) // <-- FreqMaskTrig
        {
            DetermineFMTState();
            RequestRedraw();
        }
        /// <summary>
        /// On Trigger Source_ValueChanged
        /// </summary>
        /// <param name="sender">An object reference to the sender</param>
        /// <param name="e">Event</param>
        void Source_ValueChanged(object sender, EventArgs e) // <-- FreqMaskTrig
        {
            DetermineFMTState();
            RequestRedraw();
        }
        /// <summary>
        /// On Determine FMT state
        /// </summary>
        void DetermineFMTState() // helper method
        {
            // Active only when free-run mode is off, the trigger type is FrequencyMask and the
            // source is RFBurst. This is called only from handlers registered after ts was checked
            // for null.
            fmtActive = (ts != null) &&
                !ts.FreeRunModeSetting.Value &&
                (ts.SelectionSetting.Value == TriggerType.FrequencyMask) &&
                (ts.Source.Value == TriggerSource.RFInput);
        }
        /// <summary>
        /// On FrequencyMaskMinLevelSetting ValueChanged 
        /// </summary>
        /// <param name="sender">An object reference to the sender</param>
        /// <param name="e">Event</param>
        void FrequencyMaskMinLevelSetting_ValueChanged(object sender, EventArgs e) // <-- FreqMaskTrig
        {
            // The minimum level is taken only while a mask input exists. Otherwise yDetectable
            // keeps its previous value.
            if (ts.FrequencyViolationMaskInput != null)
            {
                this.yDetectable = ts.FrequencyMaskMinLevelSetting.Value;
                RequestRedraw();
            }
        }
        /// <summary>
        /// Get/Set Mask attribute.
        /// </summary>
        IMask Mask
        {
            set
            {
                mask = value;
                if (mask != null)
                {
                    NotifyHelper.Add(mask, "ValueChanged", mask_ValueChanged, true);
                    NotifyHelper.Add(mask, "SelectedIndexChanged", mask_SelectedIndexChanged, false);
                    NotifyHelper.Initialize();
                }
            }
        }
    }
}
