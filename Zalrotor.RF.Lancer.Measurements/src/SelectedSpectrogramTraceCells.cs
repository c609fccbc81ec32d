/*
 * Trace cells for the selected spectrogram line whose settings description comes from a child
 * string cell written during acquisition, except when the trace content is a file, where the base
 * description applies. The Trace4 selection also gets its own one-letter label.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// Trace cells for the selected spectrogram line.
	/// </summary>
	public class SelectedSpectrogramTraceCells : SavableTraceCells
	{
        /// <summary>
        /// Child cell "sd" that holds the text written through InternalSettingsDescription.
        /// </summary>
        private StringCell m_settingsDescription;

        public SelectedSpectrogramTraceCells(InstrumentStateDatabase db, 
                                   string name,
                                   string description,
                                   TraceSelection trace,
                                   string saveExtension, 
                                   string recallExtension, 
                                   bool defaultActive,
                                   bool defaultEnabled
            ) : base(db, name, description, trace, saveExtension, recallExtension, defaultActive, defaultEnabled)
		{
            // create and add settings descriptor cell
            m_settingsDescription = new StringCell(ISDB, "sd", string.Empty, string.Empty);
            // Not savable, so the acquisition-time description is not stored with the trace
            // settings.
            m_settingsDescription.Savable = false;

            // Makes SettingsDescriptionCell depend on the child cell, so it refreshes when the
            // description text changes.
            SettingsDescriptionCell.MakeDependentOn(m_settingsDescription);
            AddChild(m_settingsDescription);
		}

        // This cell is only set while acquiring (by skip call), so it's 'private'
        internal string InternalSettingsDescription
        {
            set { m_settingsDescription.Value = value; }
        }

        protected override string GetDerivedSettingsDescription()
        {
            // For file-loaded traces the base description is used instead of the acquisition text.
            if (this.TraceContent.Value == TraceDataSource.File)
            {
                return base.GetDerivedSettingsDescription();
            }

            return m_settingsDescription.Value;
        }

        protected override string GetReallyShortDescription(Zalrotor.RF.RSA.Shared.TraceSelection trace)
        {
            // Trace4 is labelled "S"; every other selection uses the base label.
            if (trace == Zalrotor.RF.RSA.Shared.TraceSelection.Trace4)
            {
                return "S";
            }

            return base.GetReallyShortDescription(trace);
        }
    }
}
