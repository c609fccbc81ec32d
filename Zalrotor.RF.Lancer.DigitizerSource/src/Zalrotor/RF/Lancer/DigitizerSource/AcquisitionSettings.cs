/*
 * Derives the digitizer acquisition parameters (span, length, sample count, sampling rate and
 * interval, and memory capacity and use) as cells in an instrument state database, and exposes
 * them through IAcquisitionParametersInternal. The constructor builds every cell inside an
 * implicit transaction, and CreateDependencies then wires each cell to its inputs, taken from its
 * sibling cells and from the shared RF input settings held in m_settings. When an input changes,
 * the cell's update function checks which inputs report ValueChanged and recomputes only in that
 * case. The acqControl mode sets the direction of derivation: Auto makes span, length and samples
 * follow the shared settings, BWSamples derives the length from the sample count, and BWLength
 * derives the sample count from the length. In the two non-Auto modes, length and span changes go
 * to UpdateInternalParameter, and the digitizer's maximum record length reaches the memory cells
 * through an event.
 */
using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;


namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Groups the cells under one settings node registered under the interface name passed to the
    /// base constructor; the interface members return the cells themselves, so callers see the same
    /// objects the update functions write.
    /// </summary>
    public class AcquisitionSettings : SettingsBase, IAcquisitionParametersInternal
    {
        #region Private Data Members

        /// <summary>
        /// Shared RF input settings that supply span, center frequency, acquisition length, pre-
        /// and post-acquisition lengths and the digitizer sampling frequency; in Auto mode the
        /// length and span follow them.
        /// </summary>
        private IRFInputSourceSettingsInternal m_settings;

        /// <summary>
        /// Mode selector read by the length, samples, span and memory capacity updates; both its
        /// initial and default value are Auto.
        /// </summary>
        private EnumCell<AcqControl> m_acqControl;
        /// <summary>
        /// User-facing triple of length in seconds, sample count and span in hertz; which of them
        /// is derived from the others depends on the mode.
        /// </summary>
        private NumericCell m_acqLength;
        private NumericCell m_acqSamples;
        private NumericCell m_acqSpan;

        /// <summary>
        /// Derived rate and its reciprocal, neither saved nor defaulted, recomputed whenever span
        /// or center frequency change.
        /// </summary>
        private NumericCell m_samplingRate;
        private NumericCell m_samplingInterval;

        /// <summary>
        /// Memory cells form a chain: digitizer capacity feeds capacity in samples, which feeds
        /// capacity in seconds, which together with the length feeds the percentage used.
        /// </summary>
        private NumericCell m_memoryCapacitySeconds;
        private NumericCell m_memoryCapacitySamples;
        private NumericCell m_memoryUsedPercent;
        private NumericCell m_memoryUsedSamples;
        private NumericCell m_digitizerMemoryCapacitySamples;

        /// <summary>
        /// Transfer progress and acquisition state have no update function in this class and cannot
        /// be touched; they are only created and exposed here.
        /// </summary>
        private NumericCell m_transferProgress;

        private EnumCell<AcquisitionState> m_acqState;

        /// <summary>
        /// Three persistent flags plus a reset trigger, each routed to UpdateInternalParameter as
        /// its update function.
        /// </summary>
        private BooleanCell m_controlSF;
        private BooleanCell m_controlVertParams;
        private BooleanCell m_controlAcqParams;

        private TriggerCell m_resetDigitizerToDefaults;

        /// <summary>
        /// Read-only digitizer results for data sample rate, record length and minimum LF, each
        /// with its own display rounding.
        /// </summary>
        private ScalarResultCell m_digitizerSF;
        private ScalarResultCell m_digitizerRecordLength;
        private ScalarResultCell m_digitizerMinLF;

        #endregion

        #region Constructor

        /// <summary>
        /// The settings are stored before any cell is created because CreateDependencies reads them
        /// to wire the length, span, rate and memory cells to the shared parameters.
        /// </summary>
        public AcquisitionSettings(InstrumentStateDatabase db, string name, IAcqSource src, IRFInputSourceSettingsInternal settings) :
            base(db, name, "IAcquisitionParametersInternal", src)
        {
            m_settings = settings;

            // Puts this node in every persistent save subset, matching the persistent child cells
            // it holds.
            SaveSubsetMembership |= SaveSubset.AllPersistent;

            // NOTE: Need this to intialize cells and set subset membership correctly.
            using (ISDB.BeginImplicitTransaction())
            {
                CreateChildren();
            }
        }

        #endregion              

        #region SettingsBase Overrides

        /// <summary>
        /// Cells are only built and attached here, with their display, stepping, persistence and
        /// update function; which cells feed which is set in CreateDependencies.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // acqControl ---------------------------------------------------
            m_acqControl = new EnumCell<AcqControl>(ISDB, "acqCtrl", AcqControl.Auto, AcqControl.Auto);

            // The mode cell's wrapper hands changes to UpdateInternalParameter; it starts in Auto,
            // so a new instance follows the shared settings.
            m_acqControl.UpdateFunction = UpdateAcquisitionControl;
            m_acqControl.SaveSubsetMembership |= SaveSubset.AllPersistent;

            AddChild(m_acqControl);


            // acqLength ----------------------------------------------------
            m_acqLength = new NumericCell(ISDB, "acqLen", 0, 0);

            m_acqLength.SetDisplayAttributes(DisplayAttributes.GetDefault("", UnitsType.s));
            // Fine steps are proportional to the value with a factor of 0.1, while the sample
            // count below steps by a fixed 1.
            m_acqLength.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            m_acqLength.InitProportionalIncrementPolicy(IncrementPolicySet.Fine, 0.1M);
            // Length cannot go below zero; further limits are set per mode in
            // UpdateAcquisitionLength.
            m_acqLength.SetMinimum(0);

            // Not defaultable, like samples and span; their values come from the update functions.
            m_acqLength.Defaultable = false;
            m_acqLength.UpdateFunction = UpdateAcquisitionLength;
            m_acqLength.SaveSubsetMembership |= SaveSubset.AllPersistent;

            AddChild(m_acqLength);


            // acqSamples ---------------------------------------------------
            m_acqSamples = new NumericCell(ISDB, "acqSamp", 0, 0);

            m_acqSamples.SetDisplayAttributes(new DisplayAttributes("Acquisition Samples", UnitsType.Samples, MetricPrefix.Auto));
            // Integer mode with a fixed step of 1, since the cell counts whole samples.
            m_acqSamples.IntegerMode = true;
            m_acqSamples.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
            m_acqSamples.InitFixedIncrementPolicy(IncrementPolicySet.Fine, 1.0M);

            m_acqSamples.Defaultable = false;
            m_acqSamples.UpdateFunction = UpdateAcquisitionSamples;
            m_acqSamples.SaveSubsetMembership |= SaveSubset.AllPersistent;

            AddChild(m_acqSamples);


            // acqSpan ------------------------------------------------------
            m_acqSpan = new NumericCell(ISDB, "acqSpan", 0, 0);

            // Span shows two significant digits in hertz and belongs to both the SavedSetup and
            // AllPersistent subsets, as the two OR operations combine their flags.
            m_acqSpan.SetNumericDisplayAttributes(UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 2);
            m_acqSpan.SaveSubsetMembership |= SaveSubset.SavedSetup;
            m_acqSpan.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            m_acqSpan.InitProportionalIncrementPolicy(IncrementPolicySet.Fine, 0.1M);

            m_acqSpan.Defaultable = false;
            m_acqSpan.UpdateFunction = UpdateAcquisitionSpan;
            m_acqSpan.SaveSubsetMembership |= SaveSubset.AllPersistent;

            AddChild(m_acqSpan);


            // samplingRate -------------------------------------------------
            m_samplingRate = new NumericCell(ISDB, "sf", 0, 0);

            // Sampling rate is neither saved nor defaulted, because UpdateSamplingRate recomputes
            // it from its inputs.
            m_samplingRate.Savable = false;
            m_samplingRate.Defaultable = false;
            m_samplingRate.SetDisplayAttributes(new DisplayAttributes("", UnitsType.SamplesPerSecord, MetricPrefix.Auto));

            m_samplingRate.UpdateFunction = UpdateSamplingRate;
            // This and the other derived read-only cells set NotifyParent to false, unlike the
            // user-facing length, samples, span, mode and control flag cells.
            m_samplingRate.NotifyParent = false;

            AddChild(m_samplingRate);


            // samplingInterval ---------------------------------------------
            m_samplingInterval = new NumericCell(ISDB, "si", 0, 0);

            m_samplingInterval.Savable = false;
            m_samplingInterval.Defaultable = false;
            m_samplingInterval.SetDisplayAttributes(new DisplayAttributes("", UnitsType.SecordsPerSample, MetricPrefix.Auto));

            m_samplingInterval.UpdateFunction = UpdateSamplingInterval;
            m_samplingInterval.NotifyParent = false;

            AddChild(m_samplingInterval);


            // memoryCapacitySeconds ----------------------------------------
            m_memoryCapacitySeconds = new NumericCell(ISDB, "memCapSec", 0, 0);

            m_memoryCapacitySeconds.Savable = false;
            m_memoryCapacitySeconds.Defaultable = false;
            m_memoryCapacitySeconds.SetDisplayAttributes(DisplayAttributes.GetDefault("", UnitsType.s));

            m_memoryCapacitySeconds.UpdateFunction = UpdateMemoryCapacitySeconds;
            m_memoryCapacitySeconds.NotifyParent = false;

            AddChild(m_memoryCapacitySeconds);


            // memoryCapacitySamples ----------------------------------------
            m_memoryCapacitySamples = new NumericCell(ISDB, "memCapSamp", 0, 0);
            m_memoryCapacitySamples.Savable = false;
            m_memoryCapacitySamples.Defaultable = false;
            m_memoryCapacitySamples.SetDisplayAttributes(new DisplayAttributes("", UnitsType.Samples, MetricPrefix.Auto));

            m_memoryCapacitySamples.UpdateFunction = UpdateMemoryCapacitySamples;
            m_memoryCapacitySamples.NotifyParent = false;

            AddChild(m_memoryCapacitySamples);


            // memoryUsedPercent --------------------------------------------
            m_memoryUsedPercent = new NumericCell(ISDB, "memUsedPercent", 0, 0);

            m_memoryUsedPercent.Savable = false;
            m_memoryUsedPercent.Defaultable = false;
            m_memoryUsedPercent.SetDisplayAttributes(new DisplayAttributes("", UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 1));

            m_memoryUsedPercent.UpdateFunction = UpdateMemoryUsedPercent;
            m_memoryUsedPercent.NotifyParent = false;

            AddChild(m_memoryUsedPercent);


            // memoryUsedSamples --------------------------------------------
            m_memoryUsedSamples = new NumericCell(ISDB, "memUsedSamp", 0, 0);

            m_memoryUsedSamples.Savable = false;
            m_memoryUsedSamples.Defaultable = false;
            m_memoryUsedSamples.SetDisplayAttributes(new DisplayAttributes("", UnitsType.Samples, MetricPrefix.Auto));

            m_memoryUsedSamples.UpdateFunction = UpdateMemoryUsedSamples;
            m_memoryUsedSamples.NotifyParent = false;

            AddChild(m_memoryUsedSamples);


            // digitizerMemoryCapacitySamples -------------------------------
            m_digitizerMemoryCapacitySamples = new NumericCell(ISDB, "digCapSamp", 0, 0);

            m_digitizerMemoryCapacitySamples.Savable = false;
            m_digitizerMemoryCapacitySamples.Defaultable = false;
            m_digitizerMemoryCapacitySamples.SetDisplayAttributes(new DisplayAttributes("", UnitsType.Samples, MetricPrefix.Auto));

            // Has no update function: OnDigitizerMaxRecordLengthChanged pushes its value in rather
            // than deriving it from other cells.
            m_digitizerMemoryCapacitySamples.NotifyParent = false;

            AddChild(m_digitizerMemoryCapacitySamples);


            // transferProgress ---------------------------------------------
            m_transferProgress = new NumericCell(ISDB, "tp", 0, 0);

            m_transferProgress.Savable = false;
            m_transferProgress.Defaultable = false;
            // Transfer progress shows whole percent and cannot be touched.
            m_transferProgress.Touchable = false;
            m_transferProgress.NotifyParent = false;
            m_transferProgress.SetDisplayAttributes(new DisplayAttributes("", UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 0));

            AddChild(m_transferProgress);


            // acqState -----------------------------------------------------
            m_acqState = new EnumCell<AcquisitionState>(ISDB, "as", AcquisitionState.Stopped, AcquisitionState.Stopped);
            m_acqState.Savable = false;
            m_acqState.Defaultable = false;
            m_acqState.Touchable = false;
            m_acqState.NotifyParent = false;

            AddChild(m_acqState);


            // controlSF ----------------------------------------------------
            m_controlSF = new BooleanCell(ISDB, "ctrl_sf", true, true);

            m_controlSF.UpdateFunction = UpdateInternalParameter;
            // The flag is registered as its own input, as the mode, length and span cells are, so
            // a change to its own value reaches its update function.
            m_controlSF.MakeDependentOn(m_controlSF);
            m_controlSF.SaveSubsetMembership |= SaveSubset.AllPersistent;

            AddChild(m_controlSF);


            // controlVertParams --------------------------------------------
            m_controlVertParams = new BooleanCell(ISDB, "ctrl_vert", true, true);

            m_controlVertParams.UpdateFunction = UpdateInternalParameter;
            m_controlVertParams.MakeDependentOn(m_controlVertParams);
            m_controlVertParams.SaveSubsetMembership |= SaveSubset.AllPersistent;

            AddChild(m_controlVertParams);


            // controlAcqParams ---------------------------------------------
            m_controlAcqParams = new BooleanCell(ISDB, "ctrl_acq", true, true);

            m_controlAcqParams.UpdateFunction = UpdateInternalParameter;
            m_controlAcqParams.MakeDependentOn(m_controlAcqParams);
            m_controlAcqParams.SaveSubsetMembership |= SaveSubset.AllPersistent;

            AddChild(m_controlAcqParams);


            // resetDigitizerToDefaults -------------------------------------
            m_resetDigitizerToDefaults = new TriggerCell(ISDB, "digReset");

            m_resetDigitizerToDefaults.NotifyParent = false;
            m_resetDigitizerToDefaults.Touchable = false;
            m_resetDigitizerToDefaults.Defaultable = false;

            m_resetDigitizerToDefaults.UpdateFunction = UpdateInternalParameter;
            // Trigger with the same self-input and UpdateInternalParameter routing as the flags,
            // but not touchable or defaultable and with no save subset set here.
            m_resetDigitizerToDefaults.MakeDependentOn(m_resetDigitizerToDefaults);

            AddChild(m_resetDigitizerToDefaults);


            // digitizerDataSampleRate --------------------------------------
            m_digitizerSF = new ScalarResultCell(ISDB, "digSF");

            // Data rate shows three significant digits; the record length below is fixed with no
            // decimals, and the minimum LF uses the default hertz format.
            m_digitizerSF.Savable = false;
            m_digitizerSF.Defaultable = false;
            m_digitizerSF.SetDisplayAttributes(new DisplayAttributes("", UnitsType.SamplesPerSecord, MetricPrefix.Auto, RoundMode.Significant, 3));

            m_digitizerSF.NotifyParent = false;
            AddChild(m_digitizerSF);


            // digitizerDataRecordLength ------------------------------------
            m_digitizerRecordLength = new ScalarResultCell(ISDB, "digRL");

            m_digitizerRecordLength.Savable = false;
            m_digitizerRecordLength.Defaultable = false;
            m_digitizerRecordLength.SetDisplayAttributes(new DisplayAttributes("", UnitsType.Samples, MetricPrefix.Auto, RoundMode.Fixed, 0));

            m_digitizerRecordLength.NotifyParent = false;
            AddChild(m_digitizerRecordLength);


            // digitizerMinLF -----------------------------------------------
            m_digitizerMinLF = new ScalarResultCell(ISDB, "digMinLF");

            m_digitizerMinLF.Savable = false;
            m_digitizerMinLF.Defaultable = false;
            m_digitizerMinLF.SetDisplayAttributes(DisplayAttributes.GetDefault("", UnitsType.Hz));

            m_digitizerMinLF.NotifyParent = false;
            AddChild(m_digitizerMinLF);
        }

        /// <summary>
        /// Wires each cell to the inputs whose changes make the database call its update function;
        /// every update function tests these same inputs for ValueChanged, so an input added here
        /// but not tested there triggers the call without any recompute.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // acqControl ---------------------------------------------------
            m_acqControl.MakeDependentOn(m_acqControl);


            // acqLength ----------------------------------------------------
            m_acqLength.MakeDependentOn(m_acqControl);
            // Length and samples each depend on the other and on span; the mode switch in their
            // updates picks the direction, with length following samples in BWSamples and samples
            // following length in BWLength.
            m_acqLength.MakeDependentOn(m_acqSpan);
            m_acqLength.MakeDependentOn(m_acqSamples);
            m_acqLength.MakeDependentOn(m_settings.AcqLength);
            // Capacity in seconds bounds the length in BWLength mode.
            m_acqLength.MakeDependentOn(m_memoryCapacitySeconds);
            m_acqLength.MakeDependentOn(m_settings.CenterFrequency);
            m_acqLength.MakeDependentOn(m_acqLength);


            // acqSamples ---------------------------------------------------
            m_acqSamples.MakeDependentOn(m_acqControl);
            m_acqSamples.MakeDependentOn(m_acqSpan);
            m_acqSamples.MakeDependentOn(m_acqLength);
            // SamplingRate is the public property over m_samplingRate, so this is the rate cell
            // wired below.
            m_acqSamples.MakeDependentOn(SamplingRate);
            // Capacity in samples bounds the sample count in BWSamples mode.
            m_acqSamples.MakeDependentOn(m_memoryCapacitySamples);
            m_acqSamples.MakeDependentOn(m_settings.CenterFrequency);


            // acqSpan ------------------------------------------------------
            m_acqSpan.MakeDependentOn(m_acqControl);
            // Reanalysis is an input to span alone, so entering or leaving it re-derives or
            // re-clamps span, and length and samples follow through their span dependency.
            m_acqSpan.MakeDependentOn(m_settings.Span);
            m_acqSpan.MakeDependentOn(m_settings.CenterFrequency);
            m_acqSpan.MakeDependentOn(m_settings.Reanalysis);
            m_acqSpan.MakeDependentOn(m_acqSpan);


            // samplingRate -------------------------------------------------
            m_samplingRate.MakeDependentOn(m_settings.DigitizerSamplingFrequency);
            // Digitizer sampling frequency and bandwidth only trigger the recompute; the rate
            // itself comes from acqSpan and center frequency.
            m_samplingRate.MakeDependentOn(m_settings.Bandwidth);
            m_samplingRate.MakeDependentOn(m_acqSpan);
            m_samplingRate.MakeDependentOn(m_settings.CenterFrequency);


            // samplingInterval ---------------------------------------------
            m_samplingInterval.MakeDependentOn(SamplingRate);


            // digitizerMaxRecordLength -------------------------------------
            AcqSrcParent.AcqControl.MaxRecordLengthChanged += OnDigitizerMaxRecordLengthChanged;
            // Calls the handler once right after subscribing, so the capacity cell holds the
            // current maximum record length at once rather than staying 0 until the first change
            // event.
            OnDigitizerMaxRecordLengthChanged(AcqSrcParent.AcqControl, EventArgs.Empty);


            // memoryCapacitySamples ----------------------------------------
            m_memoryCapacitySamples.MakeDependentOn(m_digitizerMemoryCapacitySamples);
            // The shared span and the pre- and post-acquisition lengths matter only in Auto;
            // acqSpan matters only in the other modes.
            m_memoryCapacitySamples.MakeDependentOn(m_settings.DigitizerSamplingFrequency);
            m_memoryCapacitySamples.MakeDependentOn(m_settings.Span);
            m_memoryCapacitySamples.MakeDependentOn(SamplingRate);
            m_memoryCapacitySamples.MakeDependentOn(m_settings.PreAcqLength);
            m_memoryCapacitySamples.MakeDependentOn(m_settings.PostAcqLength);
            m_memoryCapacitySamples.MakeDependentOn(m_acqControl);
            m_memoryCapacitySamples.MakeDependentOn(m_acqSpan);


            // memoryCapacitySeconds ----------------------------------------
            m_memoryCapacitySeconds.MakeDependentOn(m_memoryCapacitySamples);
            m_memoryCapacitySeconds.MakeDependentOn(SamplingRate);


            // memoryUsedSamples --------------------------------------------
            m_memoryUsedSamples.MakeDependentOn(m_acqLength);
            m_memoryUsedSamples.MakeDependentOn(SamplingRate);


            // memoryUsedPercent --------------------------------------------
            m_memoryUsedPercent.MakeDependentOn(m_memoryCapacitySeconds);
            // Percent used depends on length and capacity in seconds, closing the chain that
            // starts at the digitizer capacity.
            m_memoryUsedPercent.MakeDependentOn(m_acqLength);
        }

        #endregion

        #region IAcquisitionParametersInternal Members

        public string DigitizerType
        {
            // Read from the acquisition source on each access, not held in a cell.
            get { return AcqSrcParent.AcqControl.DigitizerType; }
        }

        public IEnumParameter<AcqControl> AcquisitionControl
        {
            get { return m_acqControl; }
        }

        public INumericParameter AcquisitionLength
        {
            get { return m_acqLength; }
        }
        public INumericParameter AcquisitionSamples
        {
            get { return m_acqSamples; }
        }

        public INumericParameter AcquisitionSpan
        {
            get { return m_acqSpan; }
        }

        public IReadOnlyNumericSetting SamplingRate
        {
            get { return m_samplingRate; }
        }

        public IReadOnlyNumericSetting SamplingInterval
        {
            get { return m_samplingInterval; }
        }

        public IReadOnlyNumericSetting MemoryCapacitySeconds
        {
            get { return m_memoryCapacitySeconds; }
        }

        public IReadOnlyNumericSetting MemoryCapacitySamples
        {
            get { return m_memoryCapacitySamples; }
        }

        public IReadOnlyNumericSetting MemoryUsedPercent
        {
            get { return m_memoryUsedPercent; }
        }

        /// <summary>
        /// Memory used in seconds has no cell of its own; it is the acquisition length cell exposed
        /// read-only.
        /// </summary>
        public IReadOnlyNumericSetting MemoryUsedSeconds
        {
            get { return m_acqLength; }
        }

        public IReadOnlyNumericSetting MemoryUsedSamples
        {
            get { return m_memoryUsedSamples; }
        }

        public IReadOnlyNumericSetting DigitizerMemoryCapacitySamples
        {
            get { return m_digitizerMemoryCapacitySamples; }
        }

        public INumericParameter TransferProgress
        {
            get { return m_transferProgress; }
        }

        public IEnumParameter<AcquisitionState> AcqState
        {
            get { return m_acqState; }
        }

        public IBooleanParameter ControlSampleRate
        {
            get { return m_controlSF; }
        }

        public IBooleanParameter ControlVerticalParameters
        {
            get { return m_controlVertParams; }
        }

        public IBooleanParameter ControlAcquisitionParameters
        {
            get { return m_controlAcqParams; }
        }

        public IBooleanParameter ResetDigitizerToDefaults
        {
            get { return m_resetDigitizerToDefaults; }
        }

        public IScalarResult DigitizerDataSampleRate
        {
            get { return m_digitizerSF; }
        }

        public IScalarResult DigitizerDataRecordLength
        {
            get { return m_digitizerRecordLength; }
        }

        public IScalarResult DigitizerMinLF
        {
            get { return m_digitizerMinLF; }
        }

        #endregion

        #region Private Methods

        #region AcqState Update Methods

        // NOTE: Need these wrappers so we can call UpdateInternalParameter() as each cell's update method.

        /// <summary>
        /// Call the UpdateInternalParameter function with m_acqControl cell as the only input.
        /// </summary>
        /// <param name="_this">The cell passed from the source.</param>
        private void UpdateAcquisitionControl(Cell _this)
        {
            UpdateInternalParameter(_this);
        }

        #endregion

        #region Settings Update Methods

        /// <summary>
        /// Updates the acquisition length when one of its inputs reports a units change,
        /// and propagates the value to the shared setting unless the length follows it.
        /// </summary>
        /// <param name="_this">The cell passed from the source.</param>
        private void UpdateAcquisitionLength(Cell _this)
        {
            // To set range for acqLen cell.
            if (ISDB.CellChangeReasonIncludes(m_acqControl, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_acqSpan, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_acqSamples, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.AcqLength, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_memoryCapacitySeconds, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.CenterFrequency, ChangeReason.ValueChanged))
            {
                // Clears earlier limits before the mode sets new ones, so the capacity limit from
                // BWLength is dropped when another mode is chosen.
                m_acqLength.InternalResetRange();
                switch (m_acqControl.Value)
                {
                    // Example: 1,000 samples at a sampling frequency of 50 MHz from ComputeLength
                    // gives 1000 / 50e6 = 20 microseconds.
                    case AcqControl.BWSamples:
                        // AcqLength = 1/sampleFreq * nSamples for the given span and CF settings.
                        m_acqLength.Value = ComputeLength(m_acqSpan.Value, m_acqSamples.Value, m_settings.CenterFrequency.Value);
                        break;
                    case AcqControl.Auto:
                        // AcqLength follows the shared setting.
                        m_acqLength.Value = m_settings.AcqLength.Value;
                        break;
                    // Only the bounds change here; the length value itself is left to the user.
                    case AcqControl.BWLength:
                        // AcqLength limited to memoryCapacity value
                        m_acqLength.Minimum = 0.0;
                        m_acqLength.Maximum = m_memoryCapacitySeconds.Value;
                        break;
                    default:
                        break;
                }
            }

            // Propogate a user AcqLength change to the shared setting unless the length
            // follows the shared setting.
            if (m_acqControl.Value != AcqControl.Auto)
            {
                // In BWSamples and BWLength this runs on every call of the update, not only when
                // the range block above ran.
                UpdateInternalParameter(_this);
            }
        }

        /// <summary>
        /// Keeps the sample count consistent with length and rate, or bounds it, depending on the
        /// mode; unlike length and span it never hands its value to UpdateInternalParameter.
        /// </summary>
        private void UpdateAcquisitionSamples(Cell _this)
        {
            // Request to set range for acqSamp cell.
            if (ISDB.CellChangeReasonIncludes(m_acqControl, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_acqSpan, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_acqLength, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(SamplingRate, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_memoryCapacitySamples, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.CenterFrequency, ChangeReason.ValueChanged))
            {
                // Unlike the length update, the range is not reset first, so bounds set in
                // BWSamples stay on the cell after a mode change.
                switch (m_acqControl.Value)
                {
                    case AcqControl.BWSamples:
                        // AcqSamples limited to memoryCapacity value
                        m_acqSamples.Minimum = 0.0;
                        m_acqSamples.Maximum = m_memoryCapacitySamples.Value;
                        break;
                    case AcqControl.Auto:
                        // AcqSamples = SamplingRate * AcqTime.
                        m_acqSamples.ValueDecimal = RSAMath.SafeConvert(RSAMath.Round(m_acqLength.Value * SamplingRate.Value));
                        break;
                    case AcqControl.BWLength:
                        // BWLength rounds up instead, since ComputeSamples takes the ceiling: 20.5
                        // microseconds at 50 MHz gives 1,025 samples, and 20.01 microseconds gives
                        // 1,001 from 1000.5.
                        m_acqSamples.ValueDecimal = ComputeSamples(m_acqSpan.Value, m_acqLength.Value, m_settings.CenterFrequency.Value);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Derives or re-clamps acqSpan according to the mode, then hands non-Auto changes to
        /// UpdateInternalParameter as the length update does.
        /// </summary>
        private void UpdateAcquisitionSpan(Cell _this)
        {
            // To set range for acqSpan cell. A value restored or set in All Auto is derived again,
            // and so is one derived from recalled records (their Acq BW) when the source enters or
            // leaves reanalysis.
            if (ISDB.CellChangeReasonIncludes(m_acqControl, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_acqSpan, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.Span, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.Span, ChangeReason.Change4) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.CenterFrequency, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.Reanalysis, ChangeReason.ValueChanged))
            {
                switch (m_acqControl.Value)
                {
                    case AcqControl.Auto:
                        // Auto takes the maximum span that GetSampleFreqAndSpanLimit reports for
                        // the shared span and center frequency, not the shared span itself.
                        m_acqSpan.Value = ComputeSpan(m_settings.Span.Value, m_settings.CenterFrequency.Value);
                        break;
                    case AcqControl.BWSamples:
                        // Fallthrough.
                    case AcqControl.BWLength:
                        // Span and Memory modes let the user set acqSpan directly within the
                        // shared span's current range. A restored value is brought into it as a
                        // typed one is, also when the range itself did not change.
                        SetSpanRange(m_settings.Span);
                        m_acqSpan.Value = m_acqSpan.Value;
                        break;
                    default:
                        break;
                }
            }

            // Propogate a user AcqSpan change to the shared setting unless the span
            // follows the shared setting.
            if (m_acqControl.Value != AcqControl.Auto)
            {
                UpdateInternalParameter(_this);
            }
        }

        /// <summary>
        /// Gets the rate from the acquisition source's GetSampleFreqAndSpanLimit, while
        /// ComputeLength, ComputeSamples and ComputeSpan use the one on m_settings; the span limits
        /// it also returns are discarded here.
        /// </summary>
        private void UpdateSamplingRate(Cell _this)
        {
            if (ISDB.ParameterChangeReasonIncludes(m_settings.DigitizerSamplingFrequency, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.Bandwidth, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_acqSpan, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.CenterFrequency, ChangeReason.ValueChanged))
            {
                double sampleFreq, maxSpan, minSpan;
                // Passes acqSpan rather than the shared span, so in Auto the rate follows the span
                // derived by ComputeSpan.
                AcqSrcParent.GetSampleFreqAndSpanLimit(m_acqSpan.Value, m_settings.CenterFrequency.Value, out sampleFreq, out maxSpan, out minSpan);
                m_samplingRate.Value = sampleFreq;
            }
        }

        private void UpdateSamplingInterval(Cell _this)
        {
            if (ISDB.ParameterChangeReasonIncludes(SamplingRate, ChangeReason.ValueChanged))
            {
                // Reciprocal of the rate: 10 MHz gives 100 ns per sample.
                m_samplingInterval.Value = 1 / SamplingRate.Value;
            }
        }

        /// <summary>
        /// Capacity is the source's maximum IQ record length for the current center frequency, span
        /// and digitizer frequency, minus the samples reserved for pre- and post-acquisition.
        /// </summary>
        private void UpdateMemoryCapacitySamples(Cell _this)
        {
            if (ISDB.CellChangeReasonIncludes(m_digitizerMemoryCapacitySamples, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.DigitizerSamplingFrequency, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.Span, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(SamplingRate, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.PreAcqLength, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.PostAcqLength, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_acqControl, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_acqSpan, ChangeReason.ValueChanged))
            {
                double preAndPostAcqDuration;
                double span;
                // Auto uses the shared span and reserves pre- and post-acquisition time; the other
                // modes use acqSpan and reserve nothing.
                if(m_acqControl.Value == AcqControl.Auto)
                {
                    preAndPostAcqDuration = m_settings.PreAcqLength.Value + m_settings.PostAcqLength.Value;
                    span = m_settings.Span.Value;
                }
                else
                {
                    preAndPostAcqDuration = 0;
                    span = m_acqSpan.Value;
                }
                // Example: 0.002 s of combined pre and post time at 10 MHz reserves 20,000
                // samples, so a maximum record of 1,000,000 leaves 980,000.
                double preAndPostSampleLength = preAndPostAcqDuration * SamplingRate.Value;
                double cf = m_settings.CenterFrequency.Value;
                double sf = m_settings.DigitizerSamplingFrequency.Value;
                // The cast to int drops any fractional part of the capacity cell's value before it
                // goes to GetMaxIQRecordLength.
                int digitizerMemorycapacitySamples = (int)m_digitizerMemoryCapacitySamples.Value;
                    
                // Subtract the samples taken by the pre- and post-acquisition lengths.
                m_memoryCapacitySamples.Value = AcqSrcParent.GetMaxIQRecordLength(cf, span, sf, digitizerMemorycapacitySamples) - preAndPostSampleLength;
            }
        }

        private void UpdateMemoryCapacitySeconds(Cell _this)
        {
            if (ISDB.CellChangeReasonIncludes(m_memoryCapacitySamples, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(SamplingRate, ChangeReason.ValueChanged))
            {
                // Continuing the example, 980,000 samples at 10 MHz is 0.098 s.
                m_memoryCapacitySeconds.Value = m_memoryCapacitySamples.Value / SamplingRate.Value;
            }
        }

        private void UpdateMemoryUsedSamples(Cell _this)
        {
            if (ISDB.CellChangeReasonIncludes(m_acqLength, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(SamplingRate, ChangeReason.ValueChanged))
            {
                // Samples used is length times rate with no rounding, unlike the Auto sample
                // count.
                m_memoryUsedSamples.Value = m_acqLength.Value * SamplingRate.Value;
            }

        }

        private void UpdateMemoryUsedPercent(Cell _this)
        {
            if (ISDB.CellChangeReasonIncludes(m_memoryCapacitySeconds, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_acqLength, ChangeReason.ValueChanged))
            {
                // With 0.049 s of length against 0.098 s of capacity this gives 50; a length above
                // capacity gives more than 100.
                m_memoryUsedPercent.Value = (m_acqLength.Value / m_memoryCapacitySeconds.Value) * 100.0;
            }
        }

        #endregion

        #region Event Handlers

        private void OnDigitizerMaxRecordLengthChanged(object sender, EventArgs e)
        {
            // Copies the source's current maximum record length; CreateDependencies also calls
            // this directly to seed the value.
            m_digitizerMemoryCapacitySamples.Value = AcqSrcParent.AcqControl.MaxRecordLength;
        }

        #endregion

        #region Utility

        /// <summary>
        /// Copies the shared span's current range onto acqSpan; used in BWSamples and BWLength.
        /// </summary>
        private void SetSpanRange(INumericSetting span)
        {
            double minSpan;
            double maxSpan;
            span.GetRange(out minSpan, out maxSpan);

            m_acqSpan.Minimum = minSpan;
            m_acqSpan.Maximum = maxSpan;
        }

        /// <summary>
        /// Length is the sample count over the sampling frequency for the given span and center
        /// frequency.
        /// </summary>
        private double ComputeLength(double acqSpan, double acqSamples, double cf)
        {
            double sampleFreq = GetSamplingFrequency(acqSpan, cf);

            return acqSamples / sampleFreq;
        }

        private decimal ComputeSamples(double acqSpan, double acqLen, double cf)
        {
            double sampleFreq = GetSamplingFrequency(acqSpan, cf);

            return (decimal)Math.Ceiling(acqLen * sampleFreq);
        }

        /// <summary>
        /// Returns only the maximum span; the sampling frequency and minimum span are discarded.
        /// </summary>
        private double ComputeSpan(double span, double cf)
        {
            double sampleFreq;
            double maxSpan;
            double minSpan;

            m_settings.GetSampleFreqAndSpanLimit(span, cf, out sampleFreq, out maxSpan, out minSpan);
            return maxSpan;
        }

        /// <summary>
        /// Returns only the sampling frequency, discarding the span limits; both ComputeLength and
        /// ComputeSamples use it.
        /// </summary>
        private double GetSamplingFrequency(double span, double cf)
        {
            double sampleFreq;
            double maxSpan;
            double minSpan;

            m_settings.GetSampleFreqAndSpanLimit(span, cf, out sampleFreq, out maxSpan, out minSpan);

            return sampleFreq;
        }

        #endregion
        #endregion
    }
}
