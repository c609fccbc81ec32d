/*
 * Holds the application's version string as a constant; instances of the class carry no state.
 */
using System;
using System.Windows.Forms;
using RSATypes = Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA
{
    internal class ApplicationVersionInfo
    {
        public const string Version = "2.1.0091";

        public ApplicationVersionInfo()
        {
        }
    }
}
