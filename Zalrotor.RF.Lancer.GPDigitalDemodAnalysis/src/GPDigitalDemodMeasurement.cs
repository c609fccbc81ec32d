/*
 * Runs a general-purpose digital demodulation measurement on RF IQ records, using a GPDemodulation
 * instance as the DSP engine. Initialize must run first, because it fetches the system and demod
 * parameters that every later step reads, and SharedCells must be assigned before AddSource or any
 * record is processed. Setup computes the requested span and bandwidth limit, caches the
 * channel-filter settings and sizes the analysis length. Each record then goes through
 * InternalProcessRecord, which picks sample windows, pushes the parameters into the engine, runs
 * Analyze, and on success copies the results into result cells and auto parameters. Several flags
 * are shared between stages, such as m_measBwTooLow, m_updateChannelFilter and
 * m_userSymbolMapFileError.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Class that implements Digital Demod measurement.
	/// </summary>
	public partial class GPDigitalDemodMeasurement : MeasurementImplementation
	{
		public GPDigitalDemodMeasurement(IRSASystem sys)
			: base(sys)
		{
			// These buffers are allocated once and reused for every record and filter load; later
			// code only resizes them.
			m_iq = new IQArray();
			m_measUserFilterTap = new IQArray();
			m_refUserFilterTap = new IQArray();
			m_scalarResults = new GPDemodScalarResults();
			m_acqTimeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
			// A -1 bandwidth makes the first CacheChannelFilter call see any other configured
			// bandwidth as a change, so the channel filter is sent to the engine at least once.
			m_channelFilterBandwidth = -1.0;

			base.MakeDisposable(m_dsplDemod = new GPDemodulation());
		}

		public override void Setup()
		{
			// Base setup runs first; SetupSourceAndDSPL then writes span, centre frequency and
			// analysis length into the source and analysis settings.
			base.Setup();

			SetupSourceAndDSPL();

			// A dump happens only while the flag is set. The flag is cleared right after one
			// attempt, so it fires once per request. If m_dsplDemod is null, the flag is left set.
			if (m_lancerAnalysisParams.DumpParametersAndData.Value)
			{
				if (m_dsplDemod != null)
				{
					try
					{
						m_dsplDemod.Dump();
					}
					catch (Exception ex)
					{
						// OutOfMemoryException is rethrown. Any other failure during the dump is
						// swallowed, so a failed dump cannot stop Setup.
						if (ex is OutOfMemoryException)
							throw ex;
						; // Exceptions are allowed here
					}

					m_lancerAnalysisParams.DumpParametersAndData.Value = false;
				}
			}
		}

		/// <summary>
		/// Gets the list of supported sources.
		/// </summary>
		public override Type[] SupportedSourcesSettings
		{
			get { return s_supportSources; }
		}

		/// <summary>
		/// Creates the measurement's cells.
		/// </summary>
		/// <param name="db">The instrument state database.</param>
		/// <param name="collection">The collection of cells.</param>
		protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
		{
			collection.AddChildNotParent(MeasurementsFactory.GetGPDigitalDemodParameters(Analysis) as Cell);
		}

		/// <summary>
		/// Initializes this measurement.
		/// </summary>
		/// <param name="analysis">The analysis instance this measurement belongs to.</param>
		public override void Initialize(IAnalysis analysis)
		{
			// The as-cast leaves m_lancerAnalysisParams null when SystemParameters does not
			// implement ILancerAnalysisParameters. Both fields are assigned before base.Initialize
			// runs.
			m_lancerAnalysisParams = analysis.SystemParameters as ILancerAnalysisParameters;
			m_demodAnalysis = MeasurementsFactory.GetGPDigitalDemodParameters(analysis);
			base.Initialize(analysis);
		}

		public override void Abort()
		{
			base.Abort();

			try
			{
				// m_dsplSetupError is set when the last SetModulationType call failed; in that
				// case no analysis was started, so there is nothing to abort. Other exceptions
				// from the abort are swallowed.
				if (!m_dsplSetupError)
				{
					m_dsplDemod.AbortAnalyze();
				}
			}
			catch (Exception ex)
			{
				if (ex is OutOfMemoryException)
					throw ex;
				; // Exceptions are allowed here
			}
		}

		public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
		{
			base.AddSource(source, sourceSettings);

			// Only RF input settings are kept. They are stored in m_parameters, so SharedCells
			// must already have been assigned.
			IRFInputSourceSettings settings = sourceSettings as IRFInputSourceSettings;
			if (settings != null)
			{
				m_parameters.SourceSettings = settings;
			}
		}

		/// <summary>
		/// Write-only. It supplies the parameter and result cells that AddSource, ComputeSpan and
		/// ProcessResults write into.
		/// </summary>
		public GPDemodCells SharedCells
		{
			set
			{
				m_parameters = value.ParameterCells;
				m_results = value.ResultCells;
			}
		}

		/// <summary>
		/// The measurement ID value reported to the RSA server.
		/// </summary>
		public static string MeasId
		{
			get { return s_measurementId; }
		}

		/// <summary>
		/// Gets the parameter cells.
		/// </summary>
		public GPDigitalDemodParameterCells Parameters
		{
			get { return m_parameters; }
		}

		/// <summary>
		/// Gets the acquisition time span.
		/// </summary>
		public AcquisitionTimeSpan TimeSpan
		{
			get { return m_acqTimeSpan; }
		}

		/// <summary>
		/// Gets the time, relative from acquisition time, when the first trigger occurred in the last record analyzed.
		/// </summary>
		public double AnalysisStartReference
		{
			// Set in GetDataWindows as triggerIndex * samplingInterval, and only when
			// GetAnalysisWindow succeeded.
			get { return m_startReference; }
		}

		/// <summary>
		/// Gets the trigger position accurate to some limited ns resolution. <br/>
		/// Actual trigger position can be obtained via AnalysisStartReference + TriggerPosition.
		/// </summary>
		public decimal TriggerPosition
		{
			get { return m_triggerPosition; }
		}

		/// <summary>
		/// Gets the sampling frequency for this measurement
		/// </summary>
		public double SamplingFrequency
		{
			get { return m_samplingFrequency; }
		}

		/// <summary>
		/// Gets the most recent DSP-Lib GPDemodulation results wrapper
		/// </summary>
		public IGPDemodResults Results
		{
			get { return m_dsplDemod; }
		}

		public GPDemodScalarResults ScalarResults
		{
			get { return m_scalarResults; }
		}

		public GPDemodResultCells ResultCells
		{
			get { return m_results; }
		}

		/// <summary>
		/// Gets the symbol offset time from the analysis start.
		/// </summary>
		public double TimeOffset
		{
			get { return m_symbolOffsetPrimary; }
		}

		/// <summary>
		/// Gets the primary symbol offset time from the analysis start.
		/// </summary>
		public double SymbolOffsetPrimary
		{
			get { return m_symbolOffsetPrimary; }
		}

		/// <summary>
		/// Gets the array offset time from the analysis start.
		/// </summary>
		public double ArrayOffset
		{
			// ProcessResults stores this already shifted by TimeSpan.Start, so it is measured on
			// the acquisition time axis rather than from the analysis start.
			get { return m_arrayOffset; }
		}

		/// <summary>
		/// Gets the array offset time with Q offset removed (if modulationtype is OQPSK)
		/// </summary>
		public double ArrayOffsetRemovedQOffset
		{
			get { return m_arrayOffsetRemovedQOffset; }
		}

		/// <summary>
		/// Gets the time between result points in seconds.
		/// </summary>
		public double SecondsPerResultPoint
		{
			// Worked example: with SymbolFrequency 1e6 and PointsPerSymbol 4, ProcessResults sets
			// this to 1 / 4e6 = 2.5e-7 s.
			get { return m_resultPointInterval; }
		}

		/// <summary>
		/// Default implementation of ProcessDataRecord - handles all of the data records.
		/// </summary>
		protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
		{
			// The result stays NoResults unless Analyze returns DSPLSuccess, and lastInRecordSet
			// is always reported true.
			ProcessDataResult result = ProcessDataResult.NoResults;
			lastInRecordSet = true;
			string analysisFailureMessage = string.Empty;
			try
			{
				// The setup-error flag is reset for each record, so a modulation type that later
				// becomes valid lets analysis resume.
				m_dsplSetupError = false;
				m_dsplDemod.SetModulationType(m_demodAnalysis.ModulationType.Value);
			}
			catch (DSPLWrapperException ex)
			{
				analysisFailureMessage = ex.Message;
				m_dsplSetupError = true;
			}

			// The condition is posted with the current flag, so a successful record passes false
			// on the same condition id that an earlier failure set.
			this.MeasurementStatusCondition(s_messageConditionId, m_dsplSetupError, ": " + analysisFailureMessage);

			if (m_dsplSetupError)
				return result;

			// m_requestedSpan was computed by ComputeSpan during Setup.
			IIQData iqData = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, m_requestedSpan);

			if (iqData == null)
			{
				// If record doesn't contain IQ data to analyze, we should exit this method
				return result;
			}

			// The span is invalidated up front, so any exit before a successful Analyze leaves
			// TimeSpan invalid.
			m_acqTimeSpan = AcquisitionTimeSpan.InvalidTimeSpan;

			ILancerAnalysisParameters analysisParams = Analysis.SystemParameters as ILancerAnalysisParameters;
			// With an acquisition-start reference, the trigger position is taken from the record.
			// For a trigger-point or EXT2 reference it is zero, since time is already measured
			// from the trigger. Any other value leaves the previous m_triggerPosition in place.
			switch (analysisParams.AnalysisTiming.StartReference.Value)
			{
				case TimingReference.AcquisitionStart:
					m_triggerPosition = iqData.TriggerPosition;
					break;
				case TimingReference.TriggerPoint:
				case TimingReference.EXT2RisingEdge:
					m_triggerPosition = 0M;
					break;
			}

			IRFInputDataSettings IQDataSettings = iqData.GetDataSettingsObject() as IRFInputDataSettings;
			if (IQDataSettings == null)
				return result;
			int samplesAvailable = (int)IQDataSettings.AcquisitionSamples;
			m_samplingFrequency = IQDataSettings.SamplingFrequency;
			// Returning here avoids the division in 1.0 / m_samplingFrequency below.
			if (m_samplingFrequency == 0.0)
				return result;

			int acqStartSamples, acqLengthSamples, analysisStartSamples, analysisLengthSamples, analysisLengthSymbols;
			double samplingInterval = 1.0 / m_samplingFrequency;
			double analysisStartTime;
			// GetDataWindows returns false only on a timing-bounds problem. In that case nothing
			// is analysed and the condition posted at the end of this block is not updated.
			if (GetDataWindows(iqData, samplingInterval, samplesAvailable, out acqStartSamples, out acqLengthSamples,
				out analysisStartSamples, out analysisLengthSamples, out analysisLengthSymbols, out analysisStartTime))
			{
				bool dsplSetupFailure = false;
				bool dsplAnalysisFailure = false;
				string dsplSetupFailureMessage = null;
				string dsplAnalysisFailureMessage = null;

				try
				{
					// This must run before SetupDSPL, because it sets m_userSymbolMapUseBfrLoad,
					// which SetupDSPL reads to decide between the user and default symbol maps.
					SetupUserSymbolMap();

					// SetupDSPL returns true on failure. m_userSymbolMapFileError is refreshed
					// inside it by SetUserSymbolMap, so both checks reflect this record.
					dsplSetupFailure = SetupDSPL(m_samplingFrequency, true, out dsplSetupFailureMessage);
					if (!dsplSetupFailure && !m_userSymbolMapFileError)
					{
						iqData.GetData(acqStartSamples, acqLengthSamples, m_iq);
						// Analysis runs only when the full acquisition window was copied. A short
						// read yields NoResults without setting a failure flag.
						if (m_iq.Count == acqLengthSamples)
						{
							// The engine is given one symbol fewer than the window holds. For
							// example, 1000 window samples at 10 samples per symbol gives 100
							// symbols, and 99 is passed.
							m_dsplDemod.SetNofAnalysisSymbols(analysisLengthSymbols - 1);
							m_dsplDemod.SetAnalysisWindow(analysisStartSamples, analysisLengthSamples);
							m_dsplDemod.SetIQAutoDumpEnable(m_lancerAnalysisParams.IQAutoSave.Value);

							GPDDErrorCode errCode = m_dsplDemod.Analyze(m_iq);

							if (errCode == GPDDErrorCode.DSPLSuccess)
							{
								// The span is built before ProcessResults because ProcessResults
								// adds TimeSpan.Start to every offset. Record ids are copied from
								// the still-invalid span here and are replaced with the record's
								// own ids on the line after ProcessResults.
								m_acqTimeSpan = new AcquisitionTimeSpan(iqData.Timestamp, analysisStartTime, analysisLengthSamples * samplingInterval, m_acqTimeSpan.RecordId, m_acqTimeSpan.RecordSetId);

								ProcessResults();

								result = ProcessDataResult.FullResultsComplete;
								m_acqTimeSpan = new AcquisitionTimeSpan(m_acqTimeSpan.TimeReference, m_acqTimeSpan.Start, m_acqTimeSpan.Length, iqData.ID, iqData.RecordSetID);
							}
							else
							{
								// Only the two burst errors, and only with burst mode On, are
								// turned into a reported failure. Any other error code yields
								// NoResults with no message.
								dsplAnalysisFailure = SetErrorMessageBurstDetect(errCode, out dsplAnalysisFailureMessage);
							}
						}
					}
				}
				catch (DSPLWrapperException ex)
				{
					dsplSetupFailureMessage = ex.Message;
					dsplSetupFailure = true;
				}
				catch (Exception ex)
				{
					if (ex is OutOfMemoryException)
						throw ex;
					// Non-wrapper exceptions mark a failure with a null message, so the posted
					// text becomes just ": ".
					dsplSetupFailure = true;
				}

				bool syncWordNotFound = false;
				// The sync-word check reads m_scalarResults as last filled by ProcessResults.
				// Offset QPSK counts as not found only when both positions are -1; other
				// modulations need only the primary position to be -1.
				if (!dsplSetupFailure && m_demodAnalysis.SyncWordEntry.Value)
				{
					syncWordNotFound = false;
					if (m_demodAnalysis.IsOffsetQPSK(m_demodAnalysis.ModulationType.Value) == true && m_scalarResults.SyncPosition == -1 && m_scalarResults.SyncPosition2 == -1)
						syncWordNotFound = true;
					else if (m_demodAnalysis.IsOffsetQPSK(m_demodAnalysis.ModulationType.Value) == false && m_scalarResults.SyncPosition == -1)
						syncWordNotFound = true;

					if (syncWordNotFound)
					{
						dsplSetupFailure = true;
						dsplSetupFailureMessage = "Synch Word not found";
					}
				}

				// DSP lib error messages are concatenated then passed for extended messaging
				string analysisFailureMessageTemp = string.Empty;
				// An analysis (burst) message takes precedence over a setup message when both
				// flags are set.
				if (dsplAnalysisFailure)
					analysisFailureMessageTemp = dsplAnalysisFailureMessage;
				else if (dsplSetupFailure)
					analysisFailureMessageTemp = dsplSetupFailureMessage;
				this.MeasurementStatusCondition(s_messageConditionId, (dsplSetupFailure || dsplAnalysisFailure), ": " + analysisFailureMessageTemp);
			}

			return result;
		}

		private void ProcessResults()
		{
			GPModulationType modulationType;

			// All result and parameter writes happen inside one database transaction, so observers
			// see them together.
			using (ITransaction t = Sys.ISDB.BeginTransaction())
			{
				// Set internal storage for post-analysis use
				modulationType = Results.GetResultsModulationType();

				Results.GetScalarResults(m_scalarResults);
				// The engine reports offsets relative to the analysis start; adding TimeSpan.Start
				// places them on the acquisition time axis, which is why TimeSpan had to be set
				// before this call.
				m_symbolOffsetPrimary = Results.GetSymbolOffsetSeconds(false) + TimeSpan.Start;
				m_symbolOffsetSecondary = Results.GetSymbolOffsetSeconds(true) + TimeSpan.Start;
				m_results.SetSymbolOffsetInfo(modulationType, m_symbolOffsetPrimary, m_symbolOffsetSecondary);

				// The displayed SymbolOffset uses the secondary offset only for QAM64 with
				// PulseEnd selected; every other case shows the primary offset.
				if (modulationType == GPModulationType.QAM64 && m_parameters.SymbolPositionLocation.Value == GPSymbolPositionType.PulseEnd)
					m_results.SymbolOffset.SetValue(m_symbolOffsetSecondary, TimeSpan);
				else
					m_results.SymbolOffset.SetValue(m_symbolOffsetPrimary, TimeSpan);

				m_results.SymbolOffsetPrimary.SetValue(m_symbolOffsetPrimary, TimeSpan);
				m_arrayOffset = Results.GetArrayOffsetSeconds(false) + TimeSpan.Start;
				m_arrayOffsetRemovedQOffset = Results.GetArrayOffsetSeconds(true) + TimeSpan.Start;
				// Update params
				if (m_parameters.ManualFreqError.Auto)
				{
					m_parameters.ManualFreqError.InternalSetValue((double)(m_scalarResults.FrequencyError));
				}
				if (m_parameters.IsFSK(modulationType) && m_parameters.FSKFreqDeviation.Auto)
				{
					m_parameters.FSKFreqDeviation.InternalSetValue(m_scalarResults.FrequencyDeviation);
				}
				if (modulationType == GPModulationType.CPM && m_parameters.CPMModulationIndexNumber.Auto)
				{
					m_parameters.CPMModulationIndex.SetValue(Results.GetCPMModulationIndex());
				}
				// This is the time between result points: one symbol period divided by the points
				// per symbol.
				m_resultPointInterval = 1 / (m_scalarResults.SymbolFrequency * m_scalarResults.PointsPerSymbol);
			}
		}

		private void SetupSourceAndDSPL()
		{
			// mark dsplSetup as valid
			try
			{
				m_dsplSetupError = false;
				// If the modulation type is rejected, the rest of the source and engine setup is
				// skipped and m_dsplSetupError stays set until the next record resets it.
				m_dsplDemod.SetModulationType(m_demodAnalysis.ModulationType.Value);
			}
			catch (DSPLWrapperException)
			{
				m_dsplSetupError = true;
				return;
			}

			IRFInputSourceSettings settings = GetRFSettings();
			if (settings != null)
			{
				double freq = m_lancerAnalysisParams.MeasurementFrequency.Value;
				double refLevel = m_lancerAnalysisParams.RFReferenceLevel.GetValue(UnitsType.dBm);

				// ComputeSpan also updates SymbolRate.Maximum, DemodBW and, in Auto,
				// MeasurementBW, and it sets m_measBwTooLow, which SetupDSPL reports later.
				m_requestedSpan = ComputeSpan(settings);

				double maximumBWHz, maximumSpanHz, maximumSampleRateHz;
				settings.GetSampleFreqAndSpanLimit(m_requestedSpan, freq, out maximumBWHz, out maximumSpanHz, out maximumSampleRateHz);

				// Known Limitation:
				// GPD supports operation over broad bandwidth range. However sample rate can greatly reduce 
				// depending on bandwidth. At such setting numeric constrains in setting such as channel filter got updated
				// without actually informing off sampling rate constrain. Therefore we hv to force constrain at channel filter
				// side with maximum BW instead.
				m_demodAnalysis.ChannelizationFilterBandwidth.Maximum = maximumBWHz;

				// This must precede SetAnalysisLengthFromSamplingInterval, whose SetupDSPL call
				// sends the channel filter once and then clears m_updateChannelFilter.
				CacheChannelFilter();

				// We have to do this the second time through to compute the acquisition sample length
				// and analysis window size for the demod calculation.
				double symbolRate = m_demodAnalysis.SymbolRate.Value;
				GPModulationType modType = m_demodAnalysis.ModulationType.Value;
				GPFilterType measFilter = m_demodAnalysis.MeasurementFilter.Value;
				float filterParam = (float)m_demodAnalysis.FilterParameter.Value;
				// The inverse of the maximum bandwidth is used here as the sampling interval for
				// sizing the analysis length.
				SetAnalysisLengthFromSamplingInterval(1 / maximumBWHz, symbolRate, modType, measFilter, filterParam);

				// The source settings are written last, after every value derived from the span
				// has been computed.
				settings.Span.Value = m_requestedSpan;
				settings.CenterFrequency.Value = freq;
				settings.MultipleAcquisitions.Value = false;
			}
		}

		/// <summary>
		/// m_userSymbolMapUseBfrLoad captures the Use switch for SetupDSPL. This method only ever
		/// sets UserInputSymbolMapUseToRUN to true; it never clears it.
		/// </summary>
		private void SetupUserSymbolMap()
		{
			// For the "User" Symbol Maps, we always have to re-run the
			// analysis on load or when the "Use" switch is turned off and
			// then back on. Otherwise the symbol map will not be updated
			// on the server.

			using (Sys.ISDB.BeginTransaction())
			{
				m_userSymbolMapUseBfrLoad = m_demodAnalysis.UserSymbolMapParameters.UserInputSymbolMapUse.Value;

				if (m_userSymbolMapUseBfrLoad == true)
				{
					m_demodAnalysis.UserSymbolMapParameters.UserInputSymbolMapUseToRUN.Value = true;
				}
			}
		}

		/// <summary>
		/// Returns true on failure, with the reason in analysisFailureMessage. All parameters are
		/// read in one transaction, and the engine calls happen after it closes. Passing
		/// userSymDataCheck false, as the Setup path does, always installs the default symbol map.
		/// </summary>
		private bool SetupDSPL(double samplingFrequency, bool userSymDataCheck, out string analysisFailureMessage)
		{
			analysisFailureMessage = string.Empty;
			bool dsplSetupFailure = false;

			double symbolRate;
			GPModulationType modType;
			RSAArray<short> syncWord;
			GPSymbolCoding symbolCoding;
			GPPointsPerSymbol pointsPerSymbol;
			GPFrequencyErrorType freqErrorType;
			double freqError;
			GPFilterType measFilter, refFilter;
			float filterParam;
			float burstThreshold;
			GPBurstMode burstMode;
			bool swapIQ;
			GPEVMNormalization evmType;
			bool fskFreqDeviationAuto;
			double fskFreqDeviation;
			GPFSKDecodingFormat fskDecodingFormat;
			bool fskSymbolTimingSearch;
			bool cpmModIndexNumAuto;
			GPCPMModulationIndex cpmModIndex;
			bool measFilterTapDataCheck, refFilterTapDataCheck;
			double measFilterTapRate = 0, refFilterTapRate = 0;
			string measFilterErrMsg = "", refFilterErrMsg = "";
			string syncWordNotFoundMessage;
			int totalLengthOfAllWords;
			uint allBitsMask;
			int m;
			using (Sys.ISDB.BeginTransaction())
			{
				symbolRate = m_demodAnalysis.SymbolRate.Value;
				modType = m_demodAnalysis.ModulationType.Value;
				if (m_demodAnalysis.SyncWordEntry.Value)
				{
					syncWord = m_demodAnalysis.SyncWord.GetValue();
					totalLengthOfAllWords = ModulationInfo.BitsPerSymbol(modType);

					allBitsMask = 0;
					// This builds a mask of the low bits-per-symbol bits. For 2 bits the mask is
					// 0b11 = 3. For 0 bits the mask is 0 and every sync-word entry becomes 0.
					for (int j = (totalLengthOfAllWords - 1); j >= 0; j--)
					{
						allBitsMask = allBitsMask | (1u << j);
					}

					for (m = 0; m < syncWord.Count; m++)
					{
						// Each sync-word entry keeps only bits that a symbol of this modulation
						// can carry. For example, 7 becomes 3 under a 2-bit mask.
						syncWord[m] = (short)(syncWord[m] & allBitsMask);
					}
				}
				else
				{
					syncWord = null;
				}
				symbolCoding = m_demodAnalysis.SymbolCoding.Value;
				pointsPerSymbol = m_demodAnalysis.PointsPerSymbol.Value;
				freqErrorType = m_demodAnalysis.FrequencyErrorType.Value;
				freqError = m_demodAnalysis.ManualFrequencyError.Value;
				measFilter = m_demodAnalysis.MeasurementFilter.Value;
				refFilter = m_demodAnalysis.ReferenceFilter.Value;
				filterParam = (float)m_demodAnalysis.FilterParameter.Value;
				burstThreshold = (float)m_demodAnalysis.BurstThreshold.Value;
				burstMode = m_demodAnalysis.BurstMode.Value;
				swapIQ = m_demodAnalysis.SwapIQ.Value;
				evmType = m_demodAnalysis.EVMNormalization.Value;
				fskFreqDeviationAuto = m_demodAnalysis.FSKFrequencyDeviation.Auto;
				fskFreqDeviation = m_demodAnalysis.FSKFrequencyDeviation.Value;
				fskDecodingFormat = m_demodAnalysis.FSKDecodingFormat.Value;
				fskSymbolTimingSearch = m_demodAnalysis.FSKSymbolTimingSearch.Value;
				cpmModIndexNumAuto = m_demodAnalysis.CPMModulationIndexNumber.Auto;
				cpmModIndex = m_demodAnalysis.CPMModulationIndex.Value;
				// If we are doing a user filter, then get the correspond IQ table

				measFilterTapDataCheck = GetUserMeasFilterParams(ref measFilter, m_measUserFilterTap, out measFilterTapRate, out measFilterErrMsg);
				refFilterTapDataCheck = GetUserRefFilterParams(ref refFilter, m_refUserFilterTap, out refFilterTapRate, out refFilterErrMsg);

			} // using

			m_dsplDemod.SetSamplingInterval(1.0 / samplingFrequency);
			m_dsplDemod.SetSymbolRate(symbolRate);

			ShortArray waveletSyncWord = null;
			if (syncWord != null)
			{
				waveletSyncWord = new ShortArray(syncWord);
			}
			// A null sync word is passed when sync-word entry is off.
			m_dsplDemod.SetSyncWord(waveletSyncWord);
			m_dsplDemod.SetDifferentialCoding(symbolCoding == GPSymbolCoding.Differential);
			m_dsplDemod.SetSamplesPerSymbol((int)pointsPerSymbol);
			m_dsplDemod.SetFrequencyError(freqErrorType, freqError, samplingFrequency);
			m_dsplDemod.SetBurstDetectionThreshold(burstThreshold);
			m_dsplDemod.SetBurstDetectionMode(burstMode);
			m_dsplDemod.SetIQSwap(swapIQ);
			m_dsplDemod.SetEVMReferenceType(evmType);
			m_dsplDemod.SetFSKFrequencyDeviation(fskFreqDeviationAuto, fskFreqDeviation);
			// FSK4 always has symbol timing search disabled, whatever the parameter says.
			if (modType == GPModulationType.FSK4)
			{
				m_dsplDemod.SetFSKSymbolTimingSearch(false);
			}
			else
			{
				m_dsplDemod.SetFSKSymbolTimingSearch(fskSymbolTimingSearch);
			}
			m_dsplDemod.SetCPMModulationIndex(cpmModIndexNumAuto, cpmModIndex);
			// The engine always uses PulseCenter. The SymbolPositionLocation parameter only
			// selects which offset ProcessResults displays.
			m_dsplDemod.SetSymbolPositionLocation(SymbolPositionType.PulseCenter); // Hardcode to always use Post-DFE

			// User taps are loaded before the filter type is set. When the lookup fell back to
			// root raised cosine, no taps are sent.
			if (IsUserFilter(measFilter) == true)
			{
				m_dsplDemod.SetUserMeasFilterParams(m_measUserFilterTap, measFilterTapRate);
			}
			m_dsplDemod.SetMeasurementFilter(measFilter, filterParam);

			if (IsUserFilter(refFilter) == true)
			{
				m_dsplDemod.SetUserRefFilterParams(m_refUserFilterTap, refFilterTapRate);
			}
			m_dsplDemod.SetReferenceFilter(refFilter, filterParam);

			// The channel filter is sent only when CacheChannelFilter detected a change. The flag
			// is then cleared, so later calls skip it.
			if (m_updateChannelFilter)
			{
				m_dsplDemod.SetChannelFilter(m_enableChannelFilter, m_channelFilterBandwidth);
				m_updateChannelFilter = false;
			}

			m_userSymbolMapFileError = false;
			// The user map is used only when the Use switch was captured as true and the caller
			// asked for it; otherwise the default map is installed.
			SetUserSymbolMap(m_userSymbolMapUseBfrLoad == true ? userSymDataCheck : false, modType, out syncWordNotFoundMessage, out dsplSetupFailure);

			// set analysis failure message
			if (m_measBwTooLow)
			{
				analysisFailureMessage = s_measBwTooLowMsg;
				dsplSetupFailure = m_measBwTooLow;
			}
			else if (measFilterTapDataCheck)
			{
				analysisFailureMessage = measFilterErrMsg;
				dsplSetupFailure = measFilterTapDataCheck;
			}
			else if (refFilterTapDataCheck)
			{
				analysisFailureMessage = refFilterErrMsg;
				dsplSetupFailure = refFilterTapDataCheck;
			}
			else if (dsplSetupFailure)
				analysisFailureMessage = syncWordNotFoundMessage;

			return dsplSetupFailure;
		}

		private bool IsUserFilter(GPFilterType filterType)
		{
			bool retVal = false;
			switch (filterType)
			{
				case GPFilterType.User1:
				case GPFilterType.User2:
				case GPFilterType.User3:
				case GPFilterType.UserOther:
					retVal = true;
					break;
				default:
					break;
			}
			return retVal;
		}

		/// <summary>
		/// Returns true when a user measurement filter is selected but has no file or has an error
		/// message; the filter type then falls back to root raised cosine. Otherwise it copies the
		/// taps and the rate. Non-user filter types leave every output at its default.
		/// </summary>
		private bool GetUserMeasFilterParams(ref GPFilterType filterType, IQArray iqTap, out double tapRate, out string analysisFailureMessage)
		{
			bool dataCheck = false;
			tapRate = 0.0;
			analysisFailureMessage = string.Empty;
			IUserFilter userFilter;
			switch (filterType)
			{
				case GPFilterType.User1:
					userFilter = m_demodAnalysis.UserFilters.UserMeasFilter1;
					break;
				case GPFilterType.User2:
					userFilter = m_demodAnalysis.UserFilters.UserMeasFilter2;
					break;
				case GPFilterType.User3:
					userFilter = m_demodAnalysis.UserFilters.UserMeasFilter3;
					break;
				case GPFilterType.UserOther:
					userFilter = m_demodAnalysis.UserFilters.UserMeasFilterOther;
					break;
				default:
					userFilter = null;
					break;
			}

			if (userFilter != null)

			{
				if (userFilter.FileName.Value == string.Empty)
				{
					// If user chose user filter but did not pick a file, set the analysis to rrc
					filterType = GPFilterType.RootRaisedCosine;
					dataCheck = true;
					analysisFailureMessage = s_userFilterNotIdentified;
				}
				else if (userFilter.ErrorMessage.Value != string.Empty)
				{
					filterType = GPFilterType.RootRaisedCosine;
					dataCheck = true;
					analysisFailureMessage = userFilter.ErrorMessage.Value;
				}
				else
				{
					tapRate = userFilter.Rate.Value;

					List<double> iTaps, qTaps;
					userFilter.IQTable.GetIQLists(out iTaps, out qTaps);
					iqTap.Count = iTaps.Count;
					for (int i = 0; i < iqTap.Count; i++)
					{
						IQ iq;
						iq.I = (float)(iTaps[i]);
						iq.Q = (float)(qTaps[i]);
						iqTap[i] = iq;
					}
				}
			}

			return dataCheck;
		}

		/// <summary>
		/// This mirrors GetUserMeasFilterParams, but reads the reference-filter slots.
		/// </summary>
		private bool GetUserRefFilterParams(ref GPFilterType filterType, IQArray iqTap, out double tapRate, out string analysisFailureMessage)
		{
			bool dataCheck = false;
			tapRate = 0.0;
			analysisFailureMessage = string.Empty;
			IUserFilter userFilter;
			switch (filterType)
			{
				case GPFilterType.User1:
					userFilter = m_demodAnalysis.UserFilters.UserRefFilter1;
					break;
				case GPFilterType.User2:
					userFilter = m_demodAnalysis.UserFilters.UserRefFilter2;
					break;
				case GPFilterType.User3:
					userFilter = m_demodAnalysis.UserFilters.UserRefFilter3;
					break;
				case GPFilterType.UserOther:
					userFilter = m_demodAnalysis.UserFilters.UserRefFilterOther;
					break;
				default:
					userFilter = null;
					break;
			}

			if (userFilter != null)

			{
				if (userFilter.FileName.Value == string.Empty)
				{
					// If user chose user filter but did not pick a file, set the analysis to rrc
					filterType = GPFilterType.RootRaisedCosine;
					dataCheck = true;
					analysisFailureMessage = s_userFilterNotIdentified;
				}
				else if (userFilter.ErrorMessage.Value != string.Empty)
				{
					filterType = GPFilterType.RootRaisedCosine;
					dataCheck = true;
					analysisFailureMessage = userFilter.ErrorMessage.Value;
				}
				else
				{
					tapRate = userFilter.Rate.Value;

					List<double> iTaps, qTaps;
					userFilter.IQTable.GetIQLists(out iTaps, out qTaps);
					iqTap.Count = iTaps.Count;
					for (int i = 0; i < iqTap.Count; i++)
					{
						IQ iq;
						iq.I = (float)(iTaps[i]);
						iq.Q = (float)(qTaps[i]);
						iqTap[i] = iq;
					}
				}
			}

			return dataCheck;
		}

		/// <summary>
		/// When the user map is not requested, the default map for the modulation is installed and
		/// no failure is reported. Otherwise the map and its error text are copied inside one
		/// transaction.
		/// </summary>
		private void SetUserSymbolMap(bool useUserSymbolMap, GPModulationType modType, out string analysisFailureMessage, out bool analysisFailure)
		{
			analysisFailureMessage = string.Empty;
			analysisFailure = false;
			if (useUserSymbolMap == false)
			{
				m_dsplDemod.SetDefaultMap(modType);
				return;
			}

			string userSymDataErrorMessage;
			IntArray mapData = new IntArray(0);
			bool dataCheck;
			int numberOfDataElements, symbolMapElementNumber;
			using (Sys.ISDB.BeginTransaction())
			{
				dataCheck = m_demodAnalysis.UserSymbolMapParameters.UserInputSymbolMapUse.Value;
				// If the Use switch is now off, mapData stays at count 0.
				if (dataCheck == true)
				{
					// fill in mapData with the contents of the UserInputSymbolMap

					numberOfDataElements = m_demodAnalysis.UserSymbolMapParameters.UserInputSymbolMap.Count;
					mapData.Count = numberOfDataElements;
					for (symbolMapElementNumber = 0; symbolMapElementNumber < numberOfDataElements; symbolMapElementNumber++)
					{
						mapData[symbolMapElementNumber] = m_demodAnalysis.UserSymbolMapParameters.UserInputSymbolMap[symbolMapElementNumber];
					}
				}


				userSymDataErrorMessage = new string(m_demodAnalysis.UserSymbolMapParameters.UserSymbolMapParameterErrMessage.Value.ToCharArray());
			} // using

			///Determine if an error with the symbolmap has occurred and set error message, analysis failure, and if necessary the map file error status.
			if (userSymDataErrorMessage != string.Empty)
			{
				// A file error sets m_userSymbolMapFileError rather than analysisFailure.
				// InternalProcessRecord checks that flag and skips GetData and Analyze.
				if (userSymDataErrorMessage == "USER_SYMBOL_MAP_FILE_ERR")
				{
					m_userSymbolMapFileError = true;
					analysisFailure = false;
				}
				else
				{
					analysisFailure = true;
				}
				analysisFailureMessage = userSymDataErrorMessage;
			}
			else if (userSymDataErrorMessage != "USER_SYMBOL_MAP_FILE_ERR")
			{
				m_dsplDemod.SetUserMap(modType, mapData);
			}
		}

		/// <summary>
		/// Returns false only when the engine's limits leave too little room (the timing-bounds
		/// case). The window outputs come from GetAnalysisWindow. Three status conditions are
		/// posted on every call.
		/// </summary>
		private bool GetDataWindows(IRecord record, double samplingInterval, int numSamplesAvailable,
			out int acqStartSamples, out int acqLengthSamples,
			out int analysisStartSamples, out int analysisLengthSamples, out int analysisLengthSymbols,
			out double analysisStartTime)
		{
			bool timingBoundsIssue = false;

			GPModulationType modType;
			double symbolRate;
			GPFilterType filterType;
			float filterParam;
			GPPointsPerSymbol pointsPerSymbol;
			using (Sys.ISDB.BeginTransaction())
			{
				modType = m_demodAnalysis.ModulationType.Value;
				symbolRate = m_demodAnalysis.SymbolRate.Value;
				filterType = m_demodAnalysis.ReferenceFilter.Value;
				filterParam = (float)m_demodAnalysis.FilterParameter.Value;
				pointsPerSymbol = m_demodAnalysis.PointsPerSymbol.Value;
			} // using

			int minAnalysisStart = 0, minAnalysisLength = 0, maxAnalysisLength = 0;
			try
			{
				// If any engine query throws (other than OutOfMemoryException), the limits already
				// computed are kept and the rest stay 0, and the calculation continues with those
				// values.
				minAnalysisStart = m_dsplDemod.GetMinimumAnalysisWindowStart(samplingInterval);
				minAnalysisLength = m_dsplDemod.GetMinimumAnalysisWindowLength(samplingInterval, symbolRate, modType);
				maxAnalysisLength = m_dsplDemod.GetMaximumAnalysisWindowLength(
					modType, samplingInterval, symbolRate, filterType, filterParam, (int)pointsPerSymbol);
			}
			catch (Exception ex)
			{
				if (ex is OutOfMemoryException) // critical - must rethrow
					throw ex;
				// else exceptions are possible - do nothing
			}
			// Two minimum starts are reserved out of the maximum length, and the result is floored
			// at the minimum length. For example, max 5000, start 100 and min length 800 gives
			// 4800; max 900 gives 700, which is raised to 800.
			int symbolicMaxPostTriggerSamples = maxAnalysisLength - minAnalysisStart * 2;
			if (symbolicMaxPostTriggerSamples < minAnalysisLength)
				symbolicMaxPostTriggerSamples = minAnalysisLength;

			// Despite the name, this is samples per symbol, Fs / Rs. For example, 10 MHz sampling
			// at 1 MHz symbol rate gives 10.
			double symbolInterval = 1.0 / (samplingInterval * Parameters.SymbolRate.Value);

			int triggerIndex, windowSamples;
			bool triggerIssue;
			bool result = GetAnalysisWindow(record, samplingInterval, numSamplesAvailable,
				minAnalysisStart, minAnalysisLength, symbolicMaxPostTriggerSamples,
				out acqStartSamples, out acqLengthSamples, out analysisStartSamples, out analysisLengthSamples,
				out triggerIndex, out windowSamples, out triggerIssue, out analysisStartTime, 0.0);
			// The cast truncates: 1005 window samples at 10 samples per symbol gives 100 symbols.
			analysisLengthSymbols = (int)(windowSamples / symbolInterval);

			if (result)
				m_startReference = triggerIndex * samplingInterval;

			timingBoundsIssue = false;
			// This repeats the test from above before the floor was applied. It is true exactly
			// when the floor was needed, as in the 900 example.
			if (maxAnalysisLength - minAnalysisStart * 2 < minAnalysisLength)
				timingBoundsIssue = true;

			bool tooMuchSamplingBWForSymbolRate;
			switch (modType)
			{
				case GPModulationType.QAM256:
				case GPModulationType.QAM64:
				case GPModulationType.QAM16:
					// For example, 100 MHz sampling of a 100 kHz QAM16 signal gives 1000 samples
					// per symbol, which is above the limit of 200, so the condition is raised.
					tooMuchSamplingBWForSymbolRate = symbolInterval > s_samplesPerSymTooMuchLimit; // (1/(Fs*Es)) > 200 ==> (Fs/Es) < .005 ==> Es < 200*Fs
					break;
				default:
					tooMuchSamplingBWForSymbolRate = false;
					break;
			}

			// Post the diagnostic message conditions regarding the timing bounds.
			MeasurementStatusCondition(s_triggerMessageConditionId, triggerIssue);
			MeasurementStatusCondition(s_tooMuchSamplingBWConditionId, tooMuchSamplingBWForSymbolRate);
			MeasurementStatusCondition(s_insufficientTimeForSyncConditionId, timingBoundsIssue);

			// The return value depends only on the timing-bounds test. GetAnalysisWindow's own
			// result only decides whether m_startReference is updated.
			return !timingBoundsIssue;
		}

		private double GetAnalysisStartSeconds()
		{
			return m_lancerAnalysisParams.AnalysisTiming.Offset.GetValue(UnitsType.s);
		}

		private double GetAnalysisLengthSeconds()
		{
			return m_lancerAnalysisParams.AnalysisTiming.LengthActual.GetValue(UnitsType.s);
		}

		/// <summary>
		/// Derives the measurement bandwidth that is used as the requested span. On the way it
		/// updates SymbolRate.Maximum, DemodBW, the Auto MeasurementBW and m_measBwTooLow.
		/// </summary>
		private double ComputeSpan(IRFInputSourceSettings settings)
		{
			double measBW;

			GPModulationType modType;
			double symbolRate;
			GPFilterType filterType;
			float filterParam;
			double freqError;
			bool freqErrorAuto;
			double inMeasBW;
			bool measBWAuto;
			double symbolRateMaximum;
			using (Sys.ISDB.BeginTransaction())
			{
				modType = m_demodAnalysis.ModulationType.Value;
				symbolRate = m_demodAnalysis.SymbolRate.Value;
				filterType = m_demodAnalysis.ReferenceFilter.Value;
				filterParam = (float)m_demodAnalysis.FilterParameter.Value;
				freqError = m_demodAnalysis.ManualFrequencyError.Value;
				freqErrorAuto = m_demodAnalysis.ManualFrequencyError.Auto;
				inMeasBW = m_demodAnalysis.MeasurementBW.Value;
				measBWAuto = m_demodAnalysis.MeasurementBW.Auto;
				symbolRateMaximum = m_demodAnalysis.SymbolRate.Maximum;
			} // using

			double minSpanHz, maxSpanHz;
			settings.Span.GetRange(out minSpanHz, out maxSpanHz);
			double maximumSampleRateHz;
			// This call overwrites minSpanHz with the board's value.
			settings.GetBoardSamplingInfo(maxSpanHz, out maximumSampleRateHz, out minSpanHz);

			if (measBWAuto)
			{
				try
				{
					// If this query throws, symbolRateMaximum keeps the parameter's current
					// Maximum.
					symbolRateMaximum = m_dsplDemod.GetMaxSymbolRate(modType, 1 / maxSpanHz, filterType, filterParam);
				}
				catch (Exception ex)
				{
					if (ex is OutOfMemoryException) // critical - must rethrow
						throw ex;
					// else exceptions are possible - do nothing
				}
			}
			else
			{
				symbolRateMaximum = maxSpanHz;
			}

			// The maximum symbol rate is rounded down to a multiple of 100000, with 100000 as the
			// floor. For example, 2,345,678 becomes 2,300,000, and 80,000 becomes 100,000.
			long highestOpt = 100000;
			if (symbolRateMaximum > 100000)
			{
				highestOpt = (long)(symbolRateMaximum / 100000) * 100000;
			}

			// In manual bandwidth mode, or if the engine call throws, the recommended bandwidth is
			// the symbol rate itself.
			double recBW = symbolRate;
			if (measBWAuto)
			{
				try
				{
					recBW = m_dsplDemod.GetRecommendedBW(modType, symbolRate, filterType, filterParam);
				}
				catch (Exception ex)
				{
					if (ex is OutOfMemoryException) // critical - must rethrow
						throw ex;
					// else exceptions are possible - do nothing
				}
			}

			double minBW;
			if (freqErrorAuto)
			{
				minBW = recBW;
			}
			else
			{
				// A manual frequency error widens the band on both sides. For example, with recBW
				// 1 MHz and an error of -200 kHz, minBW = 2 * (200 kHz + 500 kHz) = 1.4 MHz.
				minBW = 2 * (System.Math.Abs(freqError) + recBW / 2);
			}

			if (measBWAuto)
			{
				measBW = minBW;
			}
			else
			{
				measBW = inMeasBW;
			}

			using (Sys.ISDB.BeginTransaction())
			{
				// update the maximum symbol rate
				m_demodAnalysis.SymbolRate.Maximum = highestOpt;

				// update the demod bw
				m_demodAnalysis.DemodBW.SetValue(recBW);

				// update the meas bw
				if (measBWAuto == true)
				{
					m_parameters.MeasurementBW.InternalSetValue(measBW);
				}
			}

			m_measBwTooLow = false;
			// This can only trigger with a manual measurement bandwidth, since Auto sets measBW
			// equal to minBW. For example, a manual 1.2 MHz against a 1.4 MHz minimum clears the
			// results and raises the flag that SetupDSPL reports.
			if (measBW < minBW)
			{
				// clear the results if the bw is too low
				ClearResults();
				m_measBwTooLow = true;
			}

			return measBW;
		}

		/// <summary>
		/// Sizes the default analysis length and its minimum, in seconds. For example, Ts = 1e-7
		/// and Rs = 1e6 give 10 samples per symbol; with a minimum start of 50 samples, the minimum
		/// becomes 70 samples, or 7e-6 s.
		/// </summary>
		private void SetAnalysisLengthFromSamplingInterval(double samplingInterval, double symbolRate, GPModulationType modType, GPFilterType measFilter, float filterParam)
		{
			int symbolInterval = RSAMath.RoundInt((1 / (samplingInterval * symbolRate)));

			int defaultAnalysisWindowLength = 0;
			int minSamples = 0;
			try
			{
				string errorMessage;
				// The engine is configured first so the window queries use current settings. Its
				// failure result is ignored here, and the default symbol map is used.
				SetupDSPL(1.0 / samplingInterval, false, out errorMessage);

				// In this case we want to know the analysis length in samples, given the previously entered samplingInterval
				// and the requested guard band.
				defaultAnalysisWindowLength = m_dsplDemod.GetDefaultAnalysisWindowLength(samplingInterval, symbolRate, modType);
				minSamples = m_dsplDemod.GetMinimumAnalysisWindowStart(samplingInterval, symbolRate, measFilter, filterParam) + (2 * symbolInterval);
			}
			catch (Exception ex)
			{
				if (ex is OutOfMemoryException) // critical - must rethrow
					throw ex;
				// else exceptions are possible - do nothing
			}

			// If the engine queries threw, both lengths stay 0 and SetAnalysisLength receives
			// zeros.
			SetAnalysisLength(defaultAnalysisWindowLength * samplingInterval, minSamples * samplingInterval);
		}

		/// <summary>
		/// Raises m_updateChannelFilter only when the enable switch or the bandwidth differs from
		/// the cached value; SetupDSPL then sends the filter and clears the flag.
		/// </summary>
		private void CacheChannelFilter()
		{
			bool newValue = m_demodAnalysis.EnableChannelFilterBandwidth.Value;

			if (newValue != m_enableChannelFilter)
			{
				m_enableChannelFilter = newValue;
				m_updateChannelFilter = true;
			}

			double newBandwidth = m_demodAnalysis.ChannelizationFilterBandwidth.Value;

			if (newBandwidth != m_channelFilterBandwidth)
			{
				m_channelFilterBandwidth = newBandwidth;
				m_updateChannelFilter = true;
			}
		}

		/// <summary>
		/// Returns true, with a short message, only for incomplete or undetected bursts while burst
		/// mode is On. Every other case returns false with a null message.
		/// </summary>
		private bool SetErrorMessageBurstDetect(GPDDErrorCode errCode, out string analysisFailureMessageBurstDetect)
		{           
			if (m_demodAnalysis.BurstMode.Value == GPBurstMode.On)
			{
				/// Change the Error Message for the two specific cases described below
				if (errCode == GPDDErrorCode.ErrorBurstIncomplete)
				{
					analysisFailureMessageBurstDetect = "incomplete burst";
					return true;
				}
				else if (errCode == GPDDErrorCode.ErrorBurstNotDetected)
				{
					analysisFailureMessageBurstDetect = "no burst detected";
					return true;
				}
			}
			
			analysisFailureMessageBurstDetect = null;
			return false;
		}

		private bool GetUserSymbolMap(string userSymbolMapFilename, out IntArray mapData, out string userSymDataErrMsg)
		{
			bool retVal = false;

			int noFileDefined = 1;
			if (noFileDefined == 0)
			{
				mapData = new IntArray(4);
				mapData.Count = 4;
				mapData[0] = 0;
				mapData[1] = 1;
				mapData[2] = 2;
				mapData[3] = 3;

				userSymDataErrMsg = null;
				retVal = true;
			}
			else
			{
				mapData = null;

				userSymDataErrMsg = "bad user symbol map!!!";
				retVal = false;
			}

			return retVal;
		}

		private static Type[] s_supportSources = new Type[] { typeof(IRFInputSourceSettings) };

		private static string s_measurementId = "GPDemod";

		/// <summary>
		/// These ids are passed to MeasurementStatusCondition. Id 106 is shared by the
		/// modulation-type setup failure and the per-record analysis failure.
		/// </summary>
		private const int s_messageConditionId = 106;
		private const int s_triggerMessageConditionId = 107;
		private const int s_tooMuchSamplingBWConditionId = 1035;
		private const int s_insufficientTimeForSyncConditionId = 1036;

		private GPDigitalDemodParameterCells m_parameters;
		private GPDemodResultCells m_results;
		private double m_symbolOffsetPrimary;
		private double m_symbolOffsetSecondary;
		private double m_arrayOffset;
		private double m_arrayOffsetRemovedQOffset;
		private double m_resultPointInterval;

		private IQArray m_iq;
		private IQArray m_measUserFilterTap;
		private IQArray m_refUserFilterTap;
		private GPDemodScalarResults m_scalarResults;

		private ILancerAnalysisParameters m_lancerAnalysisParams;
		private IGPDigitalDemodParameters m_demodAnalysis;
		private GPDemodulation m_dsplDemod;
		/// <summary>
		/// Set when SetModulationType throws. It blocks analysis for the current record and
		/// suppresses AbortAnalyze.
		/// </summary>
		private bool m_dsplSetupError;

		private AcquisitionTimeSpan m_acqTimeSpan;

		private double m_startReference;
		private decimal m_triggerPosition;
		private double m_requestedSpan;

		private double m_samplingFrequency;
		/// <summary>
		/// Cached channel-filter settings, compared by CacheChannelFilter to decide whether
		/// SetupDSPL must resend them.
		/// </summary>
		private double m_channelFilterBandwidth;
		private bool m_enableChannelFilter;
		private bool m_updateChannelFilter;

		/// <summary>
		/// Snapshot of the symbol-map Use switch, taken by SetupUserSymbolMap and read by
		/// SetupDSPL.
		/// </summary>
		private bool m_userSymbolMapUseBfrLoad;
		private bool m_userSymbolMapFileError;
		/// <summary>
		/// Set by ComputeSpan during Setup and read by SetupDSPL on every analysis, where it takes
		/// precedence over every other setup failure message.
		/// </summary>
		private bool m_measBwTooLow;

		private static string s_userFilterNotIdentified = "user filter not identified";
		private static string s_measBwTooLowMsg = "Meas BW too low for symbol rate";

		// (approximately) how many samples per symbol might generate the signal of too much sampling bandwidth need to warn
		private static double s_samplesPerSymTooMuchLimit = 200;
	}
}
