/*
 * Exposes two LancerPIErrors values as int constants, so the demodulation can report its status
 * conditions as plain integer codes.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>Status conditions of the demodulation (LancerPIErrors numbers).</summary>
    internal static class MeasurementStatus
    {
        public const int DSP_STATUS_ERROR = (int)LancerPIErrors.AnalysisFailure;
        public const int DSP_STATUS_BW_RESTRICTED = (int)LancerPIErrors.BWLimitedByAcqBW;
    }
}
