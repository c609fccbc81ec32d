/*
 * Groups static wrappers that pass raw pointers straight through. The memory and delete wrappers
 * hand their pointer to the matching DSPL call. The user32 imports take a pointer to a
 * MessageLoop.tagMSG. ProcessMessages keeps that struct on its own stack, so each call must finish
 * before that frame returns. The struct's sequential field order has to match the native message
 * layout for the imports to fill it correctly.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Module-level native calls of the wrapper assembly: memory and engine release go to the DSPL
    /// replacement; the phase noise calls have no engine (no measurement calls them); the
    /// message calls are user32 (Windows only; nothing calls the message loop).
    /// </summary>
    internal static unsafe class NativeMethods
    {
        internal static void* Allocate(uint bytes) { return DSPL.Allocate(bytes); }
        internal static void Free(void* p) { DSPL.Free(p); }
        /// <summary>
        /// Both Delete wrappers call the same DSPL.Delete name, and the pointer's type picks which
        /// overload receives it.
        /// </summary>
        internal static void DeleteRBWFilter(DSPL.RBWFilter* p, uint flags) { DSPL.Delete(p); }
        internal static void DeleteOBWxdBBW(DSPL.OBWxdBBW* p, uint flags) { DSPL.Delete(p); }
        internal static bool IsCISPRDetector(DSPL.DetectorType detector) { return DSPL.IsCISPRDetector(detector); }

        const string PhaseNoiseLater = "Phase noise: no measurement uses this engine.";
        internal static void PhaseNoise_SetIntegrationBandwidth(DSPL.PhaseNoise* p, double start, double stop) { throw new NotImplementedException(PhaseNoiseLater); }
        internal static void PhaseNoise_SetTraceBandwidth(DSPL.PhaseNoise* p, double start, double stop) { throw new NotImplementedException(PhaseNoiseLater); }
        internal static void PhaseNoise_SetTracePointsPerDecade(DSPL.PhaseNoise* p, int points) { throw new NotImplementedException(PhaseNoiseLater); }
        internal static void PhaseNoise_SetAverageCount(DSPL.PhaseNoise* p, int count) { throw new NotImplementedException(PhaseNoiseLater); }
        internal static void PhaseNoise_ResetAveraging(DSPL.PhaseNoise* p) { throw new NotImplementedException(PhaseNoiseLater); }
        internal static void PhaseNoise_SetCarrierTracking(DSPL.PhaseNoise* p, bool track) { throw new NotImplementedException(PhaseNoiseLater); }
        internal static void PhaseNoise_BeginSweep(DSPL.PhaseNoise* p) { throw new NotImplementedException(PhaseNoiseLater); }
        internal static void PhaseNoise_EndSweep(DSPL.PhaseNoise* p) { throw new NotImplementedException(PhaseNoiseLater); }
        internal static float PhaseNoise_GetPhaseNoise(DSPL.PhaseNoise* p) { throw new NotImplementedException(PhaseNoiseLater); }
        internal static float PhaseNoise_GetTotalJitter(DSPL.PhaseNoise* p) { throw new NotImplementedException(PhaseNoiseLater); }
        internal static float PhaseNoise_GetRandomJitter(DSPL.PhaseNoise* p) { throw new NotImplementedException(PhaseNoiseLater); }
        internal static float PhaseNoise_GetResidualFM(DSPL.PhaseNoise* p) { throw new NotImplementedException(PhaseNoiseLater); }
        internal static int PhaseNoise_SetCarrierMeasurementParameters(DSPL.PhaseNoise* p, double cf, double fs, float threshold) { throw new NotImplementedException(PhaseNoiseLater); }

        /// <summary>
        /// PeekMessage returns nonzero when a message was found and zero when the queue is empty.
        /// It does not wait. The last argument decides whether the message is removed from the
        /// queue. A zero hWnd with both filters zero accepts any message for the calling thread.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern int PeekMessage(MessageLoop.tagMSG* msg, IntPtr hWnd, uint filterMin, uint filterMax, uint remove);

        /// <summary>
        /// GetMessage waits until a message arrives. It returns 0 for WM_QUIT and -1 on failure, so
        /// a caller that continues only on a positive result stops in both cases.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern int GetMessage(MessageLoop.tagMSG* msg, IntPtr hWnd, uint filterMin, uint filterMax);

        /// <summary>
        /// TranslateMessage adds character messages for key messages, so it has to run before
        /// DispatchMessage for the window to receive them.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern int TranslateMessage(MessageLoop.tagMSG* msg);

        /// <summary>
        /// DispatchMessage passes the message to the window procedure of msg.hwnd and returns that
        /// procedure's result, which ProcessMessages discards.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr DispatchMessage(MessageLoop.tagMSG* msg);
    }
}
