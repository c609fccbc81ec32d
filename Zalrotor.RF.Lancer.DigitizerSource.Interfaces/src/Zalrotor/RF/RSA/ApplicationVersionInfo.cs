namespace Zalrotor.RF.RSA
{
    /// <summary>
    /// Forward version 
    /// </summary>
    internal class ApplicationVersionInfo
    {
        public const string Version = "2.1.0091";
    }
}
