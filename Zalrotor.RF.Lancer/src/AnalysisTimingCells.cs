using System;
using System.Diagnostics;
using System.Collections;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer
{
	/// <summary>
	/// AnalysisTimingCells is a CompositeCell encapsulation of timing parameters shared by all analysis.  
	/// Only the primary control instance of AnalysisTimingCells has access to the ISDB.
	/// It utilizes the IAnalysisTimingParameters interface to provide access to parameter values.  
	/// The server controller instance of this class has an instance of the ISDB.
	/// </summary>
	public class AnalysisTimingCells : CompositeCell, IAnalysisTimingParameters
	{
		// min and max time are in seconds
		private const double m_minTime = 1e-9;
		private const double m_maxTime = 5e6;

		/// <summary>
		/// Only the primary controlling client instance of this class has an ISDB connection <br/>.
		/// </summary>
		/// <param name="db"> Primary InstrumentStateDatabase connection.</param>
        /// <param name="analysis"> The analysis object to whom AnalysisTimingCells belong.</param>
		/// <param name="defaultAnalysisLength"> The default analysis length.</param>
		/// <param name="unitsCell"> The enum state for Actual/Requested/Symbols units mode.</param>
		/// <param name="symbolRateCell"> The state for symbol rate.</param>
		/// <param name="runCell"> The state for run.</param>
		/// <param name="analysisConfig"> The configuration object for Analysis.</param>
		public AnalysisTimingCells(InstrumentStateDatabase db, IAnalysis analysis, decimal defaultAnalysisLength, EnumCell<AnalysisTimeUnits> unitsCell, NumericCell symbolRateCell, BooleanCell runCell, IAnalysisConfiguration analysisConfig)
			: base(db, "analysisTiming")
		{
			m_analysis = analysis;
			m_analysisConfig = analysisConfig;

            m_dataReadyHandler = new EventHandler(OnDataReady);
            m_maxAcqLengthHandler = new EventHandler(OnMaxAcquistionLengthChanged);
            m_triggerPositionHandler = new EventHandler(OnTriggerPositionChanged);
            m_analysisLengthHandler = new EventHandler(OnAnalysisLengthChanged);
            m_analysisMinOffsetHandler = new EventHandler(OnMinimumAnalysisOffsetChanged);
            m_numberAcqsNeededHandler = new EventHandler(OnNumberAcquisitionsNeededChanged);
            m_spectrumAnalysisLengthHandler = new EventHandler(OnSpectrumAnalysisLengthChanged);
			m_staDelegator = ClientContext.ClientID.Delegator;
            // get the cellular dependee cells
            m_defaultLen = defaultAnalysisLength;
            m_unitsCell = unitsCell;
            m_symbolRateCell = symbolRateCell;
            m_runCell = runCell;

			ComputeOneSymbol();
			
            base.ChildrenInheritSaveSubsetMembership = true;
            CreateChildren();
		}

		public override void CreateChildren()
		{
			// Cell constructors are no longer explicitly provided with display 
			// attributes (nice to have) and may be modified to reside elsewhere.
			// So, to be explicit about the units these cells are handling, seconds
			// are specified here:
            UnitsType unit = UnitsType.s;
            MetricPrefix prefix = MetricPrefix.None;
            RoundMode rounding = RoundMode.Significant;
            int precision = 3;

            #region Analysis Offset

            m_analysisOffset = new NumericCell(base.ISDB, "anOffset", new decimal(0), new decimal(0));
            m_analysisOffset.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            m_analysisOffset.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            m_analysisOffset.InitializeAuto(true, true);
            m_analysisOffset.SetDisplayAttributes("Analysis Offset");
            m_analysisOffset.SetNumericDisplayAttributes(unit, prefix, rounding, precision);
			m_analysisOffset.UpdateFunction = new Cell.CellUpdateFunction(UpdateAnalysisOffset);

            base.AddChild(m_analysisOffset);
            #endregion

            #region Analysis Stop

            m_analysisStop = new NumericCell(base.ISDB, "anStop",
                new decimal(0), new decimal(0));
            m_analysisStop.SetDisplayAttributes("Analysis Stop");
            m_analysisStop.SetNumericDisplayAttributes(unit, prefix, rounding, precision);
            m_analysisStop.ReadOnly = true;
            m_analysisStop.Savable = false;
			m_analysisStop.UpdateFunction = new Cell.CellUpdateFunction(UpdateAnalysisStop);

            base.AddChild(m_analysisStop);
            #endregion

            #region Analysis Length Requested

            m_analysisLengthRequested = new AnalysisTimingCell(base.ISDB, "anLenReq",
                m_defaultLen, m_defaultLen, m_unitsCell, m_symbolRateCell);
            m_analysisLengthRequested.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
            m_analysisLengthRequested.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            m_analysisLengthRequested.InitIncrementProportion(IncrementPolicySet.Coarse, (decimal).1);
            m_analysisLengthRequested.InitializeAuto(true, true);
            m_analysisLengthRequested.SetDisplayAttributes("Analysis Length Requested");
            m_analysisLengthRequested.SetNumericDisplayAttributes(unit, prefix, rounding, precision);
			m_analysisLengthRequested.UpdateFunction = new Cell.CellUpdateFunction(UpdateAnalysisLengthRequested);

            base.AddChild(m_analysisLengthRequested);
            #endregion

            #region Analysis Length Actual

            m_analysisLengthActual = new AnalysisTimingCell(base.ISDB, "anLenActual",
                new Decimal(-1), new Decimal(-1), m_unitsCell, m_symbolRateCell);
            m_analysisLengthActual.SetDisplayAttributes("Analysis Length Actual");
            m_analysisLengthActual.SetNumericDisplayAttributes(unit, prefix, rounding, precision);
            m_analysisLengthActual.ReadOnly = true;
            m_analysisLengthActual.Savable = false;
			m_analysisLengthActual.UpdateFunction = new Cell.CellUpdateFunction(UpdateAnalysisLengthActual);

            base.AddChild(m_analysisLengthActual);
            #endregion

            #region Spectrum Offset

            m_spectrumOffset = new NumericCell(base.ISDB, "specanOffset", new decimal(0), new decimal(0));
            m_spectrumOffset.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            m_spectrumOffset.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            m_spectrumOffset.SetDisplayAttributes("Spectrum Offset");
            m_spectrumOffset.SetNumericDisplayAttributes(unit, prefix, rounding, precision);
			m_spectrumOffset.UpdateFunction = new Cell.CellUpdateFunction(UpdateAnalysisOffset);

            base.AddChild(m_spectrumOffset);
            #endregion

            #region Spectrum Stop

            m_spectrumStop = new NumericCell(base.ISDB, "specanStop",
                new decimal(0), new decimal(0));
            m_spectrumStop.SetDisplayAttributes("Spectrum Stop");
            m_spectrumStop.SetNumericDisplayAttributes(unit, prefix, rounding, precision);
            m_spectrumStop.ReadOnly = true;
            m_spectrumStop.Savable = false;
			m_spectrumStop.UpdateFunction = new Cell.CellUpdateFunction(UpdateSpectrumStop);

            base.AddChild(m_spectrumStop);
            #endregion

            #region Spectrum Length Requested

            m_spectrumLengthRequested = new AnalysisTimingCell(base.ISDB, "specanLenReq",
                m_defaultLen, m_defaultLen, m_unitsCell, m_symbolRateCell);
            m_spectrumLengthRequested.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
            m_spectrumLengthRequested.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            m_spectrumLengthRequested.InitIncrementProportion(IncrementPolicySet.Coarse, (decimal).1);
            m_spectrumLengthRequested.InitializeAuto(true, true);
            m_spectrumLengthRequested.SetDisplayAttributes("Spectrum Length Requested");
            m_spectrumLengthRequested.SetNumericDisplayAttributes(unit, prefix, rounding, precision);
			m_spectrumLengthRequested.UpdateFunction = new Cell.CellUpdateFunction(UpdateSpectrumLengthRequested);

            base.AddChild(m_spectrumLengthRequested);
            #endregion

            #region Spectrum Length Actual

            m_spectrumLengthActual = new AnalysisTimingCell(base.ISDB, "specanLenActual",
                new Decimal(-1), new Decimal(-1), m_unitsCell, m_symbolRateCell);
            m_spectrumLengthActual.SetDisplayAttributes("Spectrum Length Actual");
            m_spectrumLengthActual.SetNumericDisplayAttributes(unit, prefix, rounding, precision);
            m_spectrumLengthActual.ReadOnly = true;
            m_spectrumLengthActual.Savable = false;
			m_spectrumLengthActual.UpdateFunction = new Cell.CellUpdateFunction(UpdateSpectrumLengthActual);

            base.AddChild(m_spectrumLengthActual);
            #endregion

            #region Spectrum Mode

			m_spectrumMode = new EnumCell<SpectrumAnalysisTimeMode>(
				ISDB, "specanMode", SpectrumAnalysisTimeMode.Independent, SpectrumAnalysisTimeMode.Independent);

            base.AddChild(m_spectrumMode);
            #endregion

			#region Analysis Start reference

			m_startReference = new EnumCell<TimingReference>(base.ISDB, "anStartRef", TimingReference.AcquisitionStart, TimingReference.AcquisitionStart);
			m_startReference.Range = new TimingReference[] { TimingReference.AcquisitionStart, TimingReference.TriggerPoint };
			m_startReference.SetDisplayAttributes(string.Empty, "Analysis Start Reference");
			m_startReference.UpdateFunction = new Cell.CellUpdateFunction(UpdateAnalysisStartReference);
			// Depending on itself makes the update function run when the reference itself changes.
			m_startReference.MakeDependentOn(m_startReference);
			base.AddChild(m_startReference);
			#endregion

			#region Time Window

			m_resultsTimeWindow = new TimeWindowCell(base.ISDB, "timeWin");
			m_resultsTimeWindow.Savable = false;
			base.AddChild(m_resultsTimeWindow);

			#endregion

			#region Acq length
			// Deferred notification lets the many dependees below settle before the acquisition
			// length is recomputed once.
			m_acqLength = new NumericCell(base.ISDB, "acqLength", new decimal(0), new decimal(0), NotifyPriority.UIPriority);
			m_acqLength.Savable = false;
			m_acqLength.Defaultable = false;
			m_acqLength.UpdateFunction = new Cell.CellUpdateFunction(UpdateAcqLength);
			base.AddChild(m_acqLength);

			#endregion

			#region Force Acq Length
			m_forceAcqLength = new BooleanCell(base.ISDB, "fal", false, false);
			m_forceAcqLength.Savable = false;
			m_forceAcqLength.Defaultable = false;
			base.AddChild(m_forceAcqLength);

			#endregion

			#region PreCharge

			m_preCharge = new NumericCell(base.ISDB, "preCharge", new decimal(0), new decimal(0));
			m_preCharge.Savable = false;
			m_preCharge.Defaultable = false;
			// although not used except to affect the cells above it, it should delegate to the instrument for value changes.
			base.AddChild(m_preCharge);

			#endregion

			// self-dependee relationships
			m_analysisOffset.ProportionIncrementCell = m_analysisLengthRequested;
			// Self-dependency routes local edits of the offset through UpdateAnalysisOffset so the
			// ranges follow.
			m_analysisOffset.MakeDependentOn(m_analysisOffset);
			m_analysisOffset.MakeDependentOn(m_preCharge);
			m_spectrumOffset.ProportionIncrementCell = m_spectrumLengthRequested;
			m_spectrumOffset.MakeDependentOn(m_spectrumOffset);
			m_analysisStop.MakeDependentOn(m_analysisOffset);
			m_analysisStop.MakeDependentOn(m_analysisLengthActual);
			m_spectrumStop.MakeDependentOn(m_spectrumOffset);
			m_spectrumStop.MakeDependentOn(m_spectrumLengthActual);
			m_analysisLengthRequested.MakeDependentOn(m_spectrumMode);
			m_analysisLengthRequested.MakeDependentOn(m_analysisLengthRequested);
			m_analysisLengthRequested.MakeDependentOn(m_preCharge);
			m_analysisLengthRequested.MakeDependentOn(m_symbolRateCell);
			m_spectrumLengthRequested.MakeDependentOn(m_spectrumMode);
			m_spectrumLengthRequested.MakeDependentOn(m_spectrumLengthRequested);
			m_analysisLengthActual.MakeDependentOn(m_analysisLengthRequested);
			m_analysisLengthActual.MakeDependentOn(m_analysisLengthActual);
			m_analysisLengthActual.MakeDependentOn(m_preCharge);
			m_analysisLengthActual.MakeDependentOn(m_symbolRateCell);
			m_spectrumLengthActual.MakeDependentOn(m_spectrumLengthRequested);
			m_spectrumLengthActual.MakeDependentOn(m_spectrumLengthActual);
			// Acq Length dependees
			m_acqLength.MakeDependentOn(m_analysisOffset);
			m_acqLength.MakeDependentOn(m_spectrumOffset);
			m_acqLength.MakeDependentOn(m_analysisLengthRequested);
			m_acqLength.MakeDependentOn(m_spectrumLengthRequested);
			m_acqLength.MakeDependentOn(m_startReference);
			m_acqLength.MakeDependentOn(m_preCharge);
			m_acqLength.MakeDependentOn(m_spectrumMode);
			m_acqLength.MakeDependentOn(m_forceAcqLength);
			// The whole group depends on Run so Update runs when it is toggled.
			base.MakeDependentOn(m_runCell);
		}

		/// <summary>
		/// Restore - resets the length ranges and record state, then restores the children from the archive.
		/// </summary>
		/// <param name="archive"> The archive to restore from.</param>
		/// <param name="restoreWhat"> The subset of settings to restore.</param>
		public override void Restore(CellArchive archive, SaveSubset restoreWhat)
		{
			// One subtransaction keeps the range reset and the restored values together.
			ISDB.BeginSubtransaction(true);
			try
			{
				// Restore clears the known maximum acquisition length and record length so ranges
				// are not derived from the prior state until the source reports again; the length
				// ranges are widened first so the archived values are not clipped.
				m_maxAcqLengthValid = false;
				m_analysisLengthRequested.InitRange(RSAMath.SafeConvert(m_minTime), RSAMath.SafeConvert(m_maxTime));
				m_spectrumLengthRequested.InitRange(decimal.MinValue, decimal.MaxValue);
				m_currentRecordLength = -1d;
				base.Restore(archive, restoreWhat);
			}
			finally
			{
				ISDB.EndSubtransaction();
			}
		}

		/// <summary>
		/// Disconnects from the data source and disposes the cells.
		/// </summary>
		public override void Dispose()
		{
			DisconnectSource();
			base.Dispose();
		}

		/// <summary>
		/// SetDataSource is a public method which gets called from ProcessingCells.SetDataSource().
		/// </summary>
		/// <param name="source"> The IDataSource object.</param>
		public void SetDataSource(IDataSource source)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				// Only a source whose type matches the stream configured for analysis timing
				// replaces the current one; other sources are ignored and the current connection
				// stays.
				if (UseThisSource(source))
				{
					DisconnectSource();
					ConnectSource(source);
				}
			}
		}

		/// <summary>
		/// AddMeasurement is a public method which gets called from ProcessingCells.AddMeasurement().
		/// </summary>
		/// <param name="measurement"> The measurement object.</param>
		public void AddMeasurement(IMeasurementInternal measurement)
		{
			using (ITransaction trans = ISDB.BeginImplicitTransaction())
			{
				if (measurement != null)
				{
					if (!m_measurements.Contains(measurement))
					{
						m_measurements.Add(measurement);
						measurement.AnalysisLengthChanged += m_analysisLengthHandler;
						measurement.NumberAcquisitionsNeededChanged += m_numberAcqsNeededHandler;
						measurement.MinimumAnalysisOffsetChanged += m_analysisMinOffsetHandler;

						// Runs the offset handler at once so the new measurement's minimum offset
						// is applied without waiting for its first event.
						OnMinimumAnalysisOffsetChanged(measurement, EventArgs.Empty);

						bool isasa = typeof(ISpectrumMeasurement).IsAssignableFrom(measurement.GetType());
						if (isasa)
						{
							if (!m_spectrumMeasurements.Contains(measurement))
							{
								m_spectrumMeasurements.Add(measurement);
							}
							// The first spectrum measurement added remains the active one; later
							// ones are only queued behind it.
							SetSpectrumMeasurement(m_spectrumMeasurements[0] as IMeasurementInternal);
						}

						SetRequestedAnalysisLength();
						SetSpectrumRequestedAnalysisLength();
					}
				}
			}
		}

		/// <summary>
		/// RemoveMeasurement is a public method which gets called from ProcessingCells.RemoveMeasurement().
		/// </summary>
		/// <param name="measurement"> The measurement object.</param>
		public void RemoveMeasurement(IMeasurementInternal measurement)
		{
			using (base.ISDB.BeginImplicitTransaction())
			{
				if (measurement != null)
				{
					if (m_measurements.Contains(measurement))
					{
						measurement.AnalysisLengthChanged -= m_analysisLengthHandler;
						measurement.NumberAcquisitionsNeededChanged -= m_numberAcqsNeededHandler;
						measurement.MinimumAnalysisOffsetChanged -= m_analysisMinOffsetHandler;

						if (m_spectrumMeasurements.Contains(measurement))
						{
							if (m_spectrumMeasurements.Contains(measurement))
							{
								m_spectrumMeasurements.Remove(measurement);
							}
							// If the active spectrum measurement is removed, the next queued one
							// takes over, or none when the queue is empty.
							if (measurement == m_spectrumMeasurement)
							{
								if (m_spectrumMeasurements.Count > 0)
								{
									SetSpectrumMeasurement(m_spectrumMeasurements[0] as IMeasurementInternal);
								}
								else
								{
									SetSpectrumMeasurement(null);
								}
							}
						}
						m_measurements.Remove(measurement);
						// With the last measurement its data machine goes: the source is let go, and
						// the length asked of it goes back to 0, as before the first one (a new machine
						// connects it again). A display closed before it may have asked for a length
						// after a Preset's defaults.
						if (m_measurements.Count == 0)
						{
							if (m_sourceSettings != null)
							{
								m_sourceSettings.AcquisitionLength = 0;
							}
							DisconnectSource();
						}

						SetRequestedAnalysisLength();
						SetSpectrumRequestedAnalysisLength();
						SetMinimumAnalysisOffset();
					}
				}
			}
		}

		/// <summary>
		/// PrimaryMeasurementChanged is a public method which gets called from ProcessingCells.OnPrimaryMeasurementChanged().
		/// </summary>
		/// <param name="primaryMeasurement"> The primary measurement object.</param>
		public void PrimaryMeasurementChanged(IMeasurementInternal primaryMeasurement)
		{
			using (ITransaction trans = ISDB.BeginImplicitTransaction())
			{
				IMeasurementInternal priormeas = m_primaryMeasurement;
				m_primaryMeasurement = primaryMeasurement;
				SetRequestedAnalysisLength();
				SetMinimumAnalysisOffset();
				// A different primary measurement forces the acquisition length to be recomputed
				// even if no other dependee changed.
				if (priormeas != primaryMeasurement)
					m_forceAcqLength.Touch();
			}
		}

		/// <summary>
		/// Partition children's Update based on STA's.
		/// </summary>
		public override void Update()
		{
			base.Update(); // Update the children
			// After the children update, a local change that turns Run on re-derives every length,
			// offset and range from the current measurements and source.
			if (ISDB.ParameterChangeReasonIncludes(m_analysis.SystemParameters.Run, ChangeReason.ValueChanged) && m_runCell.Value)
			{
				SetRequestedAnalysisLength();
				SetMinimumAnalysisOffset();
				SetSpectrumRequestedAnalysisLength();
				MaxAcqLengthChanged();
				TriggerPositionChanged();
			}
		}

		private bool UseThisSource(IDataSource source)
		{
			bool bIsMatch = false;
			if (m_analysisConfig != null)
			{
				string desiredStreamType;
				m_analysisConfig.GetDataStreamForAnalysisTiming(out desiredStreamType);
				// source is dereferenced here, so a null source is only reached when no
				// configuration is set.
				bIsMatch = (source.Info.SourceType == desiredStreamType);
			}
			return bIsMatch;
		}

		/// <summary>
		/// Connects to the IDataSource object.
		/// Eventhandlers are instantiated as warranted and settings are grabbed from source respectively.
		/// </summary>
		/// <param name="source"> The IDataSource object.</param>
		private void ConnectSource(IDataSource source)
		{
			if (source != null)
			{
				m_source = source;
				// Registration must come first; its result carries the DataReady event, and
				// DisconnectSource later unregisters by analysis ID.
				m_sourceEvents = source.Register(m_analysis as IAnalysisInternal);
				if (m_sourceEvents != null)
				{
					m_sourceEvents.DataReady += m_dataReadyHandler;
				}
				m_sourceSettings = null;
				if (m_source.ParentSource != null)
				{
					IAcquisitionSourceInternal parent = m_source.ParentSource as IAcquisitionSourceInternal;
					if (parent != null)
						m_sourceSettings = parent.GetSourceSettingsObject(m_analysis.ID) as IAcquisitionLengthSetting;
				}
				if (m_sourceSettings != null)
				{
					// The notify helper owns these subscriptions, so DisconnectSource drops them
					// with one RemoveAll.
					m_sourceHelper.Add(m_sourceSettings.MaxAcquisitionLength, new EventHandler(OnMaxAcquistionLengthChanged), true);
					m_sourceHelper.Add(m_sourceSettings.TriggerPosition, new EventHandler(OnTriggerPositionChanged), true);
					// Touching the acquisition length makes it recompute against the newly
					// connected source settings.
					m_acqLength.Touch();
				}
				// A stopped source's record came while no display was open (a recall, the timing
				// let go): its lengths are taken as a new record's are. A running one sends its next.
				IAcquisitionSourceInternal acquisition = source.ParentSource as IAcquisitionSourceInternal;
				IRecordSet recordSet = source.GetDataSetObject().GetLatestRecordSet();
				IRecord record = recordSet == null ? null : recordSet.GetLatestRecord();
				if (record != null && acquisition != null && !acquisition.Running)
				{
					SetActualDataParameters(record.Length - record.PreAcquisitionLength - record.PostAcquisitionLength, record.TriggerPosition - (decimal)record.PreAcquisitionLength);
				}
			}
		}

		/// <summary>
		/// Disconnects from the IDataSource object.
		/// Eventhandlers are removed as warranted and settings are reset respectively.
		/// </summary>
		private void DisconnectSource()
		{
			if (m_source != null)
			{
				if (m_sourceEvents != null)
				{
					m_sourceEvents.DataReady -= m_dataReadyHandler;
					m_sourceEvents = null;
				}
				if (m_sourceSettings != null)
				{
					m_sourceHelper.RemoveAll();
					m_sourceSettings = null;
				}
				m_source.UnRegister(m_analysis.ID);
				m_source = null;
			}
		}

		/// <summary>
		/// SetActualDataParameters - setup the actual data parameters specified.
		/// </summary>
		/// <param name="recordLength"> The record length.</param>
		/// <param name="triggerPosition"> The trigger position.</param>
		private void SetActualDataParameters(double recordLength, decimal triggerPosition)
		{
			bool recordLengthChanged = (m_currentRecordLength != recordLength);
			bool triggerPositionChanged = (m_currentRecordTriggerPosition != triggerPosition);
			m_currentRecordLength = recordLength;
			m_currentRecordTriggerPosition = triggerPosition;
			// we have the actuals now and provide them to the analysis length cells.
			if (m_currentRecordLength > 0)
			{
				SetDataInfoDependees(recordLength, recordLengthChanged, triggerPosition, triggerPositionChanged);
			}
		}


		/// <summary>
		/// SetDataInfoDependees - setup the data info dependees
		/// </summary>
		/// <param name="recordLength"> The record length.</param>
		/// <param name="lengthChanged"> Whether the record length changed.</param>
		/// <param name="triggerPosition"> The trigger position.</param>
		/// <param name="triggerChanged"> Whether the trigger position changed.</param>
		private void SetDataInfoDependees(double recordLength, bool lengthChanged, decimal triggerPosition, bool triggerChanged)
		{
			SetOffsetLengthRequestedRanges(recordLength, lengthChanged, triggerPosition, triggerChanged);
			// Now compute the acq length
			// pass in the triggerposition instead of using m_currentRecordTriggerPosition 
			// - because there could be a cellular action pending.
			SetAcqLength(triggerPosition, triggerChanged);

		}


		/// <summary>
		/// SetOffsetLengthRequestedRanges - setup offset length requested ranges
		/// </summary>
		/// <param name="aqlAct"> The Actual record length.</param>
		/// <param name="lengthChanged"> Whether the record length changed.</param>
		/// <param name="trigPosn"> The trigger position.</param>
		/// <param name="triggerChanged"> Whether the trigger position changed.</param>
		private void SetOffsetLengthRequestedRanges(double aqlAct, bool lengthChanged, decimal trigPosn, bool triggerChanged)
		{
			double minOffs = 0, minLen = 0, anoStop = aqlAct, maxOffs = 0, maxLen = 0, refStart = 0;
			double trigPTime = (double)trigPosn;
			bool updateRanges = false;
			switch (m_startReference.Value)
			{
				case TimingReference.AcquisitionStart:
					updateRanges = lengthChanged;
					minOffs = 0;
					// For the start-of-acquisition reference, minLen and maxLen carry the record
					// length and the spectrum offset despite their names; they feed the upper
					// bounds below.
					minLen = aqlAct;
					maxOffs = m_analysisOffset.GetValue(UnitsType.s);
					maxLen = m_spectrumOffset.GetValue(UnitsType.s);
					break;
				case TimingReference.TriggerPoint:
					// Offsets are measured from the trigger here, so the earliest allowed offset
					// is the negative trigger time, which is the start of the record.
					refStart = -trigPTime;
					// this is controlling when the ranges get re-init'd. anytime analysisOffset changes, ranges are coded to get set on this step.
					updateRanges = lengthChanged || (triggerChanged && (m_sourceSettings.TriggerPosition.Value > 0 && m_sourceSettings.TriggerPosition.Value < 100));
					minOffs = refStart;
					minLen = anoStop - trigPTime;
					maxOffs = trigPTime + m_analysisOffset.GetValue(UnitsType.s);
					maxLen = trigPTime + m_spectrumOffset.GetValue(UnitsType.s);
					break;
            }

			double precharge = m_preCharge.GetValue(UnitsType.s);

			// dynamic range controls
			if (updateRanges || m_refreshRequestedRanges)
			{
				// analysis offset min/max ranges
				double minAnalysisOffset = minOffs;
                // Leaves at least one symbol after the latest allowed analysis offset, and never
                // lets the upper bound drop below the smallest time unit.
                double maxAnalysisOffset = System.Math.Max(minLen - m_oneSymbol, m_minTime);
                m_analysisOffset.SetRange(minAnalysisOffset, maxAnalysisOffset, UnitsType.s);
				SetAutoAnalysisOffset();	// non-dependee kind of harmless touch
				// spectrum offset min/max ranges
				double maxSpectrumOffset = System.Math.Max(minLen, m_minTime);
				m_spectrumOffset.SetRange(minOffs, maxSpectrumOffset, UnitsType.s);
				m_refreshRequestedRanges = false;
			}
			if (updateRanges)
			{
				// analysisLengthActual min/max ranges
				maxOffs = System.Math.Max(maxOffs, precharge);
				double maxAnalysisLength = aqlAct - maxOffs - m_oneSymbol;
				m_analysisLengthActual.SetRange(m_oneSymbol, System.Math.Max(maxAnalysisLength, m_oneSymbol), UnitsType.s);
				// The actual value is re-copied from the requested value after each range change,
				// so the new range is applied to it.
				SetAnalysisLengthActualFromRequested();	// non-dependee kind of harmless touch
				double maxSpectrumLength = aqlAct - maxLen;
				m_spectrumLengthActual.SetRange(m_minTime, System.Math.Max(maxSpectrumLength, m_minTime), UnitsType.s);
				SetSpectrumLengthActualFromRequested();	// non-dependee kind of harmless touch
			}
		}

		/// <summary>
		/// SetRequestedAnalysisLength - setup the requested analysis length
		/// </summary>
		private void SetRequestedAnalysisLength()
		{
			if (m_analysisLengthRequested.Auto)
			{
				// Raising or lowering the range bound before setting the value lets an auto length
				// outside the current range be applied; the flag makes the next data record
				// rebuild the dependent ranges.
				double proposedLen = m_measurements.GetAutoLength(m_spectrumMeasurement, m_primaryMeasurement, m_spectrumMode.Value);
				// A proposed length of 0, such as no active measurements, keeps the current
				// requested length.
				if (proposedLen > 0)
				{
					if (proposedLen > m_analysisLengthRequested.Maximum)
					{
						m_refreshRequestedRanges = true;
						m_analysisLengthRequested.Maximum = proposedLen;
					}
					else if (proposedLen < m_analysisLengthRequested.Minimum)
					{
						m_refreshRequestedRanges = true;
						m_analysisLengthRequested.Minimum = proposedLen;
					}
					using (ISDB.BeginImplicitTransaction())
					{
						m_analysisLengthRequested.InternalSetValue(proposedLen);
					}
				}
			}
		}

		/// <summary>
		/// SetMinimumAnalysisOffset - setup the minimum analysis offset
		/// </summary>
		private void SetMinimumAnalysisOffset()
		{
			double preCharge = m_measurements.GetPrecharge(m_spectrumMeasurement, m_primaryMeasurement,
								SpectrumAnalysisTimeMode.Independent);
			using (ISDB.BeginImplicitTransaction())
			{
				// The new precharge is compared before it is stored; only a real change with a
				// known record forces ranges and acquisition length to be recomputed.
				bool changed = (m_preCharge.Value != preCharge);
				m_preCharge.Value = preCharge;
				SetAutoAnalysisOffset();
				// touching precharge messes things up.  so force this step. Symbol rate does it too
				if (changed && m_currentRecordLength > 0)
				{
					SetDataInfoDependees(m_currentRecordLength, true, m_currentRecordTriggerPosition, true);
					SetLengthRequestConstraints();
				}
			}
		}

		/// <summary>
		/// SetAutoAnalysisOffset - setup the auto analysis offset
		/// </summary>
		private void SetAutoAnalysisOffset()
		{
			if (m_analysisOffset.Auto)
			{
				double offset = 0;
				if (m_startReference.Value == TimingReference.AcquisitionStart)
				{
					offset = m_preCharge.Value;
				}
				else if (m_sourceSettings != null)
				{
					// Only the 0% and 100% trigger positions change the auto offset here; any
					// other position leaves it at 0 relative to the trigger. This reads the source
					// settings, so without a connected source the offset stays 0.
					double trigPos = m_sourceSettings.TriggerPosition.Value;
					// A trigger at 100% leaves no post-trigger data, so the offset is moved back
					// by the requested length plus precharge to place the analysis wholly before
					// the trigger.
					if (trigPos == 100) // no pre-trigger
					{
						offset = -(m_analysisLengthRequested.Value + m_preCharge.Value);
					}
					else if (trigPos == 0) // no post-trigger
					{
						offset = m_preCharge.Value;
					}
				}
				// As with the requested length, the range is widened to fit the auto offset before
				// it is set, and a range refresh is flagged.
				if (offset > m_analysisOffset.Maximum)
				{
					m_refreshRequestedRanges = true;
					m_analysisOffset.Maximum = offset;
				}
				else if (offset < m_analysisOffset.Minimum)
				{
					m_refreshRequestedRanges = true;
					m_analysisOffset.Minimum = offset;
				}
				m_analysisOffset.InternalSetValue(offset);
			}
		}

		/// <summary>
		/// SetSpectrumRequestedAnalysisLength - setup the spectrum requested analysis length
		/// </summary>
		private void SetSpectrumRequestedAnalysisLength()
		{
			// In Offset mode, or with no spectrum measurement, the spectrum length is left as the
			// user set it.
			if (m_spectrumLengthRequested.Auto && m_spectrumMode.Value != SpectrumAnalysisTimeMode.Independent && m_spectrumMeasurement != null)
			{
				using (ISDB.BeginImplicitTransaction())
				{
					m_spectrumLengthRequested.InternalSetValue(m_spectrumMeasurement.AnalysisLength);
				}
			}
		}

		/// <summary>
		/// MaxAcqLengthChanged - effects of changes in measAcqLength
		/// </summary>
		private void MaxAcqLengthChanged()
		{
			// we are now free to understand our required rg'e limits
			SetLengthRequestConstraints();
			SetRequestedAnalysisLength();
		}

		/// <summary>
		/// TriggerPositionChanged - effects of changes in the trigger position either by user change or cal update
		/// </summary>
		private void TriggerPositionChanged()
		{
			SetLengthRequestConstraints();
			SetRequestedAnalysisLength();
			SetSpectrumRequestedAnalysisLength();
		}


		/// <summary>
		/// SetLengthRequestConstraints - setup the length request constraints
		/// </summary>
		private void SetLengthRequestConstraints()
		{
			// Ranges depend on the maximum acquisition length, so nothing is constrained until the
			// source has reported it at least once after Restore or connection.
			if (m_sourceSettings == null || !m_maxAcqLengthValid)
				return;

			double minL = m_minTime, minO = 0, minS = 0, posn = 0;
			bool adjustRange = true;
			switch (m_startReference.Value)
			{
				case TimingReference.AcquisitionStart:
					if (m_sourceSettings != null)
					{
						minL = m_sourceSettings.MaxAcquisitionLength.Value;
						minO = m_analysisOffset.GetValue(UnitsType.s);
						minS = m_spectrumOffset.GetValue(UnitsType.s);
					}
					break;
				case TimingReference.TriggerPoint:
					if (m_sourceSettings != null)
					{
						minL = m_sourceSettings.MaxAcquisitionLength.Value;
						// At 0% or 100% trigger position the ranges are left as they are, matching
						// the cases where ComputeAcqLength cannot compute a length.
						if (m_sourceSettings.TriggerPosition.Value <= 0 || m_sourceSettings.TriggerPosition.Value >= 100)
							adjustRange = false;
						posn = m_sourceSettings.TriggerPosition.Value * 1e-2;
						// Trigger position is a percentage, so the trigger time is maxLen * posn.
						// Example: maxLen 10e-3 s at 25% with offset 1e-3 gives 3.5e-3 s from the
						// record start.
						minO = (minL * posn) + m_analysisOffset.GetValue(UnitsType.s);
						minS = (minL * posn) + m_spectrumOffset.GetValue(UnitsType.s);
					}
					break;
            }
            if (minL > 0)
			{
				if (adjustRange)
				{
					double pre = m_preCharge.GetValue(UnitsType.s);
					double sym = m_oneSymbol;
					// With no symbol rate the symbol period is 0, so the smallest time unit is
					// used as the lower bound instead, keeping the range above zero.
					if (sym == 0.0) sym = m_minTime;
					m_acqLength.SetRange(sym, minL, UnitsType.s);
					sym = m_oneSymbol;
					if (sym == 0.0) sym = m_minTime;
					minO = System.Math.Max(minO, pre);
					// Requested length may use whatever time remains after the offset (at least
					// the precharge), the precharge and one symbol, but never less than one
					// symbol. Example: 10e-3 - 2e-3 - 1e-3 - 1e-6 = 6.999e-3 s.
					double maxAnalysisLength = System.Math.Max(minL - minO - pre - m_oneSymbol, m_oneSymbol);
					m_analysisLengthRequested.SetRange(sym, maxAnalysisLength, UnitsType.s);
					// The spectrum length is bounded only by the time left after the spectrum
					// offset, with the smallest time unit as floor.
					double maxSpectrumLength = System.Math.Max(minL - minS, m_minTime);
					m_spectrumLengthRequested.SetRange(m_minTime, maxSpectrumLength, UnitsType.s);
				}
			}
		}

		/// <summary>
		/// Triggers off acquisition length changes.
		/// </summary>
		/// <param name="triggerPosition"> The trigger position.</param>
		/// <param name="triggerChanged"> Whether the trigger position changed.</param>
		private void SetAcqLength(decimal triggerPosition, bool triggerChanged)
		{
			if (triggerChanged)
			{
				SetAcqLength();
			}
		}

		/// <summary>
		/// Sets the acquisition length
		/// </summary>
		private void SetAcqLength()
		{
			if (m_sourceSettings == null)
				return;

			double analysisLength, spectrumLength = 0;
			analysisLength = ComputeAnalysisAcqLength();
			if (m_spectrumMode.Value == SpectrumAnalysisTimeMode.Independent)
			{
				// In Independent mode the spectrum span counts when it is a different measurement
				// from the primary and the primary needs at most one acquisition, or when spectrum
				// and primary are the same measurement.
				bool spectrumIsSeparate = (m_primaryMeasurement != null) && (m_spectrumMeasurement != null)
							&& (m_primaryMeasurement != m_spectrumMeasurement)
							&& !(m_primaryMeasurement.NumberAcquisitionsNeeded > 1);

				bool spectrumIsPrimary = (m_primaryMeasurement != null) && (m_spectrumMeasurement != null)
							&& (m_primaryMeasurement == m_spectrumMeasurement);
				if (spectrumIsSeparate || spectrumIsPrimary)
					spectrumLength = ComputeSpectrumAcqLength();
			}
			// The acquisition must cover whichever of the analysis and spectrum spans is longer;
			// spectrumLength stays 0 unless the spectrum span is counted.
			double requiredLength = System.Math.Max(analysisLength, spectrumLength);
			// A zero result, such as a 0% or 100% trigger position in a trigger-relative mode,
			// leaves the previous acquisition length and the source untouched.
			if (requiredLength > 0)
			{
				m_acqLength.SetValue(requiredLength, UnitsType.s);
				SetSourceAcqLength();
			}
		}

		/// <summary>
		/// Sets up Analysis acquisition length.
		/// There will be a time that there will be no ranges so we need to protect for that.
		/// </summary>
		/// <returns> The computed Analysis acquisition length.</returns>
		private double ComputeAnalysisAcqLength()
		{
			// The analysis path includes the precharge and a margin of two symbol periods; the
			// spectrum path below uses neither.
			return ComputeAcqLength(m_analysisOffset.GetValue(UnitsType.s),
					m_analysisLengthRequested.GetValue(UnitsType.s),
					m_preCharge.GetValue(UnitsType.s),
					m_oneSymbol * 2);
		}

		/// <summary>
		/// Sets up Spectrum acquisition length.
		/// </summary>
		/// <returns> The computed Spectrum acquisition length.</returns>
		private double ComputeSpectrumAcqLength()
		{
			return ComputeAcqLength(m_spectrumOffset.GetValue(UnitsType.s),
									m_spectrumLengthRequested.GetValue(UnitsType.s),
									0, 0);
		}

		/// <summary>
		/// Method that computes an acquisition length.
		/// </summary>
		/// <param name="ano"> The analysis offset.</param>
		/// <param name="anlReq"> The analysis length requested.</param>
		/// <param name="preCharge"> The precharge value.</param>
		/// <param name="oneSymbol"> The oneSymbol value.</param>
		/// <returns> The computed acquisition length.</returns>
		private double ComputeAcqLength(double ano, double anlReq, double preCharge, double oneSymbol)
		{
			// Returns 0 when no source settings are connected; callers treat a non-positive result
			// as nothing to apply.
			double aLen = 0;
			if (m_sourceSettings != null)
			{
				double posn = m_sourceSettings.TriggerPosition.Value * 1e-2;
				if (ano < 0) // means preCharge starts before trigger position
				{
					if (m_startReference.Value != TimingReference.AcquisitionStart)
						if (posn != 0 && posn != 1)
						{
							// When the analysis starts before the trigger, the pre-trigger part of
							// the record (fraction posn) must hold the span from the offset back
							// through the precharge, padded by 10%. Example: precharge 1e-3 s,
							// offset -2e-3 s, posn 0.5 gives 1.1 * (3e-3 / 0.5) = 6.6e-3 s.
							double lenPreNumPostHeuristic = 1.1 * ((preCharge - ano) / posn);			// what is nulls behind user's precharge
							// The post-trigger part (fraction 1 - posn) must hold offset,
							// requested length, precharge and the symbol margin. Example: offset
							// -2e-3, length 4e-3, precharge 1e-3, margin 0, posn 0.5 gives 3e-3 /
							// 0.5 = 6e-3 s; the larger of this and the pre-trigger estimate is
							// used.
							double lenPreNumPostPrecise = (ano + anlReq + preCharge + oneSymbol) / (1 - posn);    // include oneSymbol for safety
							aLen = System.Math.Max(lenPreNumPostHeuristic, lenPreNumPostPrecise);
						}
				}
				else // analysis starts after trigger position
				{
					// For a trigger-relative reference the acquisition is scaled from the trigger
					// fraction; when the reference is the start of acquisition, or the trigger
					// sits at 0%, the needed length is simply the sum of the spans.
					if (m_startReference.Value != TimingReference.AcquisitionStart && posn != 0)
					{
						// At 100% there is no post-trigger time, so no length can place analysis
						// after the trigger and the result stays 0.
						if (posn != 1)
						{
							double lenPreNumPostHeuristic = (preCharge - ano) / posn;			// what is nulls behind user's precharge
							double lenPreNumPostPrecise = (ano + anlReq + preCharge + oneSymbol) / (1 - posn);    // include oneSymbol for safety
							aLen = System.Math.Max(lenPreNumPostHeuristic, lenPreNumPostPrecise);
						}
					}
					else
						aLen = System.Math.Max(ano, preCharge) + anlReq + preCharge + oneSymbol;
				}
			}
			return aLen;
		}

		/// <summary>
		/// ComputeOneSymbol - compute one symbol period
		/// </summary>
		private void ComputeOneSymbol()
		{
			if (m_symbolRateCell != null)
			{
				double rate = m_symbolRateCell.Value;
				// A non-positive symbol rate gives a period of 0, which callers replace by the
				// smallest time unit where a range bound needs one.
				if (rate <= 0)
					m_oneSymbol = 0;
				else
					m_oneSymbol = 1 / rate;
			}
		}

		/// <summary>
		/// SetAnalysisLengthActualFromRequested - initializes the analysis length actual from the requested
		/// </summary>
		private void SetAnalysisLengthActualFromRequested()
		{
			m_analysisLengthActual.InternalSetValue(m_analysisLengthRequested.GetValueDecimal(UnitsType.s));
		}

		/// <summary>
		/// SetSpectrumLengthActualFromRequested - initializes the spectrum length actual from the requested
		/// </summary>
		private void SetSpectrumLengthActualFromRequested()
		{
			m_spectrumLengthActual.InternalSetValue(m_spectrumLengthRequested.GetValueDecimal(UnitsType.s));
		}

		/// <summary>
		/// SetSpectrumMeasurement - set the spectrum measurement
		/// </summary>
		/// <param name="spectrumMeasurement"> The spectrum measurement.</param>
		private void SetSpectrumMeasurement(IMeasurementInternal spectrumMeasurement)
		{
			IMeasurementInternal specMeasPrior = m_spectrumMeasurement;
			if (m_spectrumMeasurement != null)
				m_spectrumMeasurement.AnalysisLengthChanged -= m_spectrumAnalysisLengthHandler;
			m_spectrumMeasurement = spectrumMeasurement;
			if (spectrumMeasurement != null)
				spectrumMeasurement.AnalysisLengthChanged += m_spectrumAnalysisLengthHandler;
			SetSpectrumRequestedAnalysisLength();
			// Switching to a different spectrum measurement forces the acquisition length to be
			// recomputed.
			if (specMeasPrior != m_spectrumMeasurement)
				m_forceAcqLength.Touch();
		}

		/// <summary>
		/// SetSourceAcqLength - sets the source acqLength
		/// </summary>
		private void SetSourceAcqLength()
		{
			double acqLength = m_acqLength.GetValue(UnitsType.s);
			// Only a positive length is passed on to the source.
			if (acqLength > 0)
			{
				m_sourceSettings.AcquisitionLength = acqLength;
			}
		}

		// ****************************
		// Eventhandler decleration
		// ****************************

		/// <summary>
		/// DataReadyHandlerDelegate - delegate for handling a new record length and trigger position.
		/// </summary>
		private delegate void DataReadyHandlerDelegate(double recordLength, decimal triggerPosition);

		#region Delegator methods

		/// <summary>
		/// OnDataReady - executes when the source has new data.
		/// </summary>
		/// <param name="sender"> The object which sent the data ready notification.</param>
		/// <param name="e"> Event Arguments.</param>
		private void OnDataReady(object sender, EventArgs e)
		{
			SrcDataReadyEventArgs args = e as SrcDataReadyEventArgs;
			if (args != null && ((args.ReasonForEvent & SrcDataReadyEventArgs.DataReadyReason.NewRecord) != 0))
			{
				// The record length and trigger position are taken from the event args rather than queried from the
				// source data, so that both are applied together within one implicit transaction even when the
				// record length changes quickly.

				double recordLength = (double)(args.RecordLength - args.PreAcquisitionLength - args.PostAcquisitionLength);
				// The pre-acquisition and post-acquisition spans are trimmed off, so the record
				// length and trigger position describe only the usable data.
				decimal triggerPosition = (args.TriggerPosition - (decimal)args.PreAcquisitionLength);
				// Skips the transaction when nothing changed, unless a range refresh is pending.
				if (m_currentRecordLength != recordLength || m_currentRecordTriggerPosition != triggerPosition || m_refreshRequestedRanges)
				{
					using (ISDB.BeginImplicitTransaction())
					{
						SetActualDataParameters(recordLength, triggerPosition);
					}
				}
			}
		}


		/// <summary>
		/// OnMaxAcquistionLengthChanged - executes when the source receives a new maximum acquisition length.
		/// </summary>
		/// <param name="sender"> The IAcquisitionLengthSetting object.</param>
		/// <param name="e"> Event Arguments.</param>
		private void OnMaxAcquistionLengthChanged(object sender, EventArgs e)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				m_maxAcqLengthValid = true;
				MaxAcqLengthChanged();
			}
		}

		/// <summary>
		/// OnTriggerPositionChanged - executes when the source receives a new triggerPosition.
		/// </summary>
		/// <param name="sender"> The IAcquisitionLengthSetting object.</param>
		/// <param name="e"> Event Arguments.</param>
		private void OnTriggerPositionChanged(object sender, EventArgs e)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				TriggerPositionChanged();
			}
		}

		/// <summary>
		/// OnAnalysisLengthChanged - executes when a IMeasurement object receives a new AnalysisLength. 
		/// </summary>
		/// <param name="sender"> The IMeasurement object.</param>
		/// <param name="e"> Event Arguments.</param>
		private void OnAnalysisLengthChanged(object sender, EventArgs e)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				if (m_runCell.Value || m_analysisLengthRequested.Auto)
				{
					// Events from measurements no longer in the list are ignored.
					if (m_measurements.Contains(sender))
					{
						IMeasurementInternal measurement = sender as IMeasurementInternal;
						if (measurement != null)
						{
							SetRequestedAnalysisLength();
						}
					}
				}
			}
		}

		/// <summary>
		/// OnMinimumAnalysisOffsetChanged - executes when a IMeasurement object receives a new MinimumAnalysisOffset. 
		/// </summary>
		/// <param name="sender"> The IMeasurement object.</param>
		/// <param name="e"> Event Arguments.</param>
		private void OnMinimumAnalysisOffsetChanged(object sender, EventArgs e)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				if (m_measurements.Contains(sender))
				{
					IMeasurementInternal measurement = sender as IMeasurementInternal;
					if (measurement != null)
					{
						SetMinimumAnalysisOffset();
					}
				}
			}
		}

		/// <summary>
		/// OnSpectrumAnalysisLengthChanged - executes when the spectrum measurement receives a new AnalysisLength.
		/// </summary>
		/// <param name="sender"> The IMeasurement object.</param>
		/// <param name="e"> The EventArgs object.</param>
		private void OnSpectrumAnalysisLengthChanged(object sender, EventArgs e)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				if (m_runCell.Value || m_spectrumLengthRequested.Auto)
				{
					if (m_spectrumMeasurement != null)
					{
						SetSpectrumRequestedAnalysisLength();
					}
				}
			}
		}

		/// <summary>
		/// OnNumberAcquisitionsNeeded - executes when a IMeasurement object receives a new NumberAcquisitionsNeeded
		/// </summary>
		/// <param name="sender"> The IMeasurement object.</param>
		/// <param name="e"> Event Arguments.</param>
		private void OnNumberAcquisitionsNeededChanged(object sender, EventArgs e)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				if (m_runCell.Value)
				{
					SetRequestedAnalysisLength();
				}
			}
		}

		#endregion

		#region Client Cell update methods

		private void UpdateAnalysisStartReference(Cell _this)
		{
			// Changing the reference moves the origin of every offset, so ranges and constraints
			// are rebuilt from the last record, but only once a record exists.
			if (m_currentRecordLength > 0 && ISDB.CellChangeReasonIncludes(m_startReference, ChangeReason.ValueChanged))
			{
				// same call as dataInfo datarecord 
				SetDataInfoDependees(m_currentRecordLength, true, m_currentRecordTriggerPosition, true);
				SetLengthRequestConstraints();
			}
		}

		/// <summary>
		/// UpdateAnalysisStop - Update function for the analysis stop cell.
		/// </summary>
		/// <param name="_this"> The cell to update.</param>
		private void UpdateAnalysisStop(Cell _this)
		{
			// Stop is offset plus actual length, refreshed only for local changes to either.
			if (ISDB.CellChangeReasonIncludes(m_analysisOffset, ChangeReason.ValueChanged) || ISDB.CellChangeReasonIncludes(m_analysisLengthActual, ChangeReason.ValueChanged))
			{
				m_analysisStop.InternalSetValue(m_analysisOffset.GetValueDecimal(UnitsType.s) + m_analysisLengthActual.GetValueDecimal(UnitsType.s));
			}
		}

		/// <summary>
		/// UpdateSpectrumStop - Update function for the Spectrum stop cell.
		/// </summary>
		/// <param name="_this"> The cell to update.</param>
		private void UpdateSpectrumStop(Cell _this)
		{
			if (ISDB.CellChangeReasonIncludes(m_spectrumOffset, ChangeReason.ValueChanged) || ISDB.CellChangeReasonIncludes(m_spectrumLengthActual, ChangeReason.ValueChanged))
			{
				m_spectrumStop.InternalSetValue(m_spectrumOffset.GetValueDecimal(UnitsType.s) + m_spectrumLengthActual.GetValueDecimal(UnitsType.s));
			}
		}

		/// <summary>
		/// UpdateLengthRequested - Update function for the analysis length requested cell.
		/// </summary>
		/// <param name="_this"> The cell to update.</param>
		private void UpdateAnalysisLengthRequested(Cell _this)
		{
			if (ISDB.CellChangeReasonIncludes(m_spectrumMode, ChangeReason.ValueChanged) || ISDB.CellChangeReasonIncludes(m_analysisLengthRequested, ChangeReason.Change6))
			{
				SetRequestedAnalysisLength();
			}
			if (ISDB.CellChangeReasonIncludes(m_symbolRateCell, ChangeReason.ValueChanged))
			{
				ComputeOneSymbol();
				// Requested ranges are spans of symbols, so a new symbol rate needs a new period
				// before the constraints are rebuilt.
				SetLengthRequestConstraints(); // needed because ranges are defined by spans of symbols.
			}
		}

		/// <summary>
		/// UpdateSpectrumLengthRequested - Update function for the spectrum length requested cell.
		/// </summary>
		/// <param name="_this"> The cell to update.</param>
		private void UpdateSpectrumLengthRequested(Cell _this)
		{
			if (ISDB.CellChangeReasonIncludes(m_spectrumMode, ChangeReason.ValueChanged) || ISDB.CellChangeReasonIncludes(m_spectrumLengthRequested, ChangeReason.Change6))
			{
				SetSpectrumRequestedAnalysisLength();
			}
		}

		/// <summary>
		/// UpdateLengthActual - Update function for the analysis length actual cell.
		/// </summary>
		/// <param name="_this"> The cell to update.</param>
		private void UpdateAnalysisLengthActual(Cell _this)
		{
			if (m_currentRecordLength > 0)
			{
				if (ISDB.CellChangeReasonIncludes(m_analysisLengthRequested, ChangeReason.ValueChanged) || ISDB.CellChangeReasonIncludes(m_analysisLengthActual, ChangeReason.Change4))
				{
					SetAnalysisLengthActualFromRequested();
				}
				if (ISDB.CellChangeReasonIncludes(m_symbolRateCell, ChangeReason.ValueChanged))
				{
					ComputeOneSymbol();
					SetDataInfoDependees(m_currentRecordLength, true, m_currentRecordTriggerPosition, true);
				}
			}
		}

		/// <summary>
		/// UpdateSpectrumLengthActual - Update function for the spectrum length actual cell.
		/// </summary>
		/// <param name="_this"> The cell to update.</param>
		private void UpdateSpectrumLengthActual(Cell _this)
		{
			if (m_currentRecordLength > 0)
			{
				if (ISDB.CellChangeReasonIncludes(m_spectrumLengthRequested, ChangeReason.ValueChanged) || ISDB.CellChangeReasonIncludes(m_spectrumLengthActual, ChangeReason.Change4))
				{
					SetSpectrumLengthActualFromRequested();
				}
			}
		}

		/// <summary>
		/// UpdateAnalysisOffset - Update function for the analysis offset cell.
		/// </summary>
		/// <param name="_this"> The cell to update.</param>
		private void UpdateAnalysisOffset(Cell _this)
		{
			if (m_currentRecordLength > 0)
			{
				if (ISDB.CellChangeReasonIncludes(m_analysisOffset, ChangeReason.ValueChanged) || ISDB.CellChangeReasonIncludes(m_spectrumOffset, ChangeReason.ValueChanged))
				{
					// same call as dataInfo datarecord 
					SetDataInfoDependees(m_currentRecordLength, true, m_currentRecordTriggerPosition, true);
					SetLengthRequestConstraints();
				}
				// A calibration change to the offset reapplies the auto offset and rebuilds the
				// record-driven ranges.
				if (ISDB.CellChangeReasonIncludes(m_analysisOffset, ChangeReason.Change6))
				{
					SetAutoAnalysisOffset();
					SetDataInfoDependees(m_currentRecordLength, true, m_currentRecordTriggerPosition, true);
				}
			}
		}


		private void UpdateAcqLength(Cell _this)
		{
			SetAcqLength();
			return;
		}

		private void UpdateAdditionalAcquisitionLength(Cell _this)
		{
			SetAcqLength();
			return;
		}

		#endregion

		#region IAnalysisTimingParameters properties

		public INumericParameter Offset
		{
			get { return m_analysisOffset; }
		}

		public INumericParameter Stop
		{
			get { return m_analysisStop; }
		}

		public INumericParameter LengthRequested
		{
			get { return m_analysisLengthRequested; }
		}

		public INumericParameter LengthActual
		{
			get { return m_analysisLengthActual; }
		}

		public INumericParameter SpectrumOffset
		{
			get { return m_spectrumOffset; }
		}

		public INumericParameter SpectrumStop
		{
			get { return m_spectrumStop; }
		}

		public INumericParameter SpectrumLengthRequested
		{
			get { return m_spectrumLengthRequested; }
		}

		public INumericParameter SpectrumLengthActual
		{
			get { return m_spectrumLengthActual; }
		}

		public IEnumParameter<SpectrumAnalysisTimeMode> SpectrumMode
		{
			get { return m_spectrumMode; }
		}

		public IEnumParameter<TimingReference> StartReference
		{
			get { return m_startReference; }
		}

		public INumericParameter AcquisitionLengthRequested
		{
			get { return m_acqLength; }
		}

		public ITimeWindowResult PrimaryMeasurementResultsTimeWindow
		{
			get { return m_resultsTimeWindow; }
		}

		#endregion

		#region Debug methods

		[Conditional("DEBUG_TRACE")]
		private void Trace(string msg)
		{
			DebugFile.dfile.Write(msg);
		}

		#endregion



		#region Data members


		// measures for the range sets for spectrum and measurements
		private class LengthRequests : ArrayList
		{
			private enum WhatProperty { AutoLength, MinOffset };

			public double GetAutoLength(IMeasurementInternal spectrumMeasurement, IMeasurementInternal primaryMeasurement, SpectrumAnalysisTimeMode specanTimeMode)
			{
				return GetMeasurementProperty(spectrumMeasurement, primaryMeasurement, specanTimeMode, WhatProperty.AutoLength);
			}

			public double GetPrecharge(IMeasurementInternal spectrumMeasurement, IMeasurementInternal primaryMeasurement, SpectrumAnalysisTimeMode specanTimeMode)
			{
				return GetMeasurementProperty(spectrumMeasurement, primaryMeasurement, specanTimeMode, WhatProperty.MinOffset);
			}

			private double GetMeasurementProperty(IMeasurementInternal spectrumMeasurement, IMeasurementInternal primaryMeasurement, SpectrumAnalysisTimeMode specanTimeMode, WhatProperty which)
			{
				double propertyToDetermine = 0;
				// A primary measurement that needs several acquisitions sets the auto length by
				// itself, so its length covers all of them.
				if (which == WhatProperty.AutoLength && primaryMeasurement != null && primaryMeasurement.NumberAcquisitionsNeeded > 1)
				{
					// The primary measurement requires multiple acquisitions, and also has AUTO set for analysis length, so the primary measurements must
					// set the analysis length so the measurement has a long enough analysis length to make use of the multiple acquisitions.
					propertyToDetermine = primaryMeasurement.AnalysisLength;
				}
				else
				{
					// The spectrum measurement's own value is counted in Offset mode, or when no
					// other measurement that is not in overview mode is active.
					bool doAsaLogic = specanTimeMode == SpectrumAnalysisTimeMode.Independent;
					if (!doAsaLogic)
					{
						// determin whether we have another measurement active that is not overview
						bool haveSecondMeasurement = false;
						foreach (IMeasurementInternal meas in this)
						{
							if (meas != spectrumMeasurement && !meas.IsOverview)
							{
								haveSecondMeasurement = true;
								break;
							}
						}
						if (!haveSecondMeasurement)
							doAsaLogic = true;
					}
					foreach (IMeasurementInternal measurement in this)
					{
						double getLen = 0;
						if (which == WhatProperty.AutoLength)
						{
							getLen = measurement.AnalysisLength;
						}
						else if (which == WhatProperty.MinOffset)
						{
							getLen = measurement.MinimumAnalysisOffset;
						}

						// we prefer to select a length that is not overview mode.
						if (getLen > propertyToDetermine && !measurement.IsOverview)
						{
							// if its primary or only one acq needed for AUTO case...
							if (measurement == primaryMeasurement || measurement.NumberAcquisitionsNeeded <= 1)
							{
								// where we are in asa, we do not use it if its not the spectrumMeasurement because its length doesnt refeblect our intricacy.
								if (measurement != spectrumMeasurement || (measurement == spectrumMeasurement && doAsaLogic != false))
								{
									propertyToDetermine = getLen;
								}
							}
						}
					}
				}
				return propertyToDetermine;
			}
		}
		#endregion Data members




		#region client forwarded data parameters

		private NumericCell m_analysisOffset;
		private AnalysisTimingCell m_analysisLengthRequested;
		private AnalysisTimingCell m_analysisLengthActual;
		private NumericCell m_analysisStop;

		private NumericCell m_spectrumOffset;
		private AnalysisTimingCell m_spectrumLengthRequested;
		private AnalysisTimingCell m_spectrumLengthActual;
		private NumericCell m_spectrumStop;
		private EnumCell<TimingReference> m_startReference;

		#endregion client forwarded data parameters

		#region buffer diligent stuff

		private EnumCell<AnalysisTimeUnits> m_unitsCell;
		private NumericCell m_symbolRateCell;
		private BooleanCell m_runCell;

		#endregion buffer diligent stuff

		#region analysis trigger & working stuff

		private EnumCell<SpectrumAnalysisTimeMode> m_spectrumMode;
		private decimal m_currentRecordTriggerPosition;
		private double m_currentRecordLength = -1d;
		private double m_oneSymbol;
		// ancillary target stuff
		private NumericCell m_acqLength;
		private NumericCell m_preCharge;
		private BooleanCell m_forceAcqLength;
		private TimeWindowCell m_resultsTimeWindow;

		private bool m_maxAcqLengthValid = false;
		private bool m_refreshRequestedRanges = false;

		#endregion analysis trigger & working stuff

		#region client parameters

		private decimal m_defaultLen;

		#endregion client parameters

		#region source stuff

		private IDataSource m_source;
		private IDataSourceEvents m_sourceEvents;
		private IAcquisitionLengthSetting m_sourceSettings;
		#endregion source stuff

		#region measurement stuff

		private LengthRequests m_measurements = new LengthRequests();
		private ArrayList m_spectrumMeasurements = new ArrayList();
		#endregion measurement stuff

		#region analysis object

		private IAnalysis m_analysis;
		private IMeasurementInternal m_primaryMeasurement;			//	primary analysis
		private IMeasurementInternal m_spectrumMeasurement;			//	spectrum analysis

		#endregion analysis object

		#region EventHandlers & STA bookkeeping

		private IsdbNotifyHelper m_sourceHelper = new IsdbNotifyHelper();
		private IAnalysisConfiguration m_analysisConfig = null;
		private EventHandler m_dataReadyHandler;
		private EventHandler m_maxAcqLengthHandler;
		private EventHandler m_triggerPositionHandler;
		private EventHandler m_analysisLengthHandler;
		private EventHandler m_analysisMinOffsetHandler;
		private EventHandler m_numberAcqsNeededHandler;
		private EventHandler m_spectrumAnalysisLengthHandler;
		private STADelegator m_staDelegator;


		#endregion EventHandlers & STA bookkeeping



	}
}
