namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Describes the parameters needed to perform a single stitch in either a real-time spectrum acquisition (RTSA) or
    /// a stitched real-time spectrum acquisition (SRTSA).
    /// </summary>
    public struct DPxStitch
    {
        /// <summary>
        /// Retrieves the offset between the start frequency of the original span, and the acquisition center frequency required
        /// for the stitch to have the correct starting point.
        /// </summary>
        public readonly float CenterFrequencyOffset;

        /// <summary>
        /// Retrieves the offset between the left side of the bitmap and the left extreme of the trace point range collected by
        /// this stitch.
        /// </summary>
        public readonly int DestinationColumnOffset;

        /// <summary>
        /// Retrieves the first column of the stitch bitmap to use when copying data collected by this stitch.
        /// </summary>
        public readonly int FirstValidColumn;

        /// <summary>
        /// Retrieves the number of bitmap columns to copy from this stitch.
        /// </summary>
        public readonly int ValidColumnCount;

        /// <summary>
        /// Retrieves the point in the overall trace point array to begin copying to.
        /// </summary>
        public readonly int DestinationPointOffset;

        /// <summary>
        /// Retrives the point in the individual stitch trace point array to begin copying from.
        /// </summary>
        public readonly int FirstValidPoint;

        /// <summary>
        /// Retrives the number of trace points to copy to the appropriate place in the trace point array.
        /// </summary>
        public readonly int ValidPointCount;

        /// <summary>
        /// Constructs a new DPX stitch structure.
        /// </summary>
        /// <param name="centerFrequencyOffset">Retrieves the offset between the start frequency of the original span, and the acquisition center frequency required.</param>
        /// <param name="destinationColumnOffset">Retrieves the offset between the left side of the bitmap and the left extreme of the trace point range.</param>
        /// <param name="firstValidColumn">Retrieves the first column of the stitch bitmap to copy.</param>
        /// <param name="validColumnCount">Retrieves the number of bitmap columns to copy.</param>
        /// <param name="destinationPointOffset">Retrieves the point in the overall trace point array to begin copying to.</param>
        /// <param name="firstValidPoint">Retrives the point in the individual stitch trace point array to begin copying from.</param>
        /// <param name="validPointCount">Retrives the number of trace points to copy to the appropriate place.</param>
        public DPxStitch(float centerFrequencyOffset, int destinationColumnOffset, int firstValidColumn, int validColumnCount, int destinationPointOffset, int firstValidPoint, int validPointCount)
        {
            // As built by DPxTuningPlan.Create, CenterFrequencyOffset is measured from the middle
            // of the full span, not from its start. The column fields index bitmap columns and the
            // point fields index trace points. FirstValidColumn and FirstValidPoint include the
            // left padding of each acquisition. ValidPointCount is ValidColumnCount times the
            // points per column, less the discarded points on the first and last stitch.
            // DestinationColumnOffset and DestinationPointOffset are running sums of the earlier
            // stitches' counts, so the stitches tile the bitmap and the trace without gaps.
            CenterFrequencyOffset = centerFrequencyOffset;
            DestinationColumnOffset = destinationColumnOffset;
            FirstValidColumn = firstValidColumn;
            ValidColumnCount = validColumnCount;
            DestinationPointOffset = destinationPointOffset;
            FirstValidPoint = firstValidPoint;
            ValidPointCount = validPointCount;
        }
    }
}
