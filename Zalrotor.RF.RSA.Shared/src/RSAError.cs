namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Error codes of the shared framework.
    /// </summary>
    public enum RSAError
    {
        GUIThread = 119,
        CannotReadFile = 120,
        CannotWriteFile = 121,
        ExceptionCaughtInMessageLoop = 122
    }
}
