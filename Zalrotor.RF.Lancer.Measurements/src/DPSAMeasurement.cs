using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// Digital Phosphor Spectrum Analysis class.
	/// </summary>
	internal class DPSAMeasurement : MeasurementBase, IDPSAMeasurement
	{
		/// <summary>The measurement information.</summary>
		private static MeasurementViewInformation s_info;

		/// <summary>The measurement id.</summary>
		private static string s_measurementId = "dpsa";

		#region Private Members
		/// <summary>The supported source list, for now settings should be null until properly implemented.</summary>
		private static Type[] s_supportSources =
		{
			typeof(ICTSourceSettings),
			typeof(IRFInputSourceSettings)
		};

		/// <summary>Center frequency for current setup</summary>
		private double center;

		/// <summary>Span width for current setup</summary>
		private double span;

		/// <summary>Start frequencey for current setup</summary>
		private double startF;

		/// <summary>Stop frequencey for current setup</summary>
		private double stopF;

		/// <summary>Reference level for bitmap display in Amplitude units. </summary>
		private double refLevel;

		/// <summary>Is log scaling selected?</summary>
		private bool logMode;

		/// <summary>Reference level in the user units selected in the UI.</summary>
		private double refLevelInUserUnits;

		/// <summary>The reference level equivalent in the DPX API Amplitude values.</summary>
		private double bitmapTOGReference;

		/// <summary>The dB per div for the bitmap display when using LOG scaling.</summary>
		private double dBPerDiv;

		/// <summary>Current resolution bandwidth</summary>
		private double rbw;

		/// <summary>Maximum resolution bandwidth without dithering for best possible SFDR</summary>
		private double rbwMax;

		/// <summary>Is resolution bandwidth auto coupled?</summary>
		private bool rbwAuto;

		/// <summary>The plan for tuning, stitching and layout for the current setup</summary>
		private DPxTuningPlan plan;

		/// <summary>Is the current parameter combination valid?</summary>
		private bool validSetup;

		/// <summary>Set to true when processing of the last frame begins, and to false when processing of the last frame completes.</summary>
		private bool processingLastFrameOfStitch;

		/// <summary>Set to true when processing of the first frame begins, and to false when processing of the first frame completes.</summary>
		private bool processingFirstFrameOfStitch;

		/// <summary>The bit map power units.</summary>
		private AnalysisPowerUnits units;

		/// <summary>Is dot persistence enabled?</summary>
		private bool dotPersistenceEnabled;

		/// <summary>The type of dot persistence: infinite or variable.</summary>
		private DotPersistenceType dotPersistenceType;

		/// <summary>The the amount of decay time time for a variable dot persistence.</summary>
		private double dotPersistenceDecayTime;

		/// <summary>The buffer that will be used to hold density values.</summary>
		private float[] dpxDensityBuffer;

		/// <summary>The buffer that will be used to hold raw hits.</summary>
		private ushort[] dpxRawHitsBuffer;

		/// <summary>The value for a single hit in a density bitmap.</summary>
		private uint hitValue;

		/// <summary>How many points are there in trace buffer.</summary>
		private int dpxTraceLength;

		/// <summary>Is trace independency supported?</summary>
		private bool traceIndependence;

		/// <summary>An aggregate collection of the traces being supported</summary>
		private IImplicitFrequencySpectrumTrace[] traces = new SpectrumTrace[3];

		/// <summary>The Math Trace</summary>
		private SpectrumMathTrace mathTrace = new SpectrumMathTrace();

		/// <summary>Scratch space for reading trace data</summary>
		private FloatArray traceArray1;

		/// <summary>Scratch space for reading trace data</summary>
		private FloatArray traceArray2;

		/// <summary>Scratch space for reading trace data</summary>
		private FloatArray traceArray3;

		/// <summary>How many trace points spaning across trace range displayed on waveform display</summary>
		private int tracePointsPerPixel = 1;

		/// <summary>Hardware can support multi-acqusition for stitching</summary>
		private bool supportsStitching;

		/// <summary>Setup object to compute and expedite SifitchingSweep trace measurement</summary>
		private IRFInputSourceSignalPath spo;

		/// <summary>Is old signal path selection valid?</summary>
		private bool oldSignalPathSelectionValid;

		/// <summary>If needed to change, which old signal path selection type</summary>
		private SignalPathSelection oldSignalPathSelection;

		/// <summary>Whether or not the one shot parameters need to be pushed</summary>
		private bool tweak;

		/// <summary>Instrument Information</summary>
		private IRSASystem system = null;
		#endregion
		#region DPX Parameter and Result cells

		/// <summary>The collection of cells for this measurement.</summary>
		private DPSACells cells = null;
		#endregion
		/// <summary>Cell list value changed notification.</summary>
		private IsdbNotifyHelper helper;

		#region Local Cells
		/// <summary>Parameter cell grouping</summary>
		private DPSAParameterCells m_paramCells = null;
		#endregion

		#region DAL Parameters
		/// <summary>Maximum bitmap width we support.</summary>
		private int dpxMaxBitmapWidth;

		/// <summary>The bitmap height being used by the source.</summary>
		private int dpxBitmapHeight;

		/// <summary>Is the source running in density mode?</summary>
		private bool dpxDensityMode;
		#endregion

		/// <summary>Method used to get the information needed to initialize the measurement.</summary>
		/// <param name="system">The system wide services.</param>
		public DPSAMeasurement(IRSASystem system)
			: base(system)
		{
			logMode = true;
			rbwAuto = true;

			// Default dot persistence to on with a hit value of 1
			dotPersistenceEnabled = true;
			hitValue = 1;

			this.system = system;
			MakeDisposable(helper = new IsdbNotifyHelper());
		}

		/// <summary>
		/// Static Initializer.
		/// </summary>
		static DPSAMeasurement()
		{
			Icon icon = GetIcon(typeof(DPSAView), "Zalrotor.RF.Lancer.Measurements.Measurements.DPSA.HI.dpsa.ico");
			s_info = new MeasurementViewInformation(s_measurementId, 0, "DPX Spectrum", icon, true);
		}

		#region Properties

		/// <summary>
		/// Gets the measurement information.
		/// </summary>
		/// <value>The measurement information.</value>
		internal static MeasurementViewInformation Information
		{
			get
			{
				return s_info;
			}
		}

		/// <summary>
		/// Gets the measurement id.
		/// </summary>
		/// <value>The measurement id.</value>
		internal static string MeasId
		{
			get
			{
				return s_measurementId;
			}
		}

		/// <summary>
		/// Gets the measurement type.
		/// </summary>
		/// <value>The measurement type.</value>
		public override IMeasurementViewInformation Type
		{
			get
			{
				return DPSAMeasurement.Information;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this measurement supports Spectrum Overview.
		/// </summary>
		/// <value><c>true</c> if this instance is spectrum overview; otherwise, <c>false</c>.</value>
		public override bool IsSpectrumOverview { get { return supportsStitching; } }

		/// <summary>
		/// Gets the supported sources of this measurement.
		/// </summary>
		/// <value>The supported sources of this measurement.</value>
		public override Type[] SupportedSourcesSettings { get { return s_supportSources; } }
		#endregion

		/// <summary>
		/// Reset the displayed traces.
		/// </summary>
		public override void ResetTraces()
		{
			// trigger reset on the host first, so there will be a baseline for detecting change
			OnBitmapResetProcessing(null, EventArgs.Empty);

			foreach (IImplicitFrequencySpectrumTrace trace in traces)
			{
				trace.Reset(dpxTraceLength, startF, stopF);
			}

			mathTrace.Reset(dpxTraceLength);
		}

		/// <summary>
		/// When a new source is added.
		/// </summary>
		/// <param name="source">The source object.</param>
		/// <param name="sourceSettings">The settings for the source object.</param>
		public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
		{
			base.AddSource(source, sourceSettings);

			IRFInputSourceSettings rf = sourceSettings as IRFInputSourceSettings;
			if (rf != null)
			{
				m_paramCells.SourceSettings = rf;
			}

			ICTSourceSettings ct = sourceSettings as ICTSourceSettings;
			if (ct != null)
			{
				IFrequencyDPSACapabilities capabilites = ct.FrequencyDPSACapabilities;

				// Get the parameter values from the source that are needed so we can configure the measurement correctly.
				dpxMaxBitmapWidth = (int)capabilites.MaxBitmapWidth;
				dpxBitmapHeight = (int)capabilites.BitmapHeight;
				dpxDensityMode = capabilites.SupportDPxDensity;

				// Get the list of available trace options
				int[] tracePointsPerPixel = capabilites.AvailableTracePointsPerPixel;

				// Configure the cell in the parameters object to update the selection list.
				Parameters.ConfigureSupportedTracePoints(tracePointsPerPixel, dpxMaxBitmapWidth);
				Parameters.SetMaxBitmapWidth(dpxMaxBitmapWidth);

				// Assume the default trace points per pixel is the first item on the list.
				dpxTraceLength = ComputeTracePoints(tracePointsPerPixel[0]);

				traceIndependence = capabilites.IndependentMaxMinHold;
				Parameters.Traces.SupportsIndependentTraces.Value = traceIndependence;

				supportsStitching = capabilites.SupportsStitching;
				Parameters.SupportsStitching.Value = supportsStitching;
				Parameters.SupportsDensity.Value = dpxDensityMode;

				m_paramCells.FreqDPSASettings = ct.FrequencyDPSA;
			}

			IRFInputSourceSettings rfSettings = sourceSettings as IRFInputSourceSettings;
			if (rfSettings != null)
			{
				Parameters.SourceSettings = rfSettings;
			}
		}

		/// <summary>
		/// When a source is deleted. Should reset the any setup related to that source.
		/// </summary>
		/// <param name="source">The source object.</param>
		public override void RemoveSource(IAcquisitionSourceInternal source)
		{
			IRFInputSourceSettings result = source.GetSourceSettingsObject(Analysis.ID) as IRFInputSourceSettings;
			if (result != null)
			{
				m_paramCells.SourceSettings = null;
			}

			base.RemoveSource(source);
		}

		/// <summary>
		/// Gets a value indicating whether UI settings have changed relating to source settings.
		/// </summary>
		public override bool ParametersForSettingsChanged
		{
			get
			{
				// ParametersForSettingsChanged resets the flag, call them all
				bool result = m_paramCells.DensityBoxChanged;
				// The flag is read first, because reading it resets it. If it were placed after
				// the || it would be skipped whenever the base already reports a change.
				return base.ParametersForSettingsChanged || result;
			}
		}

		/// <summary>
		/// Gets DPSA parameter cells
		/// </summary>
		/// <value>The DPSA mesurement result cells tree parameter.</value>
		public IDPSAParameters Parameters
		{
			get { return cells.ParameterCells; }
		}

		/// <summary>
		/// Gets Spectrogram mesurement result cells tree parameter
		/// </summary>
		/// <value>The DPSA mesurement result cells tree node.</value>
		public IDPSAResults Results
		{
			get
			{
				return cells.ResultCells;
			}
		}

		#region Methods
		/// <summary>
		/// Sets up measurement for acquisition. This will be called at the start of each acquisition.
		/// Invalid combinations of ACP analysis bandwidth and main channel bandwidth are rejected. Upon
		/// return the cell of acqLengthSec will contain the proper value.
		/// The user will not see these settings. They are used for processing.
		/// </summary>
		public override void Setup()
		{
			base.Setup();

			TraceProcessing[] traceProcessings = new TraceProcessing[traces.Length];

			ICTSourceSettings ctSettings = GetCTSettings();
			IRFInputSourceSettings rfSettings = GetRFSettings();

			if (ctSettings != null && rfSettings != null)
			{
				// Ensure the user can't select invalid combinations of rbw/span by forcing continuous mode.
				ctSettings.Mode.Value = ContinuousTimeMode.FrequencyDPSA;

				bool freeRun = true;
				double verticalOffset = 0;
				bool resetTraceAfterEachStitching;
				double dwellTime = 0;
				double updateRate = 0;
				double bitmapTOGValue;
				double bitmapVertScale;
				double desiredRBW;

				// Setup the signal path based off of the user settibgs
				using (ITransaction transaction = Sys.ISDB.BeginTransaction())
				{
					freeRun = !Parameters.ShowOnlyTriggerFrames.Value;

					center = Parameters.CenterFrequency.Value;
					Parameters.CenterFrequency.ToString();
					span = Parameters.Span.Value;

					startF = Parameters.StartFrequency.Value;
					stopF = Parameters.StopFrequency.Value;

					rbw = Parameters.ResolutionBandwidth.Value;
					rbwMax = cells.ParameterCells.MaxAutoRBW;
					rbwAuto = Parameters.ResolutionBandwidth.Auto;

					refLevel = SystemParameters.RFReferenceLevel.GetValue(UnitsType.dBm);
					refLevelInUserUnits = SystemParameters.RFReferenceLevel.Value;
					units = SystemParameters.PowerUnits.Value;

					logMode = cells.ParameterCells.LogMode;

					// In log mode, the host density bitmap always shows no change by setting the reference to the
					// bitmap top of graph value. In linear mode the host density bitmap will show a change if the RL is
					// changed.
					bitmapTOGReference = logMode ? Parameters.TopOfGraph.Value : SystemParameters.RFReferenceLevel.Value;
					dBPerDiv = Parameters.dBPerDiv.Value;
					verticalOffset = Parameters.TopOfGraph.Value;

					bitmapTOGValue = Parameters.TopOfGraph.Value;
					bitmapVertScale = Parameters.VertScale.Value;

					updateRate = Parameters.UpdateRate.Value;
					double spanToRBWRatio = Parameters.SpanToRBWRatio.Value;

					desiredRBW = (Parameters as DPSAParameterCells).DesiredResolutionBandwidth;

					// an automatic dwell time is requested by setting the dwell time to zero.
					dwellTime = Parameters.DwellTime.Auto ? 0 : Parameters.DwellTime.Value;

					IDPSABitmapParameters bm = Parameters.Traces.BitmapTrace;
					dotPersistenceEnabled = bm.DotPersistenceEnable.Value;
					dotPersistenceType = bm.DotPersistence.Value;
					dotPersistenceDecayTime = bm.VariableDotPersistence.Value;
					if (!dpxDensityMode)
					{
						// Without density mode, the source's decay time uses a different scale, so
						// the user value is divided by 20 before it is sent.
						dotPersistenceDecayTime /= 20;
					}

					// Maps the bitmap intensity setting linearly onto an integer hit value: an
					// intensity of 1 gives 20.667 - 19.667 = 1, and an intensity of 2 gives 41.333
					// - 19.667 = 21.67, which rounds to 22. The cast to uint assumes the rounded
					// result is never negative, so intensities below about 0.95 are outside the
					// range this formula is written for.
					hitValue = (uint)Math.Round(bm.Intensity.Value * 20.666666666666668 - 19.666666666666668);

					traces[0].Detection = Parameters.Traces.Trace1.Detection.Value;
					traces[1].Detection = Parameters.Traces.Trace2.Detection.Value;
					traces[2].Detection = Parameters.Traces.Trace3.Detection.Value;

					traceProcessings[0] = Parameters.Traces.Trace1.MultiTraceProcessing.Value;
					traceProcessings[1] = Parameters.Traces.Trace2.MultiTraceProcessing.Value;
					traceProcessings[2] = Parameters.Traces.Trace3.MultiTraceProcessing.Value;
					resetTraceAfterEachStitching = (Parameters.Traces.MaxTrace.MultiTraceProcessing.Value == TraceProcessing.None);

					// Inverts ComputeTracePoints: the trace-points setting is always of the form n
					// * (width - 1) + 1, so subtracting 1 and dividing by (width - 1) recovers n.
					// For example, with a width of 801 and 1601 points, (1601 - 1) / 800 = 2.
					tracePointsPerPixel = ((int)Parameters.DPxTracePoints.Value - 1) / (dpxMaxBitmapWidth - 1);

					mathTrace.LeftOperand = GetSelectedWaveform(Parameters.Traces.MathTrace.LeftOperand.Value);
					mathTrace.RightOperand = GetSelectedWaveform(Parameters.Traces.MathTrace.RightOperand.Value);
				}

				spo = GetSignalPathObject(rfSettings);
				spo.MeasurementBandwidth = rbw;
				IRFInputSourceSignalPathHighestSFDRSettings defaultSB = spo as IRFInputSourceSignalPathHighestSFDRSettings;
				if (defaultSB != null)
				{
					defaultSB.NoiseFloorImprovement = 0;
					defaultSB.IsSignalModulated = false;
				}

				spo.SignalPathAlgorithm = SignalPathAlgorithm.SingleAcquisitionMultipleAcquisitionRef;
				rfSettings.SetSignalPathObject(spo);

				IInteractiveSignalPath isps = spo as IInteractiveSignalPath;
				if (isps != null)
				{
					isps.SettingsChangeFunction = TweakSignalPathSettingsChange;
				}

				// If we need to push the one shot parameters again then change the dither
				// setting to the oposite value and then back to reset them.
				if (tweak)
				{
					DitherControl d = rfSettings.DitherControl.Value;
					// Auto is toggled to AutoOn and anything else is toggled to Auto, so the
					// intermediate value always differs from d.
					rfSettings.DitherControl.Value = d == DitherControl.DoNotCare ? DitherControl.On : DitherControl.DoNotCare;
					rfSettings.DitherControl.Value = d;
					tweak = false;
				}

				ctSettings.FrequencyDPSA.FreeRun.Value = freeRun;

				// Configure all the supported traces
				for (int i = 0; i < traces.Length; i++)
				{
					DPxTraceDetection detect;
					switch (traces[i].Detection)
					{
						case TraceDetection.NegativePeak:
							detect = DPxTraceDetection.Min;
							break;
						case TraceDetection.PositivePeak:
							detect = DPxTraceDetection.Max;
							break;
						case TraceDetection.Average:
							detect = DPxTraceDetection.Sum;
							break;
						default:
							detect = DPxTraceDetection.Max;
							break;
					}

					if (traceIndependence)
					{
						ctSettings.FrequencyDPSA.ConfigureTrace(i, detect, traceProcessings[i] == TraceProcessing.Hold);
					}

					switch (traceProcessings[i])
					{
						case TraceProcessing.None:
							{
								traces[i].MultiTraceProcessing = TraceProcessing.None;
								break;
							}

						case TraceProcessing.MinHold:
							{
								traces[i].MultiTraceProcessing = TraceProcessing.MinHold;
								break;
							}

						case TraceProcessing.Hold:
							{
								// Pulse accumulation becomes Max on the host when the trace uses
								// max detection, and Avg for the other detectors, including min
								// detection.
								traces[i].MultiTraceProcessing = detect == DPxTraceDetection.Max ? TraceProcessing.MaxHold : TraceProcessing.Average;
								break;
							}

						default:
							{
								traces[i].MultiTraceProcessing = TraceProcessing.None;
								break;
							}
					}
				}

				if (!traceIndependence)
				{
					// When traces are not independent, the source clears min/max between stitches
					// only if the max trace does no multi-trace processing.
					ctSettings.FrequencyDPSA.AutoResetMinMaxTrace.Value = resetTraceAfterEachStitching;
				}

				dpxTraceLength = ComputeTracePoints(tracePointsPerPixel);
				if (traceArray1 == null)
				{
					traceArray1 = new FloatArray(dpxTraceLength);
					traceArray2 = new FloatArray(dpxTraceLength);
					traceArray3 = new FloatArray(dpxTraceLength);
				}
				else if (traceArray1.Count != dpxTraceLength)
				{
					traceArray1.Count = dpxTraceLength;
					traceArray2.Count = dpxTraceLength;
					traceArray3.Count = dpxTraceLength;
				}

				// Now we are ready for tuning planning 
				double requestedFreqSpan;
				double dpxFreqSpan;
				double analysisBW;
				rfSettings.GetSampleFreqAndSpanLimit(span, center, out requestedFreqSpan, out dpxFreqSpan, out analysisBW);
				
				// Determine if a special minimum case applies.
				bool useSpecialMin = span > dpxFreqSpan;
				
				double constTime = 4.7;
				// Each stitch should use at most 80% of the hardware span, and must also leave 4.7
				// RBW of margin inside it. With a 40 MHz span and a 1 MHz RBW, this gives min(32,
				// 35.3) = 32 MHz.
				double minForGoodSFDR = Math.Min(dpxFreqSpan * 0.8, dpxFreqSpan - (constTime * desiredRBW));
				double specialMin = useSpecialMin ? minForGoodSFDR : span;
				// Just over half of the hardware span. Every stitch must cover more than half of
				// what it acquires, otherwise edge points would be squeezed out.
				double absMin = dpxFreqSpan * 0.50001;
				
				// Do not drop below the (still good) 50.0001% since some points could get squished off the edge.
				specialMin = specialMin < absMin ? absMin : specialMin;
				
				// do not use more space than the hardware can provide
				plan = DPxTuningPlan.Create(span, dpxFreqSpan, specialMin, dpxMaxBitmapWidth, dpxTraceLength);
				validSetup = plan != null;
				MeasurementStatusCondition(StatusEnum.InvalidSettings.AsInt(), !validSetup, "Invalid Setup");
				
				if (!validSetup)
				{
					ClearResults();

					// Restore the source center frequency
					rfSettings.CenterFrequency.Value = center;
					rfSettings.MultipleAcquisitions.Value = false;
				}
				else
				{
					// make sure buffer is wide enough for all the stitches
					int bufferSize = plan.ColumnsPerStitch * dpxBitmapHeight;
					if (dpxDensityMode)
					{
						// Sized to one stitch's columns times the bitmap height. The buffer is
						// reallocated only when that size changes, so repeated setups with the
						// same plan reuse it.
						if (dpxDensityBuffer == null || dpxDensityBuffer.Length != bufferSize)
						{
							dpxDensityBuffer = new float[bufferSize];
						}
					}
					else
					{
						if (dpxRawHitsBuffer == null || dpxRawHitsBuffer.Length != bufferSize)
						{
							dpxRawHitsBuffer = new ushort[bufferSize];
						}
					}

					// Pretend the previous stitch just finished, so that the next call programs
					// the first stitch's center frequency instead of returning early.
					processingLastFrameOfStitch = true;
					SetupForNextMultiAcquisition();

					// Must come from the same plan that programs the source, so that the framework
					// requests exactly one acquisition per stitch.
					SetNumberAcquisitionsNeeded(plan.StitchCount);

					ctSettings.CTMultipleAcquisitions.Value = plan.MultiAcq;

					rfSettings.MultipleAcquisitions.Value = plan.MultiAcq;
					ctSettings.FrequencyDPSA.Span.Value = plan.Span;
					rfSettings.Span.Value = plan.Span;

					// Set up the constant part of the acquisition
					ctSettings.FrequencyDPSA.PixelCount.Value = plan.ColumnsPerStitch;
					ctSettings.FrequencyDPSA.Stitching.Value = plan.MultiAcq;
					ctSettings.FrequencyDPSA.TracePointsPerPixel.Value = tracePointsPerPixel;
					ctSettings.FrequencyDPSA.UpdateRate.Value = updateRate;
					ctSettings.FrequencyDPSA.DwellTime.Value = dwellTime;

					// Disable or enable dithering based on the rbw
					rfSettings.DitherControl.Value = rbw > rbwMax ? DitherControl.DoNotCare : DitherControl.On;

					// Use the existing reference level
					ctSettings.FrequencyDPSA.ReferenceLevel.Value = refLevel;

					// Now compute the correct vertical scale and offset
					double vertScale = 0; // abstracted vertical scale in amplitude units
					double verticalOffsetDB = 0; // vertical offset in dB
					if (logMode)
					{
						// Ten vertical divisions, so 10 dB/div gives a 100 dB scale. The offset is
						// how far the top of graph sits below the reference level in user units.
						vertScale = dBPerDiv * 10; // log scale spans 10 divisions
						verticalOffsetDB = refLevelInUserUnits - verticalOffset; // the offset is the RL expressed in user units - the TOG which is the bitmap RL
					}
					else
					{
						vertScale = bitmapVertScale;
						// In linear mode the offset is the bottom of the graph, which is the top
						// of graph minus the full vertical scale.
						verticalOffsetDB = bitmapTOGValue - bitmapVertScale;
					}

					ctSettings.FrequencyDPSA.VerticalScale.Value = vertScale;
					ctSettings.FrequencyDPSA.BitMapPowerUnits.Value = units;
					ctSettings.FrequencyDPSA.VerticalOffset.Value = verticalOffsetDB;

					if (dotPersistenceEnabled)
					{
						if (dotPersistenceType == DotPersistenceType.Variable)
						{
							ctSettings.FrequencyDPSA.DecayTime.Value = dotPersistenceDecayTime; // controls exponential decay slightly below 1.0
						}
						else
						{
							// Infinite persistence uses the maximum decay time
							IReadOnlyNumericSetting decaySettings = ctSettings.FrequencyDPSA.DecayTime;
							double minDecay, maxDecay;
							// Infinite persistence is expressed as the largest decay time that the
							// source accepts, and no persistence as the smallest.
							decaySettings.GetRange(out minDecay, out maxDecay);

							ctSettings.FrequencyDPSA.DecayTime.Value = maxDecay;
						}
					}
					else
					{
						// Without dot persistence use the minimum decay time
						IReadOnlyNumericSetting decaySettings = ctSettings.FrequencyDPSA.DecayTime;
						double minDecay, maxDecay;
						decaySettings.GetRange(out minDecay, out maxDecay);

						ctSettings.FrequencyDPSA.DecayTime.Value = minDecay;
					}

					// This must be set after vertical scale and offsets are set
					ctSettings.FrequencyDPSA.DPScale.Value = hitValue;
				}
			}

			// Set the analysis length to a small value for Free Run
			SetAnalysisLength(0.000001, 0);
		}

		/// <summary>
		/// Internal method for processing records. This enables the collection measurements to create overloaded
		/// ProcessRecord methods.
		/// </summary>
		/// <param name="dataSourceType">Type of the data source.</param>
		/// <param name="dataSourceIndex">Index of the data source.</param>
		/// <param name="recordSets">A collection of record sets.</param>
		/// <param name="recordInfo">The record information object, containing the record sequence number, record set index and record index.</param>
		/// <param name="singleShot">Whether this is a single record or an acquisition with many records.</param>
		/// <param name="recordSet">If RecordSet should be used (the default)</param>
		/// <param name="lastInRecordSet">Indicates whether we are processing the last record in the RecordSet.  If it's the
		/// last Record, the record Index will be incremented.  If we're processing a single Record, the return value
		/// should always be set to true.</param>
		/// <returns>The process data result.</returns>
		protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
		{
			lastInRecordSet = true;

			IRecord rec = GetRecordFromRecordset(recordSets, recordInfo, recordSet, span);
			if (rec == null)
			{
				return ProcessDataResult.ErrorEncountered;
			}

			IFrequencyDPSAData frequencyDPSAData = null;

			ICTSourceDataRecord sourceRecord = rec as ICTSourceDataRecord;
			if (sourceRecord == null)
			{
				return ProcessDataResult.ErrorEncountered;
			}

			if ((sourceRecord.DataTypesAvailable & DataAvailable.FrequencyDPSA) != 0)
			{
				frequencyDPSAData = sourceRecord.FrequencyDPSAData;
				if (frequencyDPSAData == null)
				{
					return ProcessDataResult.ErrorEncountered;
				}
			}
			else
			{
				return ProcessDataResult.ErrorEncountered;
			}

			// Defaults for invalid plans
			AcquisitionTimeSpan timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
			double displayStart = startF;
			double displayStop = stopF;
			bool gotBitmap = false;
			double displayTop;
			double displayPerDiv;
			bool complete = true;

			if (validSetup)
			{
				// Default to completing when possible.
				// And to finishing the stitching manager
				complete = plan.IsFinalStitch;

				// Check if we're in the last frame (capture) of the stitch.
				processingLastFrameOfStitch = frequencyDPSAData.LastFrame;

				// If multi-capture measurement, wait for final stitch finish before consider last frame of whole measurement finish
				if (plan.MultiAcq)
				{
					// If stitching is supported, only mark complete if this is the last frame of the last stitch.
					complete = complete && processingLastFrameOfStitch;
				}

				// Extract the scratch areas for traces that we don't need to keep around any more
				int validPoints = plan.CurrentStitch.ValidPointCount;
				// Shrinks the scratch arrays to the valid points of the current stitch, so that
				// only those points are copied and then stitched into the display.
				traceArray1.Count = validPoints;
				traceArray2.Count = validPoints;
				traceArray3.Count = validPoints;

				if (traceIndependence)
				{
					frequencyDPSAData.GetTrace(0, traceArray1, plan.CurrentStitch.FirstValidPoint);
					frequencyDPSAData.GetTrace(1, traceArray2, plan.CurrentStitch.FirstValidPoint);
					frequencyDPSAData.GetTrace(2, traceArray3, plan.CurrentStitch.FirstValidPoint);
				}
				else
				{
					frequencyDPSAData.GetMaximumTrace(traceArray1);
					frequencyDPSAData.GetMinimumTrace(traceArray2);
					frequencyDPSAData.GetAverageTrace(traceArray3);
				}

				using (ITransaction transaction = Sys.ISDB.BeginTransaction())
				{
					IDPSABitmapResult bitmap = Results.DPSAMatrix;
					ICTDataSettings ctSettings = sourceRecord.GetDataSettingsObject() as ICTDataSettings;

					double verticalOffset = ctSettings.FrequencyDPSADataSettings.VerticalOffset;
					double vertScale = ctSettings.FrequencyDPSADataSettings.VerticalScale;

					if (logMode)
					{
						displayTop = refLevelInUserUnits - verticalOffset;
						// A zero scale from the source would give a zero per-division value, so 10
						// dB/div is used instead.
						displayPerDiv = (vertScale == 0) ? 10 : (vertScale / 10);
					}
					else
					{
						if (vertScale == 0)
						{
							displayTop = refLevelInUserUnits;
							displayPerDiv = (refLevelInUserUnits - verticalOffset) / 10;
						}
						else
						{
							displayTop = verticalOffset + vertScale;
							displayPerDiv = vertScale / 10;
						}
					}

					if (dpxDensityMode)
					{
						gotBitmap = frequencyDPSAData.GetBitMap(dpxDensityBuffer); 
						if (gotBitmap)
						{
							// Currently the capture still need fro normalized by number of waveform per frame to make even density to help operator
							// to see the signal better.  The customer base on this normalization to do limit test which is not correct, they 
							// should apply scaling factor as well as the number of waveforms per capture.  To fix this problem, we normalize the 
							// density now before passing to host.  This scaling factor variable will have to update for multiple frame captures.
							float densityNormFactor = 1.0f / (float)(this.hitValue * (frequencyDPSAData.WaveformsPerFrame * frequencyDPSAData.MaxBitmapDensityCompensationFactor));

							// When in Infinite Persistence, decay factor should be 1 and total frames in 0,
							// so adjust the scaling factor to avoid frequency processing
							ulong totalFrames = frequencyDPSAData.TotalFrames;
							double decayFactor = ctSettings.FrequencyDPSADataSettings.DecayFactor;
							if (dotPersistenceEnabled || decayFactor == 1.0)
							{
								// With infinite persistence, or a decay factor of exactly 1,
								// frames add up with no decay, so dividing by the frame count
								// gives the average.
								if (dotPersistenceType == DotPersistenceType.Infinite || decayFactor == 1.0)
								{
									densityNormFactor /= (float)(totalFrames);
								}
								else
								{
									if (dotPersistenceType == DotPersistenceType.Variable && decayFactor > 0.0) 
									{
                                        // Multipled the scale correction factor
										densityNormFactor *= (float)((1 - decayFactor) / (1 - System.Math.Pow(decayFactor, (double)totalFrames)));
									}
								}
							}

							// If multiframe mode, there are no strict framebased multiplier coming from Host so we have to ourselves 
							// normalize by dividing down waveforms per frame.
							DPxBitmapProcessing.NormalizeDensity(densityNormFactor, dpxDensityBuffer, dpxDensityBuffer.Length);

							// Ensure this stitch has actualy results
							DPxStitch stitch = plan.CurrentStitch;
							// A stitch whose center lies outside the source's tunable range has no
							// real data. It still advances the plan, but it must not overwrite the
							// bitmap or the traces.
							if (IsStitchValid(stitch))
							{
                                bitmap.SetBitmapValue(dpxDensityBuffer, dpxBitmapHeight, dpxMaxBitmapWidth, plan.ColumnsPerStitch, stitch.ValidColumnCount, stitch.FirstValidColumn, stitch.DestinationColumnOffset, displayStart, displayStop, displayTop, displayPerDiv, units);
                            }
						}
					}
					else
					{
						// select this bitmap to change the result cells, array variable is reset since waveform changed
						gotBitmap = frequencyDPSAData.GetBitMap(dpxRawHitsBuffer);
						if (gotBitmap && IsStitchValid(plan.CurrentStitch))
						{
							bitmap.SetBitmapValue(dpxRawHitsBuffer, dpxBitmapHeight, dpxMaxBitmapWidth, displayStart, displayStop, displayTop, displayPerDiv, units);
						}
					}

					IDPSATraces tracesParams = Parameters.Traces;
					bool maxEnabled = tracesParams.MaxTrace.Enable.Value;
					bool minEnabled = tracesParams.MinTrace.Enable.Value;
					bool avgEnabled = tracesParams.AvgTrace.Enable.Value;

					if (tracesParams.MathTrace.Enable.Value)
					{
						TraceSelection left = tracesParams.MathTrace.LeftOperand.Value;
						TraceSelection right = tracesParams.MathTrace.RightOperand.Value;

						// A trace used as a math operand must keep updating even when its own
						// display is turned off, or the math result would go stale.
						maxEnabled |= left == tracesParams.MaxTrace.Trace || right == tracesParams.MaxTrace.Trace;
						minEnabled |= left == tracesParams.MinTrace.Trace || right == tracesParams.MinTrace.Trace;
						avgEnabled |= left == tracesParams.AvgTrace.Trace || right == tracesParams.AvgTrace.Trace;
					}

					// Stitch trace into actual display buffer
					int destinationOffset = plan.CurrentStitch.DestinationPointOffset;

					// On a stitch's first frame the traces start a new pass. A single acquisition
					// always begins a new pass.
					bool begin = !plan.MultiAcq || processingFirstFrameOfStitch;
					if (IsStitchValid(plan.CurrentStitch))
					{
						traces[0].AddSpectrum(traceArray1, destinationOffset, timeSpan, maxEnabled, complete, begin);
						traces[1].AddSpectrum(traceArray2, destinationOffset, timeSpan, minEnabled, complete, begin);
						traces[2].AddSpectrum(traceArray3, destinationOffset, timeSpan, avgEnabled, complete, begin);
					}

					// Now handle the math trace
					bool mathEnabled = tracesParams.MathTrace.Enable.Value;
					SpectrumMathTrace.ComputeStatus mathResult = mathTrace.ComputeMathResult(timeSpan, mathEnabled);

					// Flag failures
					bool mathFail = mathEnabled && (mathResult == SpectrumMathTrace.ComputeStatus.InvalidOperands);
					bool pointsMismatch = mathEnabled && (mathResult == SpectrumMathTrace.ComputeStatus.PointsMismatch);

					MeasurementStatusCondition(StatusEnum.MathTraceOperandInvalid.AsInt(), mathFail);
					MeasurementStatusCondition(StatusEnum.MathTraceResultInvalid.AsInt(), pointsMismatch);

					// Check current stitch final result completion
					for (int i = 0; i < traces.Length; i++)
					{
						if (traces[i].Enabled && !traces[i].FullResultsComplete)
						{
							// The plan may be on its final stitch, but if any enabled trace still
							// lacks full results, the record is reported as partial.
							complete = false;
						}
					}
				}
			}

			// If a new stitch sequence is about to begin, program the first stitch first
			processingFirstFrameOfStitch = false;

			// If we're on the last frame of a stitch and there are stitches to process, advance to the next
			if (processingLastFrameOfStitch && plan != null)
			{
				// Advance happens only after the stitch's last frame. The source's next center was
				// already set as a hint, before this record arrived.
				plan.Advance();
			}

			// Without a bitmap from the source, the record is invalid even if traces were updated.
			if (gotBitmap)
			{
				if (complete)
				{
					lastInRecordSet = true;
					return ProcessDataResult.FullResultsComplete;
				}
				else
				{
					lastInRecordSet = false;
					return ProcessDataResult.PartialResultsComplete;
				}
			}

			return ProcessDataResult.ErrorEncountered;
		}

		/// <summary>
		/// Set up the next acquisition of a series of multi acqusitions. In DPX measurement it is called during the transition of the stitching acqusitions when reprogram
		/// the center frequency but keeping the span, rbw and filter the same configurations.
		/// </summary>
		public override void SetupForNextMultiAcquisition()
		{
			// Retuning happens only between stitches. Calls made in the middle of a stitch must
			// leave the center frequency as it is.
			if (!processingLastFrameOfStitch)
			{
				return;
			}

			// About to process the first frame of this stitch
			processingFirstFrameOfStitch = true;

			// Assume that when we set up for multi-acq measurements that the state of the
			// plan is identical to its state at the time the current CaptureCollection was set up.
			// In other words, we don't call plan.Advance()
			spo.SignalPathAlgorithm = plan.IsFirstStitch ? SignalPathAlgorithm.SingleAcquisitionMultipleAcquisitionRef : SignalPathAlgorithm.MultipleAcquisitionNonReference;

			IRFInputSourceSettings rfSS = GetRFSettings();

			// Use already cached source setting object
			ICTSourceSettings ctSettings = GetCTSettings();

			// The plan maintains the current stitch
			DPxStitch current = plan.CurrentStitch;
			DPxStitch next = plan.NextStitch;

			// Advance the center frequency
			double thisCenter = center + current.CenterFrequencyOffset;
			double nextCenter = center + next.CenterFrequencyOffset;

			ctSettings.FrequencyDPSA.CenterFrequency.Value = thisCenter;
			rfSS.CenterFrequency.Value = thisCenter;
		    // Tells the source where the following stitch will tune. This lets it prepare the next
		    // acquisition without changing the current one.
		    rfSS.NextCenterFrequencyHint.Value = nextCenter;
		}

		/// <summary>
		/// Gets the number of acquisitions needed for this measurement.
		/// </summary>
		/// <value>The number of acquisitions needed.</value>
		public override int NumberAcquisitionsNeeded
		{
			get
			{
				if (plan == null)
				{
					// Before the first valid setup, or after an invalid one, the measurement asks
					// for a single acquisition.
					return 1;
				}

				return plan.StitchCount;
			}
		}

		/// <summary>
		/// Gives the measurement an opportunity to initilize itself now that it has
		/// a valid reference to its parent analysis object.
		/// </summary>
		/// <param name="analysis">Parent analysis object.</param>
		public override void Initialize(IAnalysis analysis)
		{
			// The traces must exist before base initialization, because CreateCells runs there and
			// assigns their parameters and results.
			CreateTraces();

			base.Initialize(analysis);
			RemoveAllDataSourcesUsed();
			AddDataSourceUsed(DPXDataSourceInstance);
		}
		#endregion

		#region DPXParameter and Result Cell Methods

		/// <summary>
		/// Method invoked to create the cells for this measurement.  Nested/linked cell objects should
		/// build a self contained tree heirarchy above the base.  Only the top level node(s) should be
		/// passed to collection.AddCell().
		/// </summary>
		/// <param name="db">The database that owns terminal cell objects.</param>
		/// <param name="collection">The composite object used as a container for measurement cell tree.</param>
		protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
		{
			cells = new DPSACells(system, db, Analysis, Type.MeasurementIdentifier);
			collection.AddChild(cells.ParameterCells);
			collection.AddChild(cells.ResultCells);
			m_paramCells = cells.ParameterCells;

			SetParameters(cells.ParameterCells);
			SetResults(cells.ResultCells);

			AddMaskReferenceWaveforms(new IWaveformResult[] { Results.MaxTrace, Results.MinTrace, Results.AvgTrace, Results.MathTrace });
		}

		/// <summary>
		/// Create trace objects that could be shared between attached consumers
		/// </summary>
		private void CreateTraces()
		{
			for (int i = 0; i < traces.Length; i++)
			{
				traces[i] = new SpectrumTrace();
			}
		}

		/// <summary>
		/// Update the new parameter configuration and trace parameter base
		/// </summary>
		/// <param name="parameters">The parameter configuration</param>
		private void SetParameters(IDPSAParameters parameters)
		{
			helper.Add(parameters.Traces.BitmapTrace.ResetProcessing, this.OnBitmapResetProcessing, false);
			traces[0].Parameters = parameters.Traces.Trace1;
			traces[1].Parameters = parameters.Traces.Trace2;
			traces[2].Parameters = parameters.Traces.Trace3;
			mathTrace.Parameters = parameters.Traces.MathTrace;
		}

		/// <summary>
		/// Update the new result configuration base
		/// </summary>
		/// <param name="results">The result configuration</param>
		private void SetResults(DPSAResultCells results)
		{
			traces[0].Result = results.Trace1;
			traces[1].Result = results.Trace2;
			traces[2].Result = results.Trace3;
			mathTrace.Result = results.MathTrace;
		}

		/// <summary>
		/// Get the continuous time settings object from the data source
		/// </summary>
		/// <returns>The settings or null</returns>
		private ICTSourceSettings GetCTSettings()
		{
			ICTSourceSettings ctSettings = null;
			SourceInterfaces result = this.GetSource(typeof(ICTSourceSettings));
			if (result != null)
			{
				ctSettings = result.Settings as ICTSourceSettings;
			}

			return ctSettings;
		}

		/// <summary>
		/// Reset Frequency and Time parameters in the DataSource as well as the Host
		/// Need to clear HostCaches
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void OnBitmapResetProcessing(object sender, EventArgs e)
		{
			this.cells.ResultCells.DPSAMatrix.Clear();

			ICTSourceSettings ctSettings = GetCTSettings();
			if (ctSettings != null)
			{
				ctSettings.FrequencyDPSA.ResetAllTraces();
			}
		}

		/// <summary>
		/// Find the trace result representing a selection
		/// </summary>
		/// <param name="selection">The select trace</param>
		/// <returns>The result or null</returns>
		private IWaveformResult GetSelectedWaveform(TraceSelection selection)
		{
			IWaveformResult results = null;
			switch (selection)
			{
				case TraceSelection.Trace1:
					results = Results.MaxTrace;
					break;

				case TraceSelection.Trace2:
					results = Results.MinTrace;
					break;

				case TraceSelection.Trace3:
					results = Results.AvgTrace;
					break;
			}

			return results;
		}
        #endregion

        #region DAL Parameter Internal Methods

        /// <summary>
        /// Get the signal path oobject for the data source
        /// </summary>
        /// <param name="rfSS">The source instance to use to get the signal path</param>
        /// <returns>The signal path object</returns>
        private IRFInputSourceSignalPath GetSignalPathObject(IRFInputSourceSettings rfSS)
		{
			IRFInputSourceSignalPath path = this.spo;
			SignalPathSelection selection = this.Parameters.SignalPath.Value;

			// Hardware optimized signal path object creation
			if (!this.oldSignalPathSelectionValid || selection != this.oldSignalPathSelection)
			{
				switch (selection)
				{
					case SignalPathSelection.MinimizeSweep:
						path = rfSS.CreateSignalPathObject(SignalPathType.HighestSFDR);
						break;
					case SignalPathSelection.MinimizeNoise:
						path = rfSS.CreateSignalPathObject(SignalPathType.LowestNoise);
						break;
					default:
						path = rfSS.CreateSignalPathObject(SignalPathType.Default);
						break;
				}
			}

			this.oldSignalPathSelection = selection;
			this.oldSignalPathSelectionValid = true;
			return path;
		}

		/// <summary>
		/// Call back if any value in tweak signal path has been changed
		/// </summary>
		private void TweakSignalPathSettingsChange()
		{
			NumericCell span = Parameters.Span as NumericCell;
			// Touching span invalidates the setup, so Setup runs again and the dither toggle
			// re-sends the changed interactive settings.
			span.Touch();

			this.tweak = true;
		}

		private int ComputeTracePoints(int tracePointsPerPixel)
		{
			// One trace point sits on each pixel boundary, plus tracePointsPerPixel - 1 extra
			// points in each gap between adjacent pixels. For example, 2 points per pixel across
			// 801 columns gives 2 * 800 + 1 = 1601 points.
			return tracePointsPerPixel * (dpxMaxBitmapWidth - 1) + 1;
		}

		/// <summary>
		/// Determine if a stitch has any valid point within the preset frequency range.  Since the first
		/// tuning plan computed for stitching will affect the resolution, it's important that when aquiring
		/// data the first stitch be at the preset center frequency.
		/// </summary>
		/// <param name="stitch">The this object</param>
		/// <returns>Return true if the stitching has any valid points within the reqeusted frequency range</returns>
		internal bool IsStitchValid(DPxStitch stitch)
		{
			bool result = false;

			SourceInterfaces sourceSettings = GetSource(typeof(IRFInputSourceSettings));
			if (sourceSettings != null)
			{
				IRFInputSourceSettings rfSettings = sourceSettings.Settings as IRFInputSourceSettings;
				if (rfSettings != null)
				{
					double min, max;
					rfSettings.CenterFrequency.GetRange(out min, out max);

					double offset = center + stitch.CenterFrequencyOffset;
					// Compares against the center frequency's allowed range. A stitch is valid
					// when the center it would tune to is reachable, which is not the same as
					// checking its edges.
					result = (offset >= min) && (offset <= max);
				}
			}

			return result;
		}
        #endregion
    }
}
