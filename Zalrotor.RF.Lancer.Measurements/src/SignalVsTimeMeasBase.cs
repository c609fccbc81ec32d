/*
 * Turns each IQ record into a time-domain result trace and publishes it to the instrument state
 * database. Setup reads the measurement bandwidth and frequency, configures the RF input source,
 * and reads the trace-point limits. For each record, InternalProcessRecord finds the analysis
 * window and copies its IQ samples into m_iq. It also fills the shared m_timeSpan and
 * m_triggerPosition. ProcessAnalysisWindow then has the subclass's ProcessResult fill
 * m_resultArray, and SendResultToISDB decimates it and hands it to the waveform processor.
 * Initialize must run before any processing, because it creates the waveform processor that
 * ResetTraces and SendResultToISDB use.
 */
using System;
using Zalrotor.RF.Lancer.GPAnalogDemod;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
	internal abstract partial class SignalVsTimeMeasBase : MeasurementBase, IAcceptLowerSpan
	{
		/// <summary>
		/// RF input source settings are the only source type offered through
		/// SupportedSourcesSettings.
		/// </summary>
		private static Type[] s_supportSources = { typeof(IRFInputSourceSettings) };

		/// <summary>
		/// This is the upper bound on samples in one analysis window. It is passed to
		/// GetAnalysisWindow and also caps the output when decimation is not allowed. The string is
		/// the text attached to status 1021 when the cap is hit.
		/// </summary>
		protected const int MaxAnalysisLength = 20000000;
		protected const string MaxAnalysisLengthString = "20M samples";

		protected ISignalVsTimeMeasurementInformation m_measurement;
		protected SignalVsTimeParameterCells m_paramCells;
		protected SignalVsTimeResultCells m_resultCells;

		/// <summary>
		/// This buffer is reused for every record. ProcessResult fills it, and its Count decides
		/// the result length.
		/// </summary>
		protected FloatArray m_resultArray = new FloatArray();
		protected IQArray m_iq = new IQArray();
		/// <summary>
		/// Set per record from the start-timing reference, then sent with the result as the trigger
		/// position.
		/// </summary>
		protected decimal m_triggerPosition;

		protected InstantaneousVectorMeasurements m_dsplMeas;

		/// <summary>
		/// Starts invalid. Each processed record overwrites its reference, start, length and record
		/// ids.
		/// </summary>
		protected AcquisitionTimeSpan m_timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
		protected WaveformProcessing m_processedWaveform;

		/// <summary>
		/// Reused target buffer for decimated output, so each decimation does not allocate.
		/// </summary>
		private FloatArray m_decimationArray = new FloatArray();

		/// <summary>
		/// Filled by BaseSetup from the maximum-trace-points parameter. DecimateResultArray reads
		/// both to decide whether and how far to decimate.
		/// </summary>
		protected bool m_allowDecimation;
		protected int m_maxOutputCount;

		/// <summary>
		/// Read in SetupSource, then compared with each record's acquisition bandwidth to raise
		/// status 1024.
		/// </summary>
		private double m_measurementBw;

		public SignalVsTimeMeasBase(IRSASystem system, ISignalVsTimeMeasurementInformation measurement)
			: base(system)
		{
			this.m_measurement = measurement;
		}

		public override IMeasurementViewInformation Type
		{
			get
			{
				return this.m_measurement.MeasViewInformation;
			}
		}

		public override System.Type[] SupportedSourcesSettings
		{
			get
			{
				return s_supportSources;
			}
		}

		// Initialize subclass data.
		public override void Initialize(IAnalysis analysis)
		{
			// Use MakeDisposable() to insure deletion when this Measurement is
			// deleted.
			MakeDisposable(this.m_dsplMeas = new InstantaneousVectorMeasurements());

			MakeDisposable(this.m_processedWaveform = new WaveformProcessing());

			base.Initialize(analysis);
		}

		// Reset traces
		public override void ResetTraces()
		{
			base.ResetTraces();

			this.m_processedWaveform.ResetProcessing();
		}

		protected override AvailableMarkerCapabilities MarkerSearchSupport
		{
			get { return AvailableMarkerCapabilities.NextRightLeft | AvailableMarkerCapabilities.MinimumMaximum | AvailableMarkerCapabilities.MarkerToCenter; }
		}

		public virtual bool Enabled
		{
			get { return true; }
		}

		protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
		{
			// The subclass supplies both cell groups. They are stored in fields before being
			// added, because Setup and SendResultToISDB read from them.
			CreateParamAndResultCells(out this.m_paramCells, out this.m_resultCells);

			collection.AddChild(this.m_paramCells);
			collection.AddChild(this.m_resultCells);
		}

		public override void Setup()
		{
			base.Setup();

			// SetupSource runs after base.Setup and ends with BaseSetup, so the decimation
			// settings are refreshed on every Setup.
			this.SetupSource();
		}

		protected abstract void CreateParamAndResultCells(out SignalVsTimeParameterCells paramCells, out SignalVsTimeResultCells m_resultCells);

		protected void SetMinMax(WaveformProcessing p, TraceDetection detection, int decimationFactor)
		{
			// Min/max drawing is only used for positive-peak detection when each output point
			// covers more than one input. At decimation factor 1 it is off.
			bool useMinMax = detection == TraceDetection.PositivePeak && decimationFactor > 1;

			p.MinMax = useMinMax;
		}

		protected virtual bool SendResultToISDB(FloatArray resultArray, AcquisitionTimeSpan timeSpan, double stopTime, decimal triggerPosition)
		{
			FloatArray decArray;
			double newStop;
			int outputCount;

			// The detection setting picks the decimation method and also whether min/max drawing
			// is turned on.
			TraceDetection detection = this.m_paramCells.TraceParams.Detection.Value;
			// Decimate waveform info
			int decFactor = DecimateResultArray(resultArray,
				out decArray,
				detection,
				m_allowDecimation,
				m_maxOutputCount,
				timeSpan.Start,
				stopTime,
				out newStop,
				m_measurement.VerticalUnits,
				null,
				out outputCount,
				false);


			// The processor is resized when a reset is pending or the output point count changes.
			// For example, this happens when the maximum trace points setting alters the decimated
			// length. Accumulated traces therefore always match the new length.
			if (ResetTracesPending || outputCount != m_processedWaveform.Count)
			{
				m_processedWaveform.Reset(outputCount);
				ResetTracesPending = false;
			}

			SetMinMax(this.m_processedWaveform, detection, decFactor);
			this.m_processedWaveform.SetXScaling(timeSpan.Start, newStop, UnitsType.s);
			this.m_processedWaveform.AddTrace(decArray, 0, timeSpan, false);
			// The three updates share one transaction, so the trigger position, waveform and
			// decimation factor are applied together.
			using (Sys.ISDB.BeginTransaction())
			{
				// These may not require decimation.
				this.m_resultCells.TriggerPosition.SetValue((double)triggerPosition, timeSpan);
				this.m_processedWaveform.SetValue(timeSpan);
				this.m_paramCells.DecimationFactorParameter.Value = decFactor;
			}

			// A true result makes ProcessAnalysisWindow report FullResultsComplete; otherwise it
			// reports PartialResultsComplete.
			return this.Stopped || this.m_processedWaveform.FullResultsComplete;
		}

		protected virtual void SetupSource()
		{
			double cf = 0.0;

			using (Sys.ISDB.BeginTransaction())
			{
				// Bandwidth and frequency are read inside one transaction, so both come from the
				// same state.
				m_measurementBw = SystemParameters.MeasurementBandwidth.Value;
				cf = SystemParameters.MeasurementFrequency.Value;
			}
			
			SourceInterfaces sourceInterfaces = GetSource(typeof(IRFInputSourceSettings));

			if (sourceInterfaces != null)
			{
				IRFInputSourceSettings iqStreamingRFSettings = sourceInterfaces.Settings as IRFInputSourceSettings;

				// Request a source span and sample rate based on the given measurement span.
				double sampleRate, freqSpan, minSpan;
				// Only the returned sample rate is used here; freqSpan and minSpan are discarded.
				iqStreamingRFSettings.GetSampleFreqAndSpanLimit(m_measurementBw, cf,
					out sampleRate, out freqSpan, out minSpan);

				// The argument is the duration of 100 samples. At a sample rate of 1e6 it is 1e-4.
				SetAnalysisLength(100.0 / sampleRate, 0.0);

				iqStreamingRFSettings.CenterFrequency.Value = cf;
				iqStreamingRFSettings.Span.Value = m_measurementBw;
				iqStreamingRFSettings.MultipleAcquisitions.Value = false;
			}

			// BaseSetup runs even when no RF source is found, so the decimation settings are still
			// refreshed.
			this.BaseSetup();
		}


		// Process a record from the recordsets, extract the IQ data, and call ProcessAnalysisWindow
		// to do the actual work.

		protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo,
															Boolean singleShot, bool recordSet, out bool lastInRecordSet)
		{
			// The result stays ErrorEncountered when the data settings are missing or no analysis
			// window is found.
			ProcessDataResult result = ProcessDataResult.ErrorEncountered;
			lastInRecordSet = true;

			IIQData record = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, 0.0);
			if (record == null)
			{
				return ProcessDataResult.ErrorEncountered;
			}

			IRFInputDataSettings dataSettings = record.GetDataSettingsObject() as IRFInputDataSettings;

			if (dataSettings == null)
			{
				return result;
			}

			// Compares the measurement bandwidth read at Setup with this record's acquisition
			// bandwidth.
			this.AddBwRestrictedStatusMessage(dataSettings.AcquisitionBandwidth, this.m_measurementBw);

			int numTotalSamples = (int)dataSettings.AcquisitionSamples;
			double samplePeriod = 1.0 / dataSettings.SamplingFrequency;

			int analysisStart = 0;

			Boolean limited = false;
			int analysisLength;
			Boolean lengthRestricted; 
			int resultStart;
			int resultLength;
			int dataStart;
			int dataLength;

			double startTime;
			
			// When this returns false, nothing is processed, but status 1021 is still updated
			// below with limited false.
			if (this.GetAnalysisWindow(record, samplePeriod, numTotalSamples, analysisStart, 2, MaxAnalysisLength,
					out dataStart, out dataLength, out analysisStart, out analysisLength, out resultStart, out resultLength, out lengthRestricted, out startTime, 0.0))
			{
				// The cap counts as hit only when the length was restricted to exactly
				// MaxAnalysisLength, not merely restricted.
				if (lengthRestricted && analysisLength == MaxAnalysisLength)
				{
					limited = true;
				}

				record.GetData(dataStart, dataLength, this.m_iq);

				if (this.m_iq.Count != dataLength)
				{
					// Should not get here, handle gracefully if we do.
					return ProcessDataResult.ErrorEncountered;
				}

				ILancerAnalysisParameters analysisParameters = this.Analysis.SystemParameters as ILancerAnalysisParameters;

				// Trigger point uses the record's trigger position; EXT2 rising edge and
				// acquisition start use 0. Any other reference leaves the previous record's value
				// in place.
				switch (analysisParameters.AnalysisTiming.StartReference.Value)
				{
					case TimingReference.TriggerPoint:
						this.m_triggerPosition = record.TriggerPosition;
						break;
					case TimingReference.EXT2RisingEdge:
					case TimingReference.AcquisitionStart:
						this.m_triggerPosition = 0;
						break;
				}

				// Capture information about where the result begins.
				this.m_timeSpan.TimeReference = record.Timestamp;
				this.m_timeSpan.Start = startTime;
				// Length covers analysisLength whole periods, but stopTime below is the time of
				// the last sample. With 1000 samples at 1e-6 and start 0, Length is 1e-3 and
				// stopTime is 999e-6.
				this.m_timeSpan.Length = analysisLength * samplePeriod;
				this.m_timeSpan.RecordId = record.ID;
				this.m_timeSpan.RecordSetId = record.RecordSetID;

				double stopTime = startTime + ((analysisLength - 1) * samplePeriod);

				// Process the window.
				result = this.ProcessAnalysisWindow(dataSettings.SamplingFrequency, m_iq, m_timeSpan, stopTime, analysisStart, analysisLength);
			}

			// This runs on every path after the data settings check, so the length-limited status
			// clears once a record fits.
			this.MeasurementStatusCondition(1021, limited, MaxAnalysisLengthString);

			return result;
		}

		protected ProcessDataResult ProcessAnalysisWindow(double sampleRate, IQArray iqArray, AcquisitionTimeSpan timeSpan, double stopTime, int analysisStart, int analysisLength)
		{
			ProcessDataResult result = ProcessDataResult.ErrorEncountered;

			Boolean exception = false;
			string exceptionMessage = null;

			// The window must lie within the fetched samples; otherwise the result stays
			// ErrorEncountered.
			if (analysisLength > iqArray.Count)
			{
				return result;
			}
			try
			{
				this.ProcessResult(sampleRate, this.m_resultArray, iqArray, analysisStart, analysisLength, timeSpan);
			}
			catch (DSPLWrapperException dsple)
			{
				exceptionMessage = dsple.Message;
				exception = true;
			}
			catch (Exception e)
			{
				// Out-of-memory is passed on to the caller. Any other exception marks the analysis
				// failed with no message text, while DSPL errors keep their message.
				if (e is OutOfMemoryException)
				{
					throw e;
				}

				exception = true;
			}

			// At least two points are needed, because DecimateResultArray divides by Count - 1 to
			// get the sample spacing.
			bool tooShort = m_resultArray.Count < 2;

			// Both branches drive the same status code, so a successful record clears a failure
			// set by an earlier one.
			if (exception)
			{
				this.MeasurementStatusCondition(StatusEnum.AnalysisFailed.AsInt(), exception, exceptionMessage);
			}
			else
			{
				this.MeasurementStatusCondition(StatusEnum.AnalysisFailed.AsInt(), tooShort, "Analysis Length too short");
			}
			if (!exception && !tooShort)
			{
				// When ProcessResult changes the point count, the length and stop time are
				// recomputed at the input sample period. For example, 500 results at 1e6 give
				// Length 5e-4 and stopTime Start + 499e-6.
				if (m_resultArray.Count != iqArray.Count)
				{
					double t = (1 / sampleRate);
					timeSpan.Length = m_resultArray.Count * t;
					stopTime = timeSpan.Start + ((m_resultArray.Count - 1) * t);
				}

				if (this.SendResultToISDB(this.m_resultArray, timeSpan, stopTime, this.m_triggerPosition))
				{
					result = ProcessDataResult.FullResultsComplete;
				}
				else
				{
					result = ProcessDataResult.PartialResultsComplete;
				}
			}

			return result;
		}

        protected abstract void ProcessResult(double sampleRate, FloatArray resultArray, IQArray data, int start, int length, AcquisitionTimeSpan timeSpan);

		/// <returns>The decimation factor assigned</returns>
		protected int DecimateResultArray(FloatArray input,
										  out FloatArray output,
										  TraceDetection detection,
										  bool allowDecimation,
										  int maxOutputCount,
										  double startTime,
										  double stopTime,
										  out double decimatedStopTime,
										  UnitsType yUnits,
											  ValueValidationDelegate validator = null)
		{
			int outputCount;
			int decimationFactor = DecimateResultArray(input,
										  out output,
										  detection,
										  allowDecimation,
										  maxOutputCount,
										  startTime,
										  stopTime,
										  out decimatedStopTime,
										  yUnits,
										  validator,
										  out outputCount, false);
			return decimationFactor;
		}

		protected int DecimateResultArray(FloatArray input,
										  out FloatArray output,
										  TraceDetection detection,
										  bool allowDecimation,
										  int maxOutputCount,
										  double startTime,
										  double stopTime,
										  out double decimatedStopTime,
										  UnitsType yUnits,
										  ValueValidationDelegate validator,
										  out int outputCount,
											  bool inquiryOnly)
		{
			// The factor stays 1 unless the decimating branch runs.
			int decimationFactor = 1;
			outputCount = input.Count;
			output = null;

			// Decimates only when allowed and the input has more points than the limit.
			if (allowDecimation && input.Count > maxOutputCount)
			{
				output = m_decimationArray;

				// dt is the spacing of input points, derived from the first and last sample times.
				// With start 0, stop 0.999 and 1000 points, dt is 0.001.
				double dt = (stopTime - startTime)
					/ (input.Count - 1);

				// Detection maps to the decimation method. Positive keeps each group's maximum and
				// minimum (the min/max pairs SetMinMax draws), Normal the maximum, Negative the
				// minimum, and the two average kinds average. Any other value falls back to the
				// maximum.
				WaveformDecimate.DecimationMethod method = WaveformDecimate.DecimationMethod.Max;
				switch (detection)
				{
					case TraceDetection.Average:
						method = WaveformDecimate.DecimationMethod.Average;
						break;
					case TraceDetection.NegativePeak:
						method = WaveformDecimate.DecimationMethod.Min;
						break;
					case TraceDetection.PositivePeak:
						method = WaveformDecimate.DecimationMethod.MinMax;
						break;
					case TraceDetection.PositiveAndNegativePeak:
						method = WaveformDecimate.DecimationMethod.Max;
						break;
				}

				decimationFactor = WaveformDecimate.Decimate(input,
					output,
					maxOutputCount,
					method,
					yUnits,
					validator,
					out outputCount,
					inquiryOnly);

				// Decimate works in whole groups, so input samples left over after outputCount
				// full groups of decimationFactor are not in the result. The stop time moves back
				// by that many sample periods. For example, 1005 inputs at factor 10 give 100
				// outputs, so 5 samples are dropped and the stop time moves back 5*dt.
				int decimatedSamples = input.Count - (outputCount
					* decimationFactor);

				decimatedStopTime = stopTime
					- (decimatedSamples * dt);
			}
			else if (!allowDecimation)
			{
				// Without decimation the output is capped at MaxAnalysisLength points, and the
				// stop time is moved to the last kept point.
				outputCount = Math.Min(MaxAnalysisLength, input.Count);

				double dt = (stopTime - startTime)
					/ (input.Count - 1);

				decimatedStopTime = startTime + ((outputCount - 1) * dt);

				if (!inquiryOnly)
				{
					output = m_decimationArray;
					output = input;
					output.Count = outputCount;
				}
			}
			else
			{
				// Decimation is allowed but the input already fits, so it passes through unchanged
				// with its own stop time.
				if (!inquiryOnly)
				{
					output = input;
				}

				outputCount = input.Count;
				decimatedStopTime = stopTime;
			}
			return decimationFactor;
		}

		protected void BaseSetup()
		{
			// This must run before SendResultToISDB, which reads m_allowDecimation and
			// m_maxOutputCount.
			MaxTracePointsHelper.GetInfo(m_paramCells.MaximumTracePoints.Value, out m_allowDecimation, out m_maxOutputCount);
		}

		protected void AddBwRestrictedStatusMessage(double acqBW, double measurementBw)
		{
			bool measBwFits = true;
			string acqBwString = String.Empty;

			// The display string is built only when the measurement bandwidth exceeds the
			// acquisition bandwidth. It joins the two formatted parts with the Hz unit name.
			if (measurementBw > acqBW)
			{
				measBwFits = false;
				
				string[] bwStrings = SystemParameters.MeasurementBandwidth.ToStrings(acqBW);
				acqBwString = bwStrings[0] + bwStrings[1] + UnitsType.Hz.ToString();
			}

			// Status 1024 is set while the bandwidth does not fit and cleared otherwise.
			this.MeasurementStatusCondition(1024, !measBwFits,
					acqBwString);
		}
	}
}
