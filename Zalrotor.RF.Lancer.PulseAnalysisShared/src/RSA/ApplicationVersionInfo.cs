/*
 * Holds the application version as a compile-time string constant, visible only within its
 * assembly.
 */
namespace Zalrotor.RF.RSA
{
    internal class ApplicationVersionInfo
    {
        public const string Version = "2.1.0091";
    }
}
