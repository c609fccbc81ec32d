/*
 * Identifies this demodulation plug-in by setting fixed measurement and bundle GUIDs in its
 * constructor.
 */
using System;

using System.Windows;

using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.Lancer.GPAnalogDemod;


namespace GPAnalogDemod
{
    public class PI : IPI
    {
        public PI()
        {
            measurementGuid = new Guid("{2C7C09C8-E0E7-4d96-A25C-AFF6D9F6ABE6}");
            bundleGuid = new Guid("{69E45334-B144-43d6-827D-A84F184FC271}");
        }
    }

};
