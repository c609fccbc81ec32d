namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>Specifies marker attributes.</summary>
    /// <seealso cref="IWaveform.GetPoint"/>
    /// <seealso cref="IWaveform.GetClosestPoint"/>
    /// <seealso cref="IWaveform.GetMidPoint"/>
    [System.Serializable]
    public enum MarkerAttribute
    {
        /// <summary>
        /// The members take implicit values starting at 0, so reordering them changes their numbers
        /// in serialized data.
        /// </summary>
        MarkerX,

        /// <summary>
        /// This is the delta counterpart of MarkerX.
        /// </summary>
        MarkerDeltaX,

        /// <summary>
        /// This attribute is the Y value of the marker.
        /// </summary>
        MarkerY,

        /// <summary>
        /// This is the delta counterpart of MarkerY. Keep this member last so existing values stay
        /// the same.
        /// </summary>
        MarkerDeltaY
    }

    /// <summary>
    /// Convenience enumeration that specifies absolute and delta markers
    /// </summary>
    [System.Serializable]
    public enum MarkerMode
    {
        /// <summary>
        /// Default when this mode is selected is a zero deltaX value.
        /// </summary>
        Absolute,

        /// <summary>
        /// Defaults to using a deltaX value of one unit of the x range.
        /// </summary>
        /// <remarks>
        /// Meant to be an unknown marker, relative to another.
        /// </remarks>
		Delta
    }

    /// <summary>
    /// Sets the mode of marker peak behavior when using the "next peak" function.
    /// </summary>
    [System.Serializable]
    public enum MarkerNextPeakMode
    {
        /// <summary>
        /// Next Peak function finds the next peak greater in amplitude 
        /// to the right of the current peak
        /// </summary>
		Right,

        /// <summary>
        /// Next Peak function finds the next peak greater in amplitude 
        /// to the left of the current peak
        /// </summary>
		Left,

        /// <summary>
        /// Next Peak function finds the greatest amplitude peak left or right of the current peak
        /// </summary>
		Larger,

        /// <summary>
        /// Next Peak function finds the lowest amplitude peak left or right of the current peak
        /// </summary>
		Smaller
    }
}
