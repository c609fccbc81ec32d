using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Settings of an acquisition source, given to a plugin to configure the source parameters.
	/// </summary>
	public interface ISourceSettings
	{
		// Type of the source object
		string Type{get;}

		/// <summary>
		/// Dispose the returned object to end the batch of updates.
		/// </summary>
		IDisposable BeginUpdate();
		
		// reanalysis state
		IEnumParameter<ReanalysisState> Reanalysis{get;}

		// Event that indicates one of the child components of this object has
		// changed
		event EventHandler InternalSettingsChanged;

	}

        /// <summary>
        /// Internal side of source settings.
        /// </summary>
        public interface ISourceSettingsInternal
        {
            /// <summary>
            /// Dispose the returned object to end the change.
            /// </summary>
            IDisposable BeginChangingSettings();
            /// <summary>
            /// Changes whenever the settings change, so a consumer can compare versions.
            /// </summary>
            int SettingsVersion { get; }
        };
}
