using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Base class for the parameter (settings) cells of a measurement. ParametersForSettingsChanged
    /// says whether a setting changed since the measurement last read its settings.
    /// </summary>
    public partial class ParameterCellsBase : CompositeCell
    {
        private IAnalysis m_analysis;
        private ILancerAnalysisParameters m_systemParameters;
        private bool m_primary;
        private bool m_changed = true;

        public ParameterCellsBase(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name + "_params", true, NotifyPriority.StatePriority, CollectionNotifyPolicy.AllNotify, true)
        {
            m_analysis = analysis;
            if (analysis != null)
            {
                m_systemParameters = analysis.SystemParameters as ILancerAnalysisParameters;
            }
            Initialize();
        }

        protected IAnalysis Analysis { get { return m_analysis; } }
        protected ILancerAnalysisParameters AnalysisParameters { get { return m_systemParameters; } }
        public bool Primary { get { return m_primary; } }

        protected virtual void Initialize()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                ChildrenInheritSaveSubsetMembership = true;
                CreateChildren();
                CreateDependencies();
            }
        }

        public virtual void SetPrimaryMeasurement(bool primary)
        {
            m_primary = primary;
        }

        /// <summary>True once after any setting of these cells changed.</summary>
        public virtual bool ParametersForSettingsChanged
        {
            get
            {
                bool changed = m_changed;
                m_changed = false;
                return changed;
            }
        }

        public virtual string SaveTraceFileExtension { get { return null; } }
        public virtual string RecallTraceFileExtension { get { return null; } }

        /// <summary>Raised at the end of a transaction in which a setting of these cells changed.</summary>
        public event System.EventHandler SettingsChanged;

        public override void Update()
        {
            base.Update();
            m_changed = true;
            if (SettingsChanged != null)
            {
                SettingsChanged(this, System.EventArgs.Empty);
            }
        }
    }
}
