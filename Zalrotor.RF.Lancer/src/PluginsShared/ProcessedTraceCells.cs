/*
 * Adds counted trace processing to a savable trace: a target number of traces (integer, 1 to
 * 10000, default 10), the number processed so far, a reset trigger and a switch that turns
 * counting on or off. While counting applies, the settings description shows progress as "current
 * of target", replacing the text from the base classes' GetDerivedSettingsDescription chain.
 * TraceProcessingCompleted lets derived classes ask whether an averaging or hold run has reached
 * its target. The cells are made in CreateChildren, which the TraceCells constructor calls, and
 * CreateDependencies links cells that exist only after that has run.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// A collection of cells used to control the attributes of traces for the Trace View.
    /// Not intended to be used directly by the derived classes.
    /// 
    /// </summary>
    public class ProcessedTraceCells : SavableTraceCells, IProcessedTraceParameters
    {
        /// <summary>
        /// Target number of traces to process; kept as an integer and saved with the selected
        /// trace.
        /// </summary>
        private NumericCell m_numProcessed;
        /// <summary>
        /// Number of traces processed so far; it is an integer, starts at 0 and is not savable, so
        /// a saved setup does not hold a count.
        /// </summary>
        private NumericCell m_currentProcessed;
        private TriggerCell m_resetProcessing;
        /// <summary>
        /// When false, counting is off: the description keeps the base text and
        /// TraceProcessingCompleted returns true at once.
        /// </summary>
        private BooleanCell m_enableCounting;

        // Constructor
        public ProcessedTraceCells(InstrumentStateDatabase db,
            String name, 
            String description,
            TraceSelection trace,
            String saveFileExtension,
            String recallFileExtension,
            Boolean defaultActive,
            Boolean defaultEnabled

            ) : base(db,name,description, trace, saveFileExtension, recallFileExtension, defaultActive, defaultEnabled )
        {
        }

        public override void CreateChildren()
        {
            // Base children are created first, so every base cell already exists when the cells
            // below are added.
            base.CreateChildren();

            m_numProcessed = new NumericCell(ISDB, "numAvg", 10, 10);
            m_numProcessed.IntegerMode = true;
            m_numProcessed.SetDisplayAttributes("NumAvg", "Number of Averages");
            m_numProcessed.SaveSubsetMembershipDontInherit = SaveSubset.SelectedTrace;
            m_numProcessed.InitRange(1, 10000);
            m_numProcessed.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Incr1235);
            m_numProcessed.SetIncrementSize(IncrementPolicySet.Fine, 10);
            m_numProcessed.SetIncrementSize(IncrementPolicySet.Fine, 1);
            m_numProcessed.Sensitive = false;
            AddChild(m_numProcessed);


            m_currentProcessed = new NumericCell(ISDB, "currentAverage", 0, 0);
            m_currentProcessed.IntegerMode = true;
            m_currentProcessed.Savable = false;
            AddChild(m_currentProcessed);

            m_resetProcessing = new TriggerCell(ISDB, "ResetProcessing");
            m_resetProcessing.Defaultable = false;
            m_resetProcessing.Touchable = false;
            m_resetProcessing.SaveSubsetMembershipDontInherit = SaveSubset.SelectedTrace;
            AddChild(m_resetProcessing);

            m_enableCounting = new BooleanCell(ISDB, "enableCount", true, true);
            m_enableCounting.SaveSubsetMembershipDontInherit = SaveSubset.SelectedTrace;
            AddChild(m_enableCounting);

        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Update settings description when the current processed count is changed
            this.SettingsDescriptionCell.MakeDependentOn(m_currentProcessed);
        }

        protected override String GetDerivedSettingsDescription()
        {
            String description = base.GetDerivedSettingsDescription();

            // The count is shown only when counting is on and the trace is not being shown from a
            // file; in the file case the base's "File:" text is kept.
            if (this.EnableCountedTraceProcessing.Value == true && this.TraceContent.Value != TraceDataSource.RestoreFromFile)
            {
                // Values are rounded before the int cast, so 2.9999 gives 3 rather than 2; with
                // current 3 and target 10 the description becomes "3 of 10".
                int currentNum = (int)Math.Round(this.CurrentProcessedTraceNumber.Value);
                int numProcessed = (int)Math.Round(this.NumberOfProcessedTraces.Value);

                description = currentNum + " of " + numProcessed;
            }

            return description;
        }


        /// <summary>
        /// Returns false only while counting is on, the processing is Average, MaxHold or MinHold,
        /// and the current count is below the target. For example, with a target of 10, a current
        /// count of 7 gives false and 10 gives true. Any other processing, or counting off, counts
        /// as complete.
        /// </summary>
        protected Boolean TraceProcessingCompleted(TraceProcessing processing)
        {
            Boolean traceCompleted = this.EnableCountedTraceProcessing.Value == true
                && (processing == TraceProcessing.Average
                    || processing == TraceProcessing.MaxHold
                    || processing == TraceProcessing.MinHold);
            if (traceCompleted)
            {
                traceCompleted = this.CurrentProcessedTraceNumber.ValueDecimal >= this.NumberOfProcessedTraces.ValueDecimal;
            }
            else
            {
                traceCompleted = true;
            }
            return traceCompleted;
        }

        /// <summary>
        /// Interface accessors for the counting cells; they return null until CreateChildren has
        /// run.
        /// </summary>
        public INumericParameter NumberOfProcessedTraces
        {

            get
            {
                return m_numProcessed;
            }
        }
        public INumericParameter CurrentProcessedTraceNumber
        {
            get
            {
                return m_currentProcessed;
            }
        }

        public IBooleanParameter ResetProcessing
        {
            get
            {
                return m_resetProcessing;
            }
        }

        public IBooleanParameter EnableCountedTraceProcessing
        {
            get
            {
                return m_enableCounting;
            }
        }

    }

}
