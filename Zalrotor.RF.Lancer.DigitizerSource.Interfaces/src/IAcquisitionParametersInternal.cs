namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface for parameters used to control acquisition.
    /// </summary>
    public interface IAcquisitionParametersInternal
    {
        /// <summary>
        /// Gets acquisition control mode parameter.
        /// </summary>
        IEnumParameter<AcqControl> AcquisitionControl { get; }

        /// <summary>
        /// Gets the Acquisition Length parameter
        /// </summary>
        INumericParameter AcquisitionLength { get; }

        /// <summary>
        /// Gets the Acquisition Samples parameters
        /// </summary>
        INumericParameter AcquisitionSamples { get; }

        /// <summary>
        /// Gets the Acquisition Span parameters
        /// </summary>
        INumericParameter AcquisitionSpan { get; }

        /// <summary>
        /// Gets the Sampling Rate result
        /// </summary>
        IReadOnlyNumericSetting SamplingRate { get; }
           
        /// <summary>
        /// Gets the Sampling Interval result
        /// </summary>
        IReadOnlyNumericSetting SamplingInterval { get; }

        /// <summary>
        /// Gets the Memory Capacity in seconds
        /// </summary>
        IReadOnlyNumericSetting MemoryCapacitySeconds { get; }

        /// <summary>
        /// Gets the Memory Capacity in Samples
        /// </summary>
        IReadOnlyNumericSetting MemoryCapacitySamples { get; }

        /// <summary>
        /// Gets the Percent of memory used in capturing
        /// </summary>
        IReadOnlyNumericSetting MemoryUsedPercent { get; }

        /// <summary>
        /// Gets the Duration of memory used in capturing
        /// </summary>
        IReadOnlyNumericSetting MemoryUsedSeconds { get; }

        /// <summary>
        /// Gets the Length of memory used in capturing
        /// </summary>
        IReadOnlyNumericSetting MemoryUsedSamples { get; }

        /// <summary>
        /// Gets the DigitizerType of board running acquisition
        /// </summary>
        string DigitizerType { get; }

        /// <summary>
        /// Gets the Digitizer Memory Capacity in Samples
        /// </summary>
        IReadOnlyNumericSetting DigitizerMemoryCapacitySamples { get; }

        /// <summary>
        /// Gets the Transfer Progess status
        /// </summary>
        INumericParameter TransferProgress { get; }

        /// <summary>
        /// Gets or Sets Acquisition State Value
        /// </summary>
        IEnumParameter<AcquisitionState> AcqState { get; }

        /// <summary>
        /// Gets or sets whether the algorithm controls the sample rate
        /// </summary>
        IBooleanParameter ControlSampleRate { get; }

        /// <summary>
        /// Gets or sets whether the algorithm controls the vertical parameters
        /// </summary>
        IBooleanParameter ControlVerticalParameters { get; }

        /// <summary>
        /// Gets or sets whether the algorithm controls the acquisition parameters
        /// </summary>
        IBooleanParameter ControlAcquisitionParameters { get; }

        /// <summary>
        /// Resets the Digitizer to Default Settings
        /// </summary>
        IBooleanParameter ResetDigitizerToDefaults { get; }

        /// <summary>
        /// Gets DataPresent Sample Rate from Board
        /// </summary>
        IScalarResult DigitizerDataSampleRate { get; }

        /// <summary>
        /// Gets DataPresent Record Length from Board
        /// </summary>
        IScalarResult DigitizerDataRecordLength { get; }

        /// <summary>
        /// Gets the Minimum LF the center frequency can be set to 
        /// in Hardware NARROW or Hardware WIDE to allow Waveform producer can fill
        /// its record length to request. 
        /// </summary>
        IScalarResult DigitizerMinLF { get; } 
    }
}
