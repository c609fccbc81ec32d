/*
 * Supplies the world-coordinate points where a graticule draws its marks.
 */
using System.Drawing;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   internal interface IGraticuleLandingPoints
   {
      PointF[] GetLandingPoints();
   }
}
