namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Error codes of the digitizer interface.
    /// </summary>
    public static class HardwareInterface
    {
        public enum StatusID
        {
            Status_InterfaceErrFailed = 2048
        }
    }
}
