using System;
using Zalrotor.RF.RSA.Shared;

#pragma warning disable SA1600 // Elements must be documented
namespace Zalrotor.RF.RSA.RTL
#pragma warning restore SA1600 // Elements must be documented
{
    /// <summary>
    /// A class for managing information about an acquisition source.
    /// </summary>
    public class SourceInfo
    {
        /// <summary>
        /// Constructor for SourceInfo.
        /// </summary>
        /// <param name="acqSource">Reference to source object of this SourceInfo.</param>
        /// <param name="settings">Reference to source settings object of this SourceInfo.</param>
        /// <param name="otherSource">Indicates if the source is acqusied from somewhere else.</param>
        public SourceInfo(IAcquisitionSourceInternal acqSource, ISourceSettings settings, bool otherSource)
        {
            AcqSource = acqSource;
            Settings = settings;
            // The cast yields null when the settings object does not implement
            // ISourceSettingsInternal. In that case CallBeginChangingSettings returns false and
            // SettingsVersion stays 0.
            SettingsInternal = settings as ISourceSettingsInternal;
            SettingsVersion = 0;
            Running = false;
            OtherSource = otherSource;
            BeginChangingSettingsObject = null;
        }

        /// <summary>
        /// CallBeginChangingSettings - wrapper for BeginChangingSettings method of
        /// ISourceSettingsInternal.
        /// </summary>
        /// <returns>A value indicating the operation succeeded.</returns>
        internal bool CallBeginChangingSettings()
        {
            bool result = false;
            if (SettingsInternal != null)
            {
                // The returned token is kept until EndChangingSettings runs. While it is non-null,
                // the change window counts as open.
                BeginChangingSettingsObject = SettingsInternal.BeginChangingSettings();
                result = true;
            }

            return result;
        }

        /// <summary>
        /// EndChangingSettings.
        /// </summary>
        /// <returns>A value indicating the operation succeeded.</returns>
        internal bool EndChangingSettings()
        {
            bool result = false;
            // Ending without a matching begin, or ending twice, returns false. It also leaves
            // SettingsVersion untouched.
            if (BeginChangingSettingsObject != null)
            {
                // The token is disposed before the version is read, so the recorded version
                // reflects the state after the exclusion window closes.
                BeginChangingSettingsObject.Dispose();
                BeginChangingSettingsObject = null;

                if (SettingsInternal != null)
                {
                    // The value is copied from the settings object rather than incremented here. A
                    // skipped version number is therefore carried over as is.
                    SettingsVersion = SettingsInternal.SettingsVersion;
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Reference to source object.
        /// </summary>
        public IAcquisitionSourceInternal AcqSource;

        /// <summary>
        /// Reference to source settings object.
        /// </summary>
        public ISourceSettings Settings;

        /// <summary>
        /// Reference to source settings object.
        /// </summary>
        public ISourceSettingsInternal SettingsInternal;

        /// <summary>
        /// Indicates if the source is acquired from somewhere else.
        /// </summary>
        public bool OtherSource;

        /// <summary>
        /// Used to exercise an exclusion zone around where the source settings can be changes.
        /// If not null, then source settings can be changed by a client.
        /// </summary>
        internal IDisposable BeginChangingSettingsObject;

        /// <summary>
        /// Incremented when a source reconfigures after a change to source settings.
        /// </summary>
        internal int SettingsVersion;

        /// <summary>
        /// Indicates whether the source is running.
        /// </summary>
        internal bool Running;
    }
}
