using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// One point of a limit mask or correction table: three column values, a value type (the table
    /// editors fill arrays of points in place).
    /// </summary>
    [Serializable]
    public partial struct Triplet
    {
        public double Val1;
        public double Val2;
        public double Val3;

        public Triplet(double val1, double val2, double val3)
        {
            Val1 = val1;
            Val2 = val2;
            Val3 = val3;
        }

        /// <summary>
        /// Orders points by their first value.
        /// </summary>
        public static int CompareVal1(Triplet x, Triplet y)
        {
            return x.Val1.CompareTo(y.Val1);
        }
    }
}
