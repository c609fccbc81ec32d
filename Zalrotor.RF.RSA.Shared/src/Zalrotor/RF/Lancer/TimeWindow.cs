namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Structure used to represent time windows
    /// </summary>
    [System.Serializable]
    public struct TimeWindow
    {
        /// <summary>
        /// Start of TimeWindow in seconds
        /// </summary>
        public double Start;

        /// <summary>
        /// Length of TimeWindow in seconds
        /// </summary>
        public double Length;

        /// <summary>
        /// Time Window structure constructor.
        /// </summary>
        /// <param name="start">Start Time</param>
        /// <param name="length">Time Length</param>
        public TimeWindow(double start, double length)
        {
            Start = start;
            Length = length;
        }

        /// <summary>
        /// End of TimeWindow in seconds.
        /// Returns the start plus length.
        /// </summary>
        public double End
        {
            // Computed on each read, so changing Start or Length moves End too; Start 2.0 with
            // Length 0.5 gives End 2.5.
            get { return Start + Length; }
        }

        /// <summary>
        /// Invalid TimeWindow all invalid values are -1D
        /// </summary>
        public static TimeWindow Invalid
        {
            // Start and Length are both -1, which gives End -2.
            get { return m_invalid; }
        }

        /// <summary>
        /// Equal operator
        /// </summary>
        /// <param name="t1">The first TimeWindow</param>
        /// <param name="t2">The second TimeWindow</param>
        /// <returns>true if the two have the same Start and Length</returns>
        public static bool operator ==(TimeWindow t1, TimeWindow t2)
        {
            // Exact floating-point comparison: windows that differ by rounding alone are unequal,
            // and a NaN field makes a window unequal even to itself.
            return (t1.Start == t2.Start && t1.Length == t2.Length);
        }

        /// <summary>
        /// Differentiation operator
        /// </summary>
        /// <param name="t1">First timeWindow</param>
        /// <param name="t2">Second timeWindow</param>
        /// <returns>true if the two have different Start or Length properties</returns>
        public static bool operator !=(TimeWindow t1, TimeWindow t2)
        {
            // Defined as the negation of == so the two operators cannot disagree.
            return !(t1 == t2);
        }

        #region privates

        /// <summary>
        /// static m_invalid time window
        /// </summary>
        private static TimeWindow m_invalid = new TimeWindow(-1.0, -1.0);
        #endregion
    }
}
