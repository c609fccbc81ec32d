namespace Zalrotor.RF.RSA.Shared
{
    using System;
    using Zalrotor.RF.Lancer;

    /// <summary>
    /// Defines a common interface for accessing and controlling 
    /// marker x domains that is not linked to any particular analysis or
    /// measurement.
    /// </summary>
    /// <remarks>
    /// Because it is not linked to an analysis, this interface cannot
    /// do any actual analysis hence only x values can be viewed and changed.
    /// </remarks>
    public interface IMarkerXDomain : IDisposable
    {
        /// <summary>
        /// The domain these X values belong to.
        /// </summary>
        IXDomainDescription Info { get; }
        double XValue { get; }
        /// <summary>
        /// Read XValue only when this is true; the same applies to DeltaXValue and
        /// DeltaXValueValid.
        /// </summary>
        bool XValueValid { get; }
        double DeltaXValue { get; }
        bool DeltaXValueValid { get; }

        /// <summary>
        /// The fixed size is used only when the policy set calls for a fixed step.
        /// </summary>
        SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize);

        double GetIncrementSize(IncrementPolicySet policySet);

        string[] ToStrings(MarkerAttribute attribute);
        string[] ToStrings(IMarkerXValue val, MarkerAttribute attribute);
    }
}
