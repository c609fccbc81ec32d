namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Names of cells looked up by name.
    /// </summary>
    internal static class StorageKey
    {
        public const string SupportsDPxIndependentTraces = "supportsIndependentTraces";
    }
}
