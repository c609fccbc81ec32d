/*
 * Holds the constellation view's settings as a node in an instrument state database cell tree:
 * trace settings, graph settings, a generic trace parameter collection and a phase multiplier
 * choice. The constructor looks up the analysis's shared GP demod cells and runs initialization
 * only when they exist. CreateChildren builds the child cells, and CreateDependencies ties this
 * node to the shared modulation type cell, which lives in a different tree. On each Update, a
 * change of modulation type adds the phase multiplier to the saved setup subset for CPM and
 * removes it for any other type.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class ConstellationParameterCells : ParameterCellsBase, IConstellationParameters
    {
        /// <summary>
        /// Trace settings cells; created before m_traceParameters, which is built from their Traces
        /// collection.
        /// </summary>
        private ConstellationTracesCells m_traceCells;
        private GraphCells m_graphCells;
        private TraceParametersCollection m_traceParameters;
        private EnumCell<GPConstellationPhaseMultiplier> m_phaseMultiplier;

        /// <summary>
        /// Null when the factory result is not a GPDemodCells; every later use of it happens only
        /// after initialization.
        /// </summary>
        private GPDemodCells m_sharedCells;

        # region Constructors
        internal ConstellationParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis) : 
            base(db, name, analysis)
        {
            // Must be assigned before Initialize runs, because Initialize reads it; the "as" cast
            // yields null instead of throwing on a mismatched type.
            m_sharedCells = MeasurementsFactory.GetGPDigitalDemodParameters(analysis) as GPDemodCells;

            // only initialize if shared cells are available
            Initialize();
        }
        # endregion
        # region IConstellationParameters Members
        public IConstellationTraces TraceSettings
        {
            get { return m_traceCells; }
        }

        public IGraphParameters Graph
        {
            get { return m_graphCells; }
        }

        public ITraceParametersCollection GenericTraces
        {
            get { return m_traceParameters; }
        }

        public IEnumParameter<GPConstellationPhaseMultiplier> ConstellationPhaseMultiplier
        {
            get { return m_phaseMultiplier; }
        }
        # endregion
        # region CellBase Members
        /// <summary>
        /// When the shared cells are null, base initialization is skipped entirely, because
        /// CreateDependencies and Update dereference m_sharedCells without their own null check.
        /// </summary>
        protected override void Initialize()
        {
            // only initialize if shared cells are available
            if (m_sharedCells != null)
                base.Initialize();
        }
        # endregion

        # region CellBase Members
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_traceCells = new ConstellationTracesCells(ISDB, "traceParams");
            AddChild(m_traceCells);

            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);

            // Depends on m_traceCells already existing, because its Traces collection is passed in
            // here.
            m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
            AddChild(m_traceParameters);

            //Constellation Phase Multiplier.
            m_phaseMultiplier = new EnumCell<GPConstellationPhaseMultiplier>(ISDB, "phaseMultiplier", GPConstellationPhaseMultiplier.X1, GPConstellationPhaseMultiplier.X1);
            m_phaseMultiplier.SetDisplayAttributes("Constellation Phase Multiplier");
            // Starts as part of the saved setup; Update later clears this flag when the modulation
            // type is not CPM.
            m_phaseMultiplier.SaveSubsetMembership |= SaveSubset.SavedSetup;
            AddChild(m_phaseMultiplier);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Dependencies have to be on shared cells since they're
            // in a different cell tree.
            MakeDependentOn(m_sharedCells.ParameterCells.ModType);
        }

        public override void Update()
        {
            base.Update();

            //Check if the shared modulation type cell has been changed & accordingly include or exclude from Save set
            if (ISDB.CellChangeReasonIncludes(m_sharedCells.ParameterCells.ModType, ChangeReason.ValueChanged))
                if (m_sharedCells.ParameterCells.ModType.Value == GPModulationType.CPM)
                    m_phaseMultiplier.SaveSubsetMembership |= SaveSubset.SavedSetup;
                else
                    m_phaseMultiplier.SaveSubsetMembership &= ~SaveSubset.SavedSetup;
        }
        # endregion
    }
}
