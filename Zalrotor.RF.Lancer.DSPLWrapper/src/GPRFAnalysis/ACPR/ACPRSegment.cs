namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Describes one spectrum segment used by the ACPR measurement.
    /// </summary>
    public class ACPRSegment
    {
        public double center;	// relative offset from the center of the ACPR hardware (MHz)
        public int samples;	    // number of samples needed per sweep to achieve significant resolution
        public int points;	    // number of points defining the spectrum
        /// <summary>
        /// Measured in points, not in MHz.
        /// </summary>
        public int offset;	    // number of points away from the center of the trace
    }
}
