namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>Where an error came from, when it is not the system itself.</summary>
    public enum ErrorSource
    {
        /// <summary>A process running beside the system (the PI client).</summary>
        CompanionProcess
    }
}
