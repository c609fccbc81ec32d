/*
 * Holds the result cells of a pulse analysis: train results, the per-pulse results array, pulse
 * counts, trigger position, the all-pulses time window, a gap flag for the selected pulse and an
 * analysis-complete flag. The constructor stores the pulse parameters before calling Initialize,
 * and both CreateChildren and CreateDependencies read those parameters. Update functions follow
 * parameter changes, setting which pulses the array saves, its save index and first pulse number,
 * and whether train results belong to the ApplicationSetup save subset. The analysis power units
 * are pushed into the train and array cells once when dependencies are created, and again whenever
 * they change.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.PulseAnalysis;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class PulseResultCells : ResultCellsBase
    {
        private PulseTrainResultsCell m_trainResultsCell;
        private SinglePulseResultsArrayCell m_singlePulseResultsArrayCell;
        private NumericCell m_totalNumOfPulses;
        private NumericCell m_numNewPulses;
        private ScalarResultCell m_triggerPosition;
        private ScalarResultCell m_allPulsesTimeWindow;
        private BooleanCell m_selectedPulseGap;
        private PulseParameterCells m_parameters;
        private BooleanCell m_analysisComplete;


        public PulseResultCells(InstrumentStateDatabase db, string name, 
            IAnalysis analysis, PulseParameterCells parameters)
            : base(db, name, analysis)
        {
            // This must be assigned before Initialize, because child creation reads
            // m_parameters.PulseNumber.
            m_parameters = parameters;
            Initialize();
        }

        public IPulseTrainResultsInternal TrainResults
        {
            get
            {
                return m_trainResultsCell;
            }
        }

        public ISinglePulseResultCollectionInternal SinglePulseResultsArray
        {
            get
            {
                return m_singlePulseResultsArrayCell;
            }
        }

        public INumericParameter TotalNumOfPulses
        {
            get
            {
                return m_totalNumOfPulses;
            }
        }

        public INumericParameter NumberNewPulses
        {
            get
            {
                return m_numNewPulses;
            }
        }

        public IScalarResult TriggerPosition
        {
            get
            {
                return m_triggerPosition;
            }
        }

        public IScalarResult AllPulsesTimeWindow
        {
            get
            {
                return m_allPulsesTimeWindow;
            }
        }

        public IBooleanParameter SelectedPulseGap
        {
            get
            {
                return m_selectedPulseGap;
            }
        }

        public IBooleanParameter AnalysisComplete
        {
            get
            {
                return m_analysisComplete;
            }
        }

        /// <summary>
        /// Resets only the total pulse count and the two result collections, all in one
        /// transaction. The new-pulse count, trigger position, time window and flags keep their
        /// values.
        /// </summary>
        public void Clear()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_totalNumOfPulses.Value = 0;
                m_trainResultsCell.Clear();
                m_singlePulseResultsArrayCell.Clear();
            }
        }

        protected override void Initialize()
        {
            // Whenever Initialize runs while m_parameters is still null, base initialization is
            // skipped. The call from the constructor comes after parameters is set.
            if (m_parameters != null)
            {
                base.Initialize();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();


            // This is an integer count and is not saved with the setup.
            m_totalNumOfPulses = new NumericCell(ISDB, "totalNumOfPulses", 0, 0);
            m_totalNumOfPulses.IntegerMode = true;
            m_totalNumOfPulses.Savable = false;
            this.AddChild(m_totalNumOfPulses);

            m_numNewPulses = new NumericCell(ISDB, "numNewPls", 0, 0);
            m_numNewPulses.Savable = false;
            m_numNewPulses.Defaultable = false;
            m_numNewPulses.Touchable = false;
            this.AddChild(m_numNewPulses);

            m_singlePulseResultsArrayCell = new SinglePulseResultsArrayCell(ISDB, "singlePulseResultsArray");

            // The per-pulse array belongs to the ApplicationSetup save subset from the start.
            m_singlePulseResultsArrayCell.SaveSubsetMembership = SaveSubset.ApplicationSetup;


            m_singlePulseResultsArrayCell.UpdateFunction = UpdateSinglePulseArrayCell;
            // The cast truncates, so a pulse-number minimum of 1 gives a first pulse number of 1.
            m_singlePulseResultsArrayCell.FirstPulseNumber = (int)m_parameters.PulseNumber.MinimumDecimal;
            this.AddChild(m_singlePulseResultsArrayCell);

            m_trainResultsCell = new PulseTrainResultsCell(ISDB, "trainResults");
            // Clears only the ApplicationSetup bit and keeps any other membership bits.
            // UpdateTrainResultCell sets the bit again when the TrainResults parameter turns true.
            m_trainResultsCell.SaveSubsetMembership &= ~(SaveSubset.ApplicationSetup);
            m_trainResultsCell.SaveSubsetMembershipDontInherit = SaveSubset.ApplicationSetup;
            m_trainResultsCell.UpdateFunction = UpdateTrainResultCell;

            this.AddChild(m_trainResultsCell);

            m_triggerPosition = new ScalarResultCell(ISDB, "triggerPos", UnitsType.s);
            m_triggerPosition.Savable = false;
            this.AddChild(m_triggerPosition);


            m_allPulsesTimeWindow = new ScalarResultCell(ISDB, "allPulsesTimeWindow", UnitsType.s);
            m_allPulsesTimeWindow.Savable = false;
            this.AddChild(m_allPulsesTimeWindow);

            // This value comes from UpdateSelectedPulseGap and is not user state, so it is not
            // saved, defaulted or touched.
            m_selectedPulseGap = new BooleanCell(ISDB, "gap", false, false);
            m_selectedPulseGap.Savable = false;
            m_selectedPulseGap.Defaultable = false;
            m_selectedPulseGap.Touchable = false;
            m_selectedPulseGap.UpdateFunction = UpdateSelectedPulseGap;
            this.AddChild(m_selectedPulseGap);

            m_analysisComplete = new BooleanCell(ISDB, "ac", false, false);
            // AlwaysChanged means every write propagates to the gap cell, even if the value
            // repeats.
            m_analysisComplete.AlwaysChanged = true;
            m_analysisComplete.Savable = false;
            m_analysisComplete.Defaultable = false;
            m_analysisComplete.Touchable = false;
            this.AddChild(m_analysisComplete);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // The dependency lets Update see power-unit changes. The direct call here gives both
            // result cells the current units right away.
            MakeDependentOn(AnalysisParameters.PowerUnits);
            SetGlobalPowerUnits();
            
            // used if this.AllPulses parameter changes
            m_singlePulseResultsArrayCell.MakeDependentOn(m_parameters.AllPulses);

            // used if ZeroBasedPulseNumber parameter changes
            m_singlePulseResultsArrayCell.MakeDependentOn(m_parameters.ZeroBasedPulseNumber);

            // This is needed for default changes. UpdateSinglePulseArrayCell checks this parameter
            // for DefaultChanged, not ValueChanged.
            m_singlePulseResultsArrayCell.MakeDependentOn(m_parameters.PulseNumber);

            m_trainResultsCell.MakeDependentOn(m_parameters.TrainResults);

            // The gap flag is recomputed when the selected pulse index changes and whenever the
            // analysis-complete cell is written.
            m_selectedPulseGap.MakeDependentOn(m_parameters.ZeroBasedPulseNumber);
            m_selectedPulseGap.MakeDependentOn(m_analysisComplete);
        }

        /// <summary>
        /// Each parameter is checked on its own, so several settings can change in one pass. A
        /// parameter that did not change leaves its array setting as it was.
        /// </summary>
        void UpdateSinglePulseArrayCell(Cell _cell)
        {
            if (ISDB.ParameterChangeReasonIncludes(m_parameters.AllPulses, ChangeReason.ValueChanged))
            {
                m_singlePulseResultsArrayCell.SaveAllPulses = m_parameters.AllPulses.Value;
            }

            if (ISDB.ParameterChangeReasonIncludes(m_parameters.ZeroBasedPulseNumber, ChangeReason.ValueChanged))
            {
                // The decimal is truncated to an int index.
                m_singlePulseResultsArrayCell.ZeroBasedSaveIndex = (int)m_parameters.ZeroBasedPulseNumber.ValueDecimal;
            }

            if (ISDB.ParameterChangeReasonIncludes(m_parameters.PulseNumber, ChangeReason.DefaultChanged))
            {
                m_singlePulseResultsArrayCell.FirstPulseNumber = (int)m_parameters.PulseNumber.MinimumDecimal;
            }
        }

        void UpdateTrainResultCell(Cell _cell)
        {
            if (ISDB.ParameterChangeReasonIncludes(m_parameters.TrainResults, ChangeReason.ValueChanged))
            {

                if (m_parameters.TrainResults.Value)
                {
                    m_trainResultsCell.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
                }
                else
                {
                    m_trainResultsCell.SaveSubsetMembership &= ~(SaveSubset.ApplicationSetup);
                }
            }
        }

        void UpdateSelectedPulseGap(Cell _cell)
        {
            PulseDetails? details = m_singlePulseResultsArrayCell.GetDetails(
                (int)m_parameters.ZeroBasedPulseNumber.ValueDecimal);
            // If the array has no details for the selected index, the flag is false.
            m_selectedPulseGap.Value = details.HasValue ? details.Value.AcquisitionGap : false;
        }

        public override void Update()
        {
            base.Update();

            // Units are reapplied only on a value change of the power-units parameter.
            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.PowerUnits, ChangeReason.ValueChanged))
            {
                SetGlobalPowerUnits();
            }
        }

        private void SetGlobalPowerUnits()
        {
            AnalysisPowerUnits newPowerUnits =
                AnalysisParameters.PowerUnits.Value;

            m_trainResultsCell.BaseUnits = newPowerUnits;
            m_singlePulseResultsArrayCell.BaseUnits = newPowerUnits;
        }
    }
}
