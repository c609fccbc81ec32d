namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Status condition groups: GroupID_ALL is the lowest group number, so a filter from it takes
    /// in every group up to the maximum given.
    /// </summary>
    public enum StatusConditionGroupID
    {
        GroupID_ALL = int.MinValue
    }
}
