/*
 * Starts the program by handing control to a StingerMain instance's RunMain.
 */
using System;

namespace Zalrotor.RF.Lancer
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            MainApplication mainapp = new StingerMain();
            mainapp.RunMain();
        }
    }
}
