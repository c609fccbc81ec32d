namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System;

    using Zalrotor.RF.RSA.Options;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface for the acquisition system's control.
    /// Provides the methods analysis modules may use to control the acquisition system
    /// as required for their analysis.
    /// </summary>
    public interface IAcqControl
    {
        /// <summary>
        /// Gets DigitizerType of Board being run in Simulation Mode
        /// 'None' if not in Simulation Mode
        /// </summary>
        string DigitizerType { get; }

        /// <summary>
        /// Is board in Simulation Mode
        /// </summary>
        bool IsSimulation { get; }

        /// <summary>
        /// Gets or sets the sampling rate used by the driver.
        /// </summary>
        double SamplingFrequency { get; set; }
            
        /// <summary>
        /// Gets the maximum sampling frequency allowed
        /// </summary>
        double MaxSamplingFrequency { get; }

        /// <summary>
        /// Gets the minimum sampling frequency allowed
        /// </summary>
        double MinSamplingFrequency { get; }

        /// <summary>
        /// Event indicating the SamplingFrequency changed.
        /// </summary>
        event EventHandler SamplingFrequencyChanged;

        /// <summary>
        /// Event indicating the MaxSamplingFrequency changed.
        /// </summary>
        event EventHandler MaxSamplingFrequencyChanged;

        /// <summary>
        /// Event indicating the MinSamplingFrequency changed.
        /// </summary>
        event EventHandler MinSamplingFrequencyChanged;

        /// <summary>
        /// Gets or sets the record length.
        /// This is the number of samples that will be retrieved into a waveform.
        /// The sampling rate must be set such that the record length
        /// is a power of 2 (see use of MathWrappers.NextPowerOf2 method)
        /// </summary>
        long RecordLength { get; set; }

        /// <summary>
        /// Gets the maximum recordLength For currently set sampling frequency
        /// </summary>
        long MaxRecordLength { get; }

        /// <summary>
        /// Gets the minimum recordLength For currently set sampling frequency
        /// </summary>
        long MinRecordLength { get; }

        /// <summary>
        /// Event indicating the RecordLength changed.
        /// </summary>
        event EventHandler RecordLengthChanged;

        /// <summary>
        /// Event indicating the MaxRecordLength Changed
        /// </summary>
        event EventHandler MaxRecordLengthChanged;

        /// <summary>
        /// Event indicating the MinRecordLength Changed
        /// </summary>
        event EventHandler MinRecordLengthChanged;

        /// <summary>
        /// Gets or sets a value indicating whether the board is enable to capture
        /// data.  Otherwise known as Start/Stop
        /// </summary>
        bool Run { set; }

        /// <summary>
        /// Gets a value indicating whether the board is acquiring data.
        /// </summary>
        bool Running { get; }

        /// <summary>
        /// Event indicating the Running state of the system changed.
        /// </summary>
        event EventHandler RunningChanged;

        /// <summary>
        /// A localized description of the currently selected input.
        /// It may be null if the description is the same as InputSelected.Description.
        /// If InputDescription is not null, it takes precendence over InputSelected.Description.
        /// </summary>
        string InputDescription { get; }

        /// <summary>
        /// Gets a list of the inputs available on the acquisition system.
        /// </summary>
        ISourceOfData[] InputsAvailable { get; }

        /// <summary>
        /// Gets the input currently selected for acquisition.
        /// </summary>
        int InputSelected { get; }

        /// <summary>
        /// Switch to and configure the selected input.
        /// if horizontalControl is false, only the RF related setting will be configured, 
        /// other parts still follows the current setting.
        /// if horizontalControl is true, the horizontal display related settings 
        /// (sampling rate, record length, etc.) of the input will also be configured, 
        /// other parts still follows the current setting.
        /// </summary>
        /// <param name="index">input index</param>
        /// <param name="controlVert">input vertical control</param>
        void SetInputSelected(int index, bool controlVert);

        /// <summary>
        /// Gets the currently selected input's bandwidth.
        /// </summary>
        double Bandwidth { get; }

        /// <summary>
        /// Event indicating the Bandwidth changed.
        /// </summary>
        event EventHandler BandwidthChanged;

        /// <summary>
        /// Gets or sets the vertical scale (full scale on vetical access).
        /// </summary>
        double VerticalScale { get; set; }

        /// <summary>
        /// Gets the currently selected input's coupling mode.
        /// </summary>
        string Coupling { get; }

        /// <summary>
        /// Event indicating the Coupling state changed.
        /// </summary>
        event EventHandler CouplingChanged;

        /// <summary>
        /// Gets and sets the Input termination when possible.
        /// </summary>
        InputTermination Termination { get; set; }

        /// <summary>
        /// Gets the input termination settings allowed.
        /// </summary>
        InputTermination[] SupportedTerminations { get; }

        /// <summary>
        /// Event indicating the SupportedTerminations changed.
        /// </summary>
        event EventHandler SupportedTerminationsChanged;

        /// <summary>
        /// Event indicating the Termination changed.
        /// </summary>
        event EventHandler TerminationChanged;

        /// <summary>
        /// Gets the current trigger position in percent
        /// (0 = left on screen, 100 = right on screen)
        /// </summary>
        double TriggerPositionPercent { get; }

        /// <summary>
        /// Event indicating the TriggerPositionPercent changed.
        /// </summary>
        event EventHandler TriggerPositionPercentChanged;

        /// <summary>
        /// Event indicating the driver specific parameters changed.
        /// Not all drivers have this information, so this is only for 
        /// very specific cases.
        /// </summary>
        event EventHandler InternalParameterChanged;

        /// <summary>
        /// The analysis modules are temporarily being disabled while several
        /// sequential changes are made to the acquisition system. 
        /// This method tells the acquisition system that no more changes will be 
        /// made and it may process the resulting changes.
        /// This allows for such operations as setting the horizontal display control
        /// parameters without resampling the data after each change for more efficient 
        /// operation.
        /// </summary>
        /// <param name="controlSF"> Enable/Disable Sampling Frequency Control </param>
        /// <param name="controlAcq"> Enable/Disable Acquisition Parameter Control </param>
        /// <param name="controlVert"> Enable/Disable Vertical Parameter Contorl </param>
        /// <param name="recordLength">recordLength directly input from Board</param>
        void FinishedWithSetupChanges(bool controlSF, bool controlAcq, bool controlVert, int recordLength);

        /// <summary>
        /// After powerup or reset, the board may require time to warm up or
        /// initialize operations.  This function is used to wait for the board
        /// until normal operations can resume.
        /// </summary>
        /// <returns> True if the acqusition is enabled, false if not</returns>
        bool WaitForStartup();
            
        /// <summary>
        /// Call to determine operational parameters such
        /// as max sampling frequency, max record length, etc.
        /// Call this function after the object has been created.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Put Digitizer back into a known state
        /// </summary>
        void SetToDefaultSettings();

        /// <summary>
        /// Gets configuration information on the Hardware currently being run by the Acquisition Service
        /// </summary>
        /// <param name="nomenclature">Hardware's nomenclature</param>
        /// <param name="sn">Serial Number</param>
        /// <param name="optionMask">Enabled Options</param>
        /// <returns>True if successful; false otherwise</returns>
        bool GetConfiguration(out string nomenclature, out string sn, out OptionMaskWrapper optionMask);

        /// <summary>
        /// Gets the Vertical Scale Margin
        /// </summary>
        /// <returns>vertical margin</returns>
        double GetVerticalScaleMargin();

        /// <summary>
        /// Free all resources associated with this object.
        /// </summary>
        void Dispose();
    }
}
