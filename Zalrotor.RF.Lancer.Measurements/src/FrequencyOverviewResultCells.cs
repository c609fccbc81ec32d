using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Contains all result cells for a Frequency Overview measurement
    /// </summary>
    public class FrequencyOverviewResultCells : ResultCellsBase, IFrequencyOverviewResultsInternal, IFrequencyOverviewResults
    {
        #region Private Member Data

        /// <summary>
        /// Supplies the spectrogram trace parameters that the spectrogram cell is built from.
        /// </summary>
        private FrequencyOverviewParameterCells m_paramCells;

        private SpectrogramWaveformCell m_spectrogram;

        /// <summary>
        /// The three ranges start at their default value until set, and change only through the Set
        /// methods below.
        /// </summary>
        private LineRange rangeAnalysis;
        private LineRange rangeSpectrum;
        private LineRange rangeResults;

        #endregion

        #region Construction / Destruction


        /// <summary>
        /// Creates an FrequencyOverviewResultCells object
        /// </summary>
        /// <param name="db">The data base this new cell belongs to.</param>
        /// <param name="name">The relative path of this cell.</param>
        /// <param name="analysis">The analysis to trigger upon.</param>
        internal FrequencyOverviewResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis,
            FrequencyOverviewParameterCells paramCells)
            : base(db, name, analysis)
        {
            m_paramCells = paramCells;
            // Initialize runs here rather than in the base constructor because child creation
            // needs m_paramCells, which is only set above.
            Initialize();
        }

        protected override void Initialize()
        {
            // The base constructor reaches this override before m_paramCells is assigned.
            if (m_paramCells != null)
                base.Initialize();
        }

        /// <summary>
        /// Creates child cells.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // These results are kept out of every saved subset.
            SaveSubsetMembership = SaveSubset.None;

            // Must run after base.CreateChildren and needs the parameter cells passed to the
            // constructor.
            m_spectrogram = new SpectrogramWaveformCell(this.ISDB, "frequencyOverview", FrequencyOverviewMeasurement.MeasId, m_paramCells.Traces.SpectrogramTrace);
            AddChild(m_spectrogram);
        }

        /// <summary>
        /// Creates dependencies.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();
        }

        #endregion

        #region Public Interface


        /// <summary>
        /// The resulting spectrogram
        /// </summary>
        public ISpectrogramResult SpectrogramResult
        {
            get { return m_spectrogram; }
        }

        /// <summary>
        /// The time start and stop range of the data used for analysis
        /// </summary>
        public LineRange AnalysisTimeRange
        {
            get { return rangeAnalysis; }
        }

        /// <summary>
        /// The time start and stop range of the data available
        /// </summary>
        public LineRange SpectrumTimeRange
        {
            get { return rangeSpectrum; }
        }

        /// <summary>
        /// The time start and stop range of the displayed spectrogram
        /// </summary>
        public LineRange ResultsTimeRange
        {
            get { return rangeResults; }
        }

        /// <summary>
        /// Each event maps to one change reason bit, so a subscriber hears only changes to that
        /// range.
        /// </summary>
        public event System.EventHandler AnalysisTimeRangeChanged
        {
            add {addEvent(value, (ChangeReason)changeReason.AnalysisTimeRangeChanged);}
            remove {removeEvent(value, (ChangeReason)changeReason.AnalysisTimeRangeChanged);}
        }

        public event System.EventHandler SpectrumTimeRangeChanged
        {
            add {addEvent(value, (ChangeReason)changeReason.SpectrumTimeRangeChanged);}
            remove {removeEvent(value, (ChangeReason)changeReason.SpectrumTimeRangeChanged);}
        }

        public event System.EventHandler ResultsTimeRangeChanged
        {
            add {addEvent(value, (ChangeReason)changeReason.ResultsTimeRangeChanged);}
            remove {removeEvent(value, (ChangeReason)changeReason.ResultsTimeRangeChanged);}
        }

        /// <summary>
        /// For internal updates only
        /// </summary>
        public void SetAnalysisTimeRange(LineRange range)
        {
            // The assignment and the change notice share one implicit transaction so listeners see
            // the new range with the notice.
            using (ISDB.BeginImplicitTransaction())
            {
                rangeAnalysis = range;
                Changed((ChangeReason)changeReason.AnalysisTimeRangeChanged);
            }
        }

        /// <summary>
        /// For internal updates only
        /// </summary>
        public void SetSpectrumTimeRange(LineRange range)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                rangeSpectrum = range;
                Changed((ChangeReason)changeReason.SpectrumTimeRangeChanged);
            }
        }

        /// <summary>
        /// For internal updates only
        /// </summary>
        public void SetResultsTimeRange(LineRange range)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                rangeResults = range;
                Changed((ChangeReason)changeReason.ResultsTimeRangeChanged);
            }
        }
        #endregion

        /// <summary>
        /// Change reasons raised by these result cells
        /// </summary>
        [Flags]
        public enum changeReason : int
        {
            /// <summary>
            /// Values are single bits so reasons can be combined as flags; they start at 32, clear
            /// of the lower bits.
            /// </summary>
            AnalysisTimeRangeChanged = 32,
            SpectrumTimeRangeChanged = 64,
            ResultsTimeRangeChanged = 128,
        }
    }
}
