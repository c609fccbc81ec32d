/*
 * Exposes audio demodulation settings as cells in the instrument state database and pushes them
 * onto the audio demod settings of an attached RF input source. The settings are enable, AM/FM
 * type, gain, frequency control and IF bandwidth. Every settable cell's update function ends in
 * SetupSource, which rewrites all values on the source, so changing any one cell resends the whole
 * set. The read-only frequency cell follows either a chosen marker or the measurement frequency,
 * and CreateFrequencyDependency rewires it whenever the frequency control or the markers change.
 * Source status is watched through a cell dependency or an event helper and turned into
 * measurement status conditions; until SetSource supplies a source, source setup and status
 * handling do nothing.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class AudioDemodParameterCells : CompositeCell, IAudioDemodParameters
	{
		/// <summary>
		/// The system parameters are cast to ILancerAnalysisParameters, and their Markers and
		/// MeasurementFrequency are read later, so the analysis must supply that type.
		/// CreateChildren runs last because the child cells are built after the fields they rely on
		/// are set.
		/// </summary>
		internal AudioDemodParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, string measurementId) : base(db, name)
		{
			m_analysis = analysis;
			m_systemParameters = analysis.SystemParameters as ILancerAnalysisParameters;
			m_measurementId = measurementId;
			// Status conditions are scoped to this measurement id; SetStatusCondition skips all
			// work when this is null.
			m_statusConditions = analysis.SystemParameters.StatusManager.GetInterfaceForMeasurementConditions(measurementId);
			m_delegator = ClientContext.ClientID.Delegator; 

			CreateChildren();
		}

		/// <summary>
		/// Passing null detaches: the previous source's demodulator is disabled before the
		/// reference is dropped. With a source, its ranges and status wiring are read first, then
		/// the current cell values are written to it.
		/// </summary>
		public void SetSource(IRFInputSourceSettings settings)
		{
			if (settings == null && m_source != null)
			{
				m_source.AudioDemodSettings.Enable.Value = false;
			}

			m_source = settings;
			InitializeFromSource();
			SetupSource();
		}

		/// <summary>
		/// Each settable cell depends on itself and uses UpdateSource as its update function, so
		/// its own change reaches the source.
		/// </summary>
		public override void CreateChildren()
		{
			base.CreateChildren();	

			m_enabled = new BooleanCell(ISDB, "enabled", false, false);
			m_enabled.UpdateFunction = new CellUpdateFunction(UpdateSource);
			m_enabled.MakeDependentOn(m_enabled);
			AddChild(m_enabled);
			
			m_demodType = new EnumCell<AudioDemodType>(ISDB, "type", AudioDemodType.AM, AudioDemodType.AM);
			m_demodType.UpdateFunction = new CellUpdateFunction(UpdateSource);
			m_demodType.MakeDependentOn(m_demodType);
			AddChild(m_demodType);

			// Gain is whole-numbered with a default of 3 and coarse steps of 1.
			m_gain = new NumericCell(ISDB, "gain", 3M, 3M);
			m_gain.UpdateFunction = new CellUpdateFunction(UpdateSource);
			m_gain.MakeDependentOn(m_gain);
			m_gain.IntegerMode = true;
			m_gain.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Decade);
			m_gain.InitIncrementSize(IncrementPolicySet.Coarse, 1);
			m_gain.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Decade);
			m_gain.InitIncrementSize(IncrementPolicySet.Coarse, 1);
			AddChild(m_gain);

			m_freqCtrl = new EnumCell<AudioDemodFrequencyControl>(ISDB, "freqCtrl", AudioDemodFrequencyControl.SelectedMarker, AudioDemodFrequencyControl.SelectedMarker);
			m_freqCtrl.UpdateFunction = new CellUpdateFunction(UpdateSource);
			m_freqCtrl.MakeDependentOn(m_freqCtrl);
			AddChild(m_freqCtrl);

			// Frequency is read-only and driven by UpdateMeasurementFreq; its dependees are set by
			// CreateFrequencyDependency.
			m_freq = new NumericCell(ISDB, "freq", 0M, 0M);
			m_freq.SetDisplayAttributes(new DisplayAttributes("MeasurementFrequency", UnitsType.Hz, 
				MetricPrefix.Auto, RoundMode.Decimal, 0));
			m_freq.ReadOnly = true;
			m_freq.UpdateFunction = new CellUpdateFunction(UpdateMeasurementFreq);
			AddChild(m_freq);

			m_ifBandwidth = new NumericCell(ISDB, "ifBW", 30000M, 30000M);
			m_ifBandwidth.UpdateFunction = new CellUpdateFunction(UpdateSource);
			m_ifBandwidth.MakeDependentOn(m_ifBandwidth);
			m_ifBandwidth.SetDisplayAttributes(new DisplayAttributes("IFBandwidth", UnitsType.Hz, 
				MetricPrefix.Auto, RoundMode.Significant, 0));
			m_ifBandwidth.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr1235);
			m_ifBandwidth.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Decade);
			m_ifBandwidth.InitIncrementProportion(IncrementPolicySet.Coarse, .1M); 
			AddChild(m_ifBandwidth);
		}

		/// <summary>
		/// Depending on the frequency control and the marker collection makes Update run when
		/// either changes, so the marker link can be rebuilt there.
		/// </summary>
		public override void CreateDependencies()
		{
			base.CreateDependencies();

			MakeDependentOn(m_freqCtrl);
			MakeDependentOn(m_systemParameters.Markers);

			m_freq.MakeDependentOn(m_enabled);

			CreateFrequencyDependency();
		}

		public override void Dispose()
		{
			base.Dispose();

			if (m_notifyHelper != null)
			{
				m_notifyHelper.Dispose();
			}
		}

		public override void Update()
		{
			base.Update();

			// A child change in markers can swap which marker is active or exists, so the
			// selection is redone, not just the value.
			if (ISDB.ParameterChangeReasonIncludes(m_systemParameters.Markers, ChangeReason.ChildChanged) ||
				ISDB.CellChangeReasonIncludes(m_freqCtrl, ChangeReason.ValueChanged))
			{
				// The frequency control or markers changed. Re-create the marker dependency
				CreateFrequencyDependency();
			}

			// This path serves sources whose status is a Cell; the composite was made dependent on
			// it in InitializeFromSource.
			if (m_source != null && ISDB.CellChangeReasonIncludes(m_source.AudioDemodSettings.AudioDemodulationStatus as Cell, ChangeReason.ValueChanged))
			{
				SetStatusCondition();
			}
		}

		private void UpdateMeasurementFreq(Cell _cell)
		{
			UpdateMeasurementFreq(_cell, false);
		}

		/// <summary>
		/// With updateAlways false, only inputs whose change reason includes ValueChanged are acted
		/// on. A tied marker supplies its Frequency X value; the measurement frequency is copied
		/// only when no marker is tied. useMarker marks that something relevant changed. A
		/// measurement frequency change still counts with a marker, since the offset sent in
		/// SetupSource is m_freq minus measurement frequency: marker 101 MHz and measurement 100
		/// MHz give 1 MHz, and moving the measurement to 100.5 MHz gives 0.5 MHz. Setup only
		/// happens while enabled.
		/// </summary>
		private void UpdateMeasurementFreq(Cell _cell, bool updateAlways)
		{
			bool useMarker = false;

			// m_markerDependee will be null when the freq control is location
			if (m_markerDependee != null)
			{
				if (updateAlways || ISDB.ParameterChangeReasonIncludes(m_markerDependee, ChangeReason.ValueChanged))
				{
					IMeasurementMarkerXDomain m_xFrequency = m_markerDependee.X[MarkerX.Frequency];
					m_freq.InternalSetValue(m_xFrequency.XValue);
					useMarker = true;
				}
			}

			if ((updateAlways || ISDB.ParameterChangeReasonIncludes(m_systemParameters.MeasurementFrequency, ChangeReason.ValueChanged)) )
			{
				if (m_markerDependee == null)
				{
					m_freq.InternalSetValue(m_systemParameters.MeasurementFrequency.Value);
				}
				useMarker = true;
			}

			if (updateAlways || ISDB.CellChangeReasonIncludes(m_enabled, ChangeReason.ValueChanged))
			{
				useMarker = true;
			}
			
			if (useMarker && m_enabled.Value)
			{ 
				SetupSource();
			}
		}

		private void UpdateSource(Cell _cell)
		{
			SetupSource();
		}

		private void OnAudioDemodulationStatusChanged(object sender, EventArgs e)
		{
			SetStatusCondition();
		}

		public IBooleanParameter Enabled
		{
			get
			{
				return m_enabled;
			}
		}

		public IEnumParameter<AudioDemodType> DemodType
		{
			get
			{
				return m_demodType;
			}
		}

		public INumericParameter Gain
		{
			get
			{
				return m_gain;
			}
		}

		public IEnumParameter<AudioDemodFrequencyControl> FreqControl
		{
			get
			{
				return m_freqCtrl;
			}
		}

		public IReadOnlyNumericSetting MeasurementFreq
		{
			get
			{
				return m_freq;
			}
		}

		public INumericParameter IFBandwidth
		{
			get
			{
				return m_ifBandwidth;
			}
		}

		/// <summary>
		/// Maps the frequency control to a marker; MeasFreq leaves none. The generic marker is
		/// turned into this measurement's own marker through the measurement id.
		/// </summary>
		private void CreateFrequencyDependency()
		{
			IMarkers markers = m_systemParameters.Markers;
			IMarkerParameter markerDependee = null;
			m_markerDependee = null;
			
			switch (m_freqCtrl.Value)
			{
				case AudioDemodFrequencyControl.Marker0:
					markerDependee = markers.GetMarker(0);
					break;
				case AudioDemodFrequencyControl.Marker1:
					markerDependee = markers.GetMarker(1);
					break;
				case AudioDemodFrequencyControl.Marker2:
					markerDependee = markers.GetMarker(2);
					break;
				case AudioDemodFrequencyControl.Marker3:
					markerDependee = markers.GetMarker(3);
					break;
				case AudioDemodFrequencyControl.Marker4:
					markerDependee = markers.GetMarker(4);
					break;
				case AudioDemodFrequencyControl.SelectedMarker:
					markerDependee = markers.ActiveMarker;
					break;
				case AudioDemodFrequencyControl.MeasFreq:
					break;
			}

			if (markerDependee != null)
			{
				m_markerDependee = markerDependee.GetMeasurementMarker(m_measurementId);
			}

			// Remove existing dependees
			m_freq.RemoveAllDependees();

			if (m_markerDependee != null)
			{
				m_freq.MakeDependentOn(m_markerDependee);
			}
			
			// The measurement frequency is always a dependee because the tuning offset uses it
			// even in marker mode.
			m_freq.MakeDependentOn(m_systemParameters.MeasurementFrequency);
			// Passing true forces a full refresh after rewiring, whatever the change reasons say.
			UpdateMeasurementFreq(m_freq,true);
		}

		/// <summary>
		/// The status is watched in one of two ways. If it is a Cell, the composite depends on it;
		/// otherwise an event helper is used. Any earlier helper is disposed first so only one
		/// subscription is left. The status is then applied at once, and the gain and IF bandwidth
		/// ranges are copied from the source.
		/// </summary>
		private void InitializeFromSource()
		{
			if (m_source == null) { return; }

			Cell statusCell = m_source.AudioDemodSettings.AudioDemodulationStatus as Cell;

			if (statusCell != null)
			{
				using (ISDB.BeginImplicitTransaction())
				{
					this.MakeDependentOn(statusCell);
				}
			}
			else
			{
				if (m_notifyHelper != null)
				{
					m_notifyHelper.Dispose();
				}
				m_notifyHelper = new IsdbNotifyHelper();
				m_notifyHelper.Add(m_source.AudioDemodSettings.AudioDemodulationStatus, new EventHandler(OnAudioDemodulationStatusChanged), false);
			}

			SetStatusCondition();

			double min, max;

			m_source.AudioDemodSettings.AudioGain.GetRange(out min, out max);
			m_gain.SetRange(min, max);

			m_source.AudioDemodSettings.RequestedIFBandwidth.GetRange(out min, out max);
			m_ifBandwidth.SetRange(min, max);
		}

		private void SetupSource()
		{
			if (m_source == null) { return; }

			IAudioDemodSettings audioDemodSettings = m_source.AudioDemodSettings;

			// In MeasFreq mode m_freq equals the measurement frequency, so the offset is 0.
			audioDemodSettings.TuningOffsetFrequency.Value = m_freq.Value - m_systemParameters.MeasurementFrequency.Value;
			audioDemodSettings.Enable.Value = m_enabled.Value;
			audioDemodSettings.RequestedIFBandwidth.Value = m_ifBandwidth.Value;
			audioDemodSettings.AudioGain.Value = m_gain.Value;

			// Types other than FM and AM leave the source's mode as it was.
			switch (m_demodType.Value)
			{
				case AudioDemodType.FM:
					audioDemodSettings.AudioDemodulationMode.Value = AudioDemodulationMode.FM;
					break;
				case AudioDemodType.AM:
					audioDemodSettings.AudioDemodulationMode.Value = AudioDemodulationMode.AM;
					break;
			}
		}

		/// <summary>
		/// Acts only when the status value changed. The status values are compared as condition
		/// identifiers: moving between two statuses with the same identifier leaves the condition
		/// in place, and -1 means no condition to add or remove.
		/// </summary>
		private void SetStatusCondition()
		{
			if (m_source != null && m_statusConditions != null)
			{
				AudioDemodulationStatus newStatus = m_source.AudioDemodSettings.AudioDemodulationStatus.Value;

				if (newStatus != m_currentStatus)
				{
					int oldCondition = GetStatusConditionIdentifier(m_currentStatus);
					int newCondition = GetStatusConditionIdentifier(newStatus);

					if (newCondition != oldCondition)
					{
						if (oldCondition >= 0)
						{
							m_statusConditions.RemoveStatusCondition(oldCondition);
						}

						if (newCondition >= 0)
						{
							m_statusConditions.AddStatusCondition(newCondition);
						}
					}

					m_currentStatus = newStatus;
				}
			}
		}

		/// <summary>
		/// Pairs of disabled states share one identifier; any other status yields -1.
		/// </summary>
		private int GetStatusConditionIdentifier(AudioDemodulationStatus status)
		{
			switch (status)
			{
				case AudioDemodulationStatus.DisabledConfigError:
					return 1011;
				case AudioDemodulationStatus.DisabledTunedOutOfRange:
				case AudioDemodulationStatus.DisabledIFOutOfAcqBW:
					return 1014;
				case AudioDemodulationStatus.DisabledTriggerInUse:
				case AudioDemodulationStatus.DisabledPowerTriggerInUse:
					return 1013;
				case AudioDemodulationStatus.DisabledSweptMode:
					return 1012;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Null until SetSource supplies a source.
		/// </summary>
		private IRFInputSourceSettings m_source;

		private IAnalysis m_analysis;
		private ILancerAnalysisParameters m_systemParameters;
		private IStatusConditions m_statusConditions;
		private string m_measurementId;

		private BooleanCell m_enabled;
		private EnumCell<AudioDemodType> m_demodType;
		private NumericCell m_gain;
		private EnumCell<AudioDemodFrequencyControl> m_freqCtrl;
		private NumericCell m_freq;
		private NumericCell m_ifBandwidth;

		/// <summary>
		/// Null in MeasFreq mode or when the chosen marker is absent.
		/// </summary>
		private IMeasurementMarkerParameter m_markerDependee;

		/// <summary>
		/// Used only when the source status is not a Cell.
		/// </summary>
		private IsdbNotifyHelper m_notifyHelper;
		/// <summary>
		/// Last status already turned into a condition; it starts at the enum's default value.
		/// </summary>
		private AudioDemodulationStatus m_currentStatus;
		private STADelegator m_delegator;
	}
}
