/*
 * Builds the result cell that holds one power-versus-frequency trace for the selected spectrogram
 * trace, shared by the spectrum analyzer and spectrogram measurements. The constructor stores the
 * shared parameter cells before calling Initialize, and CreateChildren reads their
 * SelectedSpectrogramTraceParameters for the trace description and settings.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Result cells shared amongst both SpectrumAnalyzerMeasurement and SpectrogramMeasurement.
    /// </summary>
    public class SpectrumMeasurementsSharedResultCells : ResultCellsBase
    {
        private PowerWaveformCell m_selectedSpectrogramResult;
        private SpectrumMeasurementsSharedParameterCells m_paramCells;

        internal SpectrumMeasurementsSharedResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, SpectrumMeasurementsSharedParameterCells paramCells)
            : base(db, name, analysis)
        {
            m_paramCells = paramCells;

            Initialize();
        }

        public PowerWaveformCell SelectedSpectrogramTrace
        {
            get { return m_selectedSpectrogramResult; }
        }

        protected override void Initialize()
        {
            // CreateChildren dereferences m_paramCells, so base setup is skipped whenever it is
            // still null, such as any call made before the constructor body assigns it.
            if (m_paramCells != null)
                base.Initialize();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            DisplayAttributes yAttributes = new DisplayAttributes(m_paramCells.SelectedSpectrogramTraceParameters.ShortDescription,
                                                UnitsType.dBm, MetricPrefix.None, RoundMode.Decimal, 0);
            ArrayResultDomain[] waveformDomains =
                {
                new ArrayResultDomain(DomainAxis.x, "Frequency", UnitsType.Hz, 0d, 1e+11,
                    MetricPrefix.G, RoundMode.Significant, 0),
                new ArrayResultDomain(DomainAxis.y, "Power", UnitsType.dBm, -100d, 100d,
                    MetricPrefix.None, RoundMode.Fixed, 2, ReferencePosition.Value)
                };
            // Limits use the y domain's range, -100 to 100 dBm, and are tagged with the spectrum
            // analyzer measurement's id and name.
            ResultLimitInformation spectrogramResultInfo = new ResultLimitInformation(SpectrumAnalyzerMeasurement.MeasId, SpectrumAnalyzerMeasurement.DisplayName, 
                 10, yAttributes, ArrayLimitType.Mask, waveformDomains[1].MinimumValue, waveformDomains[1].MaximumValue, 0d, waveformDomains);

            // Spectrogram result
            ImplicitXSpectrumWaveform spectrogramTrace = new ImplicitXSpectrumWaveform(0, false);
            // Y values are held in dBm and converted for display; X values are in Hz, shown with
            // the giga prefix, so the 0 to 1e11 Hz domain reads as 0 to 100 G.
            spectrogramTrace.InitializeDynamicYUnits(new AmplitudeConverter(), UnitsType.dBm);
            spectrogramTrace.XUnitsInternal = UnitsType.Hz;
            m_selectedSpectrogramResult = new PowerWaveformCell(AnalysisParameters.PowerUnits, ISDB, "spectrogramTrace", spectrogramTrace,
                                                                MarkerX.Frequency, m_paramCells.SelectedSpectrogramTraceParameters, spectrogramResultInfo);
            m_selectedSpectrogramResult.SetXDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.Hz, MetricPrefix.G, RoundMode.Significant, 0));
            // Marker searches run against the analysis markers.
            m_selectedSpectrogramResult.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            AddChild(m_selectedSpectrogramResult);
        }
    }
}
