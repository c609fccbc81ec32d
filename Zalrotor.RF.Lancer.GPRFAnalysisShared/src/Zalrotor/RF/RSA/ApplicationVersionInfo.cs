/*
 * Keeps the application version string as a compile-time constant, internal to this assembly.
 */
using System;

namespace Zalrotor.RF.RSA
{
    internal class ApplicationVersionInfo
    {
        public const string Version = "2.1.0091";
    }
}
