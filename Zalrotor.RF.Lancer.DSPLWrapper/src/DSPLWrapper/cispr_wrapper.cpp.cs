/*
 * Wraps a native CISPR detector behind IDisposable, offers a static check of whether a detector
 * type belongs to the CISPR family, and reads a registry value that turns on simulated
 * acquisitions. Dispose(true) hands native cleanup to DisposeNative and suppresses finalization.
 * StepSegment is a plain record of one step's center, span, sample and point counts and offset.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    //CISPR detector wrapper class for DSPL CISPRDetector
    public partial class CISPRWrapper : IDisposable
    {
        unsafe DSPL.CISPRDetector* m_dspl;
        bool m_simulation;
        int m_simAcqs;

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsCISPRDetector(DetectorType detector)
        {
            // The managed DetectorType is cast straight to the native enum, so the two enums must
            // keep the same numeric values.
            return NativeMethods.IsCISPRDetector((DSPL.DetectorType)detector);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        bool InSimulationMode()
        {
            Microsoft.Win32.RegistryKey softwareKey = null;
            Microsoft.Win32.RegistryKey vendorKey = null;
            Microsoft.Win32.RegistryKey rsaKey = null;
            object regValue = null;
            try
            {
                // Reset before any lookup, so a missing vendor or RSA key returns with 0 here
                // rather than a stale count.
                m_simAcqs = 0;
                // If the Software key is missing, softwareKey is null, the next call throws, and
                // the catch returns false.
                softwareKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software");
                vendorKey = softwareKey.OpenSubKey("Zalrotor");
                if (null == vendorKey)
                {
                    return false;
                }

                rsaKey = vendorKey.OpenSubKey("RSA");
                if (null == rsaKey)
                {
                    return false;
                }

                // Simulation is on only when CISPRSimulation exists. A value that is not a boxed
                // int fails the cast below, so the catch returns false and m_simAcqs stays 0.
                regValue = rsaKey.GetValue(@"CISPRSimulation");
                if (regValue != null)
                {
                    m_simAcqs = (int)regValue;
                }

                if (m_simAcqs == 0)
                {
                    // A stored 0, or an absent value, becomes the default of 10 acquisitions.
                    m_simAcqs = 10;
                }
                return regValue != null;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (rsaKey != null)
                {
                    rsaKey.Dispose();
                }
                if (vendorKey != null)
                {
                    vendorKey.Dispose();
                }
                if (softwareKey != null)
                {
                    softwareKey.Dispose();
                }
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only the explicit Dispose path releases the native detector; a call with disposing
            // false does nothing here.
            if (disposing)
            {
                DisposeNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class StepSegment
    {
        public double center;
        public double span;
        public int samples;
        public int points;
        public int offset;
        public double segmentCenterF;
        public double segmentSpan;
    }
}
