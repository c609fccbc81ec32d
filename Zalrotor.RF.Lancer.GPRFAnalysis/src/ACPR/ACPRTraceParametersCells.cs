/*
 * Database cells for one ACPR trace, adding a trace-processing enum cell and building the trace's
 * settings description from the parent's averaging mode. CreateChildren creates the cell,
 * CreateDependencies ties the description cell to the parent's AverageMode so the text is
 * recomputed when that mode changes, and GetDerivedSettingsDescription chooses the text. The
 * parent must be an ACPRParameterCells, because the cast result is used without a null check.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Parameters for one Trace in a Channel Power and ACPR measurement.
    /// </summary>
    public class ACPRTraceParametersCells : ProcessedTraceCells, IACPRTraceParameters
    {
        private EnumCell<TraceProcessing> m_traceProcessing;

        public ACPRTraceParametersCells(
            InstrumentStateDatabase db,
            string name,
            string description,
            TraceSelection trace,
            bool defaultActive,
            bool defaultEnabled)
            : base(db, name, description, trace, null, null, defaultActive, defaultEnabled)
        {
        }

        #region RF_PLUGIN_PARAMTER_WRAPPER_BALANCED

        public IEnumParameter<TraceProcessing> MultiTraceProcessing
        {
            get { return m_traceProcessing; }
        }

        #endregion

        #region RF_PLUGIN_PARAMTER_WRAPPER_DONE

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Starts as TraceProcessing.None, which is passed for both of the cell's default
            // arguments.
            m_traceProcessing = new EnumCell<TraceProcessing>(this.ISDB,
                    "process", TraceProcessing.None,
                    TraceProcessing.None);
            AddChild(m_traceProcessing);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            ACPRParameterCells parentParams = this.Parent as ACPRParameterCells;
            this.SettingsDescriptionCell.MakeDependentOn(parentParams.AverageMode);
        }

        protected override string GetDerivedSettingsDescription()
        {
            string s = base.GetDerivedSettingsDescription();
            // You would expect that for Max Hold/Min Hold the "NumberOfProcessedTraces" would be 
            // set to a meaningful value, but it is not in the trace processing, so use the value 
            // from the "Averaging" tile.
            if (TraceContent.Value != TraceDataSource.Off)
            {
                ACPRParameterCells parentParams = this.Parent as ACPRParameterCells;
                // The text is replaced only when averaging is off or the processed count has
                // reached its target; while averaging is still running, for example at 3 of 10,
                // the base text is kept.
                if ((parentParams.AverageMode.Value == ACPRAverageMode.Off) ||
                   (CurrentProcessedTraceNumber.ValueDecimal >= NumberOfProcessedTraces.ValueDecimal))
                {
                    switch (parentParams.AverageMode.Value)
                    {
                        case ACPRAverageMode.FreqDomain:
                            s = "Avg Freq " + NumberOfProcessedTraces;
                            break;
                        case ACPRAverageMode.TimeDomain:
                            s = "Avg Time " + NumberOfProcessedTraces;
                            break;
                        default:
                            s = "Normal";
                            break;
                    }
                }
            }

            // When TraceContent is Off, this is the base description unchanged, whatever the
            // averaging mode.
            return s;
        }
        #endregion
    }
}
