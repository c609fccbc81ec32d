/*
 * Exposes a fixed version string as a constant for other code.
 */
using System;

namespace Zalrotor.RF.RSA
{
    class ApplicationVersionInfo
    {
        public const string Version = "2.1.0091"; 
    }
}
