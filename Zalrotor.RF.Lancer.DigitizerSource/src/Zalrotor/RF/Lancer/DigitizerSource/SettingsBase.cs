/*
 * Base settings cell for a digitizer source that tracks whether any child setting changed since
 * the last cache pass and reports that as a settings version. Change marks come from AppearChanged
 * and from Update when the database reports a child change. CacheSettings consumes the mark, takes
 * the version from the parent acquisition source and raises SettingsChanged. CreateDependencies
 * subscribes to the parent control's bandwidth and maximum-sample-rate events and calls the
 * virtual handlers once right away, and Dispose removes those subscriptions.
 */
namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System;
    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;

    public class SettingsBase : Zalrotor.RF.Lancer.Sources.SourceSettingsBase
    {
        private EventHandler m_settingsChanged;
        private string m_type;
        private IAcqSource m_parent;
        /// <summary>
        /// Set by AppearChanged or a ChildChanged update and cleared only by CacheSettings, so
        /// several changes between cache passes produce a single SettingsChanged event.
        /// </summary>
        private bool m_childChanged;

        public SettingsBase(InstrumentStateDatabase db, string name, string type, IAcqSource parent)
            : base(db, name)
        {
            this.m_parent = parent;
            this.m_type = type;
            //// Make sure we are saved
            this.SaveSubsetMembership = SaveSubset.ApplicationSetup |
                                        SaveSubset.SavedSetup |
                                        SaveSubset.SavedSetupActiveWindow;
            // The cell itself belongs to the application and saved-setup subsets, but its children
            // do not inherit that membership and follow their own Savable settings.
            this.ChildrenInheritSaveSubsetMembership = false;

            using (db.BeginImplicitTransaction())
            {
                // The cell is made dependent on itself inside an implicit transaction on the same
                // database it was constructed with.
                this.MakeDependentOn(this);
            }
        }

        #region public members

        public event EventHandler SettingsChanged
        {
            // Synchronized locks on the instance, so concurrent subscribe and unsubscribe calls
            // cannot lose handlers.
            [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
            {
                this.m_settingsChanged += value;
            }

            [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
            {
                this.m_settingsChanged -= value;
            }
        }

        public IAcqSource AcqSrcParent
        {
            get
            {
                return this.m_parent;
            }
        }

        public override void AppearChanged()
        {
            base.AppearChanged();
            this.m_childChanged = true;
        }

        public bool SettingsHaveChanged
        {
            get
            {
                return this.m_childChanged;
            }
        }

        public override string Type
        {
            get
            {
                return this.m_type;
            }
        }

        public override void CacheSettings(
            bool settingsChanged,
            out bool settingsCached,
            ref int settingsVersion)
        {
            // settingsCached is always true. settingsVersion is -1 when nothing changed and
            // otherwise the parent's current SettingsVersion. The flag is cleared before the event
            // is raised, so a change made inside a handler marks the cell again for the next pass.
            settingsVersion = -1;
            settingsCached = true;

            if (this.m_childChanged)
            {
                this.m_childChanged = false;
                settingsVersion = this.m_parent.SettingsVersion;

                if (this.m_settingsChanged != null)
                {
                    this.m_settingsChanged(this, EventArgs.Empty);
                }
            }
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Each handler is called once with a null sender right after subscribing, so a
            // subclass picks up the current values. AcqSrcParent must be non-null here, whereas
            // Dispose checks for null.
            this.AcqSrcParent.AcqControl.BandwidthChanged += this.OnDigitizerBandwidthChanged;
            this.OnDigitizerBandwidthChanged(null, EventArgs.Empty);
            this.AcqSrcParent.AcqControl.MaxSamplingFrequencyChanged += this.OnDigitizerMaxSamplingFrequencyChanged;
            this.OnDigitizerMaxSamplingFrequencyChanged(null, EventArgs.Empty);
        }

        public override void Update()
        {
            if (this.ISDB.CellChangeReasonIncludes(this, ChangeReason.ChildChanged))
            {
                this.m_childChanged = true;
            }

            base.Update();
        }

        public override void Dispose()
        {
            base.Dispose();

            if (this.AcqSrcParent != null)
            {
                this.AcqSrcParent.AcqControl.BandwidthChanged -= this.OnDigitizerBandwidthChanged;
                this.AcqSrcParent.AcqControl.MaxSamplingFrequencyChanged -= this.OnDigitizerMaxSamplingFrequencyChanged;
            }
        }
        #endregion public members

        #region protected members
        /// <summary>
        /// Meant to be called by subclasses from a child cell's update. It fires the
        /// internal-settings notification only when that cell's value changed, not for other change
        /// reasons.
        /// </summary>
        protected void UpdateInternalParameter(Cell _this)
        {
            if (this.ISDB.CellChangeReasonIncludes(_this, ChangeReason.ValueChanged))
            {
                this.FireInternalSettingsChanged();
            }
        }

        /// <summary>
        /// These hooks are empty here, and subclasses override them to react to digitizer bandwidth
        /// and maximum sampling frequency changes.
        /// </summary>
        protected virtual void OnDigitizerBandwidthChanged(object sender, EventArgs e)
        {
        }

        protected virtual void OnDigitizerMaxSamplingFrequencyChanged(object sender, EventArgs e)
        {
        }
        #endregion protected members

        #region private members
        #endregion private members
    }
}
