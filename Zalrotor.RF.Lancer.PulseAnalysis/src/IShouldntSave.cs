namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Marks a settings cell that is restored from old archives but not saved again.
    /// </summary>
    public interface IShouldntSave
    {
    }
}
