/*
 * Reads the Workarounds value under the RSA registry key as an int, returning 0 when it is absent;
 * a stored value of another type makes the cast throw.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>Reads the workaround flags from the RSA Registry</summary>
    public class RSA6100Workarounds
    {
        public static int Disable
        {
            get
            {
                int disable = 0;
                Object dis = RSARegistry.GetValueFromRSAKey("Workarounds");
                if (dis != null)
                {
                    disable = (int)dis;
                }
                return disable;
            }
        }

        private RSA6100Workarounds() { }
    }
}
