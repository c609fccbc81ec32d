namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Called when a status condition is added to or removed from a status conditions manager.
    /// </summary>
    public delegate void StatusConditionDelegate(IStatusConditionsManager mgr, IStatusCondition condition, bool added);
}
