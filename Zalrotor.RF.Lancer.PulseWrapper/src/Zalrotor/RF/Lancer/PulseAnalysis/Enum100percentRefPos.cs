namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Which side of a pulse a 100% reference is read for: the rise (left) or the fall (right).
    /// </summary>
    public enum Enum100percentRefPos
    {
        REFPOS_LEFT,
        REFPOS_RIGHT
    }
}
