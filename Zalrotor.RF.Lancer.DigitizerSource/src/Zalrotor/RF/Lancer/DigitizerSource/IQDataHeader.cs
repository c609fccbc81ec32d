/*
 * Holds an IQ record's acquisition settings as public fields with no logic: frequency, span and
 * level settings, sample counts before and after the acquisition, fast frame position, trigger
 * position and status conditions.
 */
namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Acquisition parameters of one IQ record, copied into the record and its data settings.
    /// </summary>
    public class IQDataHeader
    {
        public double AcquisitionBandwidth;
        public double Attenuation;
        public double CenterFrequency;
        public bool DitherOn;
        public double MaxBoardSamplingFrequency;
        public double MaxBoardSpan;
        public int NumSamples;
        public int PostAcqSamples;
        public int PreAcqSamples;
        public bool Preamp;
        public double ReferenceLevel;
        public double SamplingFrequency;
        public double ScalingFactor;
        public double Span;
        /// <summary>
        /// These three fast frame values are plain integers; nothing here checks that the record ID
        /// falls within the record count.
        /// </summary>
        public int FastFrameID;
        public int FastFrameRecordID;
        public int NumRecordsInFastFrame;
        public bool RealTime;
        public IStatusCondition[] StatusConditions;
        public decimal TriggerPosition;
    }
}
