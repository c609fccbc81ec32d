namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System;

    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.Lancer.Sources;

    /// <summary>
    /// Provides parameter controls for RF hardware input sources
    /// </summary>
    public interface IRFInputSourceSettingsInternal : IRFInputSourceSettings
    {
        /// <summary>
        /// Gets the ActiveClient parameter
        /// </summary>
        IBooleanParameter ActiveClient { get; }

        /// <summary>
        /// Gets the Multiple Acquistion Status
        /// </summary>
        new IEnumSetting<MultipleAcquisitionStatus> MultiAcqStatus { get; }

        /// <summary>
        /// Gets the Coupling parameter
        /// </summary>
        IStringParameter Coupling { get; }

        /// <summary>
        /// Gets the Board's input termination
        /// </summary>
        IEnumParameter<InputTermination> Termination { get; }

        /// <summary>
        /// Gets the Sampling Frequency coming back from board
        /// </summary>
        IReadOnlyNumericSetting DigitizerSamplingFrequency { get; }

        /// <summary>
        /// Gets the Inputs available for digitizer
        /// </summary>
        new IArrayParameter<string> Inputs { get; }

        /// <summary>
        /// Gets the Inputs' readable name
        /// </summary>
        IStringParameter InputsName { get; }

        /// <summary>
        /// Gets selected input index
        /// </summary>
        INumericParameter SelectedInput { get; }

        /// <summary>
        /// Gets selected input's hardware source check
        /// </summary>
        IBooleanParameter SelectedInputIsHardware { get; }

        /// <summary>
        /// Gets selected input ID
        /// </summary>
        IStringParameter SelectedInputID { get; }

        /// <summary>
        /// Gets the Bandwidth
        /// </summary>
        IReadOnlyNumericSetting Bandwidth { get; }

        /// <summary>
        /// Gets the State to immediately transfer Digitizer Settings
        /// </summary>
        IBooleanParameter SendDigitizerSettingsNow { get; } 

        #region Acquisition
        /// <summary>
        /// Gets Acqusition Length
        /// </summary>
        new INumericParameter AcqLength { get; }
        
        /// <summary>
        /// Gets Pre Acqusition Length
        /// </summary>
        INumericParameter PreAcqLength { get; }

        /// <summary>
        /// Gets Post Acqusition Length
        /// </summary>
        INumericParameter PostAcqLength { get; }

        /// <summary>
        /// Gets Acquisition Hardware Parameters
        /// </summary>
        IAcquisitionParametersInternal AcquisitionSettings { get;  }
        #endregion
        /// <summary>
        /// Issues SettingsChanged event if there are still outstanding changes.
        /// </summary>
        void AppearChanged();

        /// <summary>
        /// Event indicating settings have changed on this source.
        /// </summary>
        event EventHandler SettingsChanged;

        /// <summary>
        /// Gets acquisition history provider
        /// </summary>
        IProvideAcquisitionHistory AcqHistoryProvider { get; }
    }
}
