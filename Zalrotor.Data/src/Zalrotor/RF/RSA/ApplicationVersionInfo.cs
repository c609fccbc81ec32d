/*
 * Exposes one fixed application version string as a compile-time constant for internal use.
 */
using System;

namespace Zalrotor.RF.RSA
{
    internal class ApplicationVersionInfo
    {
        public const string Version = "2.1.0091";
    }
}
