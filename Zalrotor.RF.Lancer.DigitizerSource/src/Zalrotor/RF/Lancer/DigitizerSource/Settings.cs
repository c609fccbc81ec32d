/*
 * Exposes a digitizer-backed RF input source as a tree of setting cells in the instrument state
 * database, mirroring what the acquisition control plugin reports and publishing it through the
 * IRFInputSourceSettingsInternal interface. The constructor builds every cell in CreateChildren,
 * and CreateDependencies later wires cell dependencies, subscribes to the plugin's change events
 * and pulls the current values once. Plugin events copy values into cells and mostly end in
 * FireInternalSettingsChanged, so downstream analysis sees one notification path. Update functions
 * derive the selected input's ID and hardware flag from the selected index and keep acquisition
 * history tied to the multiple-acquisition flag. Dispose unsubscribes the plugin events that
 * CreateDependencies attached, so it assumes CreateDependencies has run.
 */
namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.Lancer;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Zalrotor.RF.Lancer.Sources;
    using Zalrotor.RF.Lancer.PluginsShared;



    /// <summary>
    /// Settings cell container for the digitizer source; it reads most values from
    /// AcqSrcParent.AcqControl and holds the cells that clients read or set, with the interface
    /// properties mostly returning the cells themselves rather than copies of their values.
    /// </summary>
    public  class Settings:
        SettingsBase,
        IRFInputSourceSettingsInternal
        {
            #region constructor
            /// <summary>
            /// The parent acquisition source is passed to the base class and reached later through
            /// AcqSrcParent, whose AcqControl supplies the sampling limits, inputs and terminations
            /// used while building and wiring cells.
            /// </summary>
            public Settings( InstrumentStateDatabase db, string name, AcqSource parent) : 
            base(db, name, "IRFInputSourceSettings", parent)
    		{
                // Creating the children inside an implicit transaction groups all the cell
                // additions into one database transaction instead of one per cell.
                using (db.BeginImplicitTransaction())
                {
                    this.CreateChildren();
                }
            }
    		#endregion
    
            #region Cell construction
            /// <summary>
            /// Builds each cell with its default, range and save/default/touch flags and adds it as
            /// a child; dependencies between cells are set up separately in CreateDependencies, so
            /// this method only has to create them.
            /// </summary>
            public override void CreateChildren()
            {
                base.CreateChildren();
                
                // Highest usable center frequency, derived from the plugin's maximum sampling
                // frequency divided by AcqSource.NyquistPlus and converted to decimal for the cell
                // constructors; it sets the defaults and limits of both cf and span.
                decimal maxCf = RSAMath.SafeConvert(this.AcqSrcParent.AcqControl.MaxSamplingFrequency / AcqSource.NyquistPlus);

                
                // CF starts at half of maxCf, so with maxCf of 40 MHz the default is 20 MHz and
                // the range below becomes 10 kHz to 39.95 MHz; SetMaxCF later reapplies the same
                // upper limit when the maximum sampling frequency changes.
                this.cf = new NumericCell(this.ISDB, "cf", maxCf / 2, maxCf / 2);    // default min magnitude as well
                this.cf.InitRange(10000, maxCf - 50000);
                this.cf.Savable = false;
                // CF and span take these defaults again on a Preset, as on a first start: the
                // displays that the Preset closes no longer set them.
                this.cf.Defaultable = true;
                this.cf.Touchable = false;
                this.cf.NotifyParent = true;
                this.AddChild(this.cf);

                // Occupies a position in the array for labeling purporses. At this time the Jedi Firmware
                // requires a different CF hint for each IF state, so the value is unreliable in this case.
                this.nextCfHint = new NumericCell(ISDB, "ncf", 0, maxCf);   // min obv. Note the above comment.
                this.nextCfHint.Savable = false;
                this.nextCfHint.Defaultable = false;
                this.nextCfHint.Touchable = false;
                this.AddChild(this.nextCfHint);

                // Dither is fixed to Off both as value and default, and is neither saved,
                // defaulted nor touched.
                this.dither = new EnumCell<DitherControl>(this.ISDB, "dither", 
                    Sources.DitherControl.Off, Sources.DitherControl.Off);
                this.dither.Savable = false;
                this.dither.Defaultable = false;
                this.dither.Touchable = false;
                this.AddChild(this.dither);

                // Reference level starts at 0 and is limited to -130 to 20.
                this.refLevel = new NumericCell(this.ISDB, "rl", 0, 0);    // default min magnitude as well
                this.refLevel.InitRange(-130, 20);
                this.refLevel.Savable = false;
                this.refLevel.Defaultable = false;
                this.refLevel.Touchable = false;
                this.AddChild(this.refLevel);

                // Span defaults to the full maxCf and may range from minSpan (100 kHz) up to
                // maxCf; SetMaxSpan recomputes the upper limit from the plugin when its maximum
                // sampling frequency changes.
                this.span = new NumericCell(this.ISDB, "span", maxCf, maxCf);
                this.span.SetDisplayAttributes(DisplayAttributes.GetDefault("span", UnitsType.Hz));
                this.span.InitRange(minSpan, maxCf);
                this.span.Savable = false;
                this.span.Defaultable = true;
                this.span.Touchable = false;
                this.span.NotifyParent = true;
                this.AddChild(this.span);

                // Audio demodulation settings are a child object of their own, exposed through
                // AudioDemodSettings.
                this.audioDemod = new AudioDemod(this.ISDB, this.AcqSrcParent);
                this.AddChild(this.audioDemod);

                // Starts false, so DoAcqHistoryUpdate at the end of CreateDependencies leaves
                // acquisition history enabled; acquisition history is made dependent on this cell
                // so a change re-evaluates it.
                this.multiplAcqs = new BooleanCell(this.ISDB, "multipleAcq", false, false);
                this.multiplAcqs.Savable = false;
                this.multiplAcqs.Defaultable = false;
                this.multiplAcqs.Touchable = false;
                this.AddChild(this.multiplAcqs);

                // Coupling starts empty and is filled from the plugin by
                // OnDigitizerCouplingChanged during CreateDependencies and again after each
                // Restore.
                this.coupling = new StringCell(this.ISDB, "coupling", string.Empty, string.Empty);
                this.coupling.Defaultable = false;
                this.coupling.SaveSubsetMembership = SaveSubset.All;
                this.coupling.SetDisplayAttributes("External Input Coupling");
                this.AddChild(this.coupling);

                //set termination property to InputTermination.Fifty
                this.termination = new EnumCell<InputTermination>(this.ISDB, "term", InputTermination.FiftyOhms,
                    InputTermination.FiftyOhms);
                this.termination.SaveSubsetMembership |= SaveSubset.All;
                this.termination.SetDisplayAttributes("External Input Termination");
                this.termination.UpdateFunction = this.UpdateInternalParameter;
                this.termination.MakeDependentOn(this.termination);
                this.AddChild(this.termination);

                // Input list members are not savable and this cell shouldn't be saved
                this.inputs = new StringArrayCell(ISDB, "inputs", null, null);
                this.inputs.Savable = false;
                this.inputs.Touchable = false;
                this.inputs.Defaultable = false; ;
                this.AddChild(this.inputs);

                this.inputsName = new StringCell(ISDB, "inName", string.Empty, string.Empty);
                this.inputsName.Savable = false;
                this.inputsName.Touchable = false;
                this.inputsName.Defaultable = false;
                this.AddChild(this.inputsName);

                // Index into the inputs list; its value changes drive UpdateSelectedInputID and
                // UpdateSelectedInputIsHardware through the dependencies made in
                // CreateDependencies.
                this.selectedInput = new NumericCell(this.ISDB, "selInput", 0, 0);
                this.selectedInput.SaveSubsetMembership |= SaveSubset.All;
                this.selectedInput.SetDisplayAttributes("External Selected Input index");
                this.selectedInput.UpdateFunction = this.UpdateInternalParameter;
                this.selectedInput.MakeDependentOn(this.selectedInput);
                this.AddChild(this.selectedInput);

                // Derived from the selected input by UpdateSelectedInputID, not set directly.
                this.selectedInputID = new StringCell(this.ISDB, "selInputId", string.Empty, string.Empty);
                this.selectedInputID.Savable = false;
                this.selectedInputID.Touchable = false;
                this.selectedInputID.Defaultable = false;
                this.selectedInputID.UpdateFunction = this.UpdateSelectedInputID;
                this.AddChild(this.selectedInputID);

                // Derived from the selected input by UpdateSelectedInputIsHardware, not set
                // directly.
                this.selectedInputIsHW = new BooleanCell(this.ISDB, "isHW", false, false);
                this.selectedInputIsHW.Savable = false;
                this.selectedInputIsHW.Touchable = false;
                this.selectedInputIsHW.Defaultable = false;
                this.selectedInputIsHW.UpdateFunction = this.UpdateSelectedInputIsHardware;
                this.AddChild(this.selectedInputIsHW);

                // Mirrors the plugin's bandwidth; OnDigitizerBandwidthChanged and Restore are the
                // only places it is written here.
                this.bandwidth = new NumericCell(this.ISDB, "bw", 0, 0);
                this.bandwidth.SetDisplayAttributes(DisplayAttributes.GetDefault
                    ("External Bandwidth", UnitsType.Hz));
                this.bandwidth.SaveSubsetMembership = SaveSubset.All;
                this.bandwidth.Defaultable = false;
                this.AddChild(this.bandwidth);

                // A trigger cell exposed as SendDigitizerSettingsNow; like termination, it depends
                // on itself and uses UpdateInternalParameter.
                this.sendDigitizerSettings = new TriggerCell(this.ISDB, "sendSettings");
                this.sendDigitizerSettings.Touchable = false;
                this.sendDigitizerSettings.Defaultable = false;
                this.sendDigitizerSettings.UpdateFunction = this.UpdateInternalParameter;
                this.sendDigitizerSettings.MakeDependentOn(this.sendDigitizerSettings);
                this.AddChild(this.sendDigitizerSettings);

                // States as above. No reason to create caches of these settings since the list is short
                this.samplingFrequency = new NumericCell(this.ISDB, "sf", 0, 0);
                this.samplingFrequency.SaveSubsetMembership = SaveSubset.All;
                this.samplingFrequency.SetDisplayAttributes(DisplayAttributes.GetDefault
                    ("External Sampling Frequency", UnitsType.Hz));
                this.samplingFrequency.Defaultable = false;
                this.AddChild(this.samplingFrequency);

                // Acquisition length, set through AcquisitionLength or read through AcqLength;
                // NotifyParent is on so changes reach this container.
                this.acqLen = new NumericCell(this.ISDB, "acqLen", 0, 0);
                this.acqLen.Savable = false;
                this.acqLen.Defaultable = false;
                this.acqLen.Touchable = false;
                this.acqLen.NotifyParent = true;
                this.AddChild(this.acqLen);

                // Pre-acquisition length, set through PreAcquisitionLength; not touchable
                // restrictions are left at their default here, unlike acqLen.
                this.preAcq = new NumericCell(this.ISDB, "preacq", 0, 0);
                this.preAcq.Savable = false;
                this.preAcq.Defaultable = false;
                this.preAcq.NotifyParent = true;
                this.AddChild(this.preAcq);

                this.postAcq = new NumericCell(this.ISDB, "postAcq", 0, 0);
                this.postAcq.Savable = false;
                this.postAcq.Defaultable = false;
                this.postAcq.NotifyParent = true;
                this.AddChild(this.postAcq);

                // Advanced acquisition settings; its InternalSettingsChanged event is forwarded
                // through OnAcquisitionSettingsInternalSettingsChanged so subscribers of this
                // container hear about it too.
                this.acqSettings = new AcquisitionSettings(this.ISDB, "acqSet", this.AcqSrcParent, this);
                this.acqSettings.InternalSettingsChanged += this.OnAcquisitionSettingsInternalSettingsChanged;
                this.AddChild(this.acqSettings);

                // Multiple acquisition status starts InActive and is neither saved, defaulted nor
                // touched.
                this.multipleAcqStatus = new EnumCell<MultipleAcquisitionStatus>(this.ISDB, "multAcqStatus",
                    MultipleAcquisitionStatus.InActive, MultipleAcquisitionStatus.InActive);
                this.multipleAcqStatus.Savable = false;
                this.multipleAcqStatus.Defaultable = false;
                this.multipleAcqStatus.Touchable = false;
                this.AddChild(this.multipleAcqStatus);

                // Active client flag starts false and is neither saved, defaulted nor touched.
                this.activeClient = new BooleanCell(this.ISDB, "ac", false, false);
                this.activeClient.Savable = false;
                this.activeClient.Defaultable = false;
                this.activeClient.Touchable = false;
                this.AddChild(this.activeClient);

                // Trigger settings object; OnDigitizerSamplingFrequencyChanged adjusts its
                // PowerRequestedTDBWSetting limits.
                this.triggerSettings = new TriggerSettings(this.ISDB, this.AcqSrcParent);
                this.AddChild(this.triggerSettings);

				// Starts at 1 and is replaced by the plugin's trigger position percent during
				// CreateDependencies when the two differ.
				this.triggerPosition = new NumericCell(this.ISDB, "trigPosn", 1, 1);
				this.triggerPosition.Savable = false;												 
				this.triggerPosition.Touchable = false;												 
                this.AddChild(this.triggerPosition);

                // Acquisition history provider; NotifyParent is off, and its update function
                // reacts only to a value change of multiplAcqs.
                this.m_acqHistory = new AcquisitionHistoryCell(ISDB, "acqHistory", this);
                this.m_acqHistory.UpdateFunction = this.UpdateAcqHistoryProvider;
                this.m_acqHistory.NotifyParent = false;
                this.AddChild(this.m_acqHistory);
            }
    
            /// <summary>
            /// Must run after CreateChildren, since it links the cells created there; each plugin
            /// handler is called once right after subscribing, with a null sender, so the cells
            /// start from the plugin's present values instead of waiting for the next change event.
            /// </summary>
            public override void CreateDependencies()
            {
                base.CreateDependencies();
                // CF and span depend on each other, so a change to either makes the other
                // re-evaluate.
                this.cf.MakeDependentOn(this.span);
                this.span.MakeDependentOn(this.cf);

                this.selectedInputIsHW.MakeDependentOn(this.selectedInput);
                this.selectedInputID.MakeDependentOn(this.selectedInput);

                // Coupling is read immediately and then on every CouplingChanged event.
                this.AcqSrcParent.AcqControl.CouplingChanged += this.OnDigitizerCouplingChanged;
                this.OnDigitizerCouplingChanged(null, EventArgs.Empty);

                // Reading the sampling frequency now also sets the initial trigger power bandwidth
                // limits.
                this.AcqSrcParent.AcqControl.SamplingFrequencyChanged += this.OnDigitizerSamplingFrequencyChanged;
                this.OnDigitizerSamplingFrequencyChanged(null, EventArgs.Empty);

                this.AcqSrcParent.AcqControl.RecordLengthChanged += this.OnDigitizerRecordLengthChanged;
                this.OnDigitizerRecordLengthChanged(null, EventArgs.Empty);

                // The initial call copies the plugin's trigger position into triggerPosition if it
                // differs from the default of 1.
                this.AcqSrcParent.AcqControl.TriggerPositionPercentChanged += this.OnDigitizerTriggerPositionChanged;
                this.OnDigitizerTriggerPositionChanged(null, EventArgs.Empty);

                // This event only forwards a notification, so it is not called at start-up.
                this.AcqSrcParent.AcqControl.InternalParameterChanged += this.OnDigitizerInternalParameterChanged;

                this.AcqSrcParent.AcqControl.TerminationChanged += this.OnDigitizerTerminationChanged;
                this.OnDigitizerTerminationChanged(null, EventArgs.Empty);

                // Inputs and termination range are read once here and not refreshed by any plugin
                // event.
                this.SetupInputs();
                this.SetupTerminationRange();
                // Touching the selected index derives its input ID and hardware flag from the
                // inputs just read.
                this.selectedInput.Touch();

                // Always turn off on power up
                this.m_acqHistory.FastFrameEnabled = null;

                // Ties acquisition history to the multiple-acquisition flag before setting its
                // initial enabled state.
                this.m_acqHistory.MakeDependentOn(this.multiplAcqs);

                // Applies the initial enabled state from multiplAcqs, which is false at this
                // point, so history starts enabled.
                this.DoAcqHistoryUpdate();
            }
    
            /// <summary>
            /// Detaches the six plugin handlers attached in CreateDependencies, after the base
            /// class has disposed its part.
            /// </summary>
            public override void Dispose()
            {
                base.Dispose();

                this.AcqSrcParent.AcqControl.CouplingChanged -= this.OnDigitizerCouplingChanged;
                this.AcqSrcParent.AcqControl.SamplingFrequencyChanged -= this.OnDigitizerSamplingFrequencyChanged;
                this.AcqSrcParent.AcqControl.RecordLengthChanged -= this.OnDigitizerRecordLengthChanged;
                this.AcqSrcParent.AcqControl.TriggerPositionPercentChanged -= this.OnDigitizerTriggerPositionChanged;
                this.AcqSrcParent.AcqControl.InternalParameterChanged -= this.OnDigitizerInternalParameterChanged;

                this.AcqSrcParent.AcqControl.TerminationChanged -= this.OnDigitizerTerminationChanged;
            }

            /// <summary>
            /// Re-checks the trigger position only when the analysis start reference changed value
            /// in this update; without system parameters there is nothing to check against.
            /// </summary>
            public override void Update()
            {
                base.Update();

                if (this.sysParams == null)
                {
                    return;
                }

                // This container depends on StartReference through the SystemParameters setter,
                // which is what makes this update run when that reference changes.
                if (this.ISDB.ParameterChangeReasonIncludes(
                    this.sysParams.AnalysisTiming.StartReference,
                    ChangeReason.ValueChanged))
                {
                    this.VerifyTriggerPosition();
                }
            }
            #endregion

            #region Cell handling
            /// <summary>
            /// Copies the plugin's bandwidth only when it differs from the cell, so an unchanged
            /// value causes no write and no internal-settings notification.
            /// </summary>
            protected override void OnDigitizerBandwidthChanged(object sender, EventArgs e)
            {
                base.OnDigitizerBandwidthChanged(sender, e);
                if (this.bandwidth.Value != this.AcqSrcParent.AcqControl.Bandwidth)
                {
                    this.bandwidth.Value = this.AcqSrcParent.AcqControl.Bandwidth;

                    this.FireInternalSettingsChanged();
                }
            }

            /// <summary>
            /// Recomputes the upper limits of CF and span from the new maximum sampling frequency;
            /// their lower limits and current values are left to the cells.
            /// </summary>
            protected override void OnDigitizerMaxSamplingFrequencyChanged(object sender, EventArgs e)
            {
                base.OnDigitizerMaxSamplingFrequencyChanged(sender, e);
                this.SetMaxCF();
                this.SetMaxSpan();
            }

            /// <summary>
            /// Coupling, bandwidth and sampling frequency are saved with a setup but are the
            /// digitizer's: its events fire only on a change, so they are read again after a restore.
            /// </summary>
            public override void Restore(CellArchive archive, SaveSubset restoreWhat)
            {
                // The base restore runs first, then the saved coupling, bandwidth and sampling
                // frequency are overwritten with the digitizer's live values.
                base.Restore(archive, restoreWhat);
                this.coupling.Value = this.AcqSrcParent.AcqControl.Coupling;
                this.bandwidth.Value = this.AcqSrcParent.AcqControl.Bandwidth;
                this.samplingFrequency.Value = this.AcqSrcParent.AcqControl.SamplingFrequency;
            }

            #endregion



            #region Update

            /// <summary>
            /// Sets the hardware flag from the available input at the selected index, only when the
            /// selected index changed value and the plugin lists inputs; the index is rounded with
            /// RSAMath.RoundInt, and a null entry leaves the flag as it was.
            /// </summary>
            private void UpdateSelectedInputIsHardware(Cell _this)
            {
                if ((this.ISDB.CellChangeReasonIncludes(this.selectedInput, ChangeReason.ValueChanged))
                    && (this.AcqSrcParent.AcqControl.InputsAvailable != null))
                {
                    // The selected index is read straight from the plugin's InputsAvailable array,
                    // the same order used to fill the inputs cell.
                    ISourceOfData inp = this.AcqSrcParent.AcqControl.InputsAvailable[RSAMath.RoundInt(this.selectedInput.Value)];

                    if (inp != null)
                    {
                        this.selectedInputIsHW.Value = inp.IsHardwareSource;
                    }
                }
            }

            /// <summary>
            /// Same selection rules as UpdateSelectedInputIsHardware, but copies the input's ID; a
            /// null entry or no input list leaves the previous ID.
            /// </summary>
            private void UpdateSelectedInputID(Cell _this)
            {
                if ((this.ISDB.CellChangeReasonIncludes(this.selectedInput, ChangeReason.ValueChanged))
                    && (this.AcqSrcParent.AcqControl.InputsAvailable != null))
                {
                    ISourceOfData inp = this.AcqSrcParent.AcqControl.InputsAvailable[RSAMath.RoundInt(this.selectedInput.Value)];

                    if (inp != null)
                    {
                        this.selectedInputID.Value = inp.ID;
                    }
                }
            }

            /// <summary>
            /// Runs as the acquisition history update function and re-applies the enabled state
            /// only when multiplAcqs changed value.
            /// </summary>
            private void UpdateAcqHistoryProvider(Cell _cell)
            {
                if (this.ISDB.CellChangeReasonIncludes(this.multiplAcqs, ChangeReason.ValueChanged))
                {
                    this.DoAcqHistoryUpdate();
                }
            }
            #endregion

            #region ISCP Parameters
            public Zalrotor.RF.RSA.Shared.INumericParameter AcqLength
            {
                get { return this.acqLen; }
            }

            public Zalrotor.RF.RSA.Shared.INumericParameter PreAcqLength
            {
                get { return this.preAcq; }
            }

            public Zalrotor.RF.RSA.Shared.INumericParameter PostAcqLength
            {
                get { return this.postAcq; }
            }

            /// <summary>
            /// Write-only; a non-null value makes this container depend on its analysis start
            /// reference, while null removes the dependency on the previous value's start
            /// reference, leaving Update and VerifyTriggerPosition with nothing to do.
            /// </summary>
            public ILancerAnalysisParameters SystemParameters
            {
                set
                {
                    // The dependency change and the stored reference are updated inside one
                    // implicit transaction.
                    using (this.ISDB.BeginImplicitTransaction())
                    {
                        if (value != null)
                        {
                            this.MakeDependentOn(value.AnalysisTiming.StartReference);
                        }
                        else if (this.sysParams != null)
                        {
                            this.RemoveDependencyOn(this.sysParams.AnalysisTiming.StartReference);
                        }

                        this.sysParams = value;
                    }
                }
            }
            #endregion

            #region ISCP Event Handlers
            /// <summary>
            /// The add and remove accessors are marked Synchronized, so each locks on this instance
            /// while changing the handler list.
            /// </summary>
            public event EventHandler AlignmentCompleted
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add
                {
                    this.alignmentCompletedHandler += value;
                }

                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    this.alignmentCompletedHandler -= value;
                }
            }
            #endregion

            #region ISCP Properties
            /// <summary>
            /// Widest span that keeps the band inside 0 to maxCf around the current CF: with maxCf
            /// 40 MHz and CF 10 MHz the result is min(20, min(40, 60)) = 20 MHz, with CF 30 MHz it
            /// is min(60, min(40, 20)) = 20 MHz, and with CF 20 MHz it is the full 40 MHz.
            /// </summary>
            public double MaximumRealtimeSpan
            {
                get
                {
                    // Same maxCf formula as in CreateChildren, computed here in double from the
                    // live maximum sampling frequency.
                    double maxCf = this.AcqSrcParent.AcqControl.MaxSamplingFrequency / AcqSource.NyquistPlus;
                    double cfVal = this.cf.Value;

                    return Math.Min(cfVal * 2, Math.Min(maxCf, (maxCf - cfVal) * 2));
                }
            }
            #endregion

            #region ISCP Methods
            public void GetBoardSamplingInfo(double span, out double maxBoardSampleFreq, out double maxBoardSpan)
            {

                // Delegates to the parent acquisition source, which computes both outputs for the
                // given span.
                this.AcqSrcParent.GetMaxSamplingInfo(span, out maxBoardSampleFreq, out maxBoardSpan);
            }

            /// <summary>
            /// Set the requested span, center frequency and sampling frequency.
            /// 
            /// Return the actual and maximum span achievable with this span, center
            /// frequency and sampling frequency.
            /// </summary>
            /// <param name="desiredSpan">The span requested.</param>
            /// <param name="desiredCenterFreq">The center frequency requested.</param>
            /// <param name="sampleFreq">The resulting sampling frequency.</param>
            /// <param name="maxSpan">The resulting maximum span.</param>
            /// <param name="maxBoardSpan">The resulting maximum board span.</param>
            public void GetSampleFreqAndSpanLimit(
                double desiredSpan,
                double desiredCenterFreq,
                out double sampleFreq,
                out double maxSpan,
                out double maxBoardSpan)
            {

                // Always obtain this value from the Acquisition Control Plugin.
                this.AcqSrcParent.GetSampleFreqAndSpanLimit(
                    desiredSpan,
                    desiredCenterFreq,
                    out sampleFreq,
                    out maxSpan,
                    out maxBoardSpan);
            }

            /// <summary>
            /// Replaces the stored signal path; passing null makes the next SignalPathObject read
            /// create a default path.
            /// </summary>
            public void SetSignalPathObject(IRFInputSourceSignalPath sigPathObj)
            {
                this.signalPath = sigPathObj;
            }

            /// <summary>
            /// Default, MinimizeSweep, PhaseNoise, LowestNoise, HighestSFDR, HighestSFDR2 and
            /// CalNorm all get an RFSignalPath and ACPR gets an ACPRSignalPath; any other type
            /// returns null.
            /// </summary>
            public IRFInputSourceSignalPath CreateSignalPathObject(SignalPathType type)
            {
                IRFInputSourceSignalPath returnSigPath = null;
                switch (type)
                {
                    case SignalPathType.Default:
                    case SignalPathType.MinimizeSweep:
                    case SignalPathType.PhaseNoise:
                    case SignalPathType.LowestNoise:
                    case SignalPathType.HighestSFDR:
                    case SignalPathType.HighestSFDR2:
                    case SignalPathType.CalNorm:
                        returnSigPath = new RFSignalPath(this.AcqSrcParent);
                        break;
                    case SignalPathType.ACPR:
                        returnSigPath = new ACPRSignalPath(this.AcqSrcParent);
                        break;
                }
                return returnSigPath;
            }
            #endregion

            #region ISCP Cells
            public IBooleanSetting MultipleAcquisitions
            {
                get { return this.multiplAcqs; }
            }
            #endregion

            #region ISCP Access
            /// <summary>
            /// Creates a Default signal path on first read if none was set, and keeps returning
            /// that same object afterwards.
            /// </summary>
            public IRFInputSourceSignalPath SignalPathObject
            {
                get
                {
                    if (this.signalPath == null)
                    {
                        this.signalPath = this.CreateSignalPathObject(SignalPathType.Default);
                    }
                    return this.signalPath;
                }
            }

            public ITriggerSettings TriggerSettings
            {
                get { return this.triggerSettings; }
            }

            public IAudioDemodSettings AudioDemodSettings
            {
                get { return this.audioDemod; }
            }

            /// <summary>
            /// Reads and writes the acqLen cell directly, so setting it goes through the cell's own
            /// range and notification handling.
            /// </summary>
            public double AcquisitionLength
            {
                get
                {
                    return this.acqLen.Value;
                }

                set
                {
                    this.acqLen.Value = value;
                }
            }

            public double PreAcquisitionLength
            {
                get
                {
                    return this.preAcq.Value;
                }

                set
                {
                    this.preAcq.Value = value;
                }
            }



            public double PostAcquisitionLength
            {
                get
                {
                    return this.postAcq.Value;
                }

                set
                {
                    this.postAcq.Value = value;
                }
            }


            /// <summary>
            /// The limit comes from the advanced acquisition settings' memory capacity in seconds,
            /// not from a cell of this class.
            /// </summary>
            public IReadOnlyNumericSetting MaxAcquisitionLength
            {
                get { return this.acqSettings.MemoryCapacitySeconds; }
            }

			/// <summary>
			/// Read-only view of the trigger position percent that
			/// OnDigitizerTriggerPositionChanged keeps in step with the plugin.
			/// </summary>
			public IReadOnlyNumericSetting TriggerPosition
			{
				get { return this.triggerPosition; }
			}

            public INumericSetting CenterFrequency
            {
                get { return this.cf; }
            }

            public INumericSetting NextCenterFrequencyHint
            {
                get { return this.nextCfHint; }
            }

            public IEnumSetting<DitherControl> DitherControl
            {
                get { return this.dither; }
            }

            public INumericSetting ReferenceLevel
            {
                get { return this.refLevel; }
            }

            public INumericSetting Span
            {
                get { return this.span; }
            }

            /// <summary>
            /// Data correction is reported as unsupported for this source in every case.
            /// </summary>
            public Boolean DataCorrectionSupported
            {
                get { return false; }
            }

            public IBooleanParameter ActiveClient
            {
                get { return this.activeClient; }
            }
            #endregion

            /// <summary>
            /// Exposes the multiple-acquisition status cell, which nothing in this class writes
            /// after its InActive default.
            /// </summary>
            public IEnumSetting<MultipleAcquisitionStatus> MultiAcqStatus
            {
                get { return this.multipleAcqStatus; }
            }

            public IStringParameter Coupling
            {
                get { return this.coupling; }
            }

            /// <summary>
            /// Termination setting cell
            /// </summary>
            public  IEnumParameter<InputTermination> Termination
            {
                get {  return this.termination; }
            }

            /// <summary>
            /// Array of inputs
            /// </summary>
            /// <remarks>The input array might only be needed for data formatting purposes</remarks>
            public IArrayParameter<string> Inputs
            {
               get{ return this.inputs;}
            }

            public IStringParameter InputsName
            {
                get { return this.inputsName; }
            }

            /// <summary>
            /// Index of an selected input in the input list in input array
            /// </summary>
            /// <remarks>The selected input might only be needed for data formatting purposes</remarks>
            public  INumericParameter SelectedInput
            {
                get { return this.selectedInput; }
            }

            public IBooleanParameter SelectedInputIsHardware
            {
                get { return this.selectedInputIsHW; }
            }

            public IStringParameter SelectedInputID
            {
                get { return this.selectedInputID; }
            }

            /// <summary>
            /// External bandwidth
            /// </summary>
            /// <remarks>This setting value might only be needed for data formatting purposes</remarks>
            public  IReadOnlyNumericSetting Bandwidth
            {
                get { return this.bandwidth; }
            }
            /// <summary>
            /// Send digitizer setting now
            /// </summary>
            public  IBooleanParameter SendDigitizerSettingsNow
            {
                get {  return this.sendDigitizerSettings; }
            }
            /// <summary>
            /// Digitizer samping frequency
            /// </summary>
            public IReadOnlyNumericSetting DigitizerSamplingFrequency
            {
                get { return this.samplingFrequency; }
            }

            /// <summary>
            /// Advanced Acquisition Settings 
            /// 
            /// This is how Acquisitions, such as TDPresetSettings, should communicate
            /// specialized/advanced acquisition settings globally to any downstream
            /// dependencies
            /// </summary>
            public IAcquisitionParametersInternal AcquisitionSettings
            {
                get { return this.acqSettings; }
            }

            /// <summary>
            /// Returns the acquisition history cell, whose Enabled value is the inverse of
            /// MultipleAcquisitions.
            /// </summary>
            public IProvideAcquisitionHistory AcqHistoryProvider
            {
                get { return this.m_acqHistory; }
            }

            #region Plugin event handlers
            /// <summary>
            /// Copies the plugin's coupling string into the coupling cell on each change event and
            /// once at start-up.
            /// </summary>
            void OnDigitizerCouplingChanged(object sender, EventArgs e)
            {
                this.coupling.Value = this.AcqSrcParent.AcqControl.Coupling;
            }

            /// <summary>
            /// Rescales the trigger power bandwidth range from the current sampling frequency: at
            /// 100 MHz the minimum becomes 10 Hz (SF / 1e7) and the maximum 10 MHz (SF / 10); the
            /// cell value is not clamped here.
            /// </summary>
            void OnDigitizerSamplingFrequencyChanged(object sender, EventArgs e)
            {
                this.samplingFrequency.Value = this.AcqSrcParent.AcqControl.SamplingFrequency;
                (this.triggerSettings.PowerRequestedTDBWSetting as NumericCell).Minimum = this.AcqSrcParent.AcqControl.SamplingFrequency / 1e7;

                // The maximum uses the digitizer sample rate and not the max sample rate.
                // This is necessary for the lower IBW SPAs where on older instruments we figured if the Max SF was used to set the maximum
                // value, the trigger level when setup to 64MHz IBW wouldn't reach -10 which is what we need it to reach.
                (this.triggerSettings.PowerRequestedTDBWSetting as NumericCell).Maximum = this.AcqSrcParent.AcqControl.SamplingFrequency / 10.0;

                // Fires after both the cell and the trigger limits are updated, so listeners see
                // the new values.
                this.FireInternalSettingsChanged();
            }

            /// <summary>
            /// Forwards the advanced acquisition settings' own change event to this container's
            /// subscribers.
            /// </summary>
            void OnAcquisitionSettingsInternalSettingsChanged(object sender, EventArgs e)
            {
                // The only thing this is doing now is propogating events forward for analysis servers
                // subscribing on the original acquisition settings.
                this.FireInternalSettingsChanged();
            }

            /// <summary>
            /// No cell holds the record length here, so the event is only forwarded as an
            /// internal-settings change.
            /// </summary>
            void OnDigitizerRecordLengthChanged(object sender, EventArgs e)
            {
                this.FireInternalSettingsChanged();
            }

			/// <summary>
			/// Acts only when the plugin's percent differs from the cell, then validates it against
			/// the analysis start reference before notifying.
			/// </summary>
			void OnDigitizerTriggerPositionChanged(object sender, EventArgs e)
			{
                if (this.AcqSrcParent.AcqControl.TriggerPositionPercent != this.triggerPosition.Value)
				{
                    this.triggerPosition.Value = this.AcqSrcParent.AcqControl.TriggerPositionPercent;
                    this.VerifyTriggerPosition();
                    this.FireInternalSettingsChanged();
				}
			}

            /// <summary>
            /// Forwarded without touching any cell.
            /// </summary>
            void OnDigitizerInternalParameterChanged(object sender, EventArgs e)
            {
                this.FireInternalSettingsChanged();
            }

            /// <summary>
            /// The termination cell is not refreshed from the plugin here; the change is only
            /// forwarded.
            /// </summary>
            void OnDigitizerTerminationChanged(object sender, EventArgs e)
            {
                this.FireInternalSettingsChanged();
            }
            #endregion


            #region Member functions called in constructor
            /// <summary>
            /// Keeps a 50 kHz margin below maxCf, matching the range set in CreateChildren; with
            /// maxCf 40 MHz the maximum is 39.95 MHz.
            /// </summary>
            private void SetMaxCF()
            {
                this.cf.Maximum = this.AcqSrcParent.AcqControl.MaxSamplingFrequency/AcqSource.NyquistPlus - 50000;
            }
            /// <summary>
            /// Span may reach the whole of maxCf, with no margin.
            /// </summary>
            private void SetMaxSpan()
            {
                this.span.Maximum = this.AcqSrcParent.AcqControl.MaxSamplingFrequency / AcqSource.NyquistPlus;
            }
            /// <summary>
            /// Stores the plugin's input list and writes one description per input into the inputs
            /// cell in the same order; a null list leaves the inputs cell unchanged, while the
            /// input group name is always copied.
            /// </summary>
            private void SetupInputs()
            {
                this.availableInputs = this.AcqSrcParent.AcqControl.InputsAvailable;
                if (this.availableInputs != null)
                {
                    List<string> collection = new List<string>();
                    int i;
                    
                    for (i = 0; i < this.availableInputs.Length; ++i)
                    {
                        collection.Add(this.availableInputs[i].Description);
                    }
                    this.inputs.SetValue(collection.ToArray());
                }
                this.inputsName.Value = this.AcqSrcParent.AcqControl.InputDescription;
            }

            /// <summary>
            /// Uses the plugin's supported terminations when it reports them; otherwise the only
            /// allowed value is 50 ohms, matching the cell's default.
            /// </summary>
            private void SetupTerminationRange()
            {
                if (this.AcqSrcParent.AcqControl.SupportedTerminations != null)
                {
                    this.termination.Range = this.AcqSrcParent.AcqControl.SupportedTerminations;
                    return;
                }

                // In the case of the IF9607, this is hard coded here until the actual driver exits
                this.termination.Range = new InputTermination[1] { InputTermination.FiftyOhms };
            }

            /// <summary>
            /// Checks the trigger position only when system parameters are set and analysis starts
            /// at the trigger point; with minTriggerPosDiff at 0 the error fires only for a percent
            /// below 0 or above 100, so 0 and 100 both pass.
            /// </summary>
            private void VerifyTriggerPosition()
            {
                if (this.sysParams == null)
                {
                    return;
                }

                if (this.sysParams.AnalysisTiming.StartReference.Value != TimingReference.TriggerPoint)
                {
                    return;
                }

                double minTriggerPosDiff = 0;

                double triggerPosPercent = this.triggerPosition.Value;

                if ((triggerPosPercent < minTriggerPosDiff) ||
                    (triggerPosPercent > (100 - minTriggerPosDiff)))
                {
                    // The error is raised through Fire; the trigger position value itself is left
                    // unchanged.
                    RSA.Shared.Error error = new RSA.Shared.Error((int)LancerPIErrors.TriggerPositionNotSupported);
                    error.Fire();
                }
            }

            /// <summary>
            /// Acquisition history is enabled exactly when multiple acquisitions are off:
            /// multiplAcqs true gives Enabled false.
            /// </summary>
            private void DoAcqHistoryUpdate()
            {
                this.m_acqHistory.Enabled.Value = !this.multiplAcqs.Value;
            }
            #endregion

            #region member data


            /// <summary>
            /// Handlers of the alignment completed event
            /// </summary>
            private EventHandler alignmentCompletedHandler;
            /// <summary>
            /// Center Frequency setting cell
            /// </summary>
            private NumericCell cf;
            /// <summary>
            /// Next center Frequency setting cell
            /// </summary>
            private NumericCell nextCfHint;
            /// <summary>
            /// Dither setting cell
            /// </summary>
            private EnumCell<DitherControl> dither;
            /// <summary>
            /// Reference Level setting cell
            /// </summary>
            private NumericCell refLevel;
            /// <summary>
            /// Span setting cell
            /// </summary>
            private NumericCell span;
            /// <summary>
            /// Minimum span
            /// </summary>
            private const decimal minSpan = 100000;
            /// <summary> the input source signal path object  </summary>
            private IRFInputSourceSignalPath signalPath;
            /// <summary> the Audio Demod Setting  </summary>
            private AudioDemod audioDemod;
            /// <summary>
            /// multiple acquisations for certain modes
            /// </summary>
            private BooleanCell multiplAcqs;
            /// <summary>
            /// Coupling setting of digitizer
            /// </summary>
            private StringCell coupling;
            /// <summary>
            /// The input termination.
            /// </summary>
            private EnumCell<InputTermination> termination;
            /// <summary>
            /// Inputs array of digitizer
            /// </summary>
            private StringArrayCell inputs;
            /// <summary>
            /// Inputs name of digitizer
            /// </summary>
            private StringCell inputsName;
            /// <summary>
            /// Selected input of the digitizer
            /// </summary>
            private NumericCell selectedInput;
            /// <summary>
            /// Selected input of the digitizer
            /// </summary>
            private StringCell selectedInputID;
            /// <summary>
            /// Bandwidth of the digitizer
            /// </summary>
            private NumericCell bandwidth;
            /// <summary>
            /// Send digitizer settings cell
            /// </summary>
            private TriggerCell sendDigitizerSettings;
            /// <summary>
            /// Sampling frequency of the digitizer
            /// </summary>
            private NumericCell samplingFrequency;
            /// <summary>
            /// The Acq Length Cell
            /// </summary>
            private NumericCell acqLen;
            /// <summary>
            /// The AcqSettings member
            /// </summary>
            private AcquisitionSettings acqSettings;

            /// <summary>
            /// The PreAcq Length Cell
            /// </summary>
            private NumericCell preAcq;
            /// <summary>
            /// The PostAcq Length Cell
            /// </summary>
            private NumericCell postAcq;

			/// <summary>
			/// The trigger position in percentage between begin and end acquisition.
			/// </summary>
			private NumericCell triggerPosition;

            /// <summary>
            /// Is the selected input is hardware cell.
            /// </summary>
            private BooleanCell selectedInputIsHW;

            /// <summary>
            /// Multiple acquisition task status enum cell.
            /// </summary>
            private EnumCell<MultipleAcquisitionStatus> multipleAcqStatus;
            /// <summary>
            /// Only client that can set CF, Span
            /// </summary>
            private BooleanCell activeClient;
            /// <summary>
            /// Exposes state of the FastFrame for the acquisition setup.  Also defines settings for the Fast Frame.
            /// </summary>
            private TriggerSettings triggerSettings;
            /// <summary>
            /// Acquisition history cell exposed as AcqHistoryProvider; its Enabled value follows
            /// the inverse of multiplAcqs.
            /// </summary>
            private AcquisitionHistoryCell m_acqHistory;
            /// <summary>
            /// Selected input of the digitizer
            /// </summary>
            private ISourceOfData[] availableInputs;

            /// <summary>
            /// Analysis parameters set through SystemParameters; null until then, in which case
            /// Update and VerifyTriggerPosition return early.
            /// </summary>
            private ILancerAnalysisParameters sysParams;

            #endregion

    }
}
