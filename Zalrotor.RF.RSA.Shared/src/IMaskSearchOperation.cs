namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Specialized interface used to give access to a mask's value
    /// during a search operation.
    /// </summary>
    public interface IMaskSearchOperation :
        ISearchOperation, ISearchOperationInternal
    {
        /// <summary>
        /// Gets an enum that determines whether the parameter value lies above,
        /// below, or in between the mask limits.
        /// </summary>
        /// <remarks>
        /// The ArrayLimitComparison enum value that describes where limits are broken
        /// </remarks>
        ArrayLimitComparison? LimitComparison { get; }

        /// <summary>
        /// Gets the mask for which limits will be compared
        /// </summary>
        ILimitMask LimitValue { get; }
    }
}
