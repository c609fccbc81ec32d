/*
 * Keeps the vertical scale of a power display consistent: the full span is kept at ten times the
 * dB-per-division value, and a reset restores 10 dB/div (a 100 dB span) with the top of graph on
 * the reference level. The analysis parameters are looked up lazily by identifier through the
 * running system and then cached; when found at construction, the reference level becomes a
 * dependency so the top of graph can follow it. Update handles one of reset, dB/div change or
 * scale change per transaction, in that priority, then applies reference-level tracking.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Vertical scale of a power display: top of graph and dB per division (ten divisions), in
    /// the analysis power units. The reference level and the power units are the analysis's.
    /// With followReferenceLevel the top of graph follows the reference level; reset scale puts
    /// the top back on the reference level at 10 dB/div.
    /// </summary>
    public class PowerVerticalCells : VerticalCells
    {
        /// <summary>
        /// Ten divisions: a 100 dB span corresponds to 10 dB/div, and a 50 dB span to 5 dB/div.
        /// </summary>
        private const decimal Divisions = 10;
        private Identifier m_analysisId;
        private ILancerAnalysisParameters m_analysisParameters;
        private bool m_followReferenceLevel;
        private NumericCell m_dBperDiv;
        private BooleanCell m_resetScale;

        public PowerVerticalCells(InstrumentStateDatabase db, Identifier analysisId)
            : this(db, "powerVertCells", analysisId, true)
        {
        }

        public PowerVerticalCells(InstrumentStateDatabase db, Identifier analysisId, bool followReferenceLevel)
            : this(db, "powerVertCells", analysisId, followReferenceLevel)
        {
        }

        public PowerVerticalCells(InstrumentStateDatabase db, string name, Identifier analysisId)
            : this(db, name, analysisId, true)
        {
        }

        /// <summary>
        /// All public constructors end here; the ones that omit followReferenceLevel pass true.
        /// </summary>
        private PowerVerticalCells(InstrumentStateDatabase db, string name, Identifier analysisId, bool followReferenceLevel)
            : base(db, name, -400, 400, 0.1m, 400, UnitsType.dBm, OffsetMode.End)
        {
            m_followReferenceLevel = followReferenceLevel;
            m_analysisId = analysisId;

            // dB/div starts at 10 within 0.01 to 40, so the span set just below starts at 100.
            m_dBperDiv = new NumericCell(ISDB, "dBperDiv", 10, 10);
            m_dBperDiv.InitRange(0.01m, 40);
            m_dBperDiv.SetDisplayAttributes(new DisplayAttributes("dB/div", UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 3));
            AddChild(m_dBperDiv);
            m_resetScale = new BooleanCell(ISDB, "resetScale", false, false);
            m_resetScale.Savable = false;
            m_resetScale.Touchable = false;
            m_resetScale.Defaultable = false;
            // Reset works as a momentary command: it is not saved, defaulted or touched, and
            // Update acts on it only when its value changed and is true.
            m_resetScale.AlwaysChanged = true;
            AddChild(m_resetScale);

            ScaleCell.ValueDecimal = Divisions * m_dBperDiv.ValueDecimal;
            MakeDependentOn(m_dBperDiv);
            MakeDependentOn(ScaleCell);
            MakeDependentOn(m_resetScale);
            // Without the analysis parameters at construction, the top of graph is not set here
            // and the reference level is not made a dependency.
            if (AnalysisParameters != null)
            {
                MakeDependentOn(AnalysisParameters.RFReferenceLevel);
                TopOfGraphCell.ValueDecimal = (decimal)AnalysisParameters.RFReferenceLevel.Value;
            }
        }

        /// <summary>
        /// Gets the parameters of the analysis, looked up when first needed.
        /// </summary>
        private ILancerAnalysisParameters AnalysisParameters
        {
            get
            {
                // While the result is null (no system, no analyses, analysis not found or of
                // another parameter type) the lookup is repeated on each access; once found it is
                // kept for the life of the cells.
                if (m_analysisParameters == null && RSASystem.System != null && RSASystem.System.Analyses != null)
                {
                    IAnalysis analysis = RSASystem.System.Analyses.GetAnalysisInstance(m_analysisId);
                    m_analysisParameters = analysis == null ? null : analysis.SystemParameters as ILancerAnalysisParameters;
                }
                return m_analysisParameters;
            }
        }

        public INumericParameter ReferenceLevelCell
        {
            get { return AnalysisParameters == null ? null : AnalysisParameters.RFReferenceLevel; }
        }

        public IEnumParameter<AnalysisPowerUnits> AnalysisPowerUnitsCell
        {
            get { return AnalysisParameters == null ? null : AnalysisParameters.PowerUnits; }
        }

        public NumericCell dBperDivCell
        {
            get { return m_dBperDiv; }
        }

        public BooleanCell ResetScaleCell
        {
            get { return m_resetScale; }
        }

        public OffsetMode OffsetMode
        {
            get { return Mode; }
            set { Mode = value; }
        }

        /// <summary>
        /// Gets whether the power units are logarithmic (dB), so the scale is in dB per division.
        /// </summary>
        public bool LogMode
        {
            // With no power-units parameter the scale is treated as logarithmic.
            get { return AnalysisPowerUnitsCell == null || PowerUnitsFormatHelper.LogScale(AnalysisPowerUnitsCell.Value); }
        }

        public override void Update()
        {
            base.Update();
            // The branches are exclusive in priority order: if dB/div and scale both changed in
            // one transaction, dB/div wins and the scale is recomputed from it; a scale of 200 set
            // alone gives 20 dB/div.
            if (ISDB.CellChangeReasonIncludes(m_resetScale, ChangeReason.ValueChanged) && m_resetScale.Value)
            {
                m_dBperDiv.ValueDecimal = 10;
                ScaleCell.ValueDecimal = Divisions * 10;
                if (AnalysisParameters != null)
                {
                    TopOfGraphCell.ValueDecimal = (decimal)AnalysisParameters.RFReferenceLevel.Value;
                }
            }
            else if (ISDB.CellChangeReasonIncludes(m_dBperDiv, ChangeReason.ValueChanged))
            {
                ScaleCell.ValueDecimal = Divisions * m_dBperDiv.ValueDecimal;
            }
            else if (ISDB.CellChangeReasonIncludes(ScaleCell, ChangeReason.ValueChanged))
            {
                m_dBperDiv.ValueDecimal = ScaleCell.ValueDecimal / Divisions;
            }
            // Runs apart from the branches above, so a reference-level change in the same
            // transaction as a reset or scale change still moves the top of graph; with
            // followReferenceLevel false only a reset puts the top on the reference level.
            if (m_followReferenceLevel && AnalysisParameters != null
                && ISDB.ParameterChangeReasonIncludes(AnalysisParameters.RFReferenceLevel, ChangeReason.ValueChanged))
            {
                TopOfGraphCell.ValueDecimal = (decimal)AnalysisParameters.RFReferenceLevel.Value;
            }
        }
    }
}
