using System;
using System.Collections.Generic;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Results of the spurious search: the trace of all ranges side by side, the reference power,
    /// the spurs and the limit test over all ranges. SpurSearch finds the spurs of one range in its
    /// part of the trace.
    /// </summary>
    public class SpuriousResultCells : ResultCellsBase, ISpuriousResults
    {
        /// <summary>Most spurs kept over all ranges.</summary>
        public const int MaximumSpurs = 999;

        SpuriousParameterCells m_parameters;
        PowerWaveformCell m_waveform;
        PowerScalarResultCell m_referencePower;
        SpuriiCell m_spurs;
        PassFailResultCell m_limitTest;

        public SpuriousResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, SpuriousParameterCells parameters)
            : base(db, name, analysis)
        {
            m_parameters = parameters;
            Initialize();
        }

        protected override void Initialize()
        {
            // The children need the parameters, set after the base constructor.
            if (m_parameters != null)
            {
                base.Initialize();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            ExplicitXWaveform wfm = new ExplicitXWaveform(0, false);
            wfm.InitializeDynamicYUnits(new AmplitudeConverter(), UnitsType.dBm);
            wfm.XUnitsInternal = UnitsType.Hz;
            m_waveform = new PowerWaveformCell(AnalysisParameters.PowerUnits, ISDB, "trace", wfm, MarkerX.Frequency, m_parameters.TraceParameters,
                new ResultLimitInformation(SpuriousMeasurement.Info.MeasurementIdentifier, SpuriousMeasurement.Info.DisplayName, 0,
                    new DisplayAttributes("Power", UnitsType.dBm, MetricPrefix.None, RoundMode.Decimal, 2)));
            m_waveform.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            AddChild(m_waveform);
            m_referencePower = new PowerScalarResultCell(AnalysisParameters.PowerUnits, ISDB, "refPower", UnitsType.W);
            m_referencePower.SetDisplayAttributes("Reference Power");
            AddChild(m_referencePower);
            m_spurs = new SpuriiCell(ISDB, "spurs", AnalysisParameters, m_parameters);
            m_spurs.InitMaximum(MaximumSpurs);
            AddChild(m_spurs);
            m_limitTest = new PassFailResultCell(ISDB, "limitTest");
            m_limitTest.SetDisplayAttributes("Limit Test");
            AddChild(m_limitTest);
        }

        public IWaveformResult Waveform { get { return m_waveform; } }
        public IScalarResult ReferencePower { get { return m_referencePower; } }
        public ISpurii SpurCollection { get { return m_spurs; } }
        public IPassFailResult LimitTestResult { get { return m_limitTest; } }

        /// <summary>
        /// Finds the spurs of a range in trace points [start, start + length): peaks above the range
        /// threshold that stand at least the excursion above the trace on each side down to the next
        /// higher peak, and gives them (with their relative values and limits) to the spur list.
        /// </summary>
        public void SpurSearch(int start, int length, int rangeIndex, double referencePowerDbm, ReferencePowerStatus referencePowerStatus, AcquisitionTimeSpan timeSpan)
        {
            SpuriousMeasurementRange range = m_parameters.Ranges[rangeIndex] as SpuriousMeasurementRange;
            IWaveform trace = m_waveform.GetValue();
            if (range == null || trace == null)
            {
                return;
            }
            int stop = Math.Min(start + length, trace.Count);
            double[] f = new double[Math.Max(0, stop - start)];
            double[] y = new double[f.Length];
            for (int i = 0; i < f.Length; i++)
            {
                WaveformPoint p = trace.GetPoint(start + i, UnitsType.Hz, UnitsType.dBm);
                f[i] = p.x;
                y[i] = float.IsNaN(p.yMaximum) ? double.NegativeInfinity : p.yMaximum;
            }
            List<Spur> spurs = new List<Spur>();
            double threshold = range.Threshold.Value, excursion = range.Excursion.Value;
            for (int i = 0; i < y.Length; i++)
            {
                if (y[i] <= threshold || (i > 0 && y[i - 1] >= y[i]) || (i + 1 < y.Length && y[i + 1] > y[i]))
                {
                    continue;
                }
                if (Side(y, i, -1) >= excursion && Side(y, i, +1) >= excursion)
                {
                    spurs.Add(new Spur { Frequency = f[i], AbsoluteAmplitudeDbm = y[i] });
                }
            }
            spurs.Sort(delegate(Spur a, Spur b) { return b.AbsoluteAmplitudeDbm.CompareTo(a.AbsoluteAmplitudeDbm); });
            m_spurs.SetSpurs(range.RangeName, spurs.ToArray(), referencePowerDbm, referencePowerStatus, timeSpan);
        }

        /// <summary>How far the trace falls from peak i going one way before it rises above the peak or ends.</summary>
        static double Side(double[] y, int i, int step)
        {
            double min = y[i];
            for (int k = i + step; k >= 0 && k < y.Length && y[k] <= y[i]; k += step)
            {
                min = Math.Min(min, y[k]);
            }
            return y[i] - min;
        }
    }
}
