using System;
using System.Windows.Forms;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /*
     * Drawing a horizontal reference line that tracks a given input parameter.
     */

    /// <summary>
    /// A reference level renderer handles drawing a horizontal line within a
    /// plot at a given reference level.
    /// </summary>
    /// <seealso cref="Renderer"/>
    public class ReferenceLevelRenderer : Renderer
    {
        /// <summary>
        /// Pen for drawing the reference level line.
        /// </summary>
        private Pen pen;

        /// <summary>
        /// Reference to the reference level numeric parameter input.
        /// </summary>
        private INumericParameter reflev;

        #region Public Methods

        /// <summary>
        /// Renders this renderer into the Graphics object based on the CoordinateTransform.
        /// </summary>
        /// <param name="g">Graphics to render the renderer on.</param>
        /// <param name="ct">Transformation to apply to the data.</param>
        /// <param name="r">Reference to relative Rectangle.</param>
        public override void Draw(System.Drawing.Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Nothing is drawn until a reference parameter is assigned.
            if (reflev == null)
                return;

            int y = ct.MapWorldYToClientY(ReferenceLevelValue);
            g.DrawLine(pen, r.Left, y, r.Right, y);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Start a specific layer in the rendering
        /// </summary>
        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Background; }
        }

        #endregion


        #region Protected Methods

        /// <summary>
        /// Update internal color mappings for the selected color palette.
        /// </summary>
        protected override void UpdateColors()
        {
            base.UpdateColors();
            // Recreates the pen whenever the palette changes, so the line follows the colour
            // scheme.
            pen = new Pen(CurrentPalette.RefLevel);
        }

        /// <summary>
        /// Release graphics resources.
        /// </summary>
        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();
            // Releases the pen together with other graphics resources.
            DisposeObject(ref pen);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The parameter which supplies the reference level for drawing purposes.
        /// </summary>
        public INumericParameter ReferenceLevel
        {
            get { return reflev; }
            set 
            {
                reflev = value;
                // Adds a subscription without removing earlier ones, so reassigning keeps previous
                // parameters subscribed.
                NotifyHelper.Add(reflev, new EventHandler(reflev_ValueChanged), true);
            }
        }

        #endregion

        #region Notification Handlers

        private void reflev_ValueChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// The value of the reference level.
        /// </summary>
        protected virtual double ReferenceLevelValue
        {
            // Virtual so subclasses can supply a derived level; this base version assumes reflev
            // is non-null, which Draw checks.
            get { return reflev.Value; }
        }
        #endregion

    }


}
