namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Specifies the level of support a measurement has for Multiple Acquisition.
    /// </summary>
    /// <remarks>
    /// Additional values could be incorporated as measurements are updated to support
    /// multiple acquisition.
    /// </remarks>
    public enum MultipleAcquisitionStatus
    {
        /// <summary>
        /// Average, PVT and Monitor Spectrum support a single acquisition.
        /// </summary>
        SingleAcq = 0,

        /// <summary>
        /// Currently unused. Syntax of pi file requires it.
        /// </summary>
        MultipleAcqFirstRecord = 1,

        /// <summary>
        /// Currently unused. Syntax of pi file requires it.
        /// </summary>
        MultipleAcqNotFirstRecord = 2,

        /// <summary>
        /// Currently unused. Syntax of pi file requires it.
        /// </summary>
        InActive = 3
    }
}
