/*
 * Adds the results table's own readouts beneath the shared pulse result cells: pulse frequency,
 * frequency error, the frequency offset type and two flags. The train, per-pulse, pulse count,
 * trigger and time window results are not copied; each read forwards to the measurement's main
 * Results. Construction stores the parameter cells and then calls Initialize, which only runs the
 * base initialization once those cells are set.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Results of the pulse table: the shared analysis results and the table's own frequency
    /// readouts and validity flags.
    /// </summary>
    public class ResultsTableResultCells : PulseResultCellsBase, IResultsTableResults
    {
        ScalarResultCell m_pulseFrequency;
        ScalarResultCell m_frequencyError;
        EnumCell<PulseFrequencyOffsetType> m_frequencyErrorType;
        BooleanCell m_resultsAreValid;
        BooleanCell m_resultsReprocessed;
        ResultsTableParameterCells m_paramCells;

        internal ResultsTableResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, PulseMeasurement measurement, ResultsTableParameterCells paramCells)
            : base(db, name, analysis, measurement)
        {
            // Stored before Initialize is called, since Initialize skips the base work while this
            // field is null.
            m_paramCells = paramCells;
            Initialize();
        }

        protected override void Initialize()
        {
            // Any call that comes before the constructor body assigns m_paramCells sees null here
            // and does nothing; the constructor's own call then runs the base initialization.
            if (m_paramCells != null)
            {
                base.Initialize();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            m_pulseFrequency = new ScalarResultCell(ISDB, "pulseFrequency", UnitsType.Hz);
            // Frequency is shown with 10 significant digits and the error with 4, both with an
            // automatic metric prefix.
            m_pulseFrequency.SetDisplayAttributes(new DisplayAttributes("Frequency", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 10));
            AddChild(m_pulseFrequency);
            m_frequencyError = new ScalarResultCell(ISDB, "frequencyError", UnitsType.Hz);
            m_frequencyError.SetDisplayAttributes(new DisplayAttributes("Freq Error", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));
            AddChild(m_frequencyError);
            m_frequencyErrorType = new EnumCell<PulseFrequencyOffsetType>(ISDB, "frequencyErrorType", PulseFrequencyOffsetType.Auto, PulseFrequencyOffsetType.Auto);
            // The offset type and both flags are marked not savable, so they are left out of saved
            // settings.
            m_frequencyErrorType.Savable = false;
            AddChild(m_frequencyErrorType);
            m_resultsAreValid = new BooleanCell(ISDB, "resultsAreValid", false, false);
            m_resultsAreValid.Savable = false;
            AddChild(m_resultsAreValid);
            m_resultsReprocessed = new BooleanCell(ISDB, "resultsReprocessed", false, false);
            m_resultsReprocessed.Savable = false;
            // AlwaysChanged is set only on the reprocessed flag, so writing the same value again
            // can still count as a change.
            m_resultsReprocessed.AlwaysChanged = true;
            AddChild(m_resultsReprocessed);
        }

        /// <summary>
        /// These forwarding properties read Measurement.Results on every access, so the table
        /// always shows whatever the main result cells hold at that moment.
        /// </summary>
        public IPulseTrainResults TrainResults { get { return Measurement.Results.TrainResults; } }

        public ISinglePulseResultCollection SinglePulseResultsArray { get { return Measurement.Results.SinglePulseResultsArray; } }

        public INumericParameter TotalNumOfPulses { get { return Measurement.Results.TotalNumOfPulses; } }

        public IScalarResult PulseFrequency { get { return m_pulseFrequency; } }

        public IScalarResult FrequencyError { get { return m_frequencyError; } }

        public IEnumParameter<PulseFrequencyOffsetType> FrequencyErrorType { get { return m_frequencyErrorType; } }

        public IBooleanParameter ResultsAreValid { get { return m_resultsAreValid; } }

        public IBooleanParameter ResultsReprocessed { get { return m_resultsReprocessed; } }

        public IScalarResult TriggerPosition { get { return Measurement.Results.TriggerPosition; } }

        public IScalarResult AllPulsesTimeWindow { get { return Measurement.Results.AllPulsesTimeWindow; } }

        public INumericParameter NumberNewPulses { get { return Measurement.Results.NumberNewPulses; } }
    }
}
