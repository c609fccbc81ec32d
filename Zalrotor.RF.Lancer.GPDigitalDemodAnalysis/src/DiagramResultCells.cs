using System;
using System.Diagnostics;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Results collection class for a specific constellation measurement
    /// </summary>
    public class DiagramResultCells : GPDemodResultCellsBase, IDiagramResults
    {
        /// <summary>
        /// Sybol offset - time difference result, only instanced with certain traces
        /// </summary>
        protected ScalarResultCell m_symbolOffset;
        /// <summary>
        /// Trace result
        /// </summary>
        protected WaveformCell m_trace;
        /// <summary>
        /// Second trace result
        /// </summary>
        protected WaveformCell m_trace2;
        /// <summary>
        /// Third trace result
        /// </summary>
        protected WaveformCell m_trace3;
        /// <summary>
        /// Fourth trace result
        /// </summary>
        protected WaveformCell m_trace4;
        /// <summary>
        /// Max only trace result
        /// </summary>
        protected WaveformCell m_maxOnlyTrace;
        /// <summary>
        /// Second max only trace result
        /// </summary>
        protected WaveformCell m_maxOnlyTrace2;
        /// <summary>
        /// Third max only trace result
        /// </summary>
        protected WaveformCell m_maxOnlyTrace3;
        /// <summary>
        /// Fourth max only trace result
        /// </summary>
        protected WaveformCell m_maxOnlyTrace4;

        /// <summary>
        /// Information about the measurement - correct trace types, min/max requirements and measurement aliases
        /// </summary>
        protected IDiagramMeasurementInformation m_measInfo;

        /// <summary>
        /// Parameters for the measurement
        /// </summary>
        protected DiagramParameterCells m_paramCells;
        /// <summary>
        /// Parameter result traces for the measurement
        /// </summary>
        protected ITraceParameters[] m_traceParameters;

        private ScalarResultCell m_pointsPerSymbol;
        private ScalarResultCell m_freqErr;
        private EnumCell<GPFrequencyErrorType> m_freqErrType;

        /// <summary>
        /// Creates an instance of a <see cref="DiagramResultCells"/>
        /// </summary>
        /// <param name="db">Instrument state database, for registration and access to the current and secondary state payloads</param>
        /// <param name="name">Unique acronmy for these results</param>
        /// <param name="analysis">Analysis that owns these results</param>
        /// <param name="measInfo">Pointer to the information about this measurement, trace parameters, min/max requirements and Alias names</param>
        /// <param name="measurement">Digital Demod measurement that these results belong to</param>
        /// <param name="paramCells">Collection of parameters for this measurement</param>
        internal DiagramResultCells(InstrumentStateDatabase db,
            string name, IAnalysis analysis, IDiagramMeasurementInformation measInfo,
            GPDigitalDemodMeasurement measurement, DiagramParameterCells paramCells)
            : base(db, name, analysis, measurement)
        {
            // m_measInfo must be set before Initialize runs below, because a null value skips
            // building the result cells entirely.
            m_measInfo = measInfo;
            // all of this is special. If you move or remove these methods realize that they set
            // the m_traceParameters used in this class so you will need to accommodate for that
            m_paramCells = paramCells;
            // The trace parameter array decides how many traces CreateChildren builds, from one to
            // four. It must be assigned before Initialize.
            m_traceParameters = paramCells.GenericTraces.Traces;

            // Trace pointers are setup in initialize, we'll leave it there instead of moving here to the constructor
            // in the evenut some derived class wants to skip these in thier initialize method.
            this.Initialize();
        }

        #region IDiagramResults Members

        /// <summary>
        /// Result trace - the first trace produced in this result class
        /// </summary>
        /// <remarks>The trace produced is that of the measurement, which has
        /// been decorated and converted from a <see cref="ITraceResult"/> into
        /// a <see cref="IWaveformResult"/>. It is owned by the AT Chain.</remarks>
        [CLSCompliant(false)]
        public IWaveformResult ResultTrace
        {
            get { return m_trace; }
        }

        /// <summary>
        /// The number of points per symbol
        /// </summary>
        /// <remarks>Will always be 1 for non time based measurements.</remarks>
        [CLSCompliant(false)]
        public IScalarResult PointsPerSymbol
        {
            get { return m_pointsPerSymbol; }
        }

        /// <summary>
        /// Frequency Error - the frequency error for the measurement.
        /// </summary>
        /// <remarks>Negative of the measurement algo's frequency error number as shown to the user. This way the level correction
        /// (to calc the pure EVM) can use the proper sign when calculating to frequency deviation = LO - carrier = 
        /// real carrier freq + freq err </remarks>
        [CLSCompliant(false)]
        public IScalarResult FrequencyError
        {
            get { return m_freqErr; }
        }

        /// <summary>
        /// Frequency Error Type
        /// </summary>
        [CLSCompliant(false)]
        public IEnumParameter<GPFrequencyErrorType> FrequencyErrorType
        {
            get { return m_freqErrType; }
        }

        /// <summary>
        /// Symbol offset from the location of the measurement trace to make the symbol position appear to be
        /// in the middle of the symbol
        /// </summary>
        [CLSCompliant(false)]
        public IScalarResult SymbolOffset
        {
            get { return m_symbolOffset; }
        }

        /// <summary>
        /// Result trace - the second trace produced in this result class if there is one defined
        /// </summary>
        /// <remarks>The trace produced is that of the measurement, which has
        /// been decorated and converted from a <see cref="ITraceResult"/> into
        /// a <see cref="IWaveformResult"/>. It is owned by the AT Chain.</remarks>
        [CLSCompliant(false)]
        public IWaveformResult ResultTrace2
        {
            get { return m_trace2; }
        }
        /// <summary>
        /// Result trace - the third trace produced in this result class if there is one defined
        /// </summary>
        /// <remarks>The trace produced is that of the measurement, which has
        /// been decorated and converted from a <see cref="ITraceResult"/> into
        /// a <see cref="IWaveformResult"/>. It is owned by the AT Chain.</remarks>
        [CLSCompliant(false)]
        public IWaveformResult ResultTrace3
        {
            get { return m_trace3; }
        }

        /// <summary>
        /// Result trace - the fourth trace produced in this result class if there is one defined
        /// </summary>
        /// <remarks>The trace produced is that of the measurement, which has
        /// been decorated and converted from a <see cref="ITraceResult"/> into
        /// a <see cref="IWaveformResult"/>. It is owned by the AT Chain.</remarks>
        [CLSCompliant(false)]
        public IWaveformResult ResultTrace4
        {
            get { return m_trace4; }
        }

        /// <summary>
        /// Max only result trace - the first trace produced in this result class
        /// </summary>
        /// <remarks>The trace produced is that of the measurement, which has
        /// been decorated and converted from a <see cref="ITraceResult"/> into
        /// a <see cref="IWaveformResult"/>. It is owned by the AT Chain. It is
        /// never min-max</remarks>
        [CLSCompliant(false)]
        public IWaveformResult MaxOnlyResultTrace
        {
            get { return m_maxOnlyTrace; }
        }

        /// <summary>
        /// Max only result trace - the second trace produced in this result class if there is one defined
        /// </summary>
        /// <remarks>The trace produced is that of the measurement, which has
        /// been decorated and converted from a <see cref="ITraceResult"/> into
        /// a <see cref="IWaveformResult"/>. It is owned by the AT Chain.. It is
        /// never min-max</remarks>
        [CLSCompliant(false)]
        public IWaveformResult MaxOnlyResultTrace2
        {
            get { return m_maxOnlyTrace2; }
        }
        /// <summary>
        /// Max only result trace - the third trace produced in this result class if there is one defined
        /// </summary>
        /// <remarks>The trace produced is that of the measurement, which has
        /// been decorated and converted from a <see cref="ITraceResult"/> into
        /// a <see cref="IWaveformResult"/>. It is owned by the AT Chain. It is
        /// never min-max</remarks>
        [CLSCompliant(false)]
        public IWaveformResult MaxOnlyResultTrace3
        {
            get { return m_maxOnlyTrace3; }
        }

        /// <summary>
        /// Max only result trace - the fourth trace produced in this result class if there is one defined
        /// </summary>
        /// <remarks>The trace produced is that of the measurement, which has
        /// been decorated and converted from a <see cref="ITraceResult"/> into
        /// a <see cref="IWaveformResult"/>. It is owned by the AT Chain. It is never min-max.</remarks>
        [CLSCompliant(false)]
        public IWaveformResult MaxOnlyResultTrace4
        {
            get { return m_maxOnlyTrace4; }
        }

        #endregion

        #region GPDemodResultCellsBase Members

        /// <summary>
        /// Initialize the results - some measure do not require a built set of results
        /// (primarly the main measurement)
        /// </summary>
        protected override void Initialize()
        {
            // A null measInfo means no result children are built, so every trace and scalar field
            // stays null for that instance.
            if (m_measInfo != null)
            {
                // The base Initialize is expected to call CreateChildren and CreateDependencies,
                // which use the fields set in the constructor.
                base.Initialize();
            }
        }

        /// <summary>
        /// Create children for result cells
        /// </summary>
        public override void CreateChildren()
        {
            // Base children are created first, so Measurement and AnalysisParameters are available
            // to the code below.
            base.CreateChildren();

            m_symbolOffset = new ScalarResultCell(this.ISDB, "symOffset");
            // Recomputed on demand through UpdateSymbolOffset. It is not saved, because it is
            // derived from the measurement's own symbol offset.
            m_symbolOffset.UpdateFunction = UpdateSymbolOffset;
            m_symbolOffset.Savable = false;
            AddChild(m_symbolOffset);

            // This locator is created and never used afterwards. Each trace gets its own search
            // helper in CreateTraceCell.
            BasicFeatureSearch
                locator = new BasicFeatureSearch(AnalysisParameters.Markers);

            // These casts yield null if the parameters are not the concrete cell types, and the
            // adaptor would then receive nulls.
            EnumCell<AnalysisTimeUnits> tu = Measurement.Parameters.TimeUnits as EnumCell<AnalysisTimeUnits>;
            NumericCell symrate = Measurement.Parameters.SymbolRate as NumericCell;
            // The adaptor converts the symbol offset, and the traces added below, between symbols
            // and time using the time units and the symbol rate.
            TimeDynamicUnitsCellAdaptor tdcell = new TimeDynamicUnitsCellAdaptor(this.ISDB, tu, symrate, m_symbolOffset, false);
            this.AddChild(tdcell);

            // now create a trace for this measurent and add in to the results collection
            m_trace = CreateTraceCell(true, "trace", m_traceParameters[0], m_measInfo.TraceInfo);
            // Index 0 is assumed to exist. An empty trace parameter array would throw here.
            AddChild(m_trace);

            // is a trace 2 defined in the m_measInfo and parameters?
            if (m_traceParameters.Length >= 2)
            {
                m_trace2 = CreateTraceCell(true, "trace2", m_traceParameters[1], m_measInfo.Trace2Info);
                AddChild(m_trace2);
            }

            // is a trace3 defined in the m_measInfo and parameters?
            if (m_traceParameters.Length >= 3)
            {
                m_trace3 = CreateTraceCell(true, "trace3", m_traceParameters[2], m_measInfo.Trace3Info);
                AddChild(m_trace3);
            }

            // is a trace 4 defined in both the m_measInfo and parameters?
            if (m_traceParameters.Length >= 4)
            {
                m_trace4 = CreateTraceCell(true, "trace4", m_traceParameters[3], m_measInfo.Trace4Info);
                AddChild(m_trace4);
            }

            // Only the traces that were created are handed to the time-units adaptor. A length
            // above 4 adds none of them.
            switch (m_traceParameters.Length)
            {
                case 1:
                    tdcell.Add(m_trace);
                    break;
                case 2:
                    tdcell.Add(m_trace, m_trace2);
                    break;
                case 3:
                    tdcell.Add(m_trace, m_trace2, m_trace3);
                    break;
                case 4:
                    tdcell.Add(m_trace, m_trace2, m_trace3, m_trace4);
                    break;
            }

            // Now for the max only trace set
            m_maxOnlyTrace = CreateTraceCell(false, "maxOnlyTrace", m_traceParameters[0], m_measInfo.TraceInfo);
            // Why would this one need to go out to UI clients? I suppose we don't need to save it.
            m_maxOnlyTrace.SaveSubsetMembershipDontInherit = SaveSubset.Result;
            AddChild(m_maxOnlyTrace);

            if (m_traceParameters.Length >= 2)
            {
                m_maxOnlyTrace2 = CreateTraceCell(false, "maxOnlyTrace2", m_traceParameters[1], m_measInfo.Trace2Info);
                // Why would this one need to go out to UI clients? I suppose we don't need to save it.
                m_maxOnlyTrace2.SaveSubsetMembershipDontInherit = SaveSubset.Result;
                AddChild(m_maxOnlyTrace2);
            }

            if (m_traceParameters.Length >= 3)
            {
                m_maxOnlyTrace3 = CreateTraceCell(false, "maxOnlyTrace3", m_traceParameters[2], m_measInfo.Trace3Info);
                // Why would this one need to go out to UI clients? I suppose we don't need to save it.
                m_maxOnlyTrace3.SaveSubsetMembershipDontInherit = SaveSubset.Result;
                AddChild(m_maxOnlyTrace3);
            }

            if (m_traceParameters.Length >= 4)
            {
                m_maxOnlyTrace4 = CreateTraceCell(false, "maxOnlyTrace4", m_traceParameters[3], m_measInfo.Trace4Info);
                // Kept out of the user save subset, the same as the other max-only traces.
                m_maxOnlyTrace4.SaveSubsetMembershipDontInherit = SaveSubset.Result;
                AddChild(m_maxOnlyTrace4);
            }

            // Create a measurement points per symbol value
            m_pointsPerSymbol = new ScalarResultCell(this.ISDB, "ptsPerSym");
            // Labelled "Symbol Increment" for display. It is documented as 1 for measurements that
            // are not time based.
            m_pointsPerSymbol.SetDisplayAttributes("Symbol Increment");
            AddChild(m_pointsPerSymbol);

            // The following frequency error results must be here to maintain preset compatibility. If they
            // are above they will add a new cell to the datatablesubset file. Continue to keep them here
            // unless your really really sure
            m_freqErr = new ScalarResultCell(this.ISDB, "freqErr");
            m_freqErr.SetDisplayAttributes(
                    new DisplayAttributes("Frequency Error", UnitsType.Hz, MetricPrefix.None, RoundMode.Significant, 4)
            );

            // Excluded from the user save subset so that the saved layout stays as before.
            m_freqErr.SaveSubsetMembershipDontInherit = SaveSubset.Result; // for back compatability

            AddChild(m_freqErr);

            // Both the default and the initial value are the enum's default. The cell is not
            // saved.
            m_freqErrType = new EnumCell<GPFrequencyErrorType>(this.ISDB, "freqErrType", default(GPFrequencyErrorType), default(GPFrequencyErrorType));
            m_freqErrType.Savable = false;
            AddChild(m_freqErrType);
        }


        /// <summary>
        /// Create dependecies for UpdateConstellationData - update the Symbol Map if any IQ observation parameters change
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Any change to SymbolPositionLocation invalidates the symbol offset, which then
            // triggers UpdateSymbolOffset.
            m_symbolOffset.MakeDependentOn(Measurement.Parameters.SymbolPositionLocation);
        }

        /// <summary>
        /// Set the symbol offset if the value has been changed - this is used to run the measurement again
        /// and reset the symbol position location without changing the value in the measurement
        /// </summary>
        /// <param name="cell">Cell is passed to the update function, this argument is ignored</param>
        private void UpdateSymbolOffset(Cell cell)
        {
            // The value is copied only when the dependency changed by value. Other reasons leave
            // the previous offset in place.
            if (this.ISDB.ParameterChangeReasonIncludes(Measurement.Parameters.SymbolPositionLocation, ChangeReason.ValueChanged))
            {
                // Copies both the value and the time span from the measurement's own symbol offset
                // result.
                m_symbolOffset.SetValue(Measurement.ResultCells.SymbolOffset.Value,
                    Measurement.ResultCells.SymbolOffset.TimeSpan);
            }
        }

        /// <summary>
        /// Builds one waveform result. minMax controls whether the waveform holds min/max pairs,
        /// and the Y units come from info's base units.
        /// </summary>
        protected virtual WaveformCell CreateTraceCell(bool minMax, string name, ITraceParameters trace, ResultLimitInformation info)
        {
            // Make the trace
            ImplicitXWaveform xw = new ImplicitXWaveform(0, minMax);
            // Y units must be set before the cell is built from this waveform.
            xw.YUnitsInternal = info.ResultAttributes.BaseUnits;
            // The X axis is tied to time markers, and the display attributes below show the X axis
            // in seconds with 3 fixed decimals.
            WaveformCell waveformCell = new WaveformCell(this.ISDB, name, xw, MarkerX.Time, trace, info);

            // set up the features
            waveformCell.SetXDisplayAttributes(
                    new DisplayAttributes(String.Empty,
                                           UnitsType.s,
                                           MetricPrefix.None,
                                           RoundMode.Fixed,
                                           3)
            );

            // Each trace gets its own marker feature search over the analysis markers.
            waveformCell.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            
            return waveformCell;
        }

        /// <summary>
        /// A virtual factory for scalar results, so derived classes can substitute their own cell
        /// type.
        /// </summary>
        protected virtual ScalarResultCell CreateScalarResultCell(string name, ResultLimitInformation info)
        {
            return new ScalarResultCell(this.ISDB, name, info);
        }

        #endregion
    }
}
