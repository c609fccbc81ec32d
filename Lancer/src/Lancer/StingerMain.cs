/*
 * Supplies the concrete subclass that Program needs to run the abstract MainApplication; it
 * overrides nothing, so all startup behaviour comes from the base class.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using RSATypes = Zalrotor.RF.RSA.Shared;
using RSAServer = Zalrotor.RF.RSA.Server;
using RSARemoteServer = Zalrotor.RF.RSA.RemoteServer;
using RSAHI = Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer
{
    class StingerMain : MainApplication
    {
        public StingerMain()
            : base ()
        {
        }
    }
}
