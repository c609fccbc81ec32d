namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Supported file formats for saving images
    /// </summary>
    [System.Serializable]
    public enum ImageFileFormat
    {
        /// <summary>
        /// The members have implicit values 0, 1 and 2 and the type is serializable, so inserting
        /// or reordering members changes the stored number of every member after that point.
        /// </summary>
        [ValueDescription("PNG")]
        Png,
        /// <summary>
        /// The ValueDescription text is separate from the member name, so the display text can
        /// change without renaming the member.
        /// </summary>
        [ValueDescription("JPG")]
        Jpg,
        /// <summary>
        /// Keep this as the last member, or give explicit values, so that existing numbers stay the
        /// same.
        /// </summary>
        [ValueDescription("BMP")]
        Bmp
    }

    /// <summary>
    /// Policy used to determine the increment. There are preset incr policies which can be used to get the 
    /// best increments for a given range. Or you can specify them for a given range.
    /// </summary>
    [System.Serializable]
    public enum IncrPolicy
    {
        /// <summary>Uses the increment that is set.</summary>
        IncrFixed,

        /// <summary>Increments are 1,2 or 5</summary>
        Incr125,

        /// <summary>Increments are 1,2 and 4</summary>
        Incr124,

        /// <summary>Increments are 1,2,3 and 5</summary>
        Incr1235,

        /// <summary>Increment is a fixed proportion of the range.  The proportion is specified in the property.</summary>
        IncrProportion,

        /// <summary>
        /// Increments are decades, ie, "1, 10,100.." for log ranges, and "1, 4, 16, 64, 256..." for concave.
        /// </summary>
        Decade
    }

    /// <summary>
    /// Selects the coarse or the fine increment policy.
    /// </summary>
    [System.Serializable]
    public enum IncrementPolicySet
    {
        /// <summary>
        /// Specifies the coarse sample for any given value
        /// </summary>
        Coarse,

        /// <summary>Specifies the fine increment for any given value</summary>
        Fine
    }

    /// <summary>
    /// These values define the action you want to take in regard to the initial point
    /// data in cases when the data has no points.
    /// </summary>
    public enum InitialPointsDataType
    {
        /// <summary>
        /// This value indicates that the points could be empty.
        /// </summary>
        AllowEmptyPointsData,

        /// <summary>
        /// This value indicates that the points should exhibit default data if 
        /// the result points are empty.
        /// </summary>
        ExhibitEmptyPointsData
    }

    /// <summary>
    /// Specifies type when plotting an intensity data point. Used for Persistence and Spectrogram.
    /// </summary>
    [System.Serializable]
    public enum IntensityColor
    {
        /// <summary>Data Point is plotted as Red</summary>
        Red,

        /// <summary>Data Point is plotted as Green</summary>
        Green,

        /// <summary>Data Point is plotted as Blue</summary>
        Blue,

        /// <summary>Data Point is plotted as Cyan</summary>
        Cyan,

        /// <summary>Data Point is plotted as either Black or Cyan</summary>
        [ValueDescription("Binary Cyan")]
        BinaryCyan,

        /// <summary>Data Point is plotted as Yellow</summary>
        Yellow,

        /// <summary>Data Point is plotted as Magenta</summary>
        Magenta,

        /// <summary>Data Point is plotted as darkness of Gray</summary>
        Gray,

        /// <summary>Data Point is plotted in the dynamic colors of temperature tones</summary>
        Temperature,

        /// <summary>Data Point is plotted in the dynamic colors of spectral tones</summary>
        Spectral
    }

    /// <summary>
    /// Hardware options
    /// </summary>
    public enum LancerHardwareOptions
    {
        /// <summary>256 MSample memory</summary>
        [EnabledOption("FMT and 256 MSample Memory", null /* no Option */, false)]
        ExtendedAcqMemory = 0,
        /// <summary>Preamp</summary>
        [EnabledOption("Preamp", null /* no Option */, false)]
        Preamp = 1,
        /// <summary>Signal Output</summary>
        [EnabledOption("Signal Output", null /* no Option */, false)]
        DigitalIQOut = 2,
        /// <summary>Wideband</summary>
        [EnabledOption("Wideband", null /* no Option */, false)]
        WideBW = 3,
        /// <summary>CTBoard</summary>
        [EnabledOption("CTBoard", null /* no Option */, false)]
        CTBoard = 4,
        /// <summary>14GHz frequency range</summary>
        [EnabledOption("14GHz front end", null /* no Option */, false, 9)]
        ExtendedFrequency14 = 5,
        /// <summary>20GHz frequency range</summary>
        [EnabledOption("20GHz front end", null /* no Option */, false, 10)]
        ExtendedFrequency20 = 6,
        /// <summary>V4 hardware architecture</summary>
        [EnabledOption("V4 FPGA", null /* no Option */, false)]
        V4CTHardware = 7
    }

    /// <summary>
    /// PI errors.
    /// </summary>
    [System.Serializable]
    public enum LancerPIErrors
    {
        #region Setup and Analysis errors
        /// <summary>"Setup error"</summary>
        [PIError("Setup error", 30, 2900)]
        SetupFailure = 100,

        /// <summary>"Disabled: data is from swept acquisition"</summary>
        [SourceConditionDestination(SourceDestination.RF)]
        [PIError("Disabled: data is from swept acquisition", 21, 2901)]
        PrimaryMultiAcq = 101,

        /// <summary>"Needs swept acq or larger Acq BW - Acquire data while display is selected"</summary>
        [PIError("Needs swept acq or larger Acq BW -\nAcquire data while display is selected", 18, 2902)]
        MultiAcqRequiresPrimary = 102,

        /// <summary>"Can't replay - settings not compatible with data record"</summary>
        [PIError("Can't replay - settings not compatible with data record", 18, 2907)]
        MultiAcqReplayRequiresPrimary = 133,

        /// <summary>"Acq BW too small for current setup"</summary>
        [PIError("Acq BW too small for current setup", 25, 1, true, 2903)]
        [SourceConditionDestination(SourceDestination.CT)]
        AcquisitionBandwidthTooSmall = 103,

        /// <summary>"Can't get acquisition data record"</summary>
        [PIError("Can't get acquisition data record", 11, 2904)]
        CantGetAcquisitionData = 104,

        /// <summary>"Can't open the requested display"</summary>
        [PIError("Can't open the requested display", Severity.High, 2905)]
        CantCreateMeasurement = 105,

        /// <summary>"Analysis failure"</summary>
        [PIError("Analysis failure", 34, 2906)]
        AnalysisFailure = 106,

        /// <summary>"Not enough virtual memory for measurement"</summary>
        [PIError("Not enough virtual memory for measurement", 43, 2927)]
        OutOfMemory = 127,

        /// <summary>"Incomplete analysis"</summary>
        [PIError("Incomplete analysis", 42, 2928)]
        EarlyAnalysisTermination = 128,

        /// <summary>"Analysis Length was limited"</summary>
        [PIError("Analysis Length was limited", 78, false, 0)]
        AnalysisLengthTooLong = 107,

        /// <summary>"Analysis length too small for current setup"</summary>
        [PIError("Analysis length too small\nfor current setup", 31, false, 0)]
        InsufficientAnalysisLength = 108,

        /// <summary>"No Math trace: unmatched trace lengths"</summary>
        [PIError("No Math trace: unmatched trace lengths", 68, 2909)]
        MathTraceCountMismatch = 109,

        /// <summary>"No Math trace: unmatched trace X range"</summary>
        [PIError("No Math trace: unmatched trace X range", 69, 2926)]
        MathTraceXRangeMismatch = 126,

        /// <summary>"Analysis time was adjusted"</summary>
        [PIError("Analysis time was adjusted", 79, false, 0)]
        AnalysisTimeAdjusted = 110,

        /// <summary>"Not enough samples for current setup"</summary>
        [PIError("Not enough samples for current setup", 22, 2911)]
        AcqDataTooShort = 111,

        /// <summary>"Not enough samples for current setup"</summary>
        [PIError("Not enough samples for current setup", 22, 2929)]
        AcqDataTooShort2 = 129,

        /// <summary>"Can't replay data from swept acq."</summary>
        [PIError("Can't replay data from swept acq.", 6, 2912)]
        ReanalysisOnRTData = 112,

        /// <summary>"Can't replay. Live data needed for swept settings."</summary>
        [PIError("Can't replay. Live data \nneeded for swept settings.", 7, 2913)]
        ReanalysisInRTMode = 113,

        /// <summary>"Search condition for this result is already defined."</summary>
        [PIError("Search condition for this result is already defined.", 97, 2920)]
        SearchDefinitionAddNode = 120,

        /// <summary>"Search condition for this result was not found."</summary>
        [PIError("Search condition for this result was not found.", 97, 2921)]
        SearchDefinitionRemoveNode = 121,

        /// <summary>"Search result not enabled."</summary>
        [PIError("Search result not enabled.", 97, false, 0)]
        SearchResultNotEnabled = 122,

        /// <summary>"Search result no longer available."</summary>
        [PIError("Search result no longer available.", 97, false, 0)]
        SearchResultNotValid = 123,

        /// <summary>"Recall failed: Setup not completely restored"</summary>
        [PIError("Recall failed: Setup not completely restored", Severity.High, 2914)]
        SetupRestoreError = 114,

        /// <summary>"Recall failed: problem with file or file contents"</summary>
        [PIError("Recall failed: problem with file or file contents", Severity.High, 2915)]
        RestoreError = 115,

        /// <summary>"Save failed: file not saved"</summary>
        [PIError("Save failed: file not saved", Severity.High, 2916)]
        SaveError = 116,

        /// <summary>"Unexpected software error."</summary>
        [PIError("Unexpected software error. Please cycle power and try again.\nIf the problem persists, contact your Zalrotor Service Center.", Severity.Fatal, 2917)]
        FatalError = 117,

        /// <summary>"Export failed: file not saved"</summary>
        [PIError("Export failed: file not saved", Severity.High, 2918)]
        ExportError = 118,

        /// <summary>"Export failed: unable to open results file for export. File not saved."</summary>
        [PIError("Export failed: unable to open results file \nfor export. File not saved.", Severity.High, 2919)]
        ExportOpenError = 119,

        /// <summary>"Load failed: "</summary>
        [PIError("Load failed: ", Severity.High, 2924)]
        LoadError = 124,

        /// <summary>"StoreError: File not saved."</summary>
        [PIError("StoreError: File not saved.", Severity.High, 2925)]
        StoreError = 125,

        /// <summary>"Mask creation error: "</summary>
        [PIError("Mask creation error: ", Severity.High, 2930)]
        AutoMaskError = 130,

        /// <summary>"Cache file missing. Not enough free disk space."</summary>
        [PIError("Cache file missing. Unable to create new cache file. Not enough free disk space (need 4GB).\nRemove unnecessary files, defragment the hard drive using a standard disk management utility,\nthen relaunch the application.", Severity.Fatal, false, 0)]
        CachefileMissing = 131,

        /// <summary>"Cache file missing. Administrative privileges required."</summary>
        [PIError("Cache file missing. Unable to create new cache file. Administrative privileges required.\nSwitch to a user account which has administrative privileges and relaunch the application.\n", Severity.Fatal, false, 0)]
        CachfileCreationRequiresAdmin = 132,
        #endregion

        #region Measurement errors
        /// <summary>"TDBW actual"</summary>
        [PIError("TDBW actual", 75, true, true, 2940)]
        TDBWActual = 1000,

        /// <summary>"Avg Tx only available in power units"</summary>
        [PIError("Avg Tx only available in power units", 83, false, 0)]
        AvgTxNotValidForVoltsUnits = 1001,

        /// <summary>"RBW increased to"</summary>
        [PIError("RBW increased to", 71, true, true, 2942)]
        RBWIncreased = 1002,

        /// <summary>"RBW limited by Acq BW to"</summary>
        [PIError("RBW limited by Acq BW to", 72, true, true, 2943)]
        RBWDecreased = 1003,

        /// <summary>"RBW conflict - Increase Span or Analysis Length"</summary>
        [PIError("RBW conflict - Increase Span \nor Analysis Length", 32, 2944)]
        RBWUnachievable = 1004,

        /// <summary>"Pulse detection error"</summary>
        [PIError("Pulse detection error", 46, false, 0)]
        PulseAmbiguousPulseShape = 1005,

        /// <summary>"Setup error: Define > Measurement Point is too late"</summary>
        [PIError("Setup error: Define > Measurement Point is too late", 45, false, 0)]
        PulsePhaseMeasLocErr = 1006,

        /// <summary>"No pulses found"</summary>
        [PIError("No pulses found", 65, false, 0)]
        PulseNoPulseFound = 1007,

        /// <summary>"No FFT (not all pulses have results)"</summary>
        [PIError("No FFT (not all pulses have results)", 65, false, 0)]
        PulseNoFFT = 1008,

        /// <summary>"No FFT (not enough pulses)"</summary>
        [PIError("No FFT (not enough pulses)", 65, false, 0)]
        PulseFFTNotEnoughPulses = 1020,

        /// <summary>"AcqBW too low for current Chirp BW setting"</summary>
        [PIError("AcqBW too low for current Chirp BW setting", 66, true, 2959)]
        PulseAcqBWGTChirpBW = 1019,

        /// <summary>"Analysis time was adjusted - reached time limit"</summary>
        [PIError("Analysis time was adjusted - reached time limit", 77, false, 0)]
        PulseReachedTimeLimit = 1022,

        /// <summary>"Not enough memory for measurement"</summary>
        [PIError("Not enough memory for measurement", 43, 2963)]
        PulseOutOfMemory = 1023,

        /// <summary>"Impulse Response only valid for Chirp modulation"</summary>
        [PIError("Impulse Response only valid for Chirp modulation", 63, 2960)]
        PulseImpulseResponseRequireChirp = 1038,

        /// <summary>"No sidelobe found"</summary>
        [PIError("No sidelobe found", 64, false, 0)]
        PulseImpulseResponseNoSidelobeFound = 1039,

        /// <summary>"No burst detected"</summary>
        [PIError("No burst detected", 67, false, 0)]
        DemodNoBurst = 1009,

        /// <summary>"Measuring Noise"</summary>
        [PIError("Measuring Noise", 33, false, 0)]
        MeasuringNoise = 1010,

        /// <summary>"Audio disabled: configuration problem"</summary>
        [PIError("Audio disabled: configuration problem", 81, true, 2951)]
        AudioDemodDisabled = 1011,

        /// <summary>"Audio disabled: IF band outside Acq BW"</summary>
        [PIError("Audio disabled: IF band outside Acq BW", 81, true, 2954)]
        AudioDemodTunedOutOfRange = 1014,

        /// <summary>"Audio Demod disabled: swept acquisition"</summary>
        [PIError("Audio Demod disabled: swept acquisition", 81, true, 2952)]
        AudioDemodSweptMode = 1012,

        /// <summary>"Audio Demod disabled: trigger in use"</summary>
        [PIError("Audio Demod disabled: trigger in use", 81, true, 2953)]
        AudioDemodTriggerInUse = 1013,

        /// <summary>"Calibration error."</summary>
        [PIError("Calibration error.\nSee Windows Event Viewer for error detail.", Severity.High, 2955)]
        CalibrationError = 1015,

        /// <summary>"Analysis Failure: AcqBW &lt; MeasBW + (5 x RBW)"</summary>
        [PIError("Analysis Failure: AcqBW < MeasBW + (5 x RBW)", 82, true, 2956)]
        OBWAcqBWTooSmallRBW = 1016,

        /// <summary>"Analysis Failure: AcqBW must be 10kHz or more"</summary>
        [PIError("Analysis Failure: AcqBW must be 10kHz or more", 82, true, 2957)]
        OBWAcqBWTooSmall = 1017,

        /// <summary>"x dB BW &gt; Meas BW"</summary>
        [PIError("x dB BW > Meas BW", 82, true, 2958)]
        OBWxdBBWGreaterMeasBW = 1018,

        /// <summary>"BW actual (limited by Acq BW)"</summary>
        [PIError("BW actual (limited by Acq BW)", 26, true, true, 2964)]
        BWLimitedByAcqBW = 1024,

        /// <summary>"CISPR not available in FastFrame."</summary>
        [PIError("CISPR not available in FastFrame. Uncheck FastFrame in the Acquire panel.", 15, true, true, 2965)]
        FastFrameInUse = 1025,

        /// <summary>"Analysis length must be in auto"</summary>
        [PIError("Analysis length must be in auto", 40, true, 2966)]
        AnalysisLengthNotAuto = 1026,

        /// <summary>"Carrier not found"</summary>
        [PIError("Carrier not found", 39, 2967)]
        CarrierNotFound = 1027,

        /// <summary>"CISPR:"</summary>
        [PIError("CISPR:", 41, false, 0)]
        CISPRProgressMessage = 1028,

        /// <summary>"CISPR accuracy limited by acq memory."</summary>
        [PIError("CISPR accuracy limited by acq memory.\nAdjust RBW or freq range", 37, true, 2969)]
        InsufficientCISPRPieces = 1029,

        /// <summary>"CISPR: Acq BW too small for RBW."</summary>
        [PIError("CISPR: Acq BW too small for RBW.\nTry increasing span or freq range", 27, true, true, 2970)]
        AcqBWTooLargeForRBW_CISPRMode = 1030,

        /// <summary>"Insufficient data for CISPR."</summary>
        [PIError("Insufficient data for CISPR.\nAcquire while display is selected.", 38, true, 2971)]
        CISPR_FastFrameInUseByOtherMeasurement = 1031,

        /// <summary>"VBW increased - Analysis Length too short"</summary>
        [PIError("VBW increased - Analysis Length too short", 73, true, 2972)]
        VBW_AnalysisLengthTooShort = 1032,

        /// <summary>"VBW does not use full Analysis Length"</summary>
        [PIError("VBW does not use full \nAnalysis Length", 74, true, 2973)]
        VBW_AnalysisLengthTooLong = 1033,

        /// <summary>"Analysis time was adjusted. Reached sample limit of"</summary>
        [PIError("Analysis time was adjusted\nReached sample limit of", 76, true, 2974)]
        MaxSamplesReached = 1021,

        /// <summary>"Display not valid for selected modulation type"</summary>
        [PIError("Display not valid for selected modulation type", 12, false, 0)]
        DisplayNotValidForSelectedModulationType = 1034,

        /// <summary>"Samples per symbol &gt; 200."</summary>
        [PIError("Samples per symbol > 200.\nDecrease Measurement BW.", 70, false, 0)]
        DemodSamplesPerSymbolTooMuch = 1035,

        /// <summary>"Too many samples per symbol."</summary>
        [PIError("Too many samples per symbol.\nDecrease Measurement BW.", 35, false, 0)]
        DemodSamplesPerSymbolTooMuchForAllModType = 1036,

        /// <summary>"Ext corrections enabled for traces."</summary>
        [PIError("Ext corrections enabled for traces.", 86, false, 0)]
        TraceCorrectionsInUse = 1037,
        #endregion

        #region ADC Limit errors
        /// <summary>
        /// "Data acquired during RF ADC overrange" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF)]
        [PIError("Data acquired during RF ADC overrange", 47, 1, false, 0)]
        DataFromRFADCOverrange = 2000,

        /// <summary>
        /// "Simulated ADC overrange" 
        /// </summary>
        [PIError("Simulated ADC overrange", 50, -1, false, 0)]
        [SourceConditionDestination(SourceDestination.RF)]
        SIM_ADCOverrange = 2001,

        /// <summary>
        /// "Data acquired during simulated RF ADC overrange" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF)]
        [PIError("Data acquired during simulated RF ADC overrange", 49, 1, false, 0)]
        DataFromSimADCOverrange = 2002,

        /// <summary>
        /// "Preamp not specified for freqs > 3 GHz" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF)]
        [PIError("Preamp not specified for freqs > 3 GHz", 85, -1, false, 0)]
        PreampGT3GHz = 2003,

        /// <summary>
        /// "Preamp freq range exceeded " 
        /// </summary>
        [PIError("Preamp freq range exceeded ", 87, -1, true, 2996)]
        [SourceConditionDestination(SourceDestination.RF)]
        PreampFreqRangeExceeded = 2065,

        /// <summary>
        /// "Data acquired with 3GHz preamp" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        [PIError("Data acquired with 3GHz preamp", 88, 1, false, 0)]
        DataFromPreampGT3GHz = 2004,

        /// <summary>
        /// "Data exceeds preamp range " 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        [PIError("Data exceeds preamp range ", 89, 1, false, 0)]
        DataExceedsPreampRange = 2066,
        #endregion

        #region Unaligned Or Uncalibrated Status
        /// <summary>
        /// "Aligning" 
        /// </summary>
        [PIError("Aligning", 0, 0, PIStatusRegister.OperationRegister, 0, false, 0)]
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        Aligning = 2005,

        /// <summary>
        /// "Not aligned" 
        /// </summary>
        [PIError("Not aligned", 60, -1, PIStatusRegister.QuestionableCalRegister, 14, false, 0)]
        [SourceConditionDestination(SourceDestination.RF)]
        Unaligned = 2006,
        /// <summary>
        /// "unaligned data" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        [PIError("unaligned data", 90, 1, false, 0)]
        DataFromUnaligned = 2007,

        /// <summary>
        /// "Not calibrated" 
        /// </summary>
        [PIError("Not calibrated", 62, -1, 2988)]
        [SourceConditionDestination(SourceDestination.RF)]
        Uncalibrated = 2008,
        /// <summary>
        /// "Data from uncalibrated instrument" 
        /// </summary>
        [PIError("Data from uncalibrated instrument", 91, 1, false, 0)]
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        DataFromUncalibrated = 2009,
 
        /// <summary>
        /// "Warming up" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF)]
        [PIError("Warming up", 60, -1, PIStatusRegister.QuestionableCalRegister, 14, false, 0)]
        Warmup = 2056,
        /// <summary>
        /// "Data acquired during warm-up" 
        /// </summary>
        [PIError("Data acquired during warm-up", 90, 1, false, 0)]
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        DataFromWarmup = 2057,

        #endregion

        #region Dither And Attenuator
        /// <summary>
        /// "Dither: manual control" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF)]
        [PIError("Dither: manual control", 93, -1, false, 0)]
        ManualDither = 2010,

        #endregion

        #region Hardware Failures and Misc
        /// <summary>
        /// "Hardware failure - see Windows Event Viewer" 
        /// </summary>
        [PIError("Hardware failure - see Windows Event Viewer", 57, -1, 2991)]
        [SourceConditionDestination(SourceDestination.RF)]
        HWFailure = 2011,
        /// <summary>
        /// "Data acquired during hardware failure" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        [PIError("Data acquired during hardware failure", 55, 1, false, 0)]
        DataFromHWFailure = 2012,

        /// <summary>
        /// "Hardware failure detected by Diagnostics" 
        /// </summary>
        [PIError("Hardware failure detected by Diagnostics", 58, -1, 2993)]
        [SourceConditionDestination(SourceDestination.RF)]
        DiagnosticsHWFailure = 2013,

        /// <summary>
        /// "Data acquired during RF dig gain overflow" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF)]
        [PIError("Data acquired during RF dig gain overflow", 51, 1, false, 0)]
        DataFromRFDigitalGainOverflow = 2014,

        /// <summary>
        /// "Locking to ext freq ref signal..." 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF)]
        [PIError("Locking to ext freq ref signal...", 4, -1, false, 0)]
        LockingToExternalRef = 2015,

        /// <summary>
        /// Locked to the external frequency reference.
        /// </summary>
        [PIError(null, 96, 1, PIStatusRegister.QuestionableFreqRegister, 9, false, 0)]
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        LockedToExternalRef = 2016,

        /// <summary>
        /// "No_RF_Deck mode" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        [PIError("No_RF_Deck mode", 95, false, 0)]
        NoRFDeckMode = 2017,
       
        /// <summary>
        /// "RF Attenuator: manual control" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF)]
        [PIError("RF Attenuator: manual control", 94, -1, false, 0)]
        ManualAttenuator = 2018,

        /// <summary>
        /// "Saving acquisition " 
        /// </summary>
        [PIError("Saving acquisition ", 1, -1, false, 0)]
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        SavingData = 2019,

        /// <summary>
        /// "Recalling acquisition data " 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        [PIError("Recalling acquisition data ", 2, -1, false, 0)]
        RestoringData = 2020,

        /// <summary>
        /// "Simulated data" 
        /// </summary>
        [PIError("Simulated data", 59, -1, false, 0)]
        [SourceConditionDestination(SourceDestination.RF)]
        SimulatedData = 2021,


        #endregion

        #region Summary and Bookmark messages

        /// <summary>
        /// "Disabled: data is from swept acquisition" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.CT)]
        [PIError("Disabled: data is from swept acquisition", 14, 1, false, 0)]
        MultiAcqInhibit = 2022,

        /// <summary>
        /// "Disabled: Freq Mask Trigger in use" 
        /// </summary>
        [PIError("Disabled: Freq Mask Trigger in use", 5, 1, false, 0)]
        [SourceConditionDestination(SourceDestination.CT)]
        FreqMaskTriggerInhibit = 2023,

        /// <summary>
        /// "RBW limited by Span to" 
        /// </summary>
        [PIError("RBW limited by Span to", 28, 1, true, 3004)]
        [SourceConditionDestination(SourceDestination.CT)]
        RFAcqBWTooNarrow = 2024,

        /// <summary>
        /// "RBW increased by Span to" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.CT)]
        [PIError("RBW increased by Span to", 29, 1, true, 3005)]
        RFAcqBWTooLarge = 2025,

        #endregion

        #region Sampling Errors

        /// <summary>
        /// "Acq Sampling params: manual control" 
        /// </summary>
        [PIError("Acq Sampling params: manual control", 92, -1, false, 0)]
        [SourceConditionDestination(SourceDestination.RF)]
        ManualSamplingControl = 2026,

        #endregion
        #region swept trig warning
        /// <summary>
        /// "Swept: RF Trig invalid for most signals" 
        /// </summary>
        [PIError("Swept: RF Trig invalid for most signals", 84, -1, false, 0)]
        [SourceConditionDestination(SourceDestination.RF)]
        SweptTrigWarningRF = 2027,
        #endregion

        #region PhaseLock and 10MHz errors
        /// <summary>
        /// "External frequency reference signal not valid.  Using internal reference." 
        /// </summary>
        [PIError("External frequency reference signal not valid.\nUsing internal reference.", Severity.Severe, true, 3008)]
        ExternalRefNotValid = 2028,

        /// <summary>
        /// "Unable to lock to external frequency reference.  Using internal reference." 
        /// </summary>
        [PIError("Unable to lock to external frequency reference.\nUsing internal reference.", Severity.Severe, true, 3009)]
        UnableLockExternalRef = 2029,

        #endregion

        #region ADC Limit errors
        /// <summary>
        /// "Data acquired during RF ADC overrange" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.CT)]
        [PIError("Data acquired during RF ADC overrange", 48, 1, false, 0)]
        DataFromRFADCOverrangeStatus = 2030,

        #endregion
        #region Dig Gain overflow error
        /// <summary>
        /// "Data acquired during RF dig gain overflow" 
        /// </summary>
        [PIError("Data acquired during RF dig gain overflow", 52, 1, false, 0)]
        [SourceConditionDestination(SourceDestination.CT)]
        DataFromRFDigitalGainOverflowStatus = 2031,

        #endregion
        #region Fatal errors

        /// <summary>
        /// "Source factory error." 
        /// </summary>
        [PIError("Source factory error.", Severity.High, 3012)]
        SourceFactoryError = 2032,

        /// <summary>
        /// "Alignment error.
        ///  Please run alignment again. If the problem persists, 
        ///  contact your Zalrotor Service Center." 
        /// </summary>
        [PIError("Alignment error.\nPlease run alignment again. If the problem persists, \ncontact your Zalrotor Service Center.", Severity.High, 3013)]
        AlignmentFailureError = 2033,

        /// <summary>
        /// "Operational error: unable to complete operation.
        ///  Please try again. If the problem persists, 
        ///  contact your Zalrotor Service Center.
        ///  See Windows Event Viewer for error detail."
        /// </summary>
        [PIError("Operational error: unable to complete operation.\nPlease try again. If the problem persists, \ncontact your Zalrotor Service Center.\nSee Windows Event Viewer for error detail.", Severity.High, 3014)]
        SourceOperationalError = 2034,

        /// <summary>
        /// "Hardware error: unable to configure hardware.
        ///  Please try again. If the problem persists,
        ///  contact your Zalrotor Service Center.
        ///  See Windows Event Viewer for error detail."
        /// </summary>
        [PIError("Hardware error: unable to configure hardware.\nPlease try again. If the problem persists,\ncontact your Zalrotor Service Center.\nSee Windows Event Viewer for error detail.", Severity.High, 3015)]
        SourceHWDriverError = 2035,

        /// <summary>
        /// "Shutting down - internal temperature is too high.
        ///  Check fans and airflow. If the problem persists,
        ///  contact your Zalrotor Service Center."
        /// </summary>
        [PIError("Shutting down - internal temperature is too high.\n\nCheck fans and airflow. If the problem persists,\ncontact your Zalrotor Service Center.", Severity.High, 3016)]
        OverTemperatureShutdownError = 2036,

        /// <summary>
        /// "Hardware error detected.
        ///  To clear error, exit and restart the application.
        ///  If the problem persists, contact your Zalrotor Service Center." 
        /// </summary>
        [PIError("Hardware error detected.\nTo clear error, exit and restart the application.\nIf the problem persists, contact your Zalrotor Service Center.", Severity.High, 3017)]
        HWEventManagerError = 2037,

        #endregion

        #region Measurement Not Valid For Current Modulation Type

        /// <summary>
        /// "Disabled: RefLev too low for Volts/Watts units"    
        /// </summary>
        [PIError("Disabled: RefLev too low\nfor Volts/Watts units", 19, 1, true, 3018)]
        [SourceConditionDestination(SourceDestination.CT)]
        DPxDisabledInNonDBm = 2038,

        #endregion
        #region Monitor

        /// <summary>
        /// "Decrease RefLev or increase
        ///  Atten to prevent data errors"     
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF)]
        [PIError("Decrease RefLev or increase\nAtten to prevent data errors", 61, -1, false, 0)]
        RefLevGTAtten = 2039,

        /// <summary>
        /// "Possible data errors - acquired with RefLev too much higher than RFAtten"     
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        [PIError("Possible data errors - acquired with\nRefLev too much higher than RFAtten", 53, 1, false, 0)]
        DataAcqWithRefLevGTAtten = 2040,

        /// <summary>
        /// "Data acquired from data simulator"     
        /// </summary>
        [PIError("Data acquired from data simulator", 3, 1, false, 0)]
        [SourceConditionDestination(SourceDestination.RF)]
        DataAcqFromSimulator = 2041,

        /// <summary>
        /// "Ext Corr > 20dB pk-pk in acq segment"     
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF)]
        [PIError("Ext Corr > 20dB pk-pk in acq segment", 56, -1, true, 3022)]
        ExtCorrTableChannelAmp = 2042,

        /// <summary>
        /// "Ext Corr error - tables not applied"     
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        [PIError("Ext Corr error - tables not applied", 54, 1, false, 0)]
        DataExtCorrTableChannelAmp = 2043,

        /// <summary>
        /// "Combined External Correction tables exceed the 60dB
        ///  peak-to-peak limit. External Correction tables were
        ///  disabled. Please check table values and try again."
        /// </summary>
        [PIError("Combined External Correction tables exceed the 60dB\npeak-to-peak limit. External Correction tables were\ndisabled. Please check table values and try again.", Severity.High, 3024)]
        ExtCorrTableOverallAmpExceeded = 2044,

        /// <summary>
        /// "Disabled: FastFrame doesn't support swept settings" 
        /// </summary>
        [PIError("Disabled: FastFrame doesn't support swept settings", 16, 1, true, 3025)]
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        FastFrameMultiAcqInhibit = 2045,

        /// <summary>
        /// "Attenuator use currently exceeds the cautionary limit of
        ///  1200 changes per hour. Operation was stopped to protect
        ///  against premature wear-out.
        ///
        ///  The monitor function can be temporarily disabled in the
        ///  Amplitude control panel or over the programmatic interface.
        ///  Specified lifetime for an attenuator is 10,000,000 changes."
        /// </summary>
        [PIError("Attenuator use currently exceeds the cautionary limit of\n1200 changes per hour. Operation was stopped to protect\nagainst premature wear-out.\n\nThe monitor function can be temporarily disabled in the\nAmplitude control panel or over the programmatic interface.\nSpecified lifetime for an attenuator is 10,000,000 changes.", Severity.High, 3026)]
        AttenuatorLimitExceeded = 2046,

        /// <summary>
        /// "Disabled: settings conflict with selected measurement" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.CT)]
        [PIError("Disabled: settings conflict with selected measurement", 17, 1, true, 3027)]
        SettingsInhibit = 2047,

        /// <summary>
        /// "Freq/AcqBW exceed digitizer nyquist rate" 
        /// </summary>
        [PIError("Freq/AcqBW exceed digitizer nyquist rate", 8, 1, true, 2980)]
        StopFrequencyLimitExceeded = 2048,

        /// <summary>
        /// "Acq BW contains negative frequencies" 
        /// </summary>
        [PIError("Acq BW contains negative frequencies", 9, 1, true, 2983)]
        StartFrequencyLimitExceeded = 2051,

        /// <summary>
        /// "Insufficient time samples for current setup" 
        /// </summary>
        [PIError("Insufficient time samples for current setup", 10, 1, true, 2981)]
        InsufficientDigitizerSamples = 2049,

        /// <summary>
        /// "Please enable "Scope Settings> Other acquisition/horizontal settings"" 
        /// </summary>
        [PIError("Please enable \"Scope Settings> \nOther acquisition/horizontal settings\"", 24, 1, true, 2984)]
        MultiAcqNotSupported = 2052,

        /// <summary>
        /// "The decimation rate needed for downconversion to IQ is 
        ///  too high, and not supported" 
        /// </summary>
        [PIError("The decimation rate needed for downconversion to IQ is \ntoo high, and not supported", 23, 1, true, 2982)]
        DecimationRateTooHigh = 2050,

        /// <summary>
        /// "Scope Horizontal Position must be from 1 to 99%"
        /// </summary>
        [PIError("Scope Horizontal Position must be from 1 to 99%", Severity.High, 2985)]
        TriggerPositionNotSupported = 2053,

        /// <summary>
        /// "Digital IF downconverter out of virtual memory"
        /// </summary>
        [PIError("Digital IF downconverter out of virtual memory", 44, 0, true, 2986)]
        OutOfMemoryDownconverter = 2054,

        /// <summary>
        /// "Downconversion Failure"
        /// </summary>
        [PIError("Downconversion Failure", 36, 0, true, 2987)]
        DownconversionFailure = 2055,

        #endregion
        #region FMT Status Error
        /// <summary>
        /// "FMT RBW limited by Acq BW to" 
        /// </summary>
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        [PIError("FMT RBW limited by Acq BW to", 28, 1, true, 2989)]
        RFAcqBWTooNarrow_FMT = 2058,

        /// <summary>
        /// "FMT RBW increased by Acq BW to" 
        /// </summary>
        [PIError("FMT RBW increased by Acq BW to", 29, 1, true, 2990)]
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        RFAcqBWTooLarge_FMT = 2059,

        /// <summary>
        /// "FMT disabled: Acq BW too small for current setup" 
        /// </summary>
        [PIError("FMT disabled: Acq BW too small for current setup", 25, 1, true, 2992)]
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        AcquisitionBandwidthTooSmall_FMT = 2060,

        /// <summary>
        /// "FMT disabled: RefLev too low for Volts/Watts units"    
        /// </summary>
        [PIError("FMT disabled: RefLev too low\nfor Volts/Watts units", 19, 1, true, 2994)]
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        DPxDisabledInNonDBm_FMT = 2061,
        /// <summary>
        /// "FMT disabled: settings conflict with selected measurement" 
        /// </summary>
        [PIError("FMT disabled: settings conflict with selected measurement", 17, 1, true, 2995)]
        [SourceConditionDestination(SourceDestination.RF | SourceDestination.CT)]
        SettingsInhibit_FMT = 2062,

        /// <summary>
        /// "Triggers disabled when DPX is swept" 
        /// </summary>
        [PIError("Triggers disabled when DPX is swept", 13, 1, false, 0)]
        [SourceConditionDestination(SourceDestination.CT)]
        MultiAcqInhibit_Trigger = 2063,


        /// <summary>
        /// "Waiting for trigger. Open the DPX display." 
        /// </summary>
        [PIError("Waiting for trigger. Open the DPX display.", 20, 1, false, 0)]
        [SourceConditionDestination(SourceDestination.RF)]
        DPXTriggerInhibit_NoDPX = 2064,
        #endregion
    };

    /// <summary>
    /// Software options.
    /// </summary>
    public enum LancerSoftwareOptions
    {
        /// <summary>
        /// Software option values are explicit, so the numbers do not depend on declaration order.
        /// Value 11 is not used.
        /// </summary>
        [EnabledOption("Internal Preamp (Opt 01)", "01", true, 1)]
        Preamp = 1,

        /// <summary>
        /// This member carries two EnabledOption entries with the same text and code. One entry is
        /// tied to ProductClassification.SignalVu and the other has no classification, and their
        /// boolean and trailing arguments differ. Keep the two entries together when editing.
        /// </summary>
        [EnabledOption("Frequency Mask Trigger / 1 GB Acquisition Memory (Opt 02)", "02", false, 0, ProductClassification.SignalVu)]
        [EnabledOption("Frequency Mask Trigger / 1 GB Acquisition Memory (Opt 02)", "02", true, 0)]
        FMT_ExtendedMemory = 2,

        /// <summary>
        /// The underlying value 3 differs from the "05" code in the attribute, so do not derive
        /// either one from the other.
        /// </summary>
        [EnabledOption("Signal Output Package (Opt 05)", "05", true, 2)]
        DigitalIQOut = 3,

        /// <summary>
        /// A SignalVu-only EnabledOption sits beside the full description entry. Removing either
        /// entry changes what this member reports.
        /// </summary>
        [EnabledOption(ProductClassification.SignalVu)]
        [EnabledOption("Advanced Signal Analysis (Opt 20)", "20", true)]
        PulseMeasurements = 4,

        /// <summary>
        /// This uses the same two-attribute pattern as PulseMeasurements: one entry for the
        /// SignalVu classification and one with the option text.
        /// </summary>
        [EnabledOption(ProductClassification.SignalVu)]
        [EnabledOption("General Purpose Modulation Analysis (Opt 21)", "21", true)]
        GPDemod = 5,

        /// <summary>
        /// The option code "110" is a string and is unrelated to the enum value 6.
        /// </summary>
        [EnabledOption("110 MHz Capture BW (Opt 110)", "110", true, 3)]
        WideBW = 6,

        /// <summary>
        /// The null code means no option string is attached. The inline note on the attribute marks
        /// it for FeatureCode use.
        /// </summary>
        [EnabledOption("MCPR measurement", null /* used for FeatureCode */, false)]
        MCPR = 7,

        /// <summary>
        /// This uses a null code like MCPR, but it carries an extra trailing argument, 4.
        /// </summary>
        [EnabledOption("DPX measurement", null /* used for FeatureCode */, false, 4)]
        DPX = 8,

        /// <summary>
        /// LancerHardwareOptions has a member with the same name. The values differ (9 here, 5
        /// there), so convert between the two enums by name or mapping, never by number.
        /// </summary>
        [EnabledOption("14GHz frequency range", null /* used for FeatureCode */, false, 5)]
        ExtendedFrequency14 = 9,

        /// <summary>
        /// This pairs by name with LancerHardwareOptions.ExtendedFrequency20, which has value 6.
        /// The values differ, so a cast between the enums maps to the wrong member.
        /// </summary>
        [EnabledOption("20GHz frequency range", null /* used for FeatureCode */, false, 6)]
        ExtendedFrequency20 = 10,

        /// <summary>
        /// This member has a null code, but its description still names an option number. Value 12
        /// follows directly after 10 because 11 is skipped.
        /// </summary>
        [EnabledOption(ProductClassification.SignalVu)]
        [EnabledOption("Phase Noise and Jitter Measurement (Opt 11)", null /* used for FeatureCode */, true)]
        PhaseNoise = 12,

        /// <summary>
        /// The explicit value 13 keeps its place after the gap at 11.
        /// </summary>
        [EnabledOption("Enhanced DPX and Triggers (Opt 200)", "200", true, 7)]
        EnhancedDPX = 13,

        /// <summary>
        /// This member has no attributes, so any lookup of EnabledOption data on it finds nothing.
        /// It holds value 14 so that the number is not given to another option.
        /// </summary>
        ReservedForSpearfish14 = 14,

        /// <summary>
        /// Like value 14, this member holds value 15 and has no EnabledOption data.
        /// </summary>
        ReservedForSpearfish15 = 15,

        /// <summary>
        /// This entry passes two booleans where most others pass one. Match that argument shape
        /// when copying it.
        /// </summary>
        [EnabledOption(ProductClassification.SignalVu)]
        [EnabledOption("Enhanced Modulation Analysis (Opt 151)", "151", true, false)]
        MILDemodStandards = 16,

        /// <summary>
        /// Values jump from 16 to 80 here. The members from 80 on carry the SignalVu classification
        /// inside their single attribute, not in a separate entry.
        /// </summary>
        [EnabledOption("Essentials (Opt SVE)", "SVE", true, ProductClassification.SignalVu)]
        SignalVuEssentials = 80,

        /// <summary>
        /// This is a separate option from PulseMeasurements (4), with its own code "SVP".
        /// </summary>
        [EnabledOption("Pulse Measurements (Opt SVP)", "SVP", true, ProductClassification.SignalVu)]
        PulseMeasurementsStinger = 81,

        /// <summary>
        /// This is a separate option from GPDemod (5), with its own code "SVM".
        /// </summary>
        [EnabledOption("General Purpose Modulation Analysis (Opt SVM)", "SVM", true, ProductClassification.SignalVu)]
        GPDemodStinger = 82,

        /// <summary>
        /// The values skip 83 to 88. This member has the same two-boolean shape as
        /// MILDemodStandards, plus the SignalVu classification.
        /// </summary>
        [EnabledOption("Enhanced Modulation Analysis (Opt SVME)", "SVME", true, false, ProductClassification.SignalVu)]
        MILDemodStandardsStinger = 89
    };

    /// <summary>
    /// Delegate for defining load table methods.
    /// </summary>
    public delegate void LoadTableDelegate(string fileName, ITableInformation tableInfo, out Table table);
}
