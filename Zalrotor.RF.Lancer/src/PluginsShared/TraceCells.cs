/*
 * Builds the base composite of cells for one trace: enable, freeze in view, an active flag that
 * ordinary sets cannot clear, a settings description and a validity flag, along with the trace's
 * descriptions and defaults. Each constructor stores the descriptions and defaults in Initialize
 * before calling the virtual CreateChildren, so derived classes build their children during base
 * construction and can read those defaults. UpdateSettingsDescription shows "Off" for a disabled
 * trace and otherwise asks the virtual GetDerivedSettingsDescription. Disabled traces drop out of
 * the selected-trace save subset, and selected-trace saves are tagged with the trace's
 * description.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// A collection of cells used to control the attributes of traces for the Trace View.
    /// Not intended to be used directly by the derived classes.
    /// 
    /// </summary>
    public class TraceCells : CompositeCell, ITraceParameters
    {
        private BooleanCell m_enable;
        private BooleanCell m_freezeInView;
        /// <summary>
        /// Active flag; sets to false through Value are refused, and only SetInactive clears it.
        /// </summary>
        private CantSetFalseBooleanCell m_active;
        private string m_descr;
        private String m_descrShort;
        private TraceSelection m_trace;
        private StringCell m_settingsDescription;
        private BooleanCell m_valid;

        /// <summary>
        /// Defaults stored by Initialize so that CreateChildren, run from the constructor, can give
        /// them to the active and enable cells.
        /// </summary>
        private Boolean m_defaultActive;
        private Boolean m_defaultEnabled;

        /// <summary>
        /// Replaces the description that ShortDescription returns and that BaseSave writes in its
        /// TraceParameters tuple.
        /// </summary>
        protected void SetDescription(String description)
        {
            m_descr = description;
        }

        /// Constructor
        public TraceCells(InstrumentStateDatabase db,
                    String name,
                    String description,
                    TraceSelection trace,
                    Boolean defaultActive,
                    Boolean defaultEnabled
            ) : base(db, name)
        {
            // Initialize must come first because CreateChildren reads m_defaultActive and
            // m_defaultEnabled; with the order swapped, both cells would start false.
            Initialize(description, trace, defaultActive, defaultEnabled);
            CreateChildren();
        }

        public TraceCells(InstrumentStateDatabase db,
                    String name,
                    String description,
                    TraceSelection trace,
                    Boolean defaultActive,
                    Boolean defaultEnabled,
                    Boolean createChildren
            ) : base(db, name)
        {
            Initialize(description, trace, defaultActive, defaultEnabled);
            // With createChildren false, the caller must call CreateChildren; until then the cell
            // properties return null.
            if (createChildren) CreateChildren();
        }

        // This is pulled out as a separate function so that it may be overridden in derived classes
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_enable = new BooleanCell(ISDB, "enable", m_defaultEnabled, m_defaultEnabled);
            m_enable.SaveSubsetMembershipDontInherit = SaveSubset.SelectedTrace;
            AddChild(m_enable);

            m_freezeInView = new BooleanCell(ISDB, "freeze", false, false);
            m_freezeInView.SaveSubsetMembershipDontInherit = SaveSubset.SelectedTrace;
            AddChild(m_freezeInView);


            m_active = new CantSetFalseBooleanCell(ISDB, "active", m_defaultActive, m_defaultActive);
            // This attribute tells the automation server to use Ch1Active and Ch2Active rather than just Active
            m_active.SetDisplayAttributes("Selected");
            AddChild(m_active);

            m_settingsDescription = new StringCell(ISDB, "settings", "", "");
            // Not SCPI-exposed as of yet
            m_settingsDescription.Defaultable = false;
            m_settingsDescription.UpdateFunction = new CellUpdateFunction(UpdateSettingsDescription);
            m_settingsDescription.SaveSubsetMembershipDontInherit = SaveSubset.SelectedTrace;
            AddChild(m_settingsDescription);

            // Validity starts true and is not savable.
            m_valid = new BooleanCell(ISDB, "traceValid", true, true);
            // Hide from SCPI, Save Preferences
            m_valid.Savable = false;
            AddChild(m_valid);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Enable and freeze changes recompute the description; disabling the trace, for
            // example, turns it into "Off".
            m_settingsDescription.MakeDependentOn(m_enable);
            m_settingsDescription.MakeDependentOn(m_freezeInView);
        }

        protected override void BaseSave(CellArchive archive, SaveSubset saveWhat)
        {
            // A selected-trace save writes the trace with a TraceParameters tuple carrying
            // ShortDescription; any other subset uses the plain base save.
            if ((saveWhat & SaveSubset.SelectedTrace) > 0)
            {
                base.Save(archive, saveWhat, new StringTuple("TraceParameters", ShortDescription));
            }

            else
            {
                base.BaseSave(archive, saveWhat);
            }
        }


        public override SaveSubset SaveSubsetMembership
        {
            get
            {
                // Enable is null while Initialize adds SelectedTrace before the children exist, so
                // the null test keeps that call working. Once a trace is disabled, it reports its
                // membership without SelectedTrace.
                if (this.Enable == null || this.Enable.Value == true)
                {
                    return base.SaveSubsetMembership;
                }
                else
                {
                    // If we are disabled, then we don't want to save ourselves.
                    return base.SaveSubsetMembership & ~(SaveSubset.SelectedTrace);
                }
            }
            set
            {
                base.SaveSubsetMembership = value;
            }
        }

        /// The UpdateFunction that calls the virtual derived class update function.
        private void UpdateSettingsDescription(Cell _cell)
        {
            // A disabled trace always reads "Off", whatever a derived class would report.
            if (this.Enable.Value == true)
            {
                this.SettingsDescription.Value = GetDerivedSettingsDescription();
            }
            else
            {
                this.SettingsDescription.Value = "Off";
            }
        }

        ///
        /// Make it so that the trace activity is not possible.
        /// 
        public void SetInactive()
        {
            // The only way to clear the active flag, since setting Active.Value to false is
            // refused by the cell.
            m_active.SetFalse();
        }

        protected StringCell SettingsDescriptionCell
        {
            get
            {
                return m_settingsDescription;
            }
        }

        /// <summary>
        /// Hook for derived classes; the base adds no text, so an enabled plain trace has an empty
        /// description.
        /// </summary>
        protected virtual String GetDerivedSettingsDescription()
        {
            return String.Empty;
        }

        #region ITraceParameters Members

        public IBooleanParameter Enable
        {
            get
            {
                return m_enable;
            }
        }
        public String ShortDescription
        {
            get
            {
                return m_descr;
            }
        }
        public String ReallyShortDescription
        {
            get
            {
                return m_descrShort;
            }
        }
        public IBooleanParameter Active
        {
            get
            {
                return m_active;
            }
        }
        public IBooleanParameter FreezeInView
        {
            get
            {
                return m_freezeInView;
            }
        }

        public TraceSelection Trace
        {
            get
            {
                return m_trace;
            }
        }

        public IStringParameter SettingsDescription
        {
            get
            {
                return m_settingsDescription;
            }
        }


        public IBooleanParameter Valid
        {
            get
            {
                return m_valid;
            }
        }
        #endregion


        #region Helper Functions

        private void Initialize(String description,
                TraceSelection trace,
                Boolean defaultActive,
                Boolean defaultEnabled
        )
        {
            m_descr = description;
            // Calls the virtual GetReallyShortDescription during construction, so an override runs
            // before the derived constructor body.
            m_descrShort = GetReallyShortDescription(trace);
            m_trace = trace;
            m_defaultActive = defaultActive;
            m_defaultEnabled = defaultEnabled;

            // The trace joins the selected-trace save subset, and its children inherit that
            // membership.
            this.ChildrenInheritSaveSubsetMembership = true;
            this.SaveSubsetMembership |= SaveSubset.SelectedTrace;
            this.MakeDependentOn(this);
        }


        /// Human-readable short name
        protected virtual String GetReallyShortDescription(TraceSelection trace)
        {
            // Trace1 to Trace8 map to "T1" to "T8"; any other selection gives an empty string.
            String shortDescription = String.Empty;
            switch (trace)
            {
                case TraceSelection.Trace1:
                    shortDescription = "T1"; break;
                case TraceSelection.Trace2:
                    shortDescription = "T2"; break;
                case TraceSelection.Trace3:
                    shortDescription = "T3"; break;
                case TraceSelection.Trace4:
                    shortDescription = "T4"; break;
                case TraceSelection.Trace5:
                    shortDescription = "T5"; break;
                case TraceSelection.Trace6:
                    shortDescription = "T6"; break;
                case TraceSelection.Trace7:
                    shortDescription = "T7"; break;
                case TraceSelection.Trace8:
                    shortDescription = "T8"; break;
            }
            return shortDescription;
        }

        #endregion

        #region Internal Classes

        /// Boolean cell that ignores attempts to set it false; only SetFalse() clears it.
        internal class CantSetFalseBooleanCell : BooleanCell
        {
            internal CantSetFalseBooleanCell(InstrumentStateDatabase db, String name, Boolean initial, Boolean def)
                : base(db, name, initial, def)
            {
            }

            /// <summary>
            /// Setting false returns NoChangeDisabled and leaves the value as it is; true goes
            /// through the base normally.
            /// </summary>
            protected override SetVal setValue(Boolean val)
            {
                if (val == false)
                    return SetVal.NoChangeDisabled;
                else
                    return base.setValue(val);
            }
            internal void SetFalse()
            {
                // Calls base.setValue directly, skipping the override above, which is what lets
                // SetFalse clear the flag.
                base.setValue(false);
            }
        }

        #endregion
    }
}
