/*
 * Builds the time overview's results: a power-versus-time waveform in seconds and dBm, and a
 * scalar trigger position in seconds. The waveform is tied to the parameter cells' power units and
 * power trace settings and has marker feature search. Both cells are registered as children and
 * exposed through the result interface.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Results of the time overview: the power trace over the whole record and the trigger position.
    /// </summary>
    public class TimeOverviewResultCells : ResultCellsBase, ITimeOverviewResults
    {
        private PowerWaveformCell m_powerTrace;
        private ScalarResultCell m_triggerPosition;

        internal TimeOverviewResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, TimeOverviewParameterCells paramCells)
            : base(db, name, analysis)
        {
            // These cells belong to no save subset.
            SaveSubsetMembership = SaveSubset.None;
            // The waveform starts empty, with x as time in seconds and y as power in dBm.
            ImplicitXWaveform waveform = new ImplicitXWaveform(0, true);
            waveform.XUnitsInternal = UnitsType.s;
            waveform.YUnitsInternal = UnitsType.dBm;
            // The limit information names this measurement's result "Power", displayed in dBm with
            // two decimals.
            ResultLimitInformation info = new ResultLimitInformation(TimeOverviewMeasurement.MeasId, "Power", 0,
                new DisplayAttributes("Power", UnitsType.dBm, MetricPrefix.None, RoundMode.Decimal, 2));
            m_powerTrace = new PowerWaveformCell(paramCells.PowerUnits, ISDB, "powerTrace", waveform, MarkerX.Time, paramCells.Traces.PowerTrace, info);
            // X readouts use seconds with an automatic metric prefix and four significant digits.
            m_powerTrace.SetXDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.s, MetricPrefix.Auto, RoundMode.Significant, 4));
            // Feature searches on this trace use the analysis's marker settings.
            m_powerTrace.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            AddChild(m_powerTrace);
            m_triggerPosition = new ScalarResultCell(ISDB, "triggerPos", UnitsType.s);
            AddChild(m_triggerPosition);
        }

        public IWaveformResult PowerTrace
        {
            get { return m_powerTrace; }
        }

        public IScalarResult TriggerPosition
        {
            get { return m_triggerPosition; }
        }
    }
}
