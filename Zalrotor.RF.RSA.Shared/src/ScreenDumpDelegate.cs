namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Writes a screen dump to the given file.
    /// </summary>
    public delegate void ScreenDumpDelegate(string fileName);
}
