/*
 * Declares the enums, a delegate and the interfaces through which the RF input source is set up
 * and read back: trigger settings, signal path objects, IQT file parameters and per-acquisition RF
 * data settings. IRFInputSourceSettings is the hub: it exposes its trigger settings as
 * ITriggerSettings and its signal path as an IRFInputSourceSignalPath. A path object is built by
 * CreateSignalPathObject from a SignalPathType and then handed to SetSignalPathObject.
 * IRFInputDataSettings has only getters, so code holding it can read acquisition values but cannot
 * change them through it.
 */
using System;

namespace Zalrotor.RF.Lancer.Sources
{
    [Serializable]
    public enum SignalPathType
    {
        Default,
        MinimizeSweep,
        PhaseNoise,
        LowestNoise,
        HighestSFDR,
        HighestSFDR2,
        ACPR,
        CalNorm
    }

    [Serializable]
    public enum TriggerType
    {
        [RSA.Shared.ValueDescription("Power")]
        Power,
        [RSA.Shared.ValueDescription("Frequency Mask")]
        FrequencyMask,
        [RSA.Shared.ValueDescription("DPX Density")]
        DPxDensity,
        Runt
    }

    public enum SignalPathAlgorithm
    {
        SingleAcquisitionMultipleAcquisitionRef,
        MultipleAcquisitionNonReference
    }

    //There are numerous hardwired values into the vendors firmware code
    //Do not change these ONLY ADD to it.
    [Serializable]
    public enum TriggerSource
    {
        /// <summary>
        /// RFInput and IQInput have explicit values, so the implicit numbering after them starts at
        /// 2; inserting a member anywhere before BeltaraLink would renumber every source after it.
        /// </summary>
        [RSA.Shared.ValueDescription("RF Input")]
        RFInput = 0,
        [RSA.Shared.ValueDescription("IQ Input")]
        IQInput = 1,
        /// <summary>
        /// ExternalIn1 is implicitly 2, ExternalIn2 is 3, ExternalIn1Gated is 4, Line is 5 and
        /// BeltaraLink is 6. New sources belong after BeltaraLink so that these numbers stay fixed.
        /// </summary>
        [RSA.Shared.ValueDescription("Trig In (front)")]
        ExternalIn1,
        [RSA.Shared.ValueDescription("Trig 2 In (rear)")]
        ExternalIn2,
        [RSA.Shared.ValueDescription("Gated")]
        ExternalIn1Gated,
        [RSA.Shared.ValueDescription("Line")]
        Line,
        [RSA.Shared.ValueDescription("BeltaraLink")]
        BeltaraLink
    }

    public delegate void SettingsChangeHandler();

    public enum TriggerThresholdComparison
    {
        Higher,
        Lower
    }

    /// <summary>
    /// Source picks where the trigger comes from and SelectionSetting picks the trigger type; the
    /// other members hold per-type parameters for frequency mask, power, runt and DPX density.
    /// PowerLevelSetting and the two runt levels are typed as IReadOnlyNumericSetting, unlike the
    /// other numeric members, so code holding only this interface gets no INumericSetting for them.
    /// </summary>
    public interface ITriggerSettings
    {
        RSA.Shared.IEnumSetting<TriggerSource> Source { get; }
        RSA.Shared.IBooleanSetting FreeRunModeSetting { get; }
        RSA.Shared.IEnumSetting<TriggerType> SelectionSetting { get; }
        RSA.Shared.IMask FrequencyViolationMaskInput { get; }
        RSA.Shared.INumericSetting FrequencyMaskMinLevelSetting { get; }
        RSA.Shared.IReadOnlyNumericSetting PowerLevelSetting { get; }
        RSA.Shared.IReadOnlyNumericSetting RuntHighLevelSetting { get; }
        RSA.Shared.IReadOnlyNumericSetting RuntLowLevelSetting { get; }

        RSA.Shared.INumericSetting PowerRequestedTDBWSetting { get; }
        RSA.Shared.INumericSetting DPxDensityFrequencySetting { get; }
        RSA.Shared.INumericSetting DPxDensityFrequencyToleranceSetting { get; }

        RSA.Shared.INumericSetting DPxDensityAmplitudeSetting { get; }
        RSA.Shared.INumericSetting DPxDensityAmplitudeToleranceSetting { get; }
        RSA.Shared.INumericSetting DPxDensityTriggerLevelSetting { get; }
        RSA.Shared.IEnumSetting<TriggerThresholdComparison> DPxDensityThresholdComparisonSetting { get; }
    }

    public interface IPhaseNoiseSignalPath : IRFInputSourceSignalPath
    {
        /// <summary>
        /// Offset and OptimizeDynamicRange are set-only, so a value written through this interface
        /// cannot be read back through it.
        /// </summary>
        double Offset
        {
            set;
        }

        bool OptimizeDynamicRange
        {
            set;
        }

        PhaseNoiseTuningRequirement[] TuningRequirements { get; }

        double CarrierSearchBandwidth { get; }
    }

    /// <summary>
    /// Through IAcquisitionLengthSetting it also carries the acquisition, pre-acquisition and
    /// post-acquisition lengths next to the RF tuning settings declared here.
    /// </summary>
    public interface IRFInputSourceSettings : RSA.Shared.ISourceSettings, RSA.Shared.IAcquisitionLengthSetting
    {
        RSA.Shared.INumericSetting CenterFrequency { get; }
        RSA.Shared.INumericSetting NextCenterFrequencyHint { get; }

        RSA.Shared.IEnumSetting<DitherControl> DitherControl { get; }
        RSA.Shared.INumericSetting ReferenceLevel { get; }
        RSA.Shared.INumericSetting Span { get; }
        IRFInputSourceSignalPath SignalPathObject { get; }
        ITriggerSettings TriggerSettings { get; }
        IAudioDemodSettings AudioDemodSettings { get; }

        bool DataCorrectionSupported { get; }
        RSA.Shared.IBooleanSetting MultipleAcquisitions { get; }
        double MaximumRealtimeSpan { get; }
        event EventHandler AlignmentCompleted;

        /// <summary>
        /// Both sampling queries return their results only through out parameters.
        /// </summary>
        void GetBoardSamplingInfo(double span, out double maxBoardSampleFreq, out double maxBoardSpan);
        /// <summary>
        /// Unlike GetBoardSamplingInfo, this one also takes the desired center frequency as input.
        /// </summary>
        void GetSampleFreqAndSpanLimit(double desiredSpan, double desiredCenterFreq, out double sampleFreq, out double maxSpan, out double maxBoardSpan);
        void SetSignalPathObject(IRFInputSourceSignalPath sigPathObj);

        /// <summary>
        /// Use this to create a signal path object which is passed to the SetSignalPathObject call.
        /// Note that the caller should dispose this sig path object if they don't requse.
        /// </summary>
        IRFInputSourceSignalPath CreateSignalPathObject(SignalPathType type);
    }

    public interface IRFInputSourceSignalPath
    {

        SignalPathAlgorithm SignalPathAlgorithm
        {
            get;set;
        }
        double MeasurementBandwidth
        {
            get;
            set;
        }
        string Type { get; }
        double MaximumRealtimeSpan { get; } 
    }

    public interface IRFInputSourceSignalPathHighestSFDRSettings
    {
        double NoiseFloorImprovement { get; set; }
        bool IsSignalModulated { get; set; }

    }

    /// <summary>
    /// SettingsChangeHandler takes no arguments and returns nothing, so a callback set here learns
    /// only that something changed and must query the path for the details; the property has no
    /// getter.
    /// </summary>
    public interface IInteractiveSignalPath
    {
        SettingsChangeHandler SettingsChangeFunction
        {
            set;
        }
    }

    public interface IIQTFileSourceSettings : RSA.Shared.ISourceSettings
    {
        string FileName { get; }
        /// <summary>
        /// FileName has no setter, so a new name goes through this method, and its bool result
        /// reports the outcome.
        /// </summary>
        bool SetFileName(string fileName);
    }

    public interface IIQTFileSettings
    {
        int GetBlockSize();
        double GetCenterFrequency();
        int GetNofSamplesInBlock();
        double GetSamplingFrequency();
        double GetSpan();
    }

    /// <summary>
    /// Every member is get-only. The sample counts are uint, so they cannot be negative;
    /// ValidSettings is a separate flag that sits beside the values it describes.
    /// </summary>
    public interface IRFInputDataSettings
    {
        bool ValidSettings{ get; }
        uint AcquisitionSamples
        {
            get;
        }
        uint PreAcquisitionSamples
        {
            get;
        }
        uint PostAcquisitionSamples
        {
            get;
        }
        double Attenuation
        {
            get;
        }
        double CenterFrequency
        {
            get;
        }
        double AcquisitionCenterFrequency
        {
            get;
        }
        bool DitherOn
        {
            get;
        }
        bool Preamp
        {
            get;
        }
        double ReferenceLevel
        {
            get;
        }
        double Span
        {
            get;
        }
        double SamplingFrequency
        {
            get;
        }

        double AcquisitionBandwidth
        {
            get;
        }
        double MaxBoardSamplingFrequency
        {
            get;
        }
        double MaxBoardSpan
        {
            get;
        }
        bool MultipleAcquisitions
        {
            get;
        }
    }
}
