namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Name of the real-time connectivity test requested for start-up; empty when none is.
    /// </summary>
    public static class StartupRTC
    {
        public static string Name = string.Empty;
    }
}
