/*
 * Mirrors the shared source's span, center frequency, next-center-frequency hint,
 * multiple-acquisition, free-run trigger, dither and fast-frame settings in ISDB cells owned by
 * the proxy and grouped under one composite cell; most other members forward straight to
 * manager.Source. When a proxy cell's value changes, its update function calls RequestChange,
 * which passes a RequestedChange code to the SourceProxyManager only while a Measurement is
 * attached. In the other direction, RangeChanged events from the source settings are copied onto
 * the matching proxy cells while notifications are enabled. ActivateMeasurement and
 * DeactivateMeasurement switch that mirroring on and off, and Dispose releases the cells and range
 * subscriptions.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// <p> Proxy for the source settings that mirrors them in its own cells and
    /// forwards requested changes to the source proxy manager.</p>
    /// <p> <see cref="Cell">Cell</see>
    /// </p>
    /// </summary>
    public class SourceProxy : SourceProxyBase, IDisposable,
        IRFInputSourceSettings,
        ITriggerSettings,
        ISourceSettingsInternal,
        IAcquisitionLengthSetting
    {
        // Cell collection

        #region fields that are needed for construction the object model
        // used to UI Objects

        private CompositeCell cellCollection;
        /// <summary>
        /// Proxy-owned flag returned by MultipleAcquisitions; it starts false, and its update
        /// function sends RequestedChange.MultipleAcquisitions.
        /// </summary>
        private BooleanCell cellMultiAcquisitions;
        private EnumCell<DitherControl> ditherControlCell;

        /// <summary>
        /// Assigned only through SetSignalPathObject, which also pushes a SignalPathObject change
        /// request to the manager.
        /// </summary>
        private IRFInputSourceSignalPath signalPathObject;

        /// <summary>
        /// Proxy copy of the trigger free-run flag; CreateCells links it to the source trigger's
        /// FreeRunModeSetting with a BooleanLinkCell when the source has trigger settings.
        /// </summary>
        private BooleanCell cellTriggerFreeRunMode;

        private BooleanCell fastFrameEnable;
        private NumericCell fastFrameRequestedFrames;

        /// <summary>
        /// Interval cell whose range is mirrored in seconds; like the other fast-frame cells, it
        /// starts at 0 with no range mirroring when the manager has no FastFrame.
        /// </summary>
        NumericCell fastFrameInterval;

        #endregion fields that are needed for construction the object model

        /// <summary>
        /// Builds no cells and stores no manager or system; members that read manager or the cells
        /// need the two-argument constructor.
        /// </summary>
        public SourceProxy()
        {

        }

        /// <summary>
        /// The manager must already expose its Source: the CT settings are captured from it here,
        /// and CreateCells seeds every numeric cell from its current values.
        /// </summary>
        public SourceProxy(SourceProxyManager manager, IRSASystem system)
            : base(system)
        {
            this.manager = manager;
            // A source without ICTSourceSettings leaves ctSettings null, and the continuous-time
            // properties then return null.
            ctSettings = manager.Source as ICTSourceSettings;
            // m_notifyHelper is created by its field initializer before this body runs, so
            // CreateCells can register range handlers on it.
            CreateCells();                        
        }

        public void ActivateMeasurement()
        {
            // Enabled before the helper is re-initialized and the cells are touched, so range
            // events raised from this point on reach the proxy cells.
            m_notifiesEnabled = true;
            m_notifyHelper.Initialize();
            // Cell updates triggered by this touch pass through RequestChange, which forwards only
            // those whose change reason includes ValueChanged.
            cellCollection.Touch();
            // Sends the signal-path request unconditionally, since SignalPathObjectUpdate bypasses
            // the Measurement and change-reason filter in RequestChange.
            SignalPathObjectUpdate();
        }

        public void DeactivateMeasurement()
        {
            // Only stops range mirroring; the cells keep their last ranges and values, and value
            // changes still go through RequestChange.
            m_notifiesEnabled = false;
        }
        #region IRFInputSourceSettings Members

        public IRFInputSourceSignalPath SignalPathInternalObject
        {
            get { return signalPathObject; }
        }

        public double MaximumRealtimeSpan
        {
            get { return manager.Source.MaximumRealtimeSpan; }
        }

        public ITriggerSettings TriggerSettings
        {
            get { return manager.Source.TriggerSettings; }
        }

        public IAudioDemodSettings AudioDemodSettings
        {
            get { return manager.Source.AudioDemodSettings; }
        }

        /// <summary>
        /// Returns the proxy cell, not the source's setting, so writes go through
        /// DitherControlUpdate and become a DitherControl request.
        /// </summary>
        public IEnumSetting<DitherControl> DitherControl
        {
            get { return ditherControlCell; }
        }
        public IRFInputSourceSignalPath SignalPathObject
        {
            get { return signalPathObject; }
        }

        public IBooleanSetting MultipleAcquisitions
        {
            get { return cellMultiAcquisitions; }
        }

        /// <summary>
        /// Handlers are added to and removed from manager.Source's event directly; the proxy keeps
        /// no handler list of its own.
        /// </summary>
        public event EventHandler AlignmentCompleted
        {
            add { manager.Source.AlignmentCompleted += value; }
            remove { manager.Source.AlignmentCompleted -= value; }
        }

        public bool DataCorrectionSupported
        {
            get { return manager.Source.DataCorrectionSupported; }
        }
        #endregion

        #region IRFInputSource Members


        public IRFInputSourceSignalPath CreateSignalPathObject(SignalPathType type)
        {
            return manager.Source.CreateSignalPathObject(type);
        }

        /// <summary>
        /// Delegates to the manager, passing this proxy as the requester; the out values are
        /// whatever the manager produces.
        /// </summary>
        public void GetSampleFreqAndSpanLimit(double desiredSpan,
            double desiredCenterFreq,
            out double sampleFreq,
            out double maxSpan,
            out double maxBoardSpan)
        {
            manager.GetSampleFreqAndSpanLimit(this, desiredSpan,
                desiredCenterFreq,
                out sampleFreq,
                out maxSpan,
                out maxBoardSpan);
        }

        public void GetBoardSamplingInfo(
            double span,
            out double maxBoardSampleFreq,
            out double maxBoardSpan)
        {
            manager.GetBoardSamplingInfo(this, span,
                out maxBoardSampleFreq,
                out maxBoardSpan);
        }

        /// <summary>
        /// Stores the path object and immediately asks the manager to apply it, whether or not a
        /// measurement is attached.
        /// </summary>
        public void SetSignalPathObject(IRFInputSourceSignalPath sigPathObj)
        {
            signalPathObject = sigPathObj;
            SignalPathObjectUpdate();
        }

        public string Type
        {
            get { return null; }
        }



        public IDisposable BeginUpdate()
        {
            // transparently forward.
            return manager.RequestBeginUpdate(this);
        }

        public IEnumParameter<ReanalysisState> Reanalysis
        {
            get { return manager.Source.Reanalysis; }
        }

        public event EventHandler InternalSettingsChanged
        {
            add { manager.Source.InternalSettingsChanged += value; }
            remove { manager.Source.InternalSettingsChanged -= value; }
        }

        public IDisposable BeginChangingSettings()
        {
            return manager.RequestBeginChangingSettings(this);
        }

        /// <summary>
        /// Fetched from the manager for this proxy on every read, not cached.
        /// </summary>
        public int SettingsVersion
        {
            get { return manager.RequestSettingsVersion(this); }
        }
        #endregion

        #region RFInputSettings Interface

        #region IAcquisitionLengthSetting Members

        /// <summary>
        /// Acquisition lengths have no proxy cells: reads and writes go straight to the shared
        /// source, bypassing RequestChange.
        /// </summary>
        public double AcquisitionLength
        {
            get
            {
                return manager.Source.AcquisitionLength;
            }
            set
            {
                manager.Source.AcquisitionLength = value;

            }
        }

        public double PreAcquisitionLength
        {
            get
            {
                return manager.Source.PreAcquisitionLength;
            }
            set
            {
                manager.Source.PreAcquisitionLength = value;

            }
        }

        public double PostAcquisitionLength
        {
            get
            {
                return manager.Source.PostAcquisitionLength;
            }
            set
            {
                manager.Source.PostAcquisitionLength = value;
            }
        }

        public IReadOnlyNumericSetting MaxAcquisitionLength
        {
            get
            {
                return manager.Source.MaxAcquisitionLength;
            }
        }

        public IReadOnlyNumericSetting TriggerPosition
        {
            get
            {
                return manager.Source.TriggerPosition;
            }
        }
        #endregion

        #region ITriggerSettings Members

        // trigger source
        public IEnumSetting<TriggerSource> Source
        {
            // Trigger settings other than free-run are handed out from the source itself, so
            // changes made through them never pass through the proxy's request path.
            get { return manager.Source.TriggerSettings.Source; }
        }

        public IBooleanSetting FreeRunModeSetting
        {
            // Unlike its neighbours, this returns the proxy cell; the link cell created in
            // CreateCells ties it to the source's free-run setting.
            get { return cellTriggerFreeRunMode; }
        }

        public IEnumSetting<TriggerType> SelectionSetting
        {
            get { return manager.Source.TriggerSettings.SelectionSetting; }
        }

        public IMask FrequencyViolationMaskInput
        {
            get { return manager.Source.TriggerSettings.FrequencyViolationMaskInput; }
        }

        public IReadOnlyNumericSetting PowerLevelSetting
        {
            get { return manager.Source.TriggerSettings.PowerLevelSetting; }
        }

        public INumericSetting PowerRequestedTDBWSetting
        {
            get { return manager.Source.TriggerSettings.PowerRequestedTDBWSetting; }
        }

        public INumericSetting FrequencyMaskMinLevelSetting
        {
            get { return manager.Source.TriggerSettings.FrequencyMaskMinLevelSetting; }
        }

        public IReadOnlyNumericSetting RuntHighLevelSetting
        {
            get { return manager.Source.TriggerSettings.RuntHighLevelSetting; }
        }
        public IReadOnlyNumericSetting RuntLowLevelSetting
        {
            get { return manager.Source.TriggerSettings.RuntLowLevelSetting; }
        }
        public INumericSetting DPxDensityFrequencySetting
        {            
            get { return manager.Source.TriggerSettings.DPxDensityFrequencySetting; }            
        }
        public INumericSetting DPxDensityFrequencyToleranceSetting
        {            
            get { return manager.Source.TriggerSettings.DPxDensityFrequencyToleranceSetting; }            
        }
        public INumericSetting DPxDensityAmplitudeSetting
        {
            get { return manager.Source.TriggerSettings.DPxDensityAmplitudeSetting; }            
        }
        public INumericSetting DPxDensityAmplitudeToleranceSetting
        {
            get { return manager.Source.TriggerSettings.DPxDensityAmplitudeToleranceSetting; }            
        }
        public INumericSetting DPxDensityTriggerLevelSetting
        {
            get { return manager.Source.TriggerSettings.DPxDensityTriggerLevelSetting; }            
        }
        public IEnumSetting<TriggerThresholdComparison> DPxDensityThresholdComparisonSetting
        {
            get { return manager.Source.TriggerSettings.DPxDensityThresholdComparisonSetting; }            
        }

        /// <summary>
        /// Exposes an object for setting Fastframe Enable.
        /// </summary>
        public IBooleanSetting Enable
        {
            get { return fastFrameEnable;}
        }

        public IReadOnlyBooleanSetting Available
        {
            // Null when the manager has no FastFrame support, as is ActualFastFrames.
            get { return manager.FastFrame != null ? manager.FastFrame.Available : null; }
        }
        /// <summary>
        /// Exposes an object for setting the requested number of fast frames.
        /// </summary>
        public INumericSetting RequestedFastFrames
        {
            get { return fastFrameRequestedFrames; }
        }

        /// <summary>
        /// Exposes an object for getting the actual number of fast frames.
        /// </summary>
        public IReadOnlyNumericSetting ActualFastFrames
        {
            get { return manager.FastFrame != null ? manager.FastFrame.ActualFastFrames : null; }
        }

        
        public INumericSetting FastFrameInterval
        {
            get { return fastFrameInterval; }
        }

        #endregion

        #endregion RFInputSettings Interface

        #region ICTSourceSettings Members

        public IEnumSetting<ContinuousTimeMode> Mode
        {
            get
            {
                // Each continuous-time property returns null when ctSettings is null, that is,
                // when the source does not implement ICTSourceSettings.
                if (ctSettings != null)
                {
                    return ctSettings.Mode;
                }
                return null;
            }
        }

        public IFrequencyDPSASettings FrequencyDPSA
        {
            get
            {
                if (ctSettings != null)
                {
                    return ctSettings.FrequencyDPSA;
                }
                return null;
            }
        }

        public IFrequencyDPSACapabilities FrequencyDPSACapabilities
        {
            get
            {
                if (ctSettings != null)
                {
                    return ctSettings.FrequencyDPSACapabilities;
                }
                return null;
            }
        }

        public IBooleanSetting CTMultipleAcquisitions
        {
            get
            {
                if (ctSettings != null)
                {
                    return ctSettings.CTMultipleAcquisitions; ;
                }
                return null;
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the resources by disposing cached objects.
        /// </summary>
        public void Dispose()
        {
            // Guards against repeated calls: only the first one disposes the composite cell
            // holding every cell added in CreateCells, and then the notify helper with its range
            // subscriptions.
            if (!m_disposed)
            {
                m_disposed = true;
                if (cellCollection != null)
                {
                    cellCollection.Dispose();
                }
                if (m_notifyHelper != null)
                {
                    m_notifyHelper.Dispose();
                }
            }
        }

        #endregion

        #region Private methods
        private void CreateCells()
        {
            // get the isdb transaction
            InstrumentStateDatabase isdb = system.ISDB as InstrumentStateDatabase;
            // create the object collection
            using (ITransaction transaction = isdb.BeginTransaction())
            {
                // The composite must exist before any CreateCell call, because CreateCell adds
                // each numeric cell to it.
                cellCollection = new CompositeCell(isdb, "RFProxy");

                // Each numeric cell starts at the source setting's current value and gets a
                // RangeChanged handler, so its limits follow the source.
                cellCenterFrequency = CreateCell(isdb, manager.Source.CenterFrequency, "cfRFP",
                    new Cell.CellUpdateFunction(CenterFrequencyUpdateFunction),
                    new EventHandler(cellCenterFrequency_RangeChanged));

                cellNextCenterFrequencyHint = CreateCell(isdb, manager.Source.NextCenterFrequencyHint, "ncfhRFP",
                    new Cell.CellUpdateFunction(NextCenterFrequencyHintUpdateFunction),
                     new EventHandler(cellNextCenterFrequencyHint_RangeChanged));

                // Next Center Frequency Hint cell cannot have a ConnectionToMeRequestChange object.
                cellNextCenterFrequencyHint.Touchable = false;

                cellSpan = CreateCell(isdb, manager.Source.Span, "spanRFP",
                    new Cell.CellUpdateFunction(SpanUpdateFunction),
                    new EventHandler(cellSpan_RangeChanged));
                                    
                // Boolean and enum cells follow the same pattern as CreateCell: an update function
                // that maps the cell to one RequestedChange code, a dependency of the cell on
                // itself, and membership in the composite cell.
                cellMultiAcquisitions = new BooleanCell(isdb, "macqRFP", false, false);
                cellMultiAcquisitions.UpdateFunction = new Cell.CellUpdateFunction(MultiAcqUpdate);
                cellMultiAcquisitions.MakeDependentOn(cellMultiAcquisitions);
                cellCollection.AddChild(cellMultiAcquisitions);

                cellTriggerFreeRunMode = new BooleanCell(isdb, "freeRunRFP", false, false);
                cellTriggerFreeRunMode.UpdateFunction = new Cell.CellUpdateFunction(FreeRunModeUpdate);
                cellTriggerFreeRunMode.MakeDependentOn(cellTriggerFreeRunMode);
                cellCollection.AddChild(cellTriggerFreeRunMode);
                // Without source trigger settings no link is made, and the free-run cell only
                // feeds requests to the manager.
                if (manager.Source.TriggerSettings != null)
                {
                    BooleanLinkCell frml = new BooleanLinkCell(isdb,
                        "freeRunLink", cellTriggerFreeRunMode,
                        manager.Source.TriggerSettings.FreeRunModeSetting);
                    cellCollection.AddChild(frml);
                }
                // Dither starts Off in the proxy, regardless of the source's current dither state.
                ditherControlCell = new EnumCell<DitherControl>(isdb, "DitherControl", Zalrotor.RF.Lancer.Sources.DitherControl.Off, Zalrotor.RF.Lancer.Sources.DitherControl.Off);
                ditherControlCell.UpdateFunction = new Cell.CellUpdateFunction(DitherControlUpdate);
                ditherControlCell.MakeDependentOn(ditherControlCell);
                cellCollection.AddChild(ditherControlCell);

                fastFrameEnable = new BooleanCell(isdb, "ffEnableRFP", false, false);
                // Set this to AlwaysChanged to handle the case where we are already in
                // Fast Frame mode and we change the acquisition length.
                fastFrameEnable.AlwaysChanged = true;

                fastFrameEnable.UpdateFunction = new Cell.CellUpdateFunction(FastFrameEnableUpdate);
                fastFrameEnable.MakeDependentOn(fastFrameEnable);
                cellCollection.AddChild(fastFrameEnable);

                // Stays null when the manager has no FastFrame, which gives a cell that starts at
                // 0 with no range mirroring.
                INumericSetting requestedFramesSetting = null;
                if (manager.FastFrame != null)
                {
                    requestedFramesSetting = manager.FastFrame.RequestedFastFrames;
                }
                fastFrameRequestedFrames = CreateCell(isdb, requestedFramesSetting, "ffReqFramesRFP",
                    new Cell.CellUpdateFunction(FastFrameRequestedFramesUpdate),
                    new EventHandler(fastFrameRequestedFramesRangeChanged));
                // Set this to AlwaysChanged to handle the case where we are already in
                // Fast Frame mode and we change the acquisition length.
                fastFrameRequestedFrames.AlwaysChanged = true;

                INumericSetting intervalSetting = null;
                if (manager.FastFrame != null)
                {
                    intervalSetting = manager.FastFrame.FastFrameInterval;
                }
                // fastFrameIntervalRangeChanged is attached to the source interval to mirror
                // its range.
                fastFrameInterval = CreateCell(isdb, intervalSetting, "ffIntervalRFP",
                    new Cell.CellUpdateFunction(FastFrameIntervalUpdate),
                    new EventHandler(fastFrameIntervalRangeChanged));
                // Set this to AlwaysChanged to handle the case where we are already in
                // Fast Frame mode and we change the acquisition length.
                fastFrameInterval.AlwaysChanged = true;

                // Initialized again in ActivateMeasurement each time a measurement becomes active.
                m_notifyHelper.Initialize();
            }
        }

        void CenterFrequencyUpdateFunction(Cell cell)
        {

            RequestChange(cell, SourceProxyManager.RequestedChange.CenterFrequency);
        }

        void NextCenterFrequencyHintUpdateFunction(Cell cell)
        {

            RequestChange(cell, SourceProxyManager.RequestedChange.NextCenterFrequencyHint);
        }

        void SpanUpdateFunction(Cell cell)
        {
            // Marks the span valid, which through SpanValid turns cellSpan.AlwaysChanged off,
            // before the request is filtered and sent.
            SpanValid = true;
            RequestChange(cell, SourceProxyManager.RequestedChange.Span);
        }

        void MultiAcqUpdate(Cell cell)
        {
            RequestChange(cell, SourceProxyManager.RequestedChange.MultipleAcquisitions);
        }

        void DitherControlUpdate(Cell cell)
        {
            RequestChange(cell, SourceProxyManager.RequestedChange.DitherControl);
        }

        void SignalPathObjectUpdate()
        {
            // There is no cell here, so the Measurement and ValueChanged filter in RequestChange
            // is not applied.
            manager.RequestChange(SourceProxyManager.RequestedChange.SignalPathObject, this);
        }

        void FreeRunModeUpdate(Cell cell)
        {
            RequestChange(cell, SourceProxyManager.RequestedChange.TriggerFreeRun);
        }

        void FastFrameEnableUpdate(Cell cell)
        {
            RequestChange(cell, SourceProxyManager.RequestedChange.FastFrameEnable);
        }

        void FastFrameRequestedFramesUpdate(Cell cell)
        {
            RequestChange(cell, SourceProxyManager.RequestedChange.FastFrameRequestedFrames);
        }

        void FastFrameIntervalUpdate(Cell cell)
        {
            RequestChange(cell, SourceProxyManager.RequestedChange.FastFrameInterval);
        }

        // This event handler receives the RangeChanged events from our
        // source settings making it easy for us to mirror the ranges in our
        // proxy settings.
        void cellCenterFrequency_RangeChanged(object sender, EventArgs e)
        {
            if (m_notifiesEnabled)
            {
                // Copies the source setting's current range onto the proxy cell in hertz; events
                // that arrive while notifications are disabled are dropped, not queued.
                this.setNumericRange(sender, cellCenterFrequency, UnitsType.Hz);
            }
        }

        // This event handler receives the RangeChanged events from our
        // source settings making it easy for us to mirror the ranges in our
        // proxy settings.
        void cellNextCenterFrequencyHint_RangeChanged(object sender, EventArgs e)
        {
            if (m_notifiesEnabled)
            {
                setNumericRange(sender, cellNextCenterFrequencyHint, UnitsType.Hz);
            }
        }

        // This event handler receives the RangeChanged events from our
        // source settings making it easy for us to mirror the ranges in our
        // proxy settings.
        void cellSpan_RangeChanged(object sender, EventArgs e)
        {
            if (m_notifiesEnabled)
            {
                setNumericRange(sender, cellSpan, UnitsType.Hz);
            }
        }

        // This event handler receives the RangeChanged events from our
        // FastFrame.RequestedNumberOfFastFrames setting making it easy for us to
        // mirror the range in our proxy settings for this value.
        void fastFrameRequestedFramesRangeChanged(object sender, EventArgs e)
        {
            if (m_notifiesEnabled)
            {
                // Frame counts carry no units.
                setNumericRange(sender, fastFrameRequestedFrames, UnitsType.None);
            }
        }

        // This event handler receives the RangeChanged events from our
        // FastFrame.FastFrameInterval setting making it easy for us to
        // mirror the range in our proxy settings for this value.
        void fastFrameIntervalRangeChanged(object sender, EventArgs e)
        {
            if (m_notifiesEnabled)
            {
                // Interval ranges are applied in seconds.
                setNumericRange(sender, fastFrameInterval, UnitsType.s);
            }
        }

        private void setNumericRange(object sender, NumericCell cell, UnitsType units)
        {
            // The sender must be an INumericSetting; CreateCell registers handlers only on such
            // settings, so the cast holds for events routed through the notify helper.
            INumericSetting setting = sender as INumericSetting;
            double low,
                high;
            setting.GetRange(out low, out high);
            cell.SetRange(low, high, units);
        }

        /// <summary>
        /// Both conditions must hold: with no Measurement attached, or when the cell changed for a
        /// reason other than ValueChanged, the request is dropped and the manager never sees it.
        /// </summary>
        void RequestChange(Cell cell, SourceProxyManager.RequestedChange what)
        {
            // Need to get a clean ~(-change in any direction) feedback. So, filter it.
            // We do not want to send changes on measurement startup.
            if (Measurement != null && cell.ISDB.CellChangeReasonIncludes(cell, ChangeReason.ValueChanged))
            {
                manager.RequestChange(what, this);
            }
        }

        /// <summary>
        /// Builds a numeric cell seeded from setting.Value, or 0 when setting is null, adds it to
        /// cellCollection, and subscribes handler to the setting's RangeChanged event through
        /// m_notifyHelper. For example, a setting reading 10 yields a cell holding 10 whose range
        /// then follows that setting.
        /// </summary>
        private NumericCell CreateCell(InstrumentStateDatabase isdb,
            INumericSetting setting,
            string name,
            Cell.CellUpdateFunction update,
            EventHandler handler)
        {
            double initialValue = 0.0F;

            if (setting != null)
            {
                initialValue = setting.Value;
            }
            // The double-to-decimal conversion throws OverflowException for NaN, infinity or
            // magnitudes beyond decimal's range.
            NumericCell cell = new NumericCell(isdb, name, (decimal)initialValue, (decimal)initialValue);
            if (update != null)
            {
                cell.UpdateFunction = update;
                cell.MakeDependentOn(cell);
            }
            cellCollection.AddChild(cell);

            // With a null handler or setting there is no range subscription, and the cell keeps
            // the range it was created with.
            if (handler != null && setting != null)
            {
                m_notifyHelper.Add(setting,
                    "RangeChanged",
                    handler,
                    true);
            }
            return cell;
        }

        #endregion Private methods
        // Factory
        private SourceProxyManager manager;

        private bool m_disposed;
        private ICTSourceSettings ctSettings;
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        /// <summary>
        /// Volatile so that a change made by ActivateMeasurement or DeactivateMeasurement is seen
        /// by range handlers that may run on other threads; it starts true, so ranges are mirrored
        /// from construction.
        /// </summary>
        private volatile bool m_notifiesEnabled = true;

    }

    /// <summary>
    /// Statically declared SourceProxy subclass that adds IFastFrame and ICTSourceSettings to its
    /// interface list and only forwards its constructor arguments to SourceProxy.
    /// </summary>
    class TestSourceProxy : SourceProxy, IFastFrame, ICTSourceSettings
    {
        #region Constructors

        public TestSourceProxy(SourceProxyManager manager, IRSASystem system)
            : base(manager, system)
        {
        }


        #endregion Constructors
    }

}
