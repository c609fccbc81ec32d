using System;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Ipc;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// The ColorSchemeSelection enum
    /// </summary>
    [Serializable]
    public enum ColorSchemeSelection
    {
        /// <summary>
        /// The Dark ColorSchemeSelection.
        /// </summary>
        [ValueDescription("Thunderstorm")]
        Dark, 
        
        /// <summary>
        /// The Light ColorSchemeSelection.
        /// </summary>
        [ValueDescription("Blizzard")]
        Light, 
        
        /// <summary>
        /// The Classic ColorSchemeSelection.
        /// </summary>
        Classic 
    }

    /// <summary>
    /// Holds state that is kept in place beyond the lifetime
    /// of a modelSettings object
    /// </summary>
    public interface IGlobalHIParameters
    {
        /// <summary>
        /// Gets the default save action.
        /// </summary>
        /// <value>The default save action.</value>
        IEnumParameter<SaveAction> DefaultSaveAction { get; }

        /// <summary>
        /// Gets the default save file extension.
        /// </summary>
        /// <value>The default save file extension.</value>
        IStringParameter DefaultSaveFileExtension { get; }

        /// <summary>
        /// Gets the generated save filename enable.
        /// </summary>
        /// <value>The generated save filename enable.</value>
        IBooleanParameter GeneratedSaveFilenameEnable { get; }

        /// <summary>
        /// Gets the generated save filename base.
        /// </summary>
        /// <value>The generated save filename base.</value>
        IStringParameter GeneratedSaveFilenameBase { get; }

        /// <summary>
        /// Gets the generated save filename folder.
        /// </summary>
        /// <value>The generated save filename folder.</value>
        IStringParameter GeneratedSaveFilenameFolder { get; }

        /// <summary>
        /// Gets the default image file format.
        /// </summary>
        /// <value>The default image file format.</value>
        IEnumParameter<ImageFileFormat> DefaultImageFileFormat { get; }

        /// <summary>
        /// Gets the intensity color gradient.
        /// </summary>
        /// <value>The intensity color gradient.</value>
        IEnumParameter<IntensityColor> IntensityColorGradient { get; }

        /// <summary>
        /// Gets the Hide Sensitive information parameter
        /// </summary>
        /// <value>The Hide Sensitive information parameter.</value>
        IBooleanParameter HideSensitiveInformation { get; }

        /// <summary>
        /// Gets the SpectrumWindow into theme mode
        /// </summary>
        /// <value>The Color Scheme.</value>
        IEnumParameter<ColorSchemeSelection> ColorScheme { get; }

        /// <summary>
        /// Gets a value indicating whether to enable IQPlayback.
        /// </summary>
        /// <value><c>true</c> if [enable playback]; otherwise, <c>false</c>.</value>
        IBooleanParameter ShowReplayToolbar { get; }

        /// <summary>
        /// Gets the number of chars to output when saving data to excel.
        /// </summary>
        /// <value>The time.</value>
        IEnumParameter<SaveDataTimeSelection> SaveDataTime { get; }

        /// <summary>
        /// Gets the number of points to output when saving data to excel.
        /// </summary>
        /// <value>The records.</value>
        IEnumParameter<SaveDataRecordSelection> SaveDataRecords { get; }
    }
}
