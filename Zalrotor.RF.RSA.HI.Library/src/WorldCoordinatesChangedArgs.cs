using System;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// The world coordinates of a plot after one of them changed.
    /// </summary>
    public class WorldCoordinatesChangedArgs : EventArgs
    {
        private double xMin, xMax, yMin, yMax;

        public WorldCoordinatesChangedArgs(double xMin, double xMax, double yMin, double yMax)
        {
            this.xMin = xMin;
            this.xMax = xMax;
            this.yMin = yMin;
            this.yMax = yMax;
        }

        public double XMin { get { return xMin; } }
        public double XMax { get { return xMax; } }
        public double YMin { get { return yMin; } }
        public double YMax { get { return yMax; } }
    }
}
