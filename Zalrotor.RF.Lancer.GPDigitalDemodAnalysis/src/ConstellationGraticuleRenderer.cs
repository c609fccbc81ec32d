/*
 * Draws the background graticule of a constellation plot: a one-pixel border around the plot area
 * and marks at the ideal symbol locations for the current modulation. Assigning Results,
 * SymbolPositionLocationParameter or ConstellationPhaseMultiplier registers change handlers and
 * rebuilds the mark provider at once. Later changes to the modulation type, the Q-offset flag or
 * those two parameters rebuild it too, while a ShowGraticule change only requests a redraw. Each
 * provider class used here fills a fixed array of world-coordinate points in its constructor, and
 * Draw picks a drawing style from the provider's type. The pen exists from UpdateColors until
 * CleanupGraphicsResources.
 */
using System;
using System.Drawing;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class ConstellationGraticuleRenderer : Renderer
    {
        /// <summary>
        /// Half the length of each arm of a landing-point cross, in world units; a point at (1, 0)
        /// gets a horizontal arm from x = 0.85 to 1.15 and a vertical arm from y = -0.15 to 0.15.
        /// </summary>
        private const float LandingPointSize = 0.15f;

        private Pen pen;
        private IGraphParameters graphParameters;
        /// <summary>
        /// Stays null until Results has been assigned, and is set back to null when the modulation
        /// type matches no case in OnModulationTypeChanged; while it is null, Draw draws nothing,
        /// not even the border.
        /// </summary>
        private IGraticuleLandingPoints landingPointsProvider;
        private IConstellationResults results;
        private IEnumParameter<GPConstellationPhaseMultiplier> constellationPhaseMultiplier;
        private IEnumParameter<GPSymbolPositionType> symbolPositionLocationParameter;

        #region Properties
        /// <summary>
        /// Set the GraticuleRendered graph parameters.
        /// </summary>
        public IGraphParameters GraphParameters
        {
            set
            {
                this.graphParameters = value;
                // Only the ShowGraticule flag is watched here, so toggling it redraws without
                // rebuilding the landing points.
                this.NotifyHelper.Add(graphParameters.ShowGraticule, this.OnGraticuleChanged, false);
            }
        }

        public IEnumParameter<GPSymbolPositionType> SymbolPositionLocationParameter
        {
            set
            {
                this.symbolPositionLocationParameter = value;
                this.NotifyHelper.Add(symbolPositionLocationParameter, this.OnModulationTypeChanged, false);
                // Rebuilds at once so the SOQPSK choice follows the new parameter; before Results
                // is assigned the call returns without effect.
                this.OnModulationTypeChanged(null, EventArgs.Empty);
            }
        }

        public IEnumParameter<GPConstellationPhaseMultiplier> ConstellationPhaseMultiplier
        {
            set
            {
                this.constellationPhaseMultiplier = value;
                this.NotifyHelper.Add(constellationPhaseMultiplier, this.OnModulationTypeChanged, false);
                // Rebuilds at once so a CPM graticule picks up the new point count; it has no
                // effect until Results is assigned.
                this.OnModulationTypeChanged(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Get the results that the graticule renderer will use to provide a graticule.
        /// </summary>
        public IConstellationResults Results
        {
            set
            {
                this.results = value;

                // Both the modulation type and the Q-offset flag select the graticule, so a change
                // to either one rebuilds it.
                this.NotifyHelper.Add(value.ModulationType, this.OnModulationTypeChanged, false);
                this.NotifyHelper.Add(value.IsRemovedQOffset, this.OnModulationTypeChanged, false);
                // Builds the first provider now rather than waiting for a change notification.
                this.OnModulationTypeChanged(null, EventArgs.Empty);
            }
        }
        #endregion


        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            if (this.graphParameters == null || ( this.landingPointsProvider == null ))
            {
                return;
            }

            if (this.graphParameters.ShowGraticule.Value)
            {
                // Width and height are reduced by one because DrawRectangle outlines one pixel
                // past the given size, which would put the right and bottom edges outside r.
                g.DrawRectangle(pen, new Rectangle(r.Location, new Size(r.Width - 1, r.Height - 1)));
                this.DrawLandingPoints(g, ct, r, pen);
            }
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Background; }
        }

        protected override void UpdateColors()
        {
            base.UpdateColors();

            this.pen = new Pen(base.CurrentPalette.Graticule);
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();

            this.DisposeObject<Pen>(ref this.pen);
        }


        #region Private Methods

        /// <summary>
        /// Chooses the landing-point provider from the modulation type, the Q-offset flag and the
        /// two optional parameters, replacing any previous provider, then requests a redraw. The
        /// property setters register it as the change handler and also call it directly.
        /// </summary>
        private void OnModulationTypeChanged(object sender, EventArgs e)
        {
            if (this.results == null)
            {
                return;
            }

            // Cleared first so that an unmatched modulation type leaves no stale graticule from
            // the previous type.
            this.landingPointsProvider = null;
            switch (this.results.ModulationType.Value)
            {
                case GPModulationType.BPSK:
                    this.landingPointsProvider = new BPSKGraticule();
                    break;
                case GPModulationType.D8PSK:
                    this.landingPointsProvider = new D8PSKGraticule();
                    break;
                case GPModulationType.EightPSK:
                    this.landingPointsProvider = new EightPSKGraticule();
                    break;
                case GPModulationType.PIOverFourDQPSK:
                    this.landingPointsProvider = new PIOverFourDQPSKGraticule();
                    break;
                case GPModulationType.PIOverTwoDBPSK:
                    this.landingPointsProvider = new PIOverTwoDBPSKGraticule();
                    break;
                case GPModulationType.DQPSK:
                    this.landingPointsProvider = new DQPSKGraticule();
                    break;
                case GPModulationType.QPSK:
                    this.landingPointsProvider = new QPSKGraticule();
                    break;
                case GPModulationType.MSK_HP:
                    this.landingPointsProvider = new MSK_HPGraticule();
                    break;
                case GPModulationType.OQPSK:
                    // With the Q offset removed the four diagonal QPSK points are used; otherwise
                    // hash-mark lines are drawn at ±√½ on each axis.
                    if (this.results.IsRemovedQOffset.Value)
                    {
                        this.landingPointsProvider = new OQPSKGraticule();
                    }
                    else
                    {
                        this.landingPointsProvider = new OQPSKZeroGraticule();
                    }
                    break;
                case GPModulationType.SOQPSK:
                    // In order: offset kept at pulse center gives the eight 8PSK points; pulse end
                    // gives the four diagonal points whether or not the offset is removed;
                    // anything else, including a null position parameter or pulse center with the
                    // offset removed, gives hash marks.
                    if( !this.results.IsRemovedQOffset.Value && this.symbolPositionLocationParameter != null &&
                        this.symbolPositionLocationParameter.Value == GPSymbolPositionType.PulseCenter )
                    {
                        this.landingPointsProvider = new OQPSK8ptGraticule();
                    }
                    else if(this.results.IsRemovedQOffset.Value && this.symbolPositionLocationParameter != null &&
                            this.symbolPositionLocationParameter.Value == GPSymbolPositionType.PulseEnd)
                    {
                        this.landingPointsProvider = new OQPSKGraticule();
                    }
                    else if(!this.results.IsRemovedQOffset.Value && this.symbolPositionLocationParameter != null &&
                            this.symbolPositionLocationParameter.Value == GPSymbolPositionType.PulseEnd )
                    {
                        this.landingPointsProvider = new OQPSKGraticule();
                    }
                    else
                    {
                        this.landingPointsProvider = new OQPSKZeroGraticule();
                    }
                    break;
                case GPModulationType.SBPSK:
                    this.landingPointsProvider = new SBPSKGraticule();
                    break;
                case GPModulationType.QAM16:
                    this.landingPointsProvider = new QAM16Graticule();
                    break;
                case GPModulationType.QAM32:
                    this.landingPointsProvider = new QAM32Graticule();
                    break;
                case GPModulationType.QAM64:
                    this.landingPointsProvider = new QAM64Graticule();
                    break;
                case GPModulationType.QAM128:
                    this.landingPointsProvider = new QAM128Graticule();
                    break;
                case GPModulationType.QAM256:
                    this.landingPointsProvider = new QAM256Graticule();
                    break;
                case GPModulationType.FSK2:
                case GPModulationType.FSK4:
                case GPModulationType.FSK8:
                case GPModulationType.FSK16:
                case GPModulationType.C4FM:
                    // GetFSKNumber supplies the tone count n, and the provider places n / 2 pairs
                    // of full-height lines at x = ±1, ±3 and so on.
                    this.landingPointsProvider = new FSKGraticule(this.results.GetFSKNumber(this.results.ModulationType.Value));
                    break;
                case GPModulationType.CPM:
                    if ( this.constellationPhaseMultiplier != null )
                    {
                        // Integer division of 32 by the multiplier's integer value sets the number
                        // of points on the unit circle; a value of 4 gives 32 / 4 = 8 points, 45°
                        // apart. Without a multiplier all 32 points are drawn.
                        this.landingPointsProvider = new CPM4Graticule( 32 / (int)constellationPhaseMultiplier.Value );
                    }
                    else
                    {
                        this.landingPointsProvider = new CPM4Graticule( 32 );
                    }
                    break;
            }
            // The redraw is requested even when no provider was chosen, so the previous marks
            // leave the display.
            this.RequestRedraw();
        }

        private void OnGraticuleChanged(object sender, EventArgs e)
        {
            this.RequestRedraw();
        }

        /// <summary>
        /// The FSK type test comes first, then HashMarkGraticule, which OQPSKZeroGraticule derives
        /// from; every other provider is drawn as crosses.
        /// </summary>
        private void DrawLandingPoints(Graphics g, CoordinateTransform ct, Rectangle r, Pen pen)
        {
            PointF[] landingPoints = this.landingPointsProvider.GetLandingPoints();
            if (this.landingPointsProvider is FSKGraticule)
            {
                foreach (PointF point in landingPoints)
                {
                    this.DrawFSKLandingPoint( point, g, ct, r, pen );
                }
            }
            else if (this.landingPointsProvider is HashMarkGraticule)
            {
                foreach (PointF point in landingPoints)
                {
                    this.DrawHashMarkLandingPoint(point, g, ct, r, pen);
                }
            }
            else
            {
                foreach (PointF point in landingPoints)
                {
                    this.DrawLandingPoint( point, g, ct, pen );
                }
            }
        }

        /// <summary>
        /// Draws a plus sign: one horizontal and one vertical segment, each 2 × LandingPointSize
        /// long and centred on the point, with both ends mapped to client pixels.
        /// </summary>
        private void DrawLandingPoint(PointF point, Graphics g, CoordinateTransform ct, Pen pen)
        {
            Point start = ct.MapWorldToClientCoordinates((point.X - LandingPointSize), point.Y);
            Point end = ct.MapWorldToClientCoordinates((point.X + LandingPointSize), point.Y);
            g.DrawLine( pen, start, end );

            start = ct.MapWorldToClientCoordinates(point.X, (point.Y - LandingPointSize));
            end = ct.MapWorldToClientCoordinates(point.X, (point.Y + LandingPointSize));
            g.DrawLine(pen, start, end);
        }

        private void DrawFSKLandingPoint( PointF point, Graphics g, CoordinateTransform ct, Rectangle r, Pen pen )
        {
            // Only the x position is taken from the transform; the y of both ends is then
            // overwritten with the rectangle's top and bottom, so each FSK tone shows as a line
            // across the full plot height.
            Point start = ct.MapWorldToClientCoordinates( point.X, 0 );
            Point end = ct.MapWorldToClientCoordinates( point.X, 0 );

            start.Y = r.Top;
            end.Y = r.Bottom;

            g.DrawLine( pen, start, end );
        }

        private void DrawHashMarkLandingPoint( PointF point, Graphics g, CoordinateTransform ct, Rectangle r, Pen pen)
        {
            Point start, end;

            float sqrtOneHalf = (float)(Math.Sqrt(0.5));

            Point p = ct.MapWorldToClientCoordinates( sqrtOneHalf, 0 );
            // pixelWidth is the client-pixel distance covered by √½ world units horizontally,
            // found as half the span from -√½ to +√½.
            float pixelWidth = (p.X - ct.MapWorldToClientCoordinates(-sqrtOneHalf, 0).X) / 2f;
            // maxsize becomes the inset from each edge: with a 400-pixel-tall plot and pixelWidth
            // 100, (200 - 100) / 2 = 50, so a vertical mark runs from Top + 50 to Bottom - 50.
            float maxsize = (r.Bottom - r.Top) / 2f - pixelWidth;

            //cut its size in half
            maxsize /= 2f;

            // Points on the x axis become vertical lines at their x. Points off it become
            // horizontal lines at their y, inset at left and right by the same height-derived
            // maxsize.
            if (point.Y == 0)
            {
                start = ct.MapWorldToClientCoordinates(point.X, 0);
                end = ct.MapWorldToClientCoordinates(point.X, 0);

                start.Y = r.Top + (int)maxsize;
                end.Y = r.Bottom - (int)maxsize;
            }
            else
            {
                start = ct.MapWorldToClientCoordinates(0, point.Y);
                end = ct.MapWorldToClientCoordinates(0, point.Y);

                start.X = r.Left + (int)maxsize;
                end.X = r.Right - (int)maxsize;
            }

            g.DrawLine(pen, start, end);
        }
        #endregion
    }

    /// <summary>
    /// Derived constructors fill LandingPoints, and GetLandingPoints hands back that array itself.
    /// The QPSK family and PIOverTwoDBPSKGraticule therefore share one static array across
    /// instances, and any change to it shows in all of them.
    /// </summary>
    internal class GraticulePoints : IGraticuleLandingPoints
    {
        protected PointF[] LandingPoints = null;

        #region IGraticuleLandingPoints Members
        public PointF[] GetLandingPoints()
        {
            return LandingPoints;
        }
        #endregion


        #region Used by Constellation graticules
        protected static float SqrRootOneHalf = (float)(Math.Sqrt(1.0 / 2.0));

        /// <summary>
        /// Four unit-magnitude points at 45°, 135°, 225° and 315°, since each coordinate is ±√½ ≈
        /// 0.7071.
        /// </summary>
        protected static PointF[] SqrRootOneHalfLandingPoints = new PointF[]
        {
            new PointF( SqrRootOneHalf, SqrRootOneHalf ),
            new PointF( -SqrRootOneHalf, SqrRootOneHalf ),
            new PointF( -SqrRootOneHalf, -SqrRootOneHalf ),
            new PointF( SqrRootOneHalf, -SqrRootOneHalf )
        };

        /// <summary>
        /// Four unit points on the axes at 0°, 180°, 90° and 270°, in that order; BPSKGraticule
        /// relies on the first two being ±1 on the x axis.
        /// </summary>
        protected static PointF[] SquareLandingPoints = new PointF[]
        {  
          new PointF(1f, 0),
          new PointF(-1f, 0),
          new PointF(0, 1f),
          new PointF(0, -1f)
      };
        #endregion
    }

    internal class QPSKGraticule : GraticulePoints
    {
        public QPSKGraticule()
        {
            LandingPoints = SqrRootOneHalfLandingPoints;
        }
    }

    /// <summary>
    /// Uses the four diagonal QPSK points unchanged, as do MSK_HPGraticule and OQPSKGraticule
    /// below.
    /// </summary>
    internal class DQPSKGraticule : QPSKGraticule
    {
        public DQPSKGraticule()
        {
        }
    }

    internal class MSK_HPGraticule : QPSKGraticule
    {
        public MSK_HPGraticule()
        {
        }
    }

    internal class OQPSKGraticule : QPSKGraticule
    {
        public OQPSKGraticule()
        {
        }
    }

    internal class HashMarkGraticule : GraticulePoints
    {
        /// <summary>
        /// Builds a new array on each call, with points on the axes at distance √½.
        /// DrawHashMarkLandingPoint turns the two x-axis points into vertical lines and the two
        /// y-axis points into horizontal ones.
        /// </summary>
        public static PointF[] ComputeHashMarkLandingPoints()
        {
            PointF[] landingPoints = new PointF[4];

            landingPoints[0] = new PointF(SqrRootOneHalf, 0);
            landingPoints[1] = new PointF(-SqrRootOneHalf, 0);

            landingPoints[2] = new PointF(0, SqrRootOneHalf);
            landingPoints[3] = new PointF(0, -SqrRootOneHalf);

            return landingPoints;
        }   
    }

    internal class OQPSKZeroGraticule : HashMarkGraticule
    {
        public OQPSKZeroGraticule()
        {
            LandingPoints = ComputeHashMarkLandingPoints();

        }
    }

    internal class EightPSKGraticule : GraticulePoints
    {
        /// <summary>
        /// Merging the diagonal and axis points gives eight points on the unit circle, 45° apart,
        /// though not stored in angular order.
        /// </summary>
        public EightPSKGraticule()
        {
            LandingPoints = new PointF[8];
            LandingPoints[0] = SqrRootOneHalfLandingPoints[0];
            LandingPoints[1] = SqrRootOneHalfLandingPoints[1];
            LandingPoints[2] = SqrRootOneHalfLandingPoints[2];
            LandingPoints[3] = SqrRootOneHalfLandingPoints[3];
            LandingPoints[4] = SquareLandingPoints[0];
            LandingPoints[5] = SquareLandingPoints[1];
            LandingPoints[6] = SquareLandingPoints[2];
            LandingPoints[7] = SquareLandingPoints[3];
        }
    }

    /// <summary>
    /// Reuses the eight 8PSK points, as do D8PSKGraticule and PIOverFourDQPSKGraticule below.
    /// </summary>
    internal class OQPSK8ptGraticule : EightPSKGraticule
    {
        public OQPSK8ptGraticule()
        {
        }
    }

    internal class D8PSKGraticule : EightPSKGraticule
    {
        public D8PSKGraticule()
        {
        }
    }

    internal class PIOverFourDQPSKGraticule : EightPSKGraticule
    {
        public PIOverFourDQPSKGraticule()
        {
        }
    }

    internal class PIOverTwoDBPSKGraticule : GraticulePoints
    {
        public PIOverTwoDBPSKGraticule()
        {
            // Shares the static axis array rather than copying it.
            LandingPoints = SquareLandingPoints;
        }
    }

    internal class BPSKGraticule : GraticulePoints
    {
        public BPSKGraticule()
        {
            // Takes (1, 0) and (-1, 0), the first two axis points; SBPSKGraticule inherits these
            // unchanged.
            LandingPoints = new PointF[2];
            LandingPoints[0] = SquareLandingPoints[0];
            LandingPoints[1] = SquareLandingPoints[1];
        }
    }

    internal class SBPSKGraticule : BPSKGraticule
    {
        public SBPSKGraticule()
        {
        }
    }

    internal class QAMGraticule : GraticulePoints
    {
        /// <summary>
        /// Compute the landing points for a quadrant of a regular grid
        /// positioned to intersect with the unit square.
        /// </summary>
        public static PointF[] ComputeLandingPoints(int n, int skip)
        {
            // The size is n² minus four times the sum 1 + 2 + ... + (skip + 1), the points each
            // corner loses. skip = -1 removes none, and skip = 0 removes one per corner, so (6, 0)
            // gives 36 - 4 = 32.
            PointF[] points = new PointF[n * n - Factorial(skip + 1) * 4];

            // The step is negative so x and y run from +√½ down to -√½ over n - 1 steps; for n = 4
            // the coordinates are about 0.707, 0.236, -0.236 and -0.707, which puts the outer
            // corners on the unit circle.
            float size = -(SqrRootOneHalf * 2) / (n - 1);
            // The four tests cut triangular corners near (0, 0), (n-1, n-1), (n-1, 0) and (0,
            // n-1). With skip = -1, s1 = 2n - 1 and s2 = n, so no point fails and the full grid is
            // kept.
            int k = 0, s1 = 2 * (n - 1) - skip, s2 = n - 1 - skip;
            for (int x = 0; x < n; x++)
                for (int y = 0; y < n; y++)
                    if (x + y > skip && x + y < s1 && x - y < s2 && y - x < s2)
                        points[k++] = new PointF(SqrRootOneHalf + size * x, SqrRootOneHalf + size * y);
            return points;
        }

        /// <summary>
        /// Compute the sum 1..n used as the corner term for skip
        /// </summary>
        public static int Factorial(int n)
        {
            // The recursion ends at 0 for n ≤ 0, so the Factorial(0) from skip = -1 removes no
            // points.
            if (n > 0)
            {
                return n + Factorial(n - 1);
            }
            return 0;
        }
    }

    internal class QAM16Graticule : QAMGraticule
    {
        public QAM16Graticule()
        {
            // skip = -1 keeps the whole 4 × 4 grid, all 16 points; the 64 and 256 grids below work
            // the same way.
            LandingPoints = ComputeLandingPoints(4, -1);
        }
    }

    internal class QAM32Graticule : QAMGraticule
    {
        public QAM32Graticule()
        {
            // skip = 0 drops one point per corner: 36 - 4 = 32.
            LandingPoints = ComputeLandingPoints(6, 0);
        }
    }

    internal class QAM64Graticule : QAMGraticule
    {
        public QAM64Graticule()
        {
            LandingPoints = ComputeLandingPoints(8, -1);
        }
    }

    internal class QAM128Graticule : QAMGraticule
    {
        public QAM128Graticule()
        {
            // The cross constellation is the 12 x 12 grid with a 2 x 2 square cut from each corner.
            LandingPoints = new PointF[128];
            // Eleven steps span +√½ down to -√½ as in ComputeLandingPoints; the corner test
            // removes 4 × 4 = 16 of 144 points, filling all 128 slots exactly.
            float size = -(SqrRootOneHalf * 2) / 11;
            int k = 0;
            for (int x = 0; x < 12; x++)
                for (int y = 0; y < 12; y++)
                    if (!((x < 2 || x > 9) && (y < 2 || y > 9)))
                        LandingPoints[k++] = new PointF(SqrRootOneHalf + size * x, SqrRootOneHalf + size * y);
        }
    }

    internal class QAM256Graticule : QAMGraticule
    {
        public QAM256Graticule()
        {
            LandingPoints = ComputeLandingPoints(16, -1);
        }
    }

    internal class FSKGraticule : GraticulePoints
    {
        public FSKGraticule(int n)
        {
            LandingPoints = ComputeFSKLandingPoints(n);
        }

        /// <summary>
        /// Places n / 2 pairs at odd x positions on the x axis; n = 4 gives 1, -1, 3, -3. For an
        /// odd n the last slot keeps its default (0, 0).
        /// </summary>
        public static PointF[] ComputeFSKLandingPoints(int n)
        {
            PointF[] points = new PointF[n];
            int k = 0;
            for (int i = 0; i < n / 2; i++)
            {
                points[k++] = new PointF(i * 2 + 1, 0);
                points[k++] = new PointF(-1 * (i * 2 + 1), 0);
            }

            return points;
        }
    }

    internal class CPM4Graticule : GraticulePoints
    {
        public CPM4Graticule(int n)
        {
            LandingPoints = ComputeCPM4LandingPoints(n);
        }

        /// <summary>
        /// Spaces n points evenly around the unit circle starting at angle 0; n = 8 gives 45°
        /// steps, and n = 0 gives an empty array.
        /// </summary>
        public static PointF[] ComputeCPM4LandingPoints(int n)
        {
            PointF[] points = new PointF[n];
            for (int i = 0; i < n; i++)
            {
                double ang = 2 * Math.PI * ((double)i / n);
                double cosAng = Math.Cos(ang);
                double sinAng = Math.Sin(ang);
                points[i] = new PointF((float)cosAng, (float)sinAng);
            }
            return points;
        }
    }
}
