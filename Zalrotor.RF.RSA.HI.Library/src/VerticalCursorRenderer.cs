using System;
using System.Windows.Forms;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// A vertical cursor renderer consists of a line drawn across some range of
    /// values in the X-axis (a "CursorRenderer"), with a small tick mark
    /// connected to the end of the line (the "TickRenderer").  <see cref="Renderer"/> class.
    /// 
    /// This class supports drawing the cursor and tick one of four ways:
    /// 1) Constant X, Constant Y
    /// 2) Constant X, Variable Y
    /// 3) Variable X, Constant Y
    /// 4) Variamble X, Variable Y
    /// 
    /// In the case of variable X and/or Y, use the version of the
    /// <see cref="SetResults"/> method that provides <see cref="IScalarResult"/>
    /// objects as input.
    /// </summary>
    public class VerticalCursorRenderer : Renderer
    {
        private IScalarResult xPositionResult = null;
        private IScalarResult tickPositionResult = null;
        private INumericParameter xPositionParameter = null;
        private INumericParameter tickPositionParameter = null;
        private Pen pen = new Pen(Color.DodgerBlue);

        #region Public Method

        /// <summary>
        /// Handle rendering of the cursor and the tick line.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="ct"></param>
        /// <param name="r"></param>
        public override void Draw(System.Drawing.Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Returns -1 when no usable position source exists; the draw methods below skip
            // negative coordinates.
            int cursorPosX = MapX(ct);

            DrawCursor(g, ct, r, cursorPosX);
            DrawTick(g, ct, r, cursorPosX);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Indicates what plane this class renders.  Always Overlay.
        /// </summary>
        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Overlay; }
        }

        /// <summary>
        /// Sets results objects to reflect cursor and tick position as
        /// variables as the result of a math transform or meascurement.
        /// </summary>
        /// <param name="xPosition">Results the values of the cursor line</param>
        /// <param name="tickPosition">Results giving the values of the tick line</param>
        public void SetResults(IScalarResult xPosition, IScalarResult tickPosition)
        {
            // Drops earlier subscriptions; the fields set by the other setter are cleared.
            NotifyHelper.RemoveAll();
            
            xPositionParameter = null;
            tickPositionParameter = null;
            xPositionResult = xPosition;
            tickPositionResult = tickPosition;

            NotifyHelper.Add(xPosition, new EventHandler(OnChanged ), true);
            NotifyHelper.Add(tickPosition, new EventHandler(OnChanged ), true);

            NotifyHelper.Initialize();
        }


        /// <summary>
        /// Sets the parameters to reflect cursor and tick position as
        /// variables as the result of direct user input.
        /// </summary>
        /// <param name="xPosition">Parameters the values of the cursor line</param>
        /// <param name="tickPosition">Parameters giving the values of the tick line</param>
        public void SetParameters(INumericParameter xPosition, INumericParameter tickPosition)
        {
            NotifyHelper.RemoveAll();

            xPositionParameter = xPosition;
            tickPositionParameter = tickPosition;

            NotifyHelper.Add(xPosition, new EventHandler(OnChanged), true);
            NotifyHelper.Add(tickPosition, new EventHandler(OnChanged), true);

            NotifyHelper.Initialize();

        }
        #endregion

        #region Private Methods

        private int MapX(CoordinateTransform ct)
        {
            int result = -1;
            
            // A parameter takes precedence over a result whenever both are set.
            if (xPositionParameter != null)
            {
                result = ct.MapWorldXToClientX(xPositionParameter.Value);
            }
            else if (xPositionResult != null && xPositionResult.Status != ResultStatus.Invalid )
            {
                result = ct.MapWorldXToClientX(xPositionResult.Value);
            }

            return result;
        }

        private int MapY(CoordinateTransform ct)
        {
            int result = -1;
            
            if (tickPositionParameter != null)
            {
                result = ct.MapWorldYToClientY(tickPositionParameter.Value);
            }
            else if (tickPositionResult != null && tickPositionResult.Status != ResultStatus.Invalid )
            {
                result = ct.MapWorldYToClientY(tickPositionResult.Value);
            }

            return result;
        }

        private void DrawCursor(Graphics g, CoordinateTransform ct, Rectangle r, int x)
        {
            if (x >= 0)
            {
                g.DrawLine(pen, x, r.Bottom, x, r.Top);
            }
        }

        private void DrawTick(Graphics g, CoordinateTransform ct, Rectangle r, int x)
        {
            // The tick is drawn only where a cursor line exists; both checks use -1 as the hidden
            // marker.
            if (x >= 0)
            {
                int y = MapY(ct);
                if (y >= 0)
                {
                    // The tick runs 5 pixels either side of the cursor, 11 pixels in all.
                    g.DrawLine(pen, x - 5, y, x + 5, y);
                }
            }
        }

        private void OnChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        #endregion
    }


}
