/*
 * A plot control that takes its axis range from another plot. Setting MainPlot subscribes to that
 * plot's WorldCoordinatesChanged event, and each change copies the four world limits into this
 * control's own XMin, XMax, YMin and YMax. Its background follows the parent's back color, or the
 * system control color when it has no parent.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Summary description for Subplot.
    /// </summary>
    public class Subplot : Plot
    {
        #region Fields

        private Plot plot;

        #endregion

        #region Constructors

        /// <summary>
        /// Subplot class constructor.
        /// </summary>
        public Subplot()
        {
            // Double buffering with all painting done in WM_PAINT keeps redraws on resize from
            // flickering.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // Any context menu present at this point is disposed and cleared, so the subplot shows
            // none.
            if (this.ContextMenuStrip != null)
            {
                this.ContextMenuStrip.Dispose();
                this.ContextMenuStrip = null;
            }
        }

        #endregion

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (this.DesignMode)
            {
                // In the designer an outline is drawn so the control can be seen; the minus one
                // keeps the right and bottom edges inside the client area.
                pe.Graphics.DrawRectangle(SystemPens.ControlText, 0, 0, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);
            }
            base.OnPaint (pe);
        }
        protected override Color GetBackground()
        {
            if (this.Parent == null)
                return SystemColors.Control;
            return this.Parent.BackColor;
        }
        public Plot MainPlot
        {
            get { return plot; }
            set 
            {
                // Returning on the same plot keeps the handler from being subscribed twice.
                if (plot == value)
                    return;
                if (plot != null)
                {
                    // The old plot is detached so its range changes no longer move this subplot.
                    plot.WorldCoordinatesChanged -= new WorldCoordinatesChangedHandler(plot_WorldCoordinatesChanged);
                }
                plot = value;
                if (plot != null)
                {
                    plot.WorldCoordinatesChanged += new WorldCoordinatesChangedHandler(plot_WorldCoordinatesChanged);
                }
            }
        }

        private void plot_WorldCoordinatesChanged(object sender, WorldCoordinatesChangedArgs args)
        {
            XMin = args.XMin;
            XMax = args.XMax;
            YMin = args.YMin;
            YMax = args.YMax;
        }

    }

}
