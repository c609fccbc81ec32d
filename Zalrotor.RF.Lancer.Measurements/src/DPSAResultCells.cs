/*
 * Builds and maintains the result cells of a spectrum analysis: one DPX bitmap cell and four
 * frequency-domain waveform cells for the max, min, average and math traces, each added as a child
 * in the instrument state database. A static constructor prepares one shared result-limit record
 * per trace, stored at that trace's index field. CreateChildren makes the cells.
 * CreateDependencies then ties the bitmap and the three detector traces to the power-units
 * parameter, so their update callbacks reformat vertical units when that parameter's value
 * changes. The class needs a parameter set, which Initialize checks before handing over to the
 * base.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>Spectrum analysis result cells.</summary>
    public class DPSAResultCells : ResultCellsBase, IDPSAResults
    {
        #region Fields

        /// <summary>
        /// Parameter set read through the Parameters property; it stays null until the constructor
        /// body runs.
        /// </summary>
        private DPSAParameterCells m_paramCells;
        private DPxBitmapResultCell m_matrix;
        private WaveformCell m_trace1;
        /// <summary>
        /// The four index fields are positions in s_resultInfos, which has four entries, so they
        /// must stay distinct and between 0 and 3. Each index is also passed into its own
        /// ResultLimitInformation.
        /// </summary>
        private static int Trace1Index = 0;
        private WaveformCell m_trace2;
        private static int Trace2Index = 1;
        private WaveformCell m_trace3;
        private static int Trace3Index = 2;
        private WaveformCell m_traceMath;
        private static int MathTraceIndex = 3;
        private static ResultLimitInformation[] s_resultInfos;

        #endregion Fields
                
        #region Constructors 
        
        // Static Constructor
        static DPSAResultCells()
        {
            // All four records share the measurement id, the display name and one dBm power
            // display attribute set; they differ only in index.
            s_resultInfos = new ResultLimitInformation[4];
            String mName = DPSAMeasurement.MeasId;
            DisplayAttributes dattrs = new DisplayAttributes("Power", UnitsType.dBm, 
                MetricPrefix.None, RoundMode.Decimal, 0);
            s_resultInfos[Trace1Index] = new ResultLimitInformation(mName, 
                DPSAMeasurement.Information.DisplayName, Trace1Index, dattrs);
            s_resultInfos[Trace2Index] = new ResultLimitInformation(mName, 
                DPSAMeasurement.Information.DisplayName, Trace2Index, dattrs);
            s_resultInfos[Trace3Index] = new ResultLimitInformation(mName, 
                DPSAMeasurement.Information.DisplayName, Trace3Index, dattrs);
            s_resultInfos[MathTraceIndex] = new ResultLimitInformation(mName, 
                DPSAMeasurement.Information.DisplayName, MathTraceIndex, dattrs);
        }

        // Internal constructor
        internal DPSAResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, DPSAParameterCells paramCells)
            : base(db, name, analysis)
        {
            // Assigned before Initialize so the null check there passes. The base constructor runs
            // before this body, so any Initialize call made from it sees null and skips the base
            // setup.
            m_paramCells = paramCells;
            Initialize();
        }

        #endregion Constructors 


        #region Properties 
        
        /// <summary>
        /// Returns the shared array itself, so callers see the same four records used when the
        /// trace cells are created.
        /// </summary>
        internal static ResultLimitInformation[] ResultsInfo { get { return s_resultInfos; } }

        internal static String TraceFileExtension { get { return s_traceFileExtension; } }
        internal static String MathTraceFileExtension { get { return s_mathTraceFileExtension; } }
        internal static String BitmapFileExtension { get { return s_bitmapTraceFileExtension; } }

        #endregion Properties 

        #region IDPxAnalysisResults Members
        
        public IDPSABitmapResult DPSAMatrix { get { return m_matrix; } }
        public IWaveformResult Trace1 { get { return m_trace1; } }
        public IWaveformResult Trace2 { get { return m_trace2; } } 
        public IWaveformResult Trace3 { get { return m_trace3; } }
        public IWaveformResult MathTrace { get { return m_traceMath; } }

        /// <summary>
        /// These aliases return the same cell objects as Trace1, Trace2 and Trace3.
        /// </summary>
        public IWaveformResult MaxTrace { get { return m_trace1; } }
        public IWaveformResult MinTrace { get { return m_trace2; } }
        public IWaveformResult AvgTrace { get { return m_trace3; } }

        #endregion IDPxAnalysisResults Members

        #region Protected Members

        protected override Cell SelectedTrace
        {
            get
            {
                // A non-null base choice is kept; the bitmap is only a fallback.
                Cell cell = base.SelectedTrace;

                // If neither the traces nor the math are active, then the bitmap result 
                // is the current cell
                if (cell == null)
                {
                    // When the bitmap trace is also inactive, the result stays null.
                    if (Parameters.Traces.BitmapTrace.Active.Value)
                    {
                        cell = m_matrix;
                    }
                }
                return cell;
            }
        }

        /// <summary>Initialize some fields.</summary>
        /// <remarks>The parent implementation is not called when the parameters are not yet set up.
        /// <para>This is a response to a limitation in the ExceptionTest code. It attempts to
        /// construct the analyzer expecting an exception to fire when the application is not
        /// in a usable state. When the base constructor is called, this method too is invoked
        /// and referencing a Parameters member throws a NullReferenceException.</para></remarks>
        protected override void Initialize()
        {
            if (m_paramCells != null)
            {
                base.Initialize();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // The bitmap is created and added before the traces. Its update callback and initial
            // vertical units are set here, so the amplitude axis matches the current power units
            // from the start.
            m_matrix = new DPxBitmapResultCell(ISDB, "dpsaMatrix",
                Parameters.Traces.BitmapTrace, AnalysisParameters.Markers);
            m_matrix.UpdateFunction = UpdateBitmap;
            m_matrix.SetFrequencyDisplayAttributes(new DisplayAttributes(string.Empty,
                UnitsType.Hz, MetricPrefix.M, RoundMode.Decimal, 0 ));
            m_matrix.SetDisplayAttributes("DPX");
            UpdateBitmapVerticalUnits(m_matrix);

            AddChild(m_matrix);
            m_trace1 = CreateTraceCell("traceMax",
                Parameters.Traces.MaxTrace, s_resultInfos[Trace1Index]);
            m_trace2 = CreateTraceCell("traceMin",
                Parameters.Traces.MinTrace, s_resultInfos[Trace2Index]);
            m_trace3 = CreateTraceCell("traceAvg", 
                Parameters.Traces.AvgTrace, s_resultInfos[Trace3Index]);

            // The math trace is built directly instead of through CreateTraceCell. It therefore
            // gets no dynamic Y units, no update callback and a fixed unitless Y format, and
            // CreateDependencies does not tie it to power units.
            ImplicitXSpectrumWaveform dwf = new ImplicitXSpectrumWaveform(0, false);
            dwf.XUnitsInternal = UnitsType.Hz;
            m_traceMath = new WaveformCell(ISDB, "traceMath", dwf, Zalrotor.RF.RSA.Shared.MarkerX.Frequency,
                Parameters.Traces.MathTrace, s_resultInfos[MathTraceIndex]);
            m_traceMath.SetXDisplayAttributes(new DisplayAttributes(string.Empty,
                UnitsType.Hz, MetricPrefix.M, RoundMode.Decimal, 0 ));
            m_traceMath.SetYNumericDisplayAttributes(UnitsType.None, MetricPrefix.None, RoundMode.Significant, -2);
			m_traceMath.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);

            AddChild(m_trace1);
            AddChild(m_trace2);
            AddChild(m_trace3);
            AddChild(m_traceMath);

        }

        public override void CreateDependencies()
        {
            // Uses fields set in CreateChildren, so CreateChildren must have run first or these
            // calls dereference null.
            base.CreateDependencies();

            // Only these four cells follow power units. A change to that parameter is the one
            // reason UpdateBitmap and UpdateTraceWaveform act on.
            m_matrix.MakeDependentOn(Parameters.PowerUnits);
            m_trace1.MakeDependentOn(Parameters.PowerUnits);
            m_trace2.MakeDependentOn(Parameters.PowerUnits);
            m_trace3.MakeDependentOn(Parameters.PowerUnits);
        }

        #endregion Protected Members

        #region Private Members

        /// <summary>
        /// Makes a detector trace with dBm amplitudes and an x axis in hertz, shown with the mega
        /// prefix. It attaches the units update callback, applies the current power-unit format and
        /// adds marker search; the caller is responsible for adding the cell as a child.
        /// </summary>
        WaveformCell CreateTraceCell(string name, ITraceParameters trace, ResultLimitInformation info)
        {
            ImplicitXWaveform wf = new ImplicitXWaveform(0, false);
			wf.InitializeDynamicYUnits(new AmplitudeConverter(), UnitsType.dBm);
            wf.XUnitsInternal = UnitsType.Hz;
            WaveformCell wc =  new WaveformCell( ISDB, name, wf,
				MarkerX.Frequency, trace, info);

            wc.SetXDisplayAttributes(new DisplayAttributes(string.Empty,
                UnitsType.Hz, MetricPrefix.M, RoundMode.Decimal, 0));
            wc.UpdateFunction = UpdateTraceWaveform;
            UpdateTraceVerticalUnits(wc);
            wc.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);

            return wc;
        }

        private void UpdateTraceWaveform(Cell _this)
        {
            // Reformats only when the power-units value changed; any other change reason leaves
            // the display attributes as they are. A cell that is not a WaveformCell is ignored.
            if (ISDB.CellChangeReasonIncludes(Parameters.PowerUnits as EnumCell<AnalysisPowerUnits>, ChangeReason.ValueChanged))
            {
                WaveformCell wc = _this as WaveformCell;
                if (wc != null)
                {
                    UpdateTraceVerticalUnits(wc);							
                }
            }
		}

        private void UpdateTraceVerticalUnits(WaveformCell wc)
        {
	        // Defaults
	        UnitsType	    units		        = UnitsType.None;
	        MetricPrefix	metricPrefix	    = MetricPrefix.None;
	        RoundMode	    roundMode		    = RoundMode.Decimal ;
            int		        fixDecsRight	    = 0;

            AnalysisPowerUnits powerUnits = Parameters.PowerUnits.Value;

            // The helper maps the current power-units selection to units, metric prefix, rounding
            // mode and decimal places, and these become the Y axis format.
            PowerUnitsFormatHelper.GetFormatParameters(powerUnits,
                out units, out metricPrefix, out roundMode, out fixDecsRight);

            wc.SetYNumericDisplayAttributes(units, metricPrefix, roundMode, fixDecsRight);
        }

        private void UpdateBitmap(Cell _this)
        {
            // Uses the same gate as UpdateTraceWaveform: it acts only on a power-units value
            // change, and only on a DPxBitmapResultCell.
            if (ISDB.CellChangeReasonIncludes(Parameters.PowerUnits as EnumCell<AnalysisPowerUnits>, ChangeReason.ValueChanged))
            {
                DPxBitmapResultCell bitmap = _this as DPxBitmapResultCell;
                if (bitmap != null)
                {
					UpdateBitmapVerticalUnits(bitmap);                            
                }
            }
        }

		private void UpdateBitmapVerticalUnits(DPxBitmapResultCell bitmap)
		{
			// Defaults
			UnitsType		units			    = UnitsType.None;
			MetricPrefix	metricPrefix	    = MetricPrefix.None;
			RoundMode		roundMode		    = RoundMode.Decimal ;
            int		        fixDecsRight	    = 0;

            AnalysisPowerUnits powerUnits = Parameters.PowerUnits.Value;

            PowerUnitsFormatHelper.GetFormatParameters(powerUnits,
                out units, out metricPrefix, out roundMode, out fixDecsRight);
			
			// The bitmap's own short name is kept as the label; units and rounding come from the
			// power-units mapping.
			bitmap.SetAmplitudeDisplayAttributes(new DisplayAttributes(
				bitmap.ShortName, units, metricPrefix, roundMode, fixDecsRight));
		}


        /// <summary>
        /// Typed view of m_paramCells used by every method here that reads parameters.
        /// </summary>
        private IDPSAParameters Parameters { get { return m_paramCells; } }
	
        #endregion Private Members

        #region Constants
        /// <summary>
        /// File extensions exposed through the static properties above. Static field initializers
        /// run before the static constructor body, so these values are set before any use.
        /// </summary>
        static private string s_traceFileExtension = "dpt";
        static private string s_mathTraceFileExtension = "dpm";
        static private string s_bitmapTraceFileExtension = "dpx";
        #endregion
    }
}
