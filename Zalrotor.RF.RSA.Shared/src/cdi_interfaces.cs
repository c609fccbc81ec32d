/*
 * Declares the shared contracts that link acquisition sources, analyses and measurements:
 * condition and error codes, file and export formats, marker capability flags, and the factory,
 * plugin and analysis-chain interfaces. The factories (IAcquisitionSourceFactory.CreateSource and
 * IAnalysisFactory.CreateAnalysis) return objects through the Internal interfaces, while the
 * public counterparts IAcquisitionSource and IAnalysis expose only identity and descriptive
 * information. Analysis chains are split three ways. A base interface holds state and change
 * events. A Parameter interface has Request methods that return SetVal. An Internal interface
 * lists pending additions and removals plus the calls that report them done. Many enums here carry
 * explicit numbers, so their values are fixed by declaration rather than by position alone.
 */
using System;
using System.Drawing;
using System.Xml;


namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Delegate for allowing the plugin to modify the data after its been acquired
    /// 
    /// Analysis plugins may use this to alter the contents of the digitizer buffer
    /// </summary>
    public delegate void ApplyDelegate(Table table);


    /// <summary>
    /// This delegate is called when the analysis is about to be disposed so the plugin may store any state information it deems necessary
    /// 
    /// For digital mod, this state will be the demod algotihm and the associated parameters
    /// </summary>
    public delegate IAnalysisParameters AnalysisPluginStateCreateDelegate(IRSASystem sys, IAnalysisInternal analysis);

    /// <summary>
    /// Passed as finishCreateDelegate to IAnalysisInternal.AddMeasurement and as
    /// finishRemoveDelegate to RemoveMeasurement, so one signature serves both paths.
    /// AddMeasurement also receives a defaulting flag of its own.
    /// </summary>
    public delegate void AddRemoveMeasurement(Identifier analysisId, IMeasurementInternal measurement, bool defaulting);


    /// <summary>
    /// There is no Flags attribute and the values run 0 to 4, so members cannot be combined. For
    /// example, Upper | Lower gives 0 | 1 = 1, which is just Lower; both bounds need LowerAndUpper
    /// (2).
    /// </summary>
    [Serializable]
    public enum ArrayLimitType
    {
        Upper,
        Lower,
        LowerAndUpper,
        Mask,
        All
    }

    [Serializable]
    public enum ArrayLimitComparison
    {
        [ValueDescription("is inside mask")]
        InsideMask,
        [ValueDescription("is outside mask")]
        OutsideMask
    }

    /// <summary>
    /// Apart from None, each member's listed successor is the member declared right after it, so
    /// the declaration order is also the forward path through the X, Y and Z edit steps. Inserting
    /// a member mid-list would break that pairing, and None (15) sits outside the sequence.
    /// </summary>
    public enum AddPointStateMode
    {
        Start,              // --> AddPointDone or;
        AddPointDone,       // --> EditXStart;
        EditXStart,         // --> MoveIndexToEditX;
        MoveIndexToEditX,   // --> FocusedIndexToEditX;
        FocusedIndexToEditX,// --> EditXDone;
        EditXDone,          // --> EditYStart;
        EditYStart,         // --> MoveIndexToEditY;
        MoveIndexToEditY,   // --> FocusedIndexToEditY;
        FocusedIndexToEditY,// --> EditYDone;
        EditYDone,          // --> EditZStart;
        EditZStart,         // --> MoveIndexToEditZ;
        MoveIndexToEditZ,   // --> FocusedIndexToEditZ;
        FocusedIndexToEditZ,// --> EditZDone;
        EditZDone,          // --> Complete;
        Complete,           // --> Nothing, we are done; 
        None                // --> Not Add Point Dialog is open; 
    }

    /// <summary>
    /// Conditions are presented to the user in order of precedence.
    /// The lowest numbered condition takes precedence.
    /// </summary>
    [Serializable]
    public enum ConditionPriority
    {
        Aligning = 0,
        SavingData = 1,
        RestoringData = 2,
        DataAcqFromSimulator = 3,
        LockingToExternalRef = 4,
        FreqMaskTriggerInhibit = 5,
        ReanalysisOnRTData = 6,
        ReanalysisInRTMode = 7,
        StopFrequencyLimitExceeded = 8,
        StartFrequencyLimitExceeded = 9,
        InsufficientDigitizerSamples = 10,
        CantGetAcquisitionData = 11,
        DisplayNotValidForSelectedModulationType = 12,
        MultiAcqInhibitTrigger = 13,
        MultiAcqInhibit = 14,
        FastFrameInUse = 15,
        FastFrameMultiAcqInhibit = 16,
        SettingsInhibit = 17,
        MultiAcqRequiresPrimary = 18,
        DPxDisabledInNonDBm = 19,
        DPxTriggerDisabled = 20,
        PrimaryMultiAcq = 21,
        AcqDataTooShort = 22,
        DecimationRateTooHigh = 23,
        MultiAcqNotSupported = 24,
        AcquisitionBandwidthTooSmall = 25,
        BWLimitedByAcqBW = 26,
        AcqBWTooLargeForRBW_CISPRMode = 27,
        RFAcqBWTooNarrow = 28,
        RFAcqBWTooLarge = 29,
        SetupFailure = 30,
        InsufficientAnalysisLength = 31,
        RBWUnachievable = 32,
        MeasuringNoise = 33,
        AnalysisFailure = 34,
        DemodSamplesPerSymbolTooMuchForAllModType = 35,
        DownconversionFailure = 36,
        InsufficientCISPRPieces = 37,
        CISPR_FastFrameInUseByOtherMeasurement = 38,
        CarrierNotFound = 39,
        AnalysisLengthNotAuto = 40,
        CISPRProgressMessage = 41,
        EarlyAnalysisTermination = 42,
        OutOfMemory = 43,
        OutOfMemoryDownconverter = 44,
        PulsePhaseMeasLocErr = 45,
        PulseAmbiguousPulseShape = 46,
        DataFromRFADCOverrange = 47,
        DataFromRFADCOverrangeStatus = 48,
        DataFromSimADCOverrange = 49,
        SIM_ADCOverrange = 50,
        DataFromRFDigitalGainOverflow = 51,
        DataFromRFDigitalGainOverflowStatus = 52,
        DataAcqWithRefLevGTAtten = 53,
        DataExtCorrTableChannelAmp = 54,
        DataFromHWFailure = 55,
        ExtCorrTableChannelAmp = 56,
        HWFailure = 57,
        DiagnosticsHWFailure = 58,
        SimulatedData = 59,
        Unaligned = 60,
        RefLevGTAtten = 61,
        Uncalibrated = 62,
        PulseImpulseResponseRequireChirp = 63,
        PulseImpulseResponseNoSidelobeFound = 64,
        PulseNoFFT = 65,
        PulseAcqBWGTChirpBW = 66,
        DemodNoBurst = 67,
        MathTraceCountMismatch = 68,
        MathTraceXRangeMismatch = 69,
        DemodSamplesPerSymbolTooMuch = 70,
        RBWIncreased = 71,
        RBWDecreased = 72,
        VBW_AnalysisLengthTooShort = 73,
        VBW_AnalysisLengthTooLong = 74,
        TDBWActual = 75,
        MaxSamplesReached = 76,
        PulseReachedTimeLimit = 77,
        AnalysisLengthTooLong = 78,
        AnalysisTimeAdjusted = 79,
        PulseNoPulseFound = 80,
        AudioDemod = 81,
        OBW = 82,
        AvgTxNotValidForVoltsUnits = 83,
        SweptTrigWarningRF = 84,
        PreampGT3GHz = 85,
        TraceCorrectionsInUse = 86,
        PreampFreqRangeExceeded = 87,
        DataFromPreampGT3GHz = 88,
        DataExceedsPreampRange = 89,
        DataFromUnaligned = 90,
        DataFromUncalibrated = 91,
        ManualSamplingControl = 92,
        ManualDither = 93,
        ManualAttenuator = 94,
        NoRFDeckMode = 95,
        LockedToExternalRef = 96,
        SearchDefinition = 97,
    }

    [Serializable]
    public enum DomainAxis
    {
        x,
        y,
        z
    }

    /// <summary>
    /// BooleanAttribute and EnumParameterAttribute both have Value = 0 and Default = 1, but they
    /// are distinct types, so one cannot stand in for the other without a cast.
    /// </summary>
    [Serializable]
    public enum BooleanAttribute
    {
        Value,
        Default,
    }


    [Serializable]
    public enum EnumParameterAttribute
    {
        Value,
        Default,
    }

    /// <summary>
    /// Shoud be comparable to error system lists
    /// </summary>
    [Serializable]
    public enum GlobalPINum
    {
        SetupFailure = 2900,
        PrimaryMultiAcq,
        MultiAcqRequiresPrimary,
        AcquisitionBandwidthTooSmall,
        CantGetAcquisitionData,
        CantCreateMeasurement,
        AnalysisFailure,
        MultiAcqReplayRequiresPrimary,
        Unused8,
        MathTraceCountMismatch,
        Unused10,
        AcqDataTooShort,
        ReanalysisOnRTData,
        ReanalysisInRTMode,
        SetupRestoreError,
        RestoreError,
        SaveError,
        FatalError,
        ExportError,
        ExportOpenError,
        SearchDefinitionAddNode,
        SearchDefinitionRemoveNode,
        Unused22,
        Unused23,
        LoadError,
        StoreError,
        MathTraceXRangeMismatch,
        OutOfMemory,
        EarlyAnalysisTermination,
        AcqDataTooShort2,
        AutoMaskError
    }

    /// <summary>
    /// Numbering starts at 100 and increments, ending with MultiAcqReplayRequiresPrimary at 133.
    /// Many names match GlobalPINum, but the order differs. MultiAcqReplayRequiresPrimary is 2907
    /// there, yet SetupFailure maps as 2900 to 100. So no fixed offset converts one enum to the
    /// other, and a match must go by name.
    /// </summary>
    [Serializable]
    public enum GlobalCondition
    {
        SetupFailure = 100,
        PrimaryMultiAcq,
        MultiAcqRequiresPrimary,
        AcquisitionBandwidthTooSmall,
        CantGetAcquisitionData,
        CantCreateMeasurement,
        AnalysisFailure,
        AnalysisLengthTooLong,
        InsufficientAnalysisLength,
        MathTraceCountMismatch,
        AnalysisTimeAdjusted,
        AcqDataTooShort,
        ReanalysisOnRTData,
        ReanalysisInRTMode,
        SetupRestoreError,
        RestoreError,
        SaveError,
        FatalError,
        ExportError,
        ExportOpenError,
        SearchDefinitionAddNode,
        SearchDefinitionRemoveNode,
        SearchResultNotEnabled,
        SearchResultNotValid,
        LoadError,
        StoreError,
        MathTraceXRangeMismatch,
        OutOfMemory,
        EarlyAnalysisTermination,
        AcqDataTooShort2,
        AutoMaskError,
        CachefileMissing,
        CachfileCreationRequiresAdmin,
        MultiAcqReplayRequiresPrimary,
    }

    [Serializable]
    public enum ExtendedMarkerResultAttribute
    {
        Value,
        DeltaValue
    }

    /// <summary>
    /// The four capability bits OR together to All: 0x01 | 0x02 | 0x04 | 0x08 = 0x0f. None is a
    /// separate bit, 0x10, not zero, so All does not include it and a plain 0 matches no named
    /// member. For example, MinimumMaximum | MarkerToCenter = 0x09.
    /// </summary>
    [Serializable]
    [Flags]
    public enum AvailableMarkerCapabilities
    {
        MinimumMaximum = 0x01,
        NextRightLeft = 0x02,
        NextSmallerLarger = 0x04,
        MarkerToCenter = 0x08,
        None = 0x10,
        All = 0x0f
    }

    [Serializable]
    public enum ClientType
    {
        /// <summary>
        /// Values are explicit, so adding a client type means choosing a new number rather than
        /// relying on position.
        /// </summary>
        HI = 0,
        PI = 1,
        System = 2
    }

    /// <summary>
    /// Declaration order is not numeric order. MeasurementAndStatusBar is 0, so it is what
    /// default(DestinationGroup) gives, and StatusBarOnly is -1.
    /// </summary>
    [Serializable]
    public enum DestinationGroup
    {
        MeasurementAndStatusBar = 0,
        StatusBarOnly = -1,
        MeasurementOnly = 1,
    }

    /// <summary>
    /// Instances of this delegate are installed through the set-only
    /// IAcquisitionSourcePluginsInternal.HookCreation property.
    /// </summary>
    public delegate void AcquisitionSourceCreationHook(string type, Identifier identifier, bool adding);

    /// <summary>
    /// The available diagnostics types
    /// </summary>
    [Serializable]
    public enum DiagnosticsType
    {
        POST = 0,               // Power On Self test
        RTC,                    // Real time connectivity
        Extended,               // Loopback tests
        None                    // no diagnostics
    }

    /// <summary>
    /// State of the tests
    /// </summary>
    [Serializable]
    public enum DiagnosticsState
    {
        PreparingToRun = 0,     // Doesnt know if hardware is installed
        HasCompleted,           // Has run at least once
        POSTSucceeded           // Presence detect passed
    }

    /// <summary>
    /// DataFormat and ExportFormat both have DetermineFromFileExtension, but it is 3 here and 2 in
    /// ExportFormat; they are separate types and cannot be exchanged by value.
    /// </summary>
    [Serializable]
    public enum DataFormat
    {
        Internal,
        Legacy,
        Export,
        DetermineFromFileExtension
    }

    [Serializable]
    public enum ExportFormat
    {
        CSV,
        TXT,
        DetermineFromFileExtension
    }

    public enum ExportWhat
    {
        Results,
        Setup
    }

    //These can be called from either the client thread or the acq engine thread
    //Remember that the client may subscribe from the GUI thread

    public delegate void DataRestoreCompleteDelegate(Identifier[] sourcesRestored);

    public interface IAcceptLowerSpan
    {
        bool Enabled { get; }
    }

    /// <summary>
    /// Redeclaring ToString makes it callable through the interface, and every class already
    /// satisfies it through the public ToString inherited from object, so implementers need write
    /// nothing for it.
    /// </summary>
    public interface IAcquisitionDataProperties
    {
        string ToString();
    }

    /// <summary>
    /// The three lengths are plain read-write doubles, while MaxAcquisitionLength and
    /// TriggerPosition come back as setting objects with no setter on this interface.
    /// </summary>
    public interface IAcquisitionLengthSetting
    {
        double AcquisitionLength { get; set; }
        double PreAcquisitionLength { get; set; }
        double PostAcquisitionLength { get; set; }
        IReadOnlyNumericSetting MaxAcquisitionLength { get; }
        IReadOnlyNumericSetting TriggerPosition { get; }
    }

    public interface IAcquisitionSource
    {
        Identifier ID { get; }
        IAcquisitionSourceInformation Info { get; }
    }

    /// <summary>
    /// Save, Restore and Default are keyed by a source type string here, whereas the per-instance
    /// versions on IAcquisitionSourceInternal take an analysis Identifier. CreateSource returns the
    /// Internal interface, which gives the caller the Run, Stop and Dispose members.
    /// </summary>
    public interface IAcquisitionSourceFactory : IDisposable
    {
        IAcquisitionSourceInformation[] SupportedSources { get; }
        void Initialize(IRSASystem system);
        void RegisterAnalysis(Identifier analysisId);
        void UnregisterAnalysis(Identifier analysisId);
        IAcquisitionSourceInternal CreateSource(string type, Identifier identifier, string initializationParameter);
        void SetDiagnosticsState(DiagnosticsState state);
        void Save(string type, XmlWriter writer, SaveSubset saveWhat);
        void Restore(string type, XmlReader reader, SaveSubset restoreWhat);
        void Default(string type);
        /// <summary>
        /// SaveData and RestoreData return nothing here, while the IAcquisitionSourcePlugins
        /// versions with the same parameters return SourceRecordsetRange arrays.
        /// </summary>
        void SaveData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources);
        void RestoreData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources);
        object[] GetHWInventoryVersion();
        string[] GetHWInventoryVersionStrings();
        bool CanSaveData(Identifier idSource);
    }

    public interface IAcquisitionSourceInformation
    {
        string SourceType { get; }
        string AlternateRestoreType { get; }
        string DisplayName { get; }
        Icon DisplayIcon { get; }
        string[] SettingsInterfaces { get; }
        bool SupportsDataSharing { get; }
        string SavedDataFileExtension { get; }
        string SavedDataFileDescription { get; }
        string ExportDataFileExtension { get; }
        string RestoreDataFileDescription { get; }
        string RestoreDataFileExtension { get; }
        string ExportDataFileDescription { get; }
        IDataSourceInformation[] SupportedDataSources { get; }
    }

    /// <summary>
    /// RegisterAnalysis takes the full IAnalysisInternal object, but UnRegisterAnalysis needs only
    /// its Identifier. Run and Stop return bool, and Running, RunStarted and RunStopped report the
    /// running state.
    /// </summary>
    public interface IAcquisitionSourceInternal : IAcquisitionSource, IDisposable
    {
        void SetIdentifier(Identifier sourceId);
        void Initialize();
        void SetControlHardware(bool control);
        void RegisterAnalysis(IAnalysisInternal analysis);
        void UnRegisterAnalysis(Identifier analysisId);
        IDataSource GetDataSourceObject(string type, int index);
        ISourceSettings GetSourceSettingsObject(Identifier analysisId);
        bool GetControlHardware();
        void Save(Identifier analysisId, XmlWriter writer, SaveSubset saveWhat);
        void Restore(string sourceType, Identifier analysisId, XmlReader reader, SaveSubset restoreWhat);
        void Default(Identifier analysisId);
        bool Run(Identifier ID, bool resume);
        bool Stop(Identifier analysisId, bool abort, bool required);
        bool Running { get; }
        string HardwareIdentifier { get; }
        event EventHandler RunStarted;
        event EventHandler RunStopped;
    }

    /// <summary>
    /// The Internal extension adds source creation, removal, enumeration and the creation hook;
    /// this public part covers lookup, setup UI objects, global save/restore and data files.
    /// </summary>
    public interface IAcquisitionSourcePlugins
    {
        object GetClassSetupUIObject(Type interfaceType, string type);
        object GetInstanceSetupUIObject(Type interfaceType, Identifier sourceId);
        IAcquisitionSource GetSourceInstance(Identifier identifier);
        void SaveGlobal(XmlWriter writer, SaveSubset saveWhat);
        void RestoreGlobal(XmlReader reader, SaveSubset restoreWhat);
        void DefaultGlobal();
        SourceRecordsetRange[] SaveData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources);
        SourceRecordsetRange[] RestoreData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources);
        IAcquisitionSourceInformation GetSourceInformation(string sourceType);
        bool CanSaveData(Identifier idSource);
        IAcquisitionSourceInformation[] AvailableSources { get; }
        string[] HWInventoryStrings { get; }
        /// <summary>
        /// DefaultCF and DefaultSpan are nullable, so callers must handle the case where no value
        /// is returned.
        /// </summary>
        double? DefaultCF { get; }
        double? DefaultSpan { get; }
    }

    public interface IAcquisitionSourcePluginsInternal : IAcquisitionSourcePlugins
    {
        IAcquisitionSourceInternal CreateSource(string sourceType, Identifier identifier, string initializationParameter);
        void RemoveSource(Identifier identifier);
        IAcquisitionSourceInternal[] GetInstantiatedSources();
        void SetDiagnosticsState(DiagnosticsState state);
        void RegisterAnalysis(Identifier analysisId);
        void UnregisterAnalysis(Identifier analysisId);
        AcquisitionSourceCreationHook HookCreation { set; }
    }

    public interface IAllOptions
    {
        bool Enabled { get; }
        string Message { get; }
    }

    public interface IAnalysis
    {
        Identifier ID { get; }
        IAnalysisInformation Info { get; }
        int Index { get; }
        IAnalysisParameters SystemParameters { get; }
    }

    /// <summary>
    /// It holds chain state such as sources, measurement views, primary status and availability,
    /// with a change event for each. The Parameter and Internal interfaces both extend it.
    /// </summary>
    public interface IAnalysisChainBase : IParameter, IDisposed2, IDefaultable, IDisposable
    {
        AcquisitionSourceInformation GetSourceInformation(Identifier identifier);
        Identifier AnalysisIdentifier { get; }
        string AnalysisType { get; }
        int Index { get; }
        AcquisitionSourceInformation[] Sources { get; }
        string[] MeasurementViews { get; }
        string PrimaryMeasurementView { get; set; }
        string RequestedPrimaryMeasurementView { get; }
        bool IsPrimaryAnalysis { get; }
        bool IsAvailable { get; }
        bool IsRemoved { get; }
        bool IsDisposed { get; }
        DateTime CreationTime { get; set; }
        event EventHandler SourceAdded;
        event EventHandler SourceRemoved;
        event EventHandler IsPrimaryAnalysisChanged;
        event EventHandler IsAvailableChanged;
        event EventHandler MeasurementViewAdded;
        event EventHandler MeasurementViewRemoved;
        event EventHandler PrimaryMeasurementViewChanged;
        event EventHandler RequestedPrimaryMeasurementViewChanged;
    }

    /// <summary>
    /// Each pending list here matches by name a Request method on IAnalysisChainParameter
    /// (RequestAddSource and SourcesToBeAdded, for example) and a completion method such as
    /// SourceIsAdded or MeasurementViewIsRemoved. ToBeAdded and ToBeRemoved describe the chain
    /// itself.
    /// </summary>
    public interface IAnalysisChainInternal : IAnalysisChainBase, IParameter, IDisposed2, IDefaultable, IDisposable
    {
        void AddComplete();
        void RemoveComplete();
        void SetPrimaryAnalysis(bool primary);
        void SetPrimaryMeasurementView(string measurementViewIdentifier);
        void SetIndex(int index);
        void SetDiagnostics(bool diags);
        void SourceIsAdded(Identifier sourceIdentifier, bool succesful);
        void SourceIsRemoved(Identifier sourceIdentifier);
        void MeasurementViewIsAdded(string measurementViewIdentifier, Identifier measurementId);
        void MeasurementViewIsRemoved(string measurementViewIdentifier, Identifier measurementId);
        bool ToBeAdded { get; }
        bool ToBeRemoved { get; }
        SaveType TypeOfSave { get; }
        RestoreInstructions RestoreInstructions { get; }
        bool Diagnostics { get; }
        string InitParam { get; }
        AcquisitionSourceInformation[] SourcesToBeAdded { get; }
        AcquisitionSourceInformation[] SourcesToBeRemoved { get; }
        MeasurementAddRemoveRequest[] MeasurementViewsToBeAdded { get; }
        MeasurementAddRemoveRequest[] MeasurementViewsToBeRemoved { get; }
        string MeasurementViewToBeMadePrimary { get; }
        event EventHandler SourceToBeAdded;
        event EventHandler SourceToBeRemoved;
        event EventHandler MeasurementViewToBeAdded;
        event EventHandler MeasurementViewToBeRemoved;
        event EventHandler PrimaryMeasurementViewToBeChanged;
        event EventHandler ToBeMadePrimaryAnalysis;
    }

    /// <summary>
    /// Every Request method returns a SetVal rather than applying the change directly.
    /// MeasurementViewAddedByClient and MeasurementViewRemovedByClient carry both the view string
    /// and the measurement Identifier.
    /// </summary>
    public interface IAnalysisChainParameter : IAnalysisChainBase, IParameter, IDisposed2, IDefaultable, IDisposable
    {
        SetVal RequestPrimaryAnalysis();
        SetVal RequestAddSource(AcquisitionSourceInformation srcInfo);
        SetVal RequestRemoveSource(Identifier identifier);
        SetVal RequestAddMeasurementView(string measurementViewIdentifier, bool defaulting);
        SetVal RequestRemoveMeasurementView(string measurementViewIdentifier, bool defaulting);
        SetVal RequestSetPrimaryMeasurementView(string measurementViewIdentifier);
        void RegisterClient();
        void UnregisterClient();
        void MeasurementViewAddedByClient(string measurementViewId, Identifier measId);
        void MeasurementViewRemovedByClient(string measurementViewId, Identifier measId);
        event EventHandler PendingChangesCompleteChanged;
    }

    /// <summary>
    /// PendingAdditions, PendingRemovals and PendingChanges each have a completion event, alongside
    /// events for chains being added, removed or replaced and for the active analysis changing.
    /// </summary>
    public interface IAnalysisChainsBase : IParameter, IDisposed2, IDefaultable
    {
        IAnalysisChainParameter GetAnalysisChain(Identifier identifier);
        SetVal SetActiveAnalysis(Identifier activeAnalysisId);
        Identifier[] AnalysisIdentifiers { get; }
        bool PendingAdditions { get; }
        bool PendingRemovals { get; }
        Identifier ActiveAnalysis { get; set; }
        bool PendingChanges { get; }
        event EventHandler AnalysisChainAdded;
        event EventHandler AnalysisChainRemoved;
        event EventHandler AnalysisChainReplaced;
        event EventHandler PendingAdditionsCompleted;
        event EventHandler PendingRemovalsCompleted;
        event EventHandler ActiveAnalysisChanged;
        event EventHandler PendingChangesCompleted;
    }

    /// <summary>
    /// The completion calls take only an Identifier, and AnalysesToBeAddedRemoved is one event
    /// shared by both directions.
    /// </summary>
    public interface IAnalysisChainsInternal : IAnalysisChainsBase, IParameter, IDisposed2, IDefaultable
    {
        void AnalysisChainIsAdded(Identifier identifier);
        void AnalysisChainIsRemoved(Identifier identifier);
        void SetDefaultAnalysisChain(DefaultAnalysisChainState defaultChainState);
        event EventHandler AnalysesToBeAddedRemoved;
    }

    /// <summary>
    /// The Request methods that create or replace a chain return its IAnalysisChainParameter, while
    /// RequestRemoveAnalysisChain returns nothing.
    /// </summary>
    public interface IAnalysisChainsParameter : IAnalysisChainsBase, IParameter, IDisposed2, IDefaultable
    {
        IAnalysisChainParameter RequestAddAnalysisChain(Identifier identifier, string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect);
        IAnalysisChainParameter RequestReplaceAnalysisChain(Identifier oldChain, Identifier newChain, string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect);
        IAnalysisChainParameter RequestDefaultAnalysisChain(Identifier identifier);
        IAnalysisChainParameter RequestReplaceWithDefaultAnalysisChain(Identifier oldChain, Identifier newChain);
        void RequestRemoveAnalysisChain(Identifier identifier);
        string[] GetSelectedMeasurementViews(string analysisType);
    }

    /// <summary>
    /// Data streams are found by index. GetDataStreamIndexForDataSource maps a source type and
    /// instance to an index, and GetDataStreamInformation maps back through out parameters, with
    /// its bool reporting whether the index resolved.
    /// </summary>
    public interface IAnalysisConfiguration
    {
        IMeasurementViewInformation[] AssignedMeasurementViews { get; }
        bool DefaultAnalysis { get; }
        string[] AcqSourceTypes { get; }
        string[] DataSourceTypes { get; }
        DataStream[] DataStreams { get; }
        int MaxDataSourceInstances { get; }
        string[] DefaultSourceTypes { get; }
        int GetDataStreamIndexForDataSource(string dataSourceType, int instance);
        int[] GetDataStreamIndicesForMeasurement(string measurementId);
        bool GetDataStreamInformation(int dataStreamIndex, out string dataSourceType, out int instance);
        void GetDataStreamForAnalysisTiming(out string dataSourceType);
    }

    /// <summary>
    /// Initialize receives the available acquisition sources as well as the system, and
    /// CreateAnalysis returns the Internal interface.
    /// </summary>
    public interface IAnalysisFactory : IDisposable
    {
        IAnalysisInformation[] SupportedAnalyses { get; }
        void Initialize(IRSASystem system, IAcquisitionSourceInformation[] availableSources);
        IAnalysisInternal CreateAnalysis(string type, string initParam);
    }

    public interface IAnalysisInformation
    {
        string AnalysisType { get; }
        string DisplayName { get; }
        Icon DisplayIcon { get; }
        string[] CompatibleSourceTypes { get; set; }
        bool Diagnostics { get; }
        bool Default { get; set; }
        string[] DefaultSourceTypes { get; set; }
    }

    /// <summary>
    /// AddMeasurement and RemoveMeasurement take an AddRemoveMeasurement delegate to be called on
    /// completion, and Save, Restore and Default each take a SaveSubset.
    /// </summary>
    public interface IAnalysisInternal : IAnalysis, IDisposable
    {
        bool PrimaryAnalysis { get; set; }
        IMeasurementInternal[] Measurements { get; }
        string PrimaryMeasurement { get; }
        bool Disposing { get; set; }
        void SetIdentifier(Identifier id);
        void SetIndex(int index);
        void SetSystemParameters(IAnalysisParameters sysParameters);
        void Initialize();
        void CreationComplete();
        void ConnectAcquisitionSource(IAcquisitionSourceInternal src);
        void DisconnectAcquisitionSource(IAcquisitionSourceInternal src);
        void AddMeasurement(IMeasurementInternal measurement, AddRemoveMeasurement finishCreateDelegate, bool makePrimary, bool defaulting);
        void RemoveMeasurement(MeasurementAddRemoveRequest request, AddRemoveMeasurement finishRemoveDelegate);
        void SetPrimaryMeasurement(string measurementIdentifier);
        IMeasurementInternal GetMeasurement(string measurementIdentifier);
        void Save(XmlWriter writer, SaveSubset saveWhat);
        void Restore(XmlReader reader, SaveSubset restoreWhat);
        void Default(SaveSubset defaultWhat);
        event EventHandler PrimaryAnalysisChanged;
    }

    /// <summary>
    /// It adds only the list of measurement views on top of IAnalysisInformation.
    /// </summary>
    public interface IAnalysisMeasurementsInformation : IAnalysisInformation
    {
        IMeasurementViewInformation[] MeasurementViews { get; }
    }
}
