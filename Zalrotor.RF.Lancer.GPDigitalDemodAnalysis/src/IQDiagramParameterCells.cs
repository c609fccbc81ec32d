/*
 * Extends the diagram parameter cells with three traces, I, Q and frequency deviation, collected
 * as GenericTraces. It also adds an unsaved cell holding the FSK scale unit deviation. Assigning
 * ResultCells supplies three result traces and, for IQ result cells, installs an FSK unit
 * converter on the vertical cells and wires dependencies. Those dependencies make Update and
 * UpdateFSKScaleUnitDeviation run when the modulation type or a deviation value changes. Update
 * switches trace availability, marker connections and vertical units between FSK and non-FSK
 * modes. It uses m_iqResultCells without a null check, so IQ result cells must be assigned first.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class IQDiagramParameterCells : DiagramParameterCells, IIQDiagramParameters
    {
        private DiagramTraceParameterCells m_iTrace;
        private DiagramTraceParameterCells m_qTrace;
        private DiagramTraceParameterCells m_freqDevTrace;
        /// <summary>
        /// Returned by GenericTraces, so the base CreateDependencies links these three traces to
        /// the vertical cells.
        /// </summary>
        private TraceParametersCollection m_traceParameters;
        private NumericCell m_fskScaleUnitDeviation;
        private IQDiagramResultCells m_iqResultCells;
        private IAnalysisParameters systemParameters;

        public IQDiagramParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, IDiagramMeasurementInformation measInfo)
            : base(db, name, analysis, measInfo)
        {
            systemParameters = analysis.SystemParameters;
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_iTrace = new DiagramTraceParameterCells(ISDB, "itrace", MeasurementInfo.Trace1Name, TraceSelection.Trace1, true, true);
            AddChild(m_iTrace);

            m_qTrace = new DiagramTraceParameterCells(ISDB, "qtrace", MeasurementInfo.Trace2Name, TraceSelection.Trace2, false, true);
            AddChild(m_qTrace);

            m_freqDevTrace = new DiagramTraceParameterCells(ISDB, "freqdevtrace", MeasurementInfo.Trace3Name, TraceSelection.Trace3, false, true);
            AddChild(m_freqDevTrace);

            m_traceParameters = new TraceParametersCollection(ISDB, new TraceCells[] { m_iTrace, m_qTrace, m_freqDevTrace });
            AddChild(m_traceParameters);

            // Not saved, because UpdateFunction recomputes its value from the result cells and the
            // shared frequency deviation.
            m_fskScaleUnitDeviation = new NumericCell(ISDB, "fskScaleUnitDev", RSAMath.SafeConvert(Constants.InvalidValue), RSAMath.SafeConvert(Constants.InvalidValue), 6);
            m_fskScaleUnitDeviation.Savable = false;
            m_fskScaleUnitDeviation.UpdateFunction = UpdateFSKScaleUnitDeviation;
            AddChild(m_fskScaleUnitDeviation);
        }

        public override DiagramResultCells ResultCells
        {
            set
            {
                // Uses the max-only variants of all three result traces, in the same order as the
                // I, Q and frequency deviation trace cells.
                IWaveformResult[] results = new IWaveformResult[3];
                results[0] = value.MaxOnlyResultTrace;
                results[1] = value.MaxOnlyResultTrace2;
                results[2] = value.MaxOnlyResultTrace3;
                SetResults(results);

                m_iqResultCells = value as IQDiagramResultCells;
                if (m_iqResultCells != null)
                {
                    // The converter reads FSKScaleUnitDeviation, so the four vertical cells can
                    // show values in FSK deviation units when their units are None.
                    FSKParamConverter converter = new FSKParamConverter(FSKScaleUnitDeviation);
                    m_verticalCells.ScaleCell.InitializeDynamicUnits(converter, UnitsType.None);
                    m_verticalCells.TopOfGraphCell.InitializeDynamicUnits(converter, UnitsType.None);
                    m_verticalCells.BottomOfGraphCell.InitializeDynamicUnits(converter, UnitsType.None);
                    m_verticalCells.OffsetCell.InitializeDynamicUnits(converter, UnitsType.None);

                    // These dependencies make Update and the FSK unit update function run when the
                    // modulation type or any deviation input changes.
                    MakeDependentOn(m_iqResultCells.ModulationType);
                    MakeDependentOn(FSKScaleUnitDeviation);
                    m_fskScaleUnitDeviation.MakeDependentOn(m_iqResultCells.FSKUnitDeviation);
                    m_fskScaleUnitDeviation.MakeDependentOn(m_iqResultCells.ModulationType);
                    m_fskScaleUnitDeviation.MakeDependentOn(m_sharedCells.FSKFrequencyDeviation);
                }
            }
        }

        public override void Update()
        {
            base.Update();

            // This block runs only when the modulation type value has changed, not on every
            // update.
            if (ISDB.CellChangeReasonIncludes(m_iqResultCells.ModulationType, ChangeReason.ValueChanged))
            {
                bool isFSK = m_iqResultCells.IsFSK(m_iqResultCells.ModulationType.Value);
                if (isFSK != m_freqDevTrace.Active.Value)
                {
                    if (isFSK)
                    {
                        m_freqDevTrace.Active.Value = true;
                    }
                    else
                    {
                        m_iTrace.Active.Value = true;
                    }

                    // Set any markers that are linked to the frequency deviation trace to be associated with one of the real
                    // traces if the user is switching away from FSK
                    foreach (IMarkerParameter marker in systemParameters.Markers.Markers)
                    {
                        // Markers with no measurement marker for this measurement are left alone.
                        IMeasurementMarkerParameter measMarker = marker.GetMeasurementMarker(m_measInfo.MeasViewInformation.MeasurementIdentifier);
                        if (measMarker != null)
                        {
                            if (isFSK)
                            {
                                measMarker.TraceConnection = TraceSelection.Trace3;
                            }
                            else
                            {
                                measMarker.TraceConnection = TraceSelection.Trace1;
                            }
                        }
                    }
                }

                m_iTrace.Valid.Value = !isFSK;
                m_iTrace.Enable.Value = !isFSK;

                m_qTrace.Valid.Value = !isFSK;
                m_qTrace.Enable.Value = !isFSK;

                m_freqDevTrace.Valid.Value = isFSK;
                m_freqDevTrace.Enable.Value = isFSK;
            }

            // Update the FSK units
            if (ISDB.ParameterChangeReasonIncludes(m_iqResultCells.ModulationType, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(FSKScaleUnitDeviation, ChangeReason.ValueChanged))
            {
                UnitsType units;
                // FSK units are chosen only in FSK mode with a valid unit deviation; otherwise
                // linear (Hz).
                if (m_iqResultCells.IsFSK(m_iqResultCells.ModulationType.Value) && FSKScaleUnitDeviation.Value != Constants.InvalidValue)
                {
                    units = UnitsType.None;
                }
                else
                {
                    units = UnitsType.Hz;
                }

                m_verticalCells.ScaleCell.SetUnits(units);
                m_verticalCells.TopOfGraphCell.SetUnits(units);
                m_verticalCells.BottomOfGraphCell.SetUnits(units);
                m_verticalCells.OffsetCell.SetUnits(units);

                // Each cell is marked changed so dependents pick up the new units.
                m_verticalCells.ScaleCell.Changed();
                m_verticalCells.TopOfGraphCell.Changed();
                m_verticalCells.BottomOfGraphCell.Changed();
                m_verticalCells.OffsetCell.Changed();
            }
        }

        private void UpdateFSKScaleUnitDeviation(Cell cell)
        {
            // Recomputes only when the unit deviation, the modulation type or the shared frequency
            // deviation has changed.
            if (ISDB.ParameterChangeReasonIncludes(m_iqResultCells.FSKUnitDeviation, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_iqResultCells.ModulationType, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_sharedCells.FSKFrequencyDeviation, ChangeReason.ValueChanged))
            {
                // A level count of 1 or less leaves the unit invalid. A valid measured unit
                // deviation takes priority. Otherwise the configured deviation is spread over the
                // level gaps: 4-FSK with 3000 Hz gives 3000 / 3 = 1000.
                int numFSK = m_iqResultCells.GetFSKNumber(m_iqResultCells.ModulationType.Value);

                double unit;
                if (numFSK <= 1)
                {
                    unit = Constants.InvalidValue;
                }
                else
                {
                    double fskUnit = m_iqResultCells.FSKUnitDeviation.Value;
                    if (fskUnit != ScalarResult.InvalidValue)
                    {
                        unit = fskUnit;
                    }
                    else
                    {
                        double freq = m_sharedCells.FSKFrequencyDeviation.Value;
                        // A zero or negative configured deviation cannot give a unit, so the
                        // result is invalid.
                        if (freq <= 0)
                        {
                            unit = Constants.InvalidValue;
                        }
                        else
                        {
                            unit = freq / (numFSK - 1);
                        }
                    }
                }

                FSKScaleUnitDeviation.Value = unit;
            }
        }

        /// <summary>
        /// Returns null because this diagram exposes its traces separately and through
        /// GenericTraces.
        /// </summary>
        public override IDiagramTraceParameters TraceParams
        {
            get { return null; }
        }

        public IDiagramTraceParameters ITrace
        {
            get { return m_iTrace; }
        }

        public IDiagramTraceParameters QTrace
        {
            get { return m_qTrace; }
        }

        public IDiagramTraceParameters FreqDevTrace
        {
            get { return m_freqDevTrace; }
        }

        public override ITraceParametersCollection GenericTraces
        {
            get { return m_traceParameters; }
        }

        public INumericParameter FSKScaleUnitDeviation
        {
            get { return m_fskScaleUnitDeviation; }
        }
    }
}
