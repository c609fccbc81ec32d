/*
 * Keeps two forms of the vertical scale of a phase noise graph in step: the full scale and the dB
 * per division, ten divisions apart. The constructor sets the defaults and makes the group depend
 * on dB/div, the scale and the reset flag. Update then either restores the defaults or recomputes
 * one scale value from the other.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Vertical scale of the phase noise graph in dBc/Hz: top of graph and dB per division (ten
    /// divisions); reset scale puts -20 dBc/Hz at the top at 16 dB/div.
    /// </summary>
    public class PhaseNoiseVerticalCells : VerticalCells
    {
        /// <summary>
        /// Ten divisions link full scale and dB/div: the default 16 dB/div gives a 160 dB scale.
        /// </summary>
        const decimal Divisions = 10m, DefaultTop = -20m, DefaultPerDiv = 16m;
        NumericCell m_dBperDiv;
        BooleanCell m_resetScale;

        public PhaseNoiseVerticalCells(InstrumentStateDatabase db)
            : base(db, "vertCells", -300m, 100m, 0.1m, 400m, UnitsType.dBcPerHz, OffsetMode.End)
        {
            m_dBperDiv = new NumericCell(db, "dBperDiv", DefaultPerDiv, DefaultPerDiv);
            m_dBperDiv.InitRange(0.01m, 40m);
            m_dBperDiv.SetDisplayAttributes(new DisplayAttributes("dB/div", UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 3));
            AddChild(m_dBperDiv);
            m_resetScale = new BooleanCell(db, "resetScale", false, false);
            m_resetScale.Savable = false;
            // Not saved and marked always changed, so setting it true again can still reset.
            m_resetScale.AlwaysChanged = true;
            AddChild(m_resetScale);
            // Scale and top are set directly to the defaults: 10 × 16 = 160 dB.
            ScaleCell.ValueDecimal = Divisions * DefaultPerDiv;
            TopOfGraphCell.ValueDecimal = DefaultTop;
            MakeDependentOn(m_dBperDiv);
            MakeDependentOn(ScaleCell);
            MakeDependentOn(m_resetScale);
        }

        public NumericCell dBperDivCell { get { return m_dBperDiv; } }
        public BooleanCell ResetScaleCell { get { return m_resetScale; } }

        public ITraceParameters[] TraceParameters
        {
            set { ResultParameters = value; }
        }

        public IWaveformResult[] TraceResults
        {
            set { Results = value; }
        }

        public override void Update()
        {
            base.Update();
            // At most one branch acts, in this order: a reset wins over a dB/div change, which
            // wins over a scale change.
            if (ISDB.CellChangeReasonIncludes(m_resetScale, ChangeReason.ValueChanged) && m_resetScale.Value)
            {
                // The reset branch writes dB/div and the top only; the scale is not written in
                // this branch.
                m_dBperDiv.ValueDecimal = DefaultPerDiv;
                TopOfGraphCell.ValueDecimal = DefaultTop;
            }
            else if (ISDB.CellChangeReasonIncludes(m_dBperDiv, ChangeReason.ValueChanged))
            {
                // Example: 5 dB/div gives a 50 dB scale.
                ScaleCell.ValueDecimal = Divisions * m_dBperDiv.ValueDecimal;
            }
            else if (ISDB.CellChangeReasonIncludes(ScaleCell, ChangeReason.ValueChanged))
            {
                // Example: a 120 dB scale gives 12 dB/div.
                m_dBperDiv.ValueDecimal = ScaleCell.ValueDecimal / Divisions;
            }
        }
    }
}
