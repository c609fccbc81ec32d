namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Status condition groups: a filter from GroupID_ALL (the lowest group number) takes in every
    /// group, whatever maximum is given.
    /// </summary>
    public enum StatusConditionGroupID
    {
        GroupID_ALL = int.MinValue
    }
}
