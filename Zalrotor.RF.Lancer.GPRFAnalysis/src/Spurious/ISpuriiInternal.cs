using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// The measurement's side of the spur list: filling it per range, relative values and limits.
    /// </summary>
    internal interface ISpuriiInternal : ISpurii
    {
        void InitMaximum(int max);
        void CheckAgainstLimits(AcquisitionTimeSpan timespan, IScalarResult referencePower, PowerReferenceSelection whichReference);
        void Clear();
        void SetSpurs(string range, Spur[] spurs, double referencePowerDbm, ReferencePowerStatus referencePowerStatus, AcquisitionTimeSpan timeSpan);
        void ResultsChanged();
        bool AllPass { get; }
    }
}
