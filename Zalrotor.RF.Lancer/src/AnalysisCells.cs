/*
 * Holds the settable state of one analysis as a tree of cells in the instrument state database:
 * run control, measurement frequency and bandwidth, spectrum center and span, reference level,
 * units, timing, markers, search, corrections, and a re-analysis range over recorded acquisitions.
 * The constructor first builds the child cells and then their dependencies, all inside one
 * implicit transaction. After that, the database calls each cell's update function, and this
 * object's Update, when the cells they depend on change. Source settings and an acquisition
 * history provider are attached later, each only once, and they add the links and dependencies
 * that Update and the re-analysis handlers read. Defaulting and restoring hold the run state
 * stopped during startup and setup restores.
 */
using System;
using System.Xml.XPath;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Implements the analysis parameter interfaces over its child cells. The public properties
    /// hand out the cells themselves, so callers read and write the same cells that the update
    /// handlers below react to.
    /// </summary>
    public class AnalysisCells : CompositeCell, ILancerAnalysisParameters, IAnalysisParameters, IAnalysisParametersInternal, IReAnalyze
    {
        private IAnalysisInternal m_analysis;
        /// <summary>
        /// Configuration for this analysis type. It must be set before CreateChildren runs, because
        /// CreateChildren sizes the results arrays from its MaxDataSourceInstances.
        /// </summary>
        private IAnalysisConfiguration m_analysisConfiguration;
        /// <summary>
        /// First acquisition source passed to SetupSourceDependencies; once it is set, later
        /// sources are ignored.
        /// </summary>
        private IAcquisitionSourceInternal m_acqSource;
        private IRFInputSourceSettings m_rfSrcSettings;  // we are only concerned with RF settings

        // Control Parameters
        private BooleanCell m_run;
        private BooleanCell m_suspend;
        private BooleanCell m_resume;
        private BooleanCell m_abort;

        // Update Settings
        private TriggerCell m_updateSettings;

        // Freeze parameter
        private BooleanCell m_isReanalysing;
        private BooleanCell m_freeRun;

        // Results needed by analysis
        private IResultsCollectionParameter[] m_results;
        /// <summary>
        /// Parallel to m_results: entry i records whether result i has finished during the current
        /// re-analysis. All entries are cleared when a re-analysis starts.
        /// </summary>
        private bool[] m_resultsComplete;

        // Measurement values
        private FrequencyControlCells m_freqCells;
        private NumericCell m_maxNonSpectrumBW;
        private NumericCell m_spectrumCF;
        private BooleanCell m_lockCFToMF;
        private BooleanCell m_lockSpanToMBW;
        private LinkCell m_linkCFtoMF;
        private LinkCell m_linkMFtoCF;
        private NumericCell m_spectrumSpan;
        private BooleanCell m_maxRealtimeSpan;
        private ReflevelCell m_refLevel;
        private TimeScaleCells m_timeScaleCells;
        private EnumCell<AnalysisPowerUnits> m_powerUnits;
        private EnumCell<AnalysisPhaseUnits> m_phaseUnits;

        private AnalysisTimingCells m_timingCells;
        private HIAnalysisCells m_hiParams;

        private MarkersCell m_markers;
        private StatusConditionsManager m_statusConditionMgr;

        private SearchSystemCell m_searchSystem;
        private SearchDependenciesCell m_searchDependencies;

        // Analysis save/restore controls
        private BooleanCell m_iqAutoSave;
        private BooleanCell m_dumpParamsData;

        // Re-analysis parameters
        private BooleanCell m_reanalyze;
        private LinkCell m_refLevelLink;
        private LinkCell m_cfLink;
        private LinkCell m_spanLink;
        private EnumCell<ReanalysisSelection> m_reanalyseWhat;
        private BooleanCell m_stopReanalyze;
        private BooleanCell m_pauseReanalyze;
        private NumericCell m_startAcquisition;
        private NumericCell m_stopAcquisition;
        private NumericCell m_startFrame;
        private NumericCell m_stopFrame;
        private NumericCell m_currentReanalyzeRecordsetId;
        private NumericCell m_replayTimestampDecimalPlaces;
        private NumericCell m_replaySpeed;
        /// <summary>
        /// Whether start and stop acquisition are equal. Both frame update handlers recompute it
        /// when either acquisition bound changes, and both read it to choose frame limits.
        /// </summary>
        private bool m_startStopAcqEqual;
        private double m_sourceSpan;  // the source's span Update saw last
        private int m_spanChangeTransaction = -1;  // Transaction ID during which span of MBW changed, -1 initially to start fresh ie no spans have changed
        private ExternalCorrectionsCells m_externalCorrections;

        /// <summary>
        /// Set once by SetAcquisitionHistoryProvider. While it is null, Update skips history
        /// handling, SetStart and SetStop do nothing, and timestamps format as invalid.
        /// </summary>
        private IProvideAcquisitionHistory m_acqHistoryProvider;

        public AnalysisCells(InstrumentStateDatabase db, string name, IAnalysisInternal analysis)
            : base(db, name)
        {
            //CellManager is the managed object for the lifetime of ISDB so ok to pass it
            m_analysis = analysis;

            // The configuration is read here, ahead of the transaction, because CreateChildren
            // sizes the results arrays from it.
            IAnalysisPluginsInternal analyses = ISDB.System.Analyses as IAnalysisPluginsInternal;
            m_analysisConfiguration = analyses.GetConfiguration(m_analysis.Info.AnalysisType);

            // Children are created before dependencies because CreateDependencies links cells that
            // CreateChildren makes. Both run inside one implicit transaction.
            using (this.ISDB.BeginImplicitTransaction())
            {
                this.CreateChildren();
                this.CreateDependencies();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Adds ApplicationSetup to the membership this group gets from the base.
            this.SaveSubsetMembership |= SaveSubset.ApplicationSetup;

            m_freqCells = new FrequencyControlCells(ISDB, 1000000000, false, "global", true);
            // Step size and range belong to ApplicationSetup alone, without inheriting the group's
            // membership. The group itself, and with it the center, is also in SavedSetup.
            m_freqCells.StepSize.SaveSubsetMembershipDontInherit = SaveSubset.ApplicationSetup;
            m_freqCells.RangeCell.SaveSubsetMembershipDontInherit = SaveSubset.ApplicationSetup;
            m_freqCells.SaveSubsetMembership |= SaveSubset.SavedSetup | SaveSubset.ApplicationSetup;
            m_freqCells.CenterCell.SetDisplayAttributes("Frequency");
            // The center frequency is truncated to the increment step when it is stepped; a value
            // set is taken as it is.
            m_freqCells.CenterCell.QuantizeValueToIncrementStep = NumericCell.QuantizeIncrementType.OnIncrementOnly;
            base.AddChild(m_freqCells);

            // Run is kept in every persistent subset. MakeDefaultCurrent and Restore hold it false
            // during startup and setup restores.
            m_run = new BooleanCell(this.ISDB, "run", false, true);
            m_run.SaveSubsetMembership = SaveSubset.AllPersistent;
            m_run.IncludeValueWhenChanged = true;
            m_run.UpdateFunction = this.UpdateRun;
            base.AddChild(m_run);

            // Suspend has no update function or dependencies here; it is only handed out through
            // the Suspend property.
            m_suspend = new BooleanCell(this.ISDB, "suspend", false, false);
            m_suspend.Savable = false;
            m_suspend.Touchable = false;
            base.AddChild(m_suspend);

            // Resume and abort are momentary commands. UpdateRun turns them into changes of run,
            // and UpdateResume and UpdateAbort set them back to false when run changes by other
            // means.
            m_resume = new BooleanCell(this.ISDB, "resume", false, false);
            m_resume.Savable = false;
            m_resume.Defaultable = false;
            m_resume.Touchable = false;
            m_resume.AlwaysChanged = true;
            m_resume.IncludeValueWhenChanged = true;
            m_resume.UpdateFunction = this.UpdateResume;
            base.AddChild(m_resume);

            m_abort = new BooleanCell(this.ISDB, "abort", false, false);
            m_abort.Savable = false;
            m_abort.Defaultable = false;
            m_abort.Touchable = false;
            m_abort.AlwaysChanged = true;
            m_abort.IncludeValueWhenChanged = true;
            m_abort.UpdateFunction = this.UpdateAbort;
            base.AddChild(m_abort);

            m_updateSettings = new TriggerCell(this.ISDB, "updateSettings");
            m_updateSettings.Defaultable = false;
            m_updateSettings.Touchable = false;
            base.AddChild(m_updateSettings);

            // Whether a re-analysis is in progress. Only UpdateReanalysing writes it, based on the
            // start, stop, run and results cells it depends on.
            m_isReanalysing = new BooleanCell(this.ISDB, "isRean", false, false);
            m_isReanalysing.Savable = false;
            m_isReanalysing.Touchable = false;
            m_isReanalysing.Defaultable = false;
            m_isReanalysing.UpdateFunction = this.UpdateReanalysing;
            base.AddChild(m_isReanalysing);

            // Depends on itself so that its update function runs when its own value changes.
            // Turning free run on sets run true; turning it off leaves run as it is.
            m_freeRun = new BooleanCell(this.ISDB, "freerun", true, true);
            m_freeRun.Touchable = false;
            m_freeRun.MakeDependentOn(m_freeRun);
            m_freeRun.UpdateFunction = UpdateFreeRun;
            m_freeRun.SaveSubsetMembership |= SaveSubset.AllPersistent;
            base.AddChild(m_freeRun);

            // One results cell is made per data source instance the configuration allows. With
            // zero instances both arrays are empty, and a re-analysis then counts as complete in
            // the same pass it starts.
            int totalResults = m_analysisConfiguration.MaxDataSourceInstances;

            m_results = new IResultsCollectionParameter[totalResults];
            m_resultsComplete = new bool[totalResults];
            for (int i = 0; i < totalResults; i++)
            {
                // All results cells share the name results and are not saved. CreateDependencies
                // makes m_isReanalysing depend on each of them.
                ResultsCell resultsCell = new ResultsCell(ISDB, "results");
                resultsCell.Savable = false;
                m_results[i] = resultsCell;
                m_resultsComplete[i] = false;
            }

            m_statusConditionMgr = new StatusConditionsManager(ISDB, m_analysis);

            // A command cell that depends on itself. Setting it makes UpdateMaxRealtimeSpan copy
            // the source's maximum realtime span into the measurement bandwidth.
            m_maxRealtimeSpan = new BooleanCell(this.ISDB, "SetMaxRealtimeBandwidth", false, false);
            m_maxRealtimeSpan.Savable = false;
            m_maxRealtimeSpan.Defaultable = false;
            m_maxRealtimeSpan.Touchable = false;
            m_maxRealtimeSpan.AlwaysChanged = true;
            m_maxRealtimeSpan.UpdateFunction = this.UpdateMaxRealtimeSpan;
            m_maxRealtimeSpan.MakeDependentOn(m_maxRealtimeSpan);
            base.ISDB.AddSettingProcessor(this.m_maxRealtimeSpan);

            base.AddChild(m_maxRealtimeSpan);

            // Starts at zero and is neither saved nor defaulted; nothing in this class writes it
            // after creation.
            m_maxNonSpectrumBW = new NumericCell(ISDB, "maxNonSpectrumBW", 0, 0);
            m_maxNonSpectrumBW.Savable = false;
            m_maxNonSpectrumBW.Touchable = false;
            m_maxNonSpectrumBW.Defaultable = false;
            base.AddChild(m_maxNonSpectrumBW);

            // Spectrum center frequency in Hz. The two link cells made in CreateDependencies tie
            // it to the measurement frequency.
            m_spectrumCF = new NumericCell(ISDB, "spectrumCF", 1500000000, 1500000000);
            m_spectrumCF.SetNumericDisplayAttributes(UnitsType.Hz, MetricPrefix.Auto, RoundMode.None, 0);
            base.AddChild(m_spectrumCF);

            m_lockCFToMF = new BooleanCell(this.ISDB, "lockCFToMF", true, true);
            base.AddChild(m_lockCFToMF);

            // While on, Update keeps the spectrum span and the measurement bandwidth equal.
            m_lockSpanToMBW = new BooleanCell(this.ISDB, "lockSpanToMBW", true, true);
            base.AddChild(m_lockSpanToMBW);

            // Not saved or defaulted. While the span lock is on, Update sets it from the
            // measurement bandwidth.
            m_spectrumSpan = new NumericCell(ISDB, "spectrumSpan", 1000000, 1000000);
            m_spectrumSpan.Defaultable = false;
            m_spectrumSpan.Savable = false;
            base.AddChild(m_spectrumSpan);

            // The initial increments of 1 (fine) and 10 (coarse) match what
            // SetLogIncrementPolicies applies. UpdateReferenceLevel replaces them whenever the
            // power units change.
            m_refLevel = new ReflevelCell(ISDB, "refLvl", 0, 0);
            m_refLevel.SaveSubsetMembership |= SaveSubset.SavedSetup | SaveSubset.ApplicationSetup;
            m_refLevel.InitializeDynamicUnits(new AmplitudeConverter(), UnitsType.dBm);
            m_refLevel.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_refLevel.InitIncrementSize(IncrementPolicySet.Coarse, 10);
            m_refLevel.SetDisplayAttributes("Reference Level");
            m_refLevel.UpdateFunction = this.UpdateReferenceLevel;
            base.AddChild(m_refLevel);

            m_powerUnits = new EnumCell<AnalysisPowerUnits>(ISDB, "powerUnits", AnalysisPowerUnits.dBm, AnalysisPowerUnits.dBm);
            m_powerUnits.SaveSubsetMembership |= SaveSubset.ApplicationSetup;

            base.AddChild(m_powerUnits);

            m_phaseUnits = new EnumCell<AnalysisPhaseUnits>(ISDB, "phaseUnits", AnalysisPhaseUnits.Degrees, AnalysisPhaseUnits.Degrees);
            // Phase units are limited to degrees and radians.
            m_phaseUnits.Range = new AnalysisPhaseUnits[] { AnalysisPhaseUnits.Degrees, AnalysisPhaseUnits.Radians };
            base.AddChild(m_phaseUnits);

            // The configuration is looked up again, this time with a null check. If the plugin
            // collection is missing, a null configuration is passed to the timing cells.
            IAnalysisPluginsInternal pluginAnalyses = ISDB.System.Analyses as IAnalysisPluginsInternal;
            IAnalysisConfiguration plugin = null;

            if (pluginAnalyses != null)
            {
                plugin = pluginAnalyses.GetConfiguration(m_analysis.Info.AnalysisType);
            }

            // Takes m_run, so run must already exist when the timing cells are created.
            m_timingCells = new AnalysisTimingCells(ISDB, m_analysis, 10e-3m, null, null, m_run, plugin);
            m_timingCells.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            base.AddChild(m_timingCells);

            m_hiParams = new HIAnalysisCells(ISDB, "hiAnalysisParams");
            m_hiParams.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            base.AddChild(m_hiParams);

            m_iqAutoSave = new BooleanCell(this.ISDB, "iqAutoSave", false, false);
            m_iqAutoSave.Savable=false;
            base.AddChild(m_iqAutoSave);

            m_dumpParamsData = new BooleanCell(this.ISDB, "DumpParametersAndData", false, false);
            m_dumpParamsData.Savable = false;
            m_dumpParamsData.AlwaysChanged = true;
            base.AddChild(m_dumpParamsData);

            // Built from the timing cells' requested length and offset, so it must come after
            // them. While its scale is auto, Update re-fits it to the actual length and offset.
            m_timeScaleCells = new TimeScaleCells(ISDB, "glblTimeScale", m_timingCells.LengthRequested, m_timingCells.Offset, 9);
            base.AddChild(m_timeScaleCells);

            // The marker domains read MeasurementFrequency, AnalysisTiming and RFReferenceLevel
            // here. Those return m_freqCells, m_timingCells and m_refLevel, so all three must be
            // created before this point.
            IXDomainDescription[] supportedMarkerXDomains = new IXDomainDescription[]
            {
                new MarkerFrequencyDomain(MarkerX.Frequency, MeasurementFrequency),
                new MarkerTimeDomain(MarkerX.Time, AnalysisTiming),
                new MarkerAmplitudeDomain(MarkerX.Amplitude, RFReferenceLevel)
            };

            m_markers = new MarkersCell(ISDB, supportedMarkerXDomains);
            m_markers.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            base.AddChild(m_markers);

            // Re-analysis parameters
            m_reanalyze = new BooleanCell(ISDB, "Reanalyze", false, false);
            m_reanalyze.Savable = false;
            m_reanalyze.Touchable = false;
            m_reanalyze.Defaultable = false;
            m_reanalyze.AlwaysChanged = true;
            m_reanalyze.UpdateFunction = UpdateStart;
            base.AddChild(m_reanalyze);

            // UpdateReanalysisStop raises it when run starts or when abort hits an unpaused
            // re-analysis, and Restore raises it too. Its change ends the re-analysis in
            // UpdateReanalysing.
            m_stopReanalyze = new BooleanCell(ISDB, "StopRean", false, false);
            m_stopReanalyze.Savable = false;
            m_stopReanalyze.Touchable = false;
            m_stopReanalyze.Defaultable = false;
            m_stopReanalyze.AlwaysChanged = true;
            m_stopReanalyze.UpdateFunction = UpdateReanalysisStop;
            base.AddChild(m_stopReanalyze);
            base.ISDB.AddSettingProcessor(m_stopReanalyze);
            m_pauseReanalyze = new BooleanCell(ISDB, "PauseRean", false, false);
            m_pauseReanalyze.Savable = false;
            m_pauseReanalyze.Touchable = false;
            m_pauseReanalyze.UpdateFunction = UpdateReanalysisPaused;
            base.AddChild(m_pauseReanalyze);
            base.ISDB.AddSettingProcessor(m_pauseReanalyze);
            // Which data a re-analysis covers. ReAnalyze writes it, and it is read-only while
            // paused.
            m_reanalyseWhat = new EnumCell<ReanalysisSelection>(ISDB, "reAnWhat", ReanalysisSelection.None, ReanalysisSelection.None);
            m_reanalyseWhat.Savable = false;
            m_reanalyseWhat.Touchable = false;
            m_reanalyseWhat.UpdateFunction = UpdateReanalyseWhat;
            base.AddChild(m_reanalyseWhat);
            
            // The acquisition and frame bounds are integers with an initial range of 1..1.
            // SetupAcquisitionStartStop and SetupFrameStartStop widen the ranges once a history
            // provider reports counts, and the four bound update functions keep start at or below
            // stop.
            m_startAcquisition = new NumericCell(ISDB, "startAcq", 1, 1);
            m_startAcquisition.Savable = false;
            m_startAcquisition.Touchable = false;
            m_startAcquisition.IntegerMode = true;
            m_startAcquisition.InitRange(1, 1);
            m_startAcquisition.AlwaysChanged = true;
            m_startAcquisition.UpdateFunction = UpdateStartAcquisition;
            base.AddChild(m_startAcquisition);
            m_stopAcquisition = new NumericCell(ISDB, "stopAcq", 1, 1);
            m_stopAcquisition.Savable = false;
            m_stopAcquisition.Touchable = false;
            m_stopAcquisition.IntegerMode = true;
            m_stopAcquisition.InitRange(1, 1);
            m_stopAcquisition.AlwaysChanged = true;
            m_stopAcquisition.UpdateFunction = UpdateStopAcquisition;
            base.AddChild(m_stopAcquisition);
            m_startFrame = new NumericCell(ISDB, "startFrm", 1, 1);
            m_startFrame.Savable = false;
            m_startFrame.Touchable = false;
            m_startFrame.IntegerMode = true;
            m_startFrame.InitRange(1, 1);
            m_startFrame.AlwaysChanged = true;
            m_startFrame.UpdateFunction = UpdateStartFrame;
            base.AddChild(m_startFrame);
            m_stopFrame = new NumericCell(ISDB, "stopFrm", 1, 1);
            m_stopFrame.Savable = false;
            m_stopFrame.Touchable = false;
            m_stopFrame.IntegerMode = true;
            m_stopFrame.InitRange(1, 1);
            m_stopFrame.AlwaysChanged = true;
            m_stopFrame.UpdateFunction = UpdateStopFrame;
            base.AddChild(m_stopFrame);
            // Record set currently being re-analyzed; -1 until UpdateCurrentRecordSetId sets it.
            // GetCurrentAnalysis treats any value of 0 or less as none.
            m_currentReanalyzeRecordsetId = new NumericCell(ISDB, "cur", -1, -1);
            m_currentReanalyzeRecordsetId.Savable = false;
            m_currentReanalyzeRecordsetId.IntegerMode = true;
            m_currentReanalyzeRecordsetId.UpdateFunction = UpdateCurrentRecordSetId;
            base.AddChild(m_currentReanalyzeRecordsetId);
            // Number of digits after the decimal point in replay timestamps, from 0 to 9, used by
            // GetTimestampString.
            m_replayTimestampDecimalPlaces = new NumericCell(ISDB, "tsResln", 2, 2);
            m_replayTimestampDecimalPlaces.InitRange(0, 9);
            m_replayTimestampDecimalPlaces.IntegerMode = true;
            base.AddChild(m_replayTimestampDecimalPlaces);
            // Integer replay speed in the range 0 to 4.
            m_replaySpeed = new NumericCell(ISDB, "replaySpeed", 0m, 0m);
            m_replaySpeed.InitRange(0, 4);
            m_replaySpeed.IntegerMode = true;
            base.AddChild(m_replaySpeed);

            m_searchSystem = new SearchSystemCell(ISDB,"srchSys", m_analysis.ID);
            m_searchSystem.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            base.AddChild(m_searchSystem);

            // Receives this object as its parameter source. AddMeasurement and RemoveMeasurement
            // ask it to refresh its sources.
            m_searchDependencies = new SearchDependenciesCell(ISDB, "srchDependencies", m_analysis, this);
            base.AddChild(m_searchDependencies);

            // Gets its source settings later, from SetupSourceDependencies.
            m_externalCorrections = new ExternalCorrectionsCells(ISDB, "extCor", m_analysis);
            m_externalCorrections.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
            base.AddChild(m_externalCorrections);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            //Changing units has to update the cell
            m_refLevel.MakeDependentOn(m_powerUnits);

            // Run and the resume and abort commands depend on each other in both directions, so
            // each side's handler sees the other side's changes.
            m_run.MakeDependentOn(m_resume);
            m_run.MakeDependentOn(m_abort);

            m_resume.MakeDependentOn(m_run);
            m_abort.MakeDependentOn(m_run);
            // Abort is also reset when a re-analysis start changes.
            m_abort.MakeDependentOn(m_reanalyze);

            // m_isReanalysing watches start, run and stop here, and every results cell below,
            // which is what lets UpdateReanalysing notice when all results are complete.
            m_isReanalysing.MakeDependentOn(m_reanalyze);
            m_isReanalysing.MakeDependentOn(m_run);
            m_pauseReanalyze.MakeDependentOn(m_run);
            m_stopReanalyze.MakeDependentOn(m_run);
            m_stopReanalyze.MakeDependentOn(m_abort);
            m_isReanalysing.MakeDependentOn(m_stopReanalyze);

            foreach (IResultsCollectionParameter resultsParameter in m_results)
            {
                ResultsCell resultsCell = (ResultsCell)resultsParameter;
                m_isReanalysing.MakeDependentOn(resultsCell);
            }

            // The acquisition bounds constrain each other. Each frame bound watches the other
            // frame bound and both acquisition bounds, because the frame limits depend on whether
            // the two acquisitions are equal.
            m_startAcquisition.MakeDependentOn(m_stopAcquisition);
            m_stopAcquisition.MakeDependentOn(m_startAcquisition);
            m_startFrame.MakeDependentOn(m_stopFrame);
            m_startFrame.MakeDependentOn(m_startAcquisition);
            m_startFrame.MakeDependentOn(m_stopAcquisition);
            m_stopFrame.MakeDependentOn(m_startFrame);
            m_stopFrame.MakeDependentOn(m_startAcquisition);
            m_stopFrame.MakeDependentOn(m_stopAcquisition);
            // Start and the selection watch pause so they can become read-only while paused.
            m_reanalyze.MakeDependentOn(m_pauseReanalyze);
            m_reanalyseWhat.MakeDependentOn(m_pauseReanalyze);

            // These dependencies make Update run when the analysis length, the offset, the span or
            // the bandwidth change.
            MakeDependentOn(m_timingCells.LengthActual);
            MakeDependentOn(m_timingCells.Offset);
            
            // Track spectrum span and measurement bandwidth
            MakeDependentOn(SpectrumSpan);
            MakeDependentOn(MeasurementBandwidth);

            // The spectrum CF follows the measurement frequency for center, limits and step size.
            // The reverse link tracks center and limits while the lock is on (as it starts), so a
            // spectrum CF entered is the measurement frequency every display is set up at. The
            // lock handler below adds or removes center and limit tracking on both links together.
            m_linkCFtoMF = new LinkCell(this.ISDB, "LinkSpectrumCFtoMeasurementFrequency", m_spectrumCF, MeasurementFrequency as NumericCell, LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Minimum | LinkCell.TrackWhat.Maximum | LinkCell.TrackWhat.IncrementSize);
            m_linkMFtoCF = new LinkCell(this.ISDB, "LinkMeasurementFrequencyToSpectrumCF", MeasurementFrequency as NumericCell, m_spectrumCF, m_lockCFToMF.Value ? LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Minimum | LinkCell.TrackWhat.Maximum : (LinkCell.TrackWhat)0);

            base.AddChild(m_linkCFtoMF);
            base.AddChild(m_linkMFtoCF);

            m_lockCFToMF.MakeDependentOn(m_lockCFToMF);
            // The increment-size flag is not among these flags, so the forward link keeps carrying
            // the step size whether or not the lock is on.
            m_lockCFToMF.UpdateFunction = delegate(Cell cell) {
                if (this.ISDB.CellChangeReasonIncludes(m_lockCFToMF, ChangeReason.ValueChanged))
                {
                    LinkCell.TrackWhat flags = LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Minimum | LinkCell.TrackWhat.Maximum;
                    if (this.m_lockCFToMF.Value)
                    {
                        m_linkCFtoMF.AddTracking(flags);
                        m_linkMFtoCF.AddTracking(flags);
                    }
                    else
                    {
                        m_linkMFtoCF.RemoveTracking(flags);
                        m_linkCFtoMF.RemoveTracking(flags);
                    }
                }
            };
            // Update reads the lock's own value change so it can copy the span to the bandwidth at
            // the moment the lock turns on.
            MakeDependentOn(m_lockSpanToMBW);
        }

        public override void MakeDefaultCurrent()
        {
            // RestoreInProgress supplies the subset being restored. At startup, run is forced
            // false and made non-defaultable, so base.MakeDefaultCurrent leaves it at false; it is
            // then made defaultable again.
            bool wasRestore = this.DontChangeRunState(ISDB.RestoreInProgress);

            if (wasRestore)
            {
                // when system first comes up and we are autorestoring state, we don't want to be running
                m_run.Value = false;
                m_run.Defaultable = false;
            }

            base.MakeDefaultCurrent();

            if (wasRestore)
            {
                m_run.Defaultable = true;
            }
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // During a setup restore or at startup, run is held false, unsavable and read-only for
            // the length of base.Restore. The finally block releases these settings.
            bool docRestore = this.DontChangeRunState(restoreWhat);

            if (docRestore)
            {
                // when restoring a document, we don't want to be running
                m_run.Value = false;
                m_run.Savable = false;
                m_run.ReadOnly = true;
            }
            // Both links drop to minimum constraint priority for the restore and are set back in
            // the finally block, even if Restore throws. The saved priority is taken from the
            // forward link and given to both links.
            NotifyPriority priority = m_linkCFtoMF.ConstraintPriority;
            m_linkCFtoMF.ConstraintPriority = NotifyPriority.MinPriority;
            m_linkMFtoCF.ConstraintPriority = NotifyPriority.MinPriority;
            try
            {
                base.Restore(archive, restoreWhat);
            }
            finally
            {
                m_linkCFtoMF.ConstraintPriority = priority;
                m_linkMFtoCF.ConstraintPriority = priority;

                if (docRestore)
                {
                    m_run.Savable = true;
                    m_run.ReadOnly = false;
                }

                // The archive must be an XmlArchive; the cast throws for any other kind of
                // archive.
                XmlArchive xmlArchive = (XmlArchive)archive;
                if (xmlArchive.DocumentMajorVersion == 1 && xmlArchive.DocumentMinorVersion < 11)
                {
                    // Fix issue with center frequency being set to a power of 10 from 89,000 set in
                    // version 1.0 where the measurement frequency (which used to be the spectrum CF)
                    // did not have the format specification on it to range limit it.
                    this.SpectrumCenterFrequency.Value = this.MeasurementFrequency.Value;
                }

                // Every restore ends with pause cleared and stop raised, so no re-analysis stays
                // paused or running after a restore.
                this.m_pauseReanalyze.Value = false;
                this.m_stopReanalyze.Value = true;
            }
        }

        public override void Update()
        {
            base.Update();

            // The measurement bandwidth takes the source's span when it is narrower (a Spectrum wider
            // than one acquisition tunes the source to its steps) or when it grew (a display added that
            // needs more, ACPR's channels beside a narrower Spectrum). A wider span that shrank still
            // holds the other displays' spans, not one entered.
            if (m_rfSrcSettings != null && ISDB.ParameterChangeReasonIncludes(m_rfSrcSettings.Span, ChangeReason.ValueChanged))
            {
                // Example: the last source span is 20 MHz and the bandwidth is 10 MHz. The source
                // moves to 40 MHz, which is above 20, so the bandwidth becomes 40. The source then
                // drops to 30 MHz while the bandwidth is 25: 30 is neither below 25 nor above 40,
                // so the bandwidth stays 25. A later drop to 20 is below 25 and is taken.
                if (m_rfSrcSettings.Span.Value < MeasurementBandwidth.Value || m_rfSrcSettings.Span.Value > m_sourceSpan)
                {
                    this.MeasurementBandwidth.Value = m_rfSrcSettings.Span.Value;
                }
                m_sourceSpan = m_rfSrcSettings.Span.Value;
            }

            if (m_lockSpanToMBW.Value)
            {
                // Runs when the span changed or the lock just turned on. The transaction ID is
                // recorded so that the bandwidth check below does not copy the bandwidth back
                // within the same transaction.
                if (ISDB.ParameterChangeReasonIncludes(this.SpectrumSpan, ChangeReason.ValueChanged) || this.ISDB.CellChangeReasonIncludes(this.m_lockSpanToMBW, ChangeReason.ValueChanged))
                {
                    this.MeasurementBandwidth.Value = this.SpectrumSpan.Value;
                    this.m_spanChangeTransaction = this.ISDB.TransactionID;
                    // A span past the bandwidth's range (the Spectrum's default 40 MHz over an 80 MS/s
                    // scope's 32 MHz) takes the bandwidth it became, so the two stay one.
                    this.SpectrumSpan.Value = this.MeasurementBandwidth.Value;
                }
                // A bandwidth change from elsewhere, such as the source or the max realtime
                // command, flows to the span. The exception is the transaction in which the span
                // itself drove the bandwidth.
                if (ISDB.ParameterChangeReasonIncludes(this.MeasurementBandwidth, ChangeReason.ValueChanged) && this.m_spanChangeTransaction != this.ISDB.TransactionID)
                {
                    this.SpectrumSpan.Value = this.MeasurementBandwidth.Value;
                }
            }
            // Only an auto time scale is re-fitted to the actual analysis offset and length.
            if (m_timeScaleCells.ScaleCell.Auto)
            {
                if (this.ISDB.ParameterChangeReasonIncludes(this.m_timingCells.LengthActual, ChangeReason.ValueChanged) || this.ISDB.ParameterChangeReasonIncludes(this.m_timingCells.Offset, ChangeReason.ValueChanged))
                {
                    this.m_timeScaleCells.SetAnalysisTime(this.m_timingCells.Offset.Value, this.m_timingCells.LengthActual.Value);
                }
            }
            // A change in the history counts resets the re-analysis range to cover everything:
            // acquisitions from 1 to the count, and frames from oldest to latest.
            if (m_acqHistoryProvider != null)
            {
                if (this.ISDB.ParameterChangeReasonIncludes(m_acqHistoryProvider.NumberAcquisitions, ChangeReason.ValueChanged))
                {
                    SetupAcquisitionStartStop();
                }
                if (this.ISDB.ParameterChangeReasonIncludes(m_acqHistoryProvider.NumberFastFramesPerAcquisition, ChangeReason.ValueChanged))
                {
                    SetupFrameStartStop();
                }
            }
        }

        private void UpdateReferenceLevel(Cell _cell)
        {
            // Only a change of power units reformats the reference level. The display format comes
            // from PowerUnitsFormatHelper, and the increments switch between the log set (Incr125,
            // coarse 10, fine 1 dBm) and the fixed set (coarse 1, fine 0.1 dBm).
            if (this.ISDB.CellChangeReasonIncludes(this.m_powerUnits, ChangeReason.ValueChanged))
            {
                AnalysisPowerUnits units = this.m_powerUnits.Value;

                UnitsType unitsType;
                MetricPrefix metricPrefix;
                RoundMode roundMode;
                int numpts;

                PowerUnitsFormatHelper.GetFormatParameters(
                    units,
                    out unitsType,
                    out metricPrefix,
                    out roundMode,
                    out numpts);

                m_refLevel.SetNumericDisplayAttributes(unitsType, metricPrefix, roundMode, numpts);

                if (PowerUnitsFormatHelper.LogScale(units))
                {
                    SetLogIncrementPolicies();
                }
                else
                {
                    SetNonLogIncrementPolicies();
                }
            }
        }

        private void UpdateMaxRealtimeSpan(Cell _cell)
        {
            // Before source settings are attached, the command has no effect.
            if (this.ISDB.CellChangeReasonIncludes(this.m_maxRealtimeSpan, ChangeReason.ValueChanged))
            {
                if (m_rfSrcSettings != null)
                {
                    this.m_freqCells.RangeCell.Value = this.m_rfSrcSettings.MaximumRealtimeSpan;
                }
            }
        }

        private void UpdateFreeRun(Cell _cell)
        {
            if (this.ISDB.CellChangeReasonIncludes(m_freeRun, ChangeReason.ValueChanged))
            {
                if (m_freeRun.Value)
                {
                    m_run.Value = true;
                }
            }
        }

        private void UpdateRun(Cell _cell)
        {
            if (this.ISDB.CellChangeReasonIncludes(this.m_resume, ChangeReason.ValueChanged))
            {
                // Resume and abort act only when true and only when they started the transaction.
                // A value arriving through a transaction started by another cell leaves run
                // unchanged.
                if (this.m_resume.Value && this.ISDB.TransactionInitiator == m_resume)
                {
                    this.m_run.Value = true;
                }
            }

            if (this.ISDB.CellChangeReasonIncludes(this.m_abort, ChangeReason.ValueChanged))
            {
                if (this.m_abort.Value && this.ISDB.TransactionInitiator == m_abort)
                {
                    this.m_run.Value = false;
                }
            }
        }

        private void UpdateResume(Cell _cell)
        {
            if (this.ISDB.CellChangeReasonIncludes(this.m_run, ChangeReason.ValueChanged))
            {
                // Any run change that resume did not start clears resume, so the command reads
                // false after run changes by other means.
                if (this.ISDB.TransactionInitiator != m_resume)
                {
                    this.m_resume.Value = false;
                }
            }
        }

        private void UpdateAbort(Cell _cell)
        {
            // Abort clears in the same way when run or the re-analysis start changes in a
            // transaction that abort did not start.
            if (this.ISDB.CellChangeReasonIncludes(this.m_run, ChangeReason.ValueChanged) || this.ISDB.CellChangeReasonIncludes(this.m_reanalyze, ChangeReason.ValueChanged))
            {
                if (this.ISDB.TransactionInitiator != m_abort)
                {
                    this.m_abort.Value = false;
                }
            }
        }

        private void UpdateReanalysing(Cell _cell)
        {

            //Cancel out of Reanalysis
            if (this.ISDB.CellChangeReasonIncludes(this.m_run, ChangeReason.ValueChanged) && this.m_run.Value)
                this.m_isReanalysing.Value = false;
            
            //Check Transitions on Reanalyze and Results Complete
            if (this.ISDB.CellChangeReasonIncludes(this.m_reanalyze, ChangeReason.ValueChanged) && m_reanalyze.Value)
            {
                // Starting Reanalyzing
                this.m_isReanalysing.Value = true;
                for(int resultIndex = 0;resultIndex < m_resultsComplete.Length;resultIndex++)
                    m_resultsComplete[resultIndex] = false;
            }
            if (this.ISDB.CellChangeReasonIncludes(this.m_stopReanalyze, ChangeReason.ValueChanged))
            {
                this.m_isReanalysing.Value = false;
            }

            if (m_isReanalysing.Value)
            {
                bool resultsComplete = true;
                // A result without a producer counts as complete. A result with a producer updates
                // its flag only when its cell reports Change1 or Change2, and otherwise keeps its
                // last flag. Example: with two results, the first having no producer and the
                // second reporting complete, the re-analysis ends.
                for(int resultIndex = 0;resultIndex < m_results.Length;resultIndex++)
                {
                    ResultsCell resCell = m_results[resultIndex] as ResultsCell;
                    if (resCell.ProducerAvailable)
                    {
                        if (this.ISDB.CellChangeReasonIncludes(resCell, (ChangeReason.Change1 | ChangeReason.Change2)))
                            m_resultsComplete[resultIndex] = resCell.ResultsAreComplete;
                    }
                    else
                    {
                        m_resultsComplete[resultIndex] = true;
                    }
                    if (!m_resultsComplete[resultIndex])
                        resultsComplete = false;

                }
                if (resultsComplete)
                    this.m_isReanalysing.Value = false;
            }
        }

        private void UpdateStartAcquisition(Cell _cell)
        {
            // Start acquisition can go no higher than the stop value; UpdateStopAcquisition
            // mirrors this with the stop minimum. Example: setting stop to 5 makes 5 the start
            // maximum.
            if (this.ISDB.CellChangeReasonIncludes(this.m_stopAcquisition, ChangeReason.ValueChanged))
                this.m_startAcquisition.MaximumDecimal = this.m_stopAcquisition.ValueDecimal;
        }

        private void UpdateStopAcquisition(Cell _cell)
        {
            if (this.ISDB.CellChangeReasonIncludes(this.m_startAcquisition, ChangeReason.ValueChanged))
                this.m_stopAcquisition.MinimumDecimal = this.m_startAcquisition.ValueDecimal;
        }

        private void UpdateStartFrame(Cell _cell)
        {
            if (this.ISDB.CellChangeReasonIncludes(this.m_startAcquisition, ChangeReason.ValueChanged) ||
                this.ISDB.CellChangeReasonIncludes(this.m_stopAcquisition, ChangeReason.ValueChanged))
            {
                // The same value is computed here and in UpdateStopFrame from the same cells, so
                // either handler can set it for both.
                this.m_startStopAcqEqual = this.m_startAcquisition.ValueDecimal == this.m_stopAcquisition.ValueDecimal;
            }
            // With a single acquisition selected, the start frame is capped by the stop frame.
            // Across acquisitions it may go up to the number of frames per acquisition. Example:
            // acquisitions 3 to 3 with stop frame 4 cap the start frame at 4.
            if (this.ISDB.CellChangeReasonIncludes(this.m_stopFrame, ChangeReason.ValueChanged))
            {
                if (this.m_startStopAcqEqual)
                    this.m_startFrame.MaximumDecimal = this.m_stopFrame.ValueDecimal;
                else
                    this.m_startFrame.MaximumDecimal = this.m_acqHistoryProvider.NumberFastFramesPerAcquisition.ValueDecimal;
            }
        }

        private void UpdateStopFrame(Cell _cell)
        {
            if (this.ISDB.CellChangeReasonIncludes(this.m_startAcquisition, ChangeReason.ValueChanged) ||
                this.ISDB.CellChangeReasonIncludes(this.m_stopAcquisition, ChangeReason.ValueChanged))
            {
                this.m_startStopAcqEqual = this.m_startAcquisition.ValueDecimal == this.m_stopAcquisition.ValueDecimal;
            }
            // Mirrors UpdateStartFrame. Within one acquisition the stop frame's minimum is the
            // start frame; otherwise it is 1, because the stop frame then lies in a different
            // acquisition.
            if (this.ISDB.CellChangeReasonIncludes(this.m_startFrame, ChangeReason.ValueChanged))
            {
                if (this.m_startStopAcqEqual)
                    this.m_stopFrame.MinimumDecimal = this.m_startFrame.ValueDecimal;
                else
                    this.m_stopFrame.MinimumDecimal = 1;
            }
        }

        private void UpdateCurrentRecordSetId(Cell _cell)
        {
            // When the newest acquisition ID changes, its acquisition count is looked up. That
            // count and the newest frame ID then give the exact record set, which becomes the
            // current one.
            if (ISDB.ParameterChangeReasonIncludes(m_acqHistoryProvider.LatestAcquisitionID, ChangeReason.ValueChanged))
            {
                int mode;
                int flags;
                int fastFrameId;
                int reanalyzeAcquisitionCount;
                int retAcqCount;
                m_acqHistoryProvider.GetAcquisitionInformation((int)m_acqHistoryProvider.LatestAcquisitionID.ValueDecimal,
                    out mode, out flags, out reanalyzeAcquisitionCount, out fastFrameId, out retAcqCount);
                m_currentReanalyzeRecordsetId.ValueDecimal = (decimal)m_acqHistoryProvider.GetRecordSetId(retAcqCount,
                    (int)m_acqHistoryProvider.LatestFrameID.ValueDecimal, WhichRecordSetId.Exact);
            }
        }

        private void UpdateStart(Cell _cell)
        {
            // While paused, the start command is read-only; clearing pause makes it writable
            // again.
            if (this.ISDB.CellChangeReasonIncludes(this.m_pauseReanalyze, ChangeReason.ValueChanged))
                this.m_reanalyze.ReadOnly = (this.m_pauseReanalyze.Value);
        }

        private void UpdateReanalyseWhat(Cell _cell)
        {
            if (this.ISDB.CellChangeReasonIncludes(this.m_pauseReanalyze, ChangeReason.ValueChanged))
                this.m_reanalyseWhat.ReadOnly = this.m_pauseReanalyze.Value;
        }

        private void UpdateReanalysisPaused(Cell _cell)
        {
            if (this.ISDB.CellChangeReasonIncludes(this.m_run, ChangeReason.ValueChanged))
            {
                // Run starting clears pause; stopping run leaves pause as it is.
                if (this.m_run.Value)
                    this.m_pauseReanalyze.Value = false;
            }
        }

        private void UpdateReanalysisStop(Cell _cell)
        {
            if (this.ISDB.CellChangeReasonIncludes(this.m_run, ChangeReason.ValueChanged))
            {
                // Run starting always raises stop. Abort raises it only during a re-analysis that
                // is not paused.
                if (this.m_run.Value)
                    this.m_stopReanalyze.Value = true;
            }

            if (this.ISDB.CellChangeReasonIncludes(this.m_abort, ChangeReason.ValueChanged))
            {
                if (this.m_abort.Value && this.m_isReanalysing.Value && !m_pauseReanalyze.Value)
                    this.m_stopReanalyze.Value = true;
            }
        }
        public IBooleanParameter Run
        {
            get { return this.m_run; }
        }

        public IBooleanParameter Suspend
        {
            get { return this.m_suspend; }
        }

        public IBooleanParameter Resume
        {
            get { return this.m_resume; }
        }

        public IReadOnlyBooleanSetting Reanalysing
        {
            get { return this.m_isReanalysing; }
        }

        public IProvideAcquisitionHistory AcquisitionHistoryProvider
        {
            get { return this.m_acqHistoryProvider; }
        }

        public IBooleanParameter FreeRun
        {
            get { return this.m_freeRun; }
        }

        public IResultsCollectionParameter[] ResultsConsumedParameters
        {
            get { return this.m_results; }
        }

        public IMarkers Markers
        {
            get { return this.m_markers; }
        }

        public IStatusConditionsManager StatusManager
        {
            get { return this.m_statusConditionMgr; }
        }

        public IBooleanParameter Abort
        {
            get { return this.m_abort; }
        }

        public void ReAnalyze(ReanalysisSelection which)
        {
            // The selection and the start are written in one transaction, so the handlers reacting
            // to the start see the chosen selection.
            using (this.ISDB.BeginImplicitTransaction())
            {
                m_reanalyseWhat.Value = which;
                m_reanalyze.Value = true;
            }
        }

        public IBooleanParameter RefreshHardwareSettings
        {
            get { return this.m_updateSettings; }
        }

        public IBooleanParameter Start
        {
            get { return this.m_reanalyze; }
        }

        public IEnumParameter<ReanalysisSelection> ReanalyseWhat
        {
            get { return this.m_reanalyseWhat; }
        }

        public IBooleanParameter Stop
        {
            get { return this.m_stopReanalyze; }
        }

        public IBooleanParameter Paused
        {
            get { return this.m_pauseReanalyze; }
        }

        public INumericParameter CurrentRecordSetId
        {
            get { return this.m_currentReanalyzeRecordsetId; }
        }

        public void SetStart(int recordSetId)
        {
            // Maps a record set ID to its acquisition count and fast frame ID and makes them the
            // range start. Without a history provider nothing changes.
            if (m_acqHistoryProvider != null)
            {
                int mode, flags;
                int fastFrameId;
                int reanalyzeAcquisitionCount;
                int retAcqCount;
                this.m_acqHistoryProvider.GetAcquisitionInformation(recordSetId, out mode, out flags, out reanalyzeAcquisitionCount, out fastFrameId, out retAcqCount);
                this.m_startAcquisition.Value = retAcqCount;
                this.m_startFrame.Value = fastFrameId;
            }
        }

        public void SetStop(int recordSetId)
        {
            // Same lookup as SetStart, written to the stop bounds instead.
            if (m_acqHistoryProvider != null)
            {
                int mode, flags;
                int fastFrameId;
                int reanalyzeAcquisitionCount;
                int retAcqCount;
                this.m_acqHistoryProvider.GetAcquisitionInformation(recordSetId, out mode, out flags, out reanalyzeAcquisitionCount, out fastFrameId, out retAcqCount);
                this.m_stopAcquisition.Value = retAcqCount;
                this.m_stopFrame.Value = fastFrameId;
            }
        }

        public INumericParameter AcquisitionStart
        {
            get { return this.m_startAcquisition; }
        }

        public INumericParameter AcquisitionStop
        {
            get { return this.m_stopAcquisition; }
        }

        public INumericParameter FrameStart
        {
            get { return this.m_startFrame; }
        }

        public INumericParameter FrameStop
        {
            get { return this.m_stopFrame; }
        }

        public INumericParameter TimestampDecimalPlaces
        {
            get { return this.m_replayTimestampDecimalPlaces; }
        }

        public INumericParameter ReplaySpeed
        {
            get { return this.m_replaySpeed; }
        }

        public string GetTimestampStringStacked(int acquisitionId, int frameId)
        {
            // Both public forms share the private formatter; they differ only in the stacked
            // layout flag.
            return GetTimestampString(acquisitionId, frameId, true);
        }

        public string GetTimestampString(int acquisitionId, int frameId)
        {
            return GetTimestampString(acquisitionId, frameId, false);
        }

        private string GetTimestampString(int acquisitionId, int frameId, bool stacked)
        {
            string retval;
            // The history provider must be present and enabled. Otherwise the invalid timestamp is
            // formatted with zero decimal places.
            if (m_acqHistoryProvider != null && m_acqHistoryProvider.Enabled.Value)
            {
                TimeStamp timestamp = this.m_acqHistoryProvider.GetTimestamp(acquisitionId, frameId);
                retval = timestamp.ToString((int)m_replayTimestampDecimalPlaces.Value, stacked);
            }
            else
            {
                retval = TimeStamp.Invalid.ToString(0, stacked);
            }
            return retval;
        }

        public void SelectAll()
        {
            // Resets both ranges to cover all recorded history. Both helpers read the provider, so
            // it must already be set.
            SetupAcquisitionStartStop();
            SetupFrameStartStop();
        }

        public void GetCurrentAnalysis(out string indexText, out string timeStampText, out int acqIndex, out int fastFrameIndex)
        {
            // These defaults describe no current analysis: placeholder index text, an empty
            // timestamp, and indexes of -1.
            indexText = " ----- ";
            timeStampText = String.Empty;
            acqIndex = -1;        
            fastFrameIndex = -1;  

            int setId = (int)m_currentReanalyzeRecordsetId.ValueDecimal;
            // Record set IDs of 0 or less, including the initial -1, count as none. Example:
            // acquisition 3 in a mode above 0 at frame 7 gives the text 3:7, while mode 0 gives
            // just 3.
            if (m_acqHistoryProvider != null && setId > 0)
            {
                int mode, flags, reanalyzeAcquisitionCount;
                m_acqHistoryProvider.GetAcquisitionInformation(setId, out mode, out flags, out reanalyzeAcquisitionCount, out fastFrameIndex, out acqIndex);
                if (acqIndex >= 0)
                {
                    indexText = acqIndex + ((mode > 0) ? ":" + fastFrameIndex : String.Empty);
                    timeStampText = GetTimestampString(acqIndex, fastFrameIndex);
                }
            }
        }

        public INumericParameter MeasurementFrequency
        {
            // The measurement frequency and bandwidth are the center and range cells of the
            // frequency group. The start, stop and step size properties below reach the same
            // group.
            get { return m_freqCells.CenterCell; }
        }

        public INumericParameterEx MeasurementBandwidth
        {
            get { return m_freqCells.RangeCell; }
        }

        public IBooleanParameter SetMaximumRealtimeBandwidth
        {
            get { return this.m_maxRealtimeSpan; }
        }

        public INumericParameter MaxNonSpectrumMeasurementBandwidth
        {
            get { return this.m_maxNonSpectrumBW; }
        }

        public INumericParameter MeasurementStartFrequency
        {
            get { return m_freqCells.StartCell; }
        }

        public INumericParameter MeasurementStopFrequency
        {
            get { return m_freqCells.StopCell; }
        }

        public INumericParameter MeasurementFrequencyStepSize
        {
            get { return m_freqCells.StepSize; }
        }

        public bool EnableMeasurementFrequenciesStepsize
        {
            // Reads and writes the frequency group's automatic step size flag directly.
            get { return m_freqCells.AutoStepsize; }
            set { m_freqCells.AutoStepsize = value; }
        }

        public INumericParameter SpectrumCenterFrequency
        {
            get { return this.m_spectrumCF; }
        }

        public IBooleanParameter LockCenterFrequencyToMeasurementFrequency
        {
            get { return this.m_lockCFToMF; }
        }

        public IBooleanParameter LockSpanToMeasurementBandwidth
        {
            get { return this.m_lockSpanToMBW; }
        }

        public INumericParameter SpectrumSpan
        {
            get { return this.m_spectrumSpan; }
        }

        public INumericParameter RFReferenceLevel
        {
            get { return this.m_refLevel; }
        }

        public INumericParameter TimeAxisOffset
        {
            // The time axis properties hand out the cells of the time scale group.
            get { return this.m_timeScaleCells.StartCell; }
        }

        public INumericParameter TimeAxisScale
        {
            get { return this.m_timeScaleCells.ScaleCell; }
        }

        public IBooleanParameter ResetTimeScale
        {
            get { return this.m_timeScaleCells.ResetScaleCell; }
        }

        public IAxisWindow TimeAxisWindow
        {
            get { return this.m_timeScaleCells.TimeAxisWindow; }
        }

        public IEnumParameter<AnalysisPowerUnits> PowerUnits
        {
            get { return this.m_powerUnits; }
        }

        public IEnumParameter<AnalysisPhaseUnits> PhaseUnits
        {
            get
            {
                return this.m_phaseUnits;
            }
        }

        public IAnalysisTimingParameters AnalysisTiming
        {
            get
            {
                return this.m_timingCells;
            }
        }

        public IAnalysisHIParameters AnalysisHIParameters
        {
            get { return this.m_hiParams; }
        }

        public IBooleanParameter IQAutoSave
        {
            get { return this.m_iqAutoSave; }
        }

        public IBooleanParameter DumpParametersAndData
        {
            get { return this.m_dumpParamsData; }
        }

        public ISearchSystem SearchSystem
        {
            get { return m_searchSystem; }
        }

        public IExternalCorrections ExternalCorrections
        {
            get { return m_externalCorrections; }
        }

        public void AddMeasurement(IMeasurementInternal measurement)
        {
            // Measurement changes go to the timing cells first, and then the search dependencies
            // refresh their sources.
            m_timingCells.AddMeasurement(measurement);
            m_searchDependencies.UpdateSources();
        }

        public void RemoveMeasurement(IMeasurementInternal measurement)
        {
            m_timingCells.RemoveMeasurement(measurement);
            m_searchDependencies.UpdateSources();
        }

        public void SetDataSource(IDataSource source)
        {
            m_timingCells.SetDataSource(source);
            // The data source's parent is attached only if it is an acquisition source. Any other
            // parent gives null, which SetupSourceDependencies ignores.
            SetupSourceDependencies(source.ParentSource as IAcquisitionSourceInternal);
        }

        public void PrimaryMeasurementChanged(IMeasurementInternal primaryMeasurement)
        {
            m_timingCells.PrimaryMeasurementChanged(primaryMeasurement);
        }

        public void SetAcquisitionHistoryProvider(IProvideAcquisitionHistory provider)
        {
            // Passing null leaves the field null, so a later call can still set a provider. Once a
            // provider is set, later calls are ignored.
            if (m_acqHistoryProvider == null)
            {
                //set only once
                m_acqHistoryProvider = provider;
                if (m_acqHistoryProvider != null)
                {
                    using (ISDB.BeginImplicitTransaction())
                    {
                        // Setup dependencies for acquisition history
                        base.MakeDependentOn(m_acqHistoryProvider.NumberAcquisitions);
                        base.MakeDependentOn(m_acqHistoryProvider.NumberFastFramesPerAcquisition);
                        m_currentReanalyzeRecordsetId.MakeDependentOn(m_acqHistoryProvider.LatestAcquisitionID);
                    }
                }
            }
        }

        internal void SetupSourceDependencies(IAcquisitionSourceInternal source)
        {
            // Only the first non-null source is taken, even when it has no RF settings for this
            // analysis.
            if (m_acqSource == null && source != null)
            {
                m_acqSource = source;
                m_rfSrcSettings = source.GetSourceSettingsObject(this.m_analysis.ID) as IRFInputSourceSettings;

                if (m_rfSrcSettings != null)
                {
                    this.RemoveChild(m_refLevelLink);
                    m_refLevelLink = null;
                    // The reference level follows the source's reference level value and limits.
                    m_refLevelLink = new LinkCell(this.ISDB, "TrackRefLevelRange", m_refLevel, this.m_rfSrcSettings.ReferenceLevel, LinkCell.TrackWhat.Value | LinkCell.TrackWhat.Minimum | LinkCell.TrackWhat.Maximum);
                    base.AddChild(m_refLevelLink);

                    // The measurement frequency keeps to the source's range, but its value is the
                    // one the displays are set up at and their proxies bring to the source, not one
                    // taken back from it (a Spectrum wider than one acquisition tunes the source to
                    // each of its steps).
                    this.RemoveChild(m_cfLink);
                    m_cfLink = null;
                    m_cfLink = new LinkCell(this.ISDB, "TrackCFRange", m_freqCells.CenterCell, this.m_rfSrcSettings.CenterFrequency, LinkCell.TrackWhat.Minimum | LinkCell.TrackWhat.Maximum);
                    base.AddChild(m_cfLink);

                    // The measurement bandwidth keeps to the source's span range; Update takes a narrower or a grown value.
                    this.RemoveChild(m_spanLink);
                    m_spanLink = null;
                    m_spanLink = new LinkCell(this.ISDB, "TrackSpanRange", m_freqCells.RangeCell, this.m_rfSrcSettings.Span, LinkCell.TrackWhat.Minimum | LinkCell.TrackWhat.Maximum);
                    base.AddChild(m_spanLink);
                    // Update watches the source span, and m_sourceSpan starts at the current span
                    // as the baseline for the grown-span test.
                    MakeDependentOn(this.m_rfSrcSettings.Span as NumericCell);
                    m_sourceSpan = this.m_rfSrcSettings.Span.Value;

                    // The external corrections receive the same source settings.
                    this.m_externalCorrections.SourceSettings = this.m_rfSrcSettings;
                }
            }
        }

        private void SetNonLogIncrementPolicies()
        {
            m_refLevel.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrFixed);
            m_refLevel.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);

            m_refLevel.SetIncrementSize(IncrementPolicySet.Coarse, 1, UnitsType.dBm);
            m_refLevel.SetIncrementSize(IncrementPolicySet.Fine, .1, UnitsType.dBm);
        }

        private void SetLogIncrementPolicies()
        {
            m_refLevel.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);
            m_refLevel.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Incr125);

            m_refLevel.SetIncrementSize(IncrementPolicySet.Coarse, 10, UnitsType.dBm);
            m_refLevel.SetIncrementSize(IncrementPolicySet.Fine, 1, UnitsType.dBm);
        }

        private bool DontChangeRunState(SaveSubset restoreWhat)
        {
            // if restoring present state (full state or app state gotton from document)
            // then dont change our current setting to inactive (we do this when we restore factory
            // settings, by default our state is inactive, and by definition the analysis has stopped,
            // when the instrument boots but we don't want to be in this state yet and the restore is long
            // over)
            // and if doing a system restore (ie system boot up) then do not change running state
            // which is what we want since we don't want to be running after we restore at startup anyway
            bool appWasRestored = ((restoreWhat & SaveSubset.SavedSetup) != 0) || ((restoreWhat & SaveSubset.ApplicationSetup) != 0);
            // Example: restoring ApplicationSetup returns true, and so does any restore during
            // system startup. A restore with neither setup flag after startup returns false, and
            // the run state is then handled normally.
            bool started = ((IRSASystemInternal)RSASystem.System).SystemStartupInProgress;

            return appWasRestored || started;
        }

        private void SetupAcquisitionStartStop()
        {
            // At least one acquisition is assumed so the range is never empty: a count of 0 gives
            // 1..1, and a count of 12 gives start 1 and stop 12. The maxima are set before the
            // values so the new values fit the range.
            int numAcquisitions = Math.Max((int)m_acqHistoryProvider.NumberAcquisitions.Value, 1);
            m_startAcquisition.Maximum = numAcquisitions;
            m_startAcquisition.Value = 1;
            m_stopAcquisition.Maximum = numAcquisitions;
            m_stopAcquisition.Value = numAcquisitions;
        }

        private void SetupFrameStartStop()
        {
            // The frame maxima are at least 1. The values come from the oldest and latest frame
            // IDs the provider reports.
            int numFrames = Math.Max((int)m_acqHistoryProvider.NumberFastFramesPerAcquisition.Value, 1);
            m_startFrame.Maximum = numFrames;
            m_stopFrame.Maximum = numFrames;

            m_startFrame.Value = (int)m_acqHistoryProvider.OldestFrameId.ValueDecimal;
            m_stopFrame.Value = (int)m_acqHistoryProvider.LatestFrameID.ValueDecimal;
        }

        /// <summary>
        /// Wraps a marker x domain. Units, description, ID and formatting come from the inner
        /// domain, and each subclass supplies where a new marker is placed by default.
        /// </summary>
        private abstract class MarkerDomainBase : IXDomainDescription
        {
            private IXDomainDescription innerDomain;

            public abstract double DefaultValue { get; }

            public MarkerDomainBase(IXDomainDescription innerDomain)
            {
                this.innerDomain = innerDomain;
            }

            public UnitsType Units
            {
                get { return innerDomain.Units; }
            }

            public string Description
            {
                get { return innerDomain.Description; }
            }

            public int DomainID
            {
                get { return innerDomain.DomainID; }
            }

            public string[] ToStrings(double val)
            {
                return innerDomain.ToStrings(val);
            }

            /// <summary>
            /// Equality is by domain ID against any IXDomainDescription, so a wrapper equals its
            /// inner domain and any other domain with the same ID. The hash is taken from the inner
            /// domain.
            /// </summary>
            public override bool Equals(object obj)
            {
                IXDomainDescription rhs = obj as IXDomainDescription;
                return rhs != null && rhs.DomainID == DomainID;
            }

            public override int GetHashCode()
            {
                return innerDomain.GetHashCode();
            }
        }

        private class MarkerFrequencyDomain : MarkerDomainBase
        {
            private INumericParameter measurementFrequency;
            public MarkerFrequencyDomain(IXDomainDescription innerDomain, INumericParameter measurementFrequency) : base(innerDomain)
            {
                this.measurementFrequency = measurementFrequency;
            }

            /// <summary>
            /// New frequency markers default to the measurement frequency.
            /// </summary>
            public override double DefaultValue
            {
                get
                {
                    return measurementFrequency.Value;
                }
            }
        }

        private class MarkerTimeDomain : MarkerDomainBase
        {
            private IAnalysisTimingParameters timingParameters;
            public MarkerTimeDomain(IXDomainDescription innerDomain, IAnalysisTimingParameters timingParameters)
                : base(innerDomain)
            {
                this.timingParameters = timingParameters;
            }

            /// <summary>
            /// New time markers default to the middle of the analysis window. Example: an offset of
            /// 0.001 s and a length of 0.01 s give 0.006 s.
            /// </summary>
            public override double DefaultValue
            {
                get
                {
                    double offset = timingParameters.Offset.Value;
                    double length = timingParameters.LengthActual.Value;
                    return offset + length / 2;
                }
            }
        }

        private class MarkerAmplitudeDomain : MarkerDomainBase
        {
            private INumericParameter refLevel;
            public MarkerAmplitudeDomain(IXDomainDescription innerDomain, INumericParameter refLevel)
                : base(innerDomain)
            {
                this.refLevel = refLevel;
            }

            /// <summary>
            /// New amplitude markers default to the reference level.
            /// </summary>
            public override double DefaultValue
            {
                get
                {
                    return refLevel.Value;
                }
            }
        }

        /// <summary>
        /// Reference level cell whose outgoing decimal and double values are rounded by the two
        /// formatters to six significant digits.
        /// </summary>
        private class ReflevelCell : NumericCell
        {
            FormattedDoubleNumber m_doubleFormatter = new FormattedDoubleNumber();
            FormattedDecimalNumber m_decimalFormatter = new FormattedDecimalNumber();

            public ReflevelCell(InstrumentStateDatabase db, string name, decimal initVal, decimal defVal)
                :base(db, name, initVal, defVal)
            {
                m_doubleFormatter.RoundingMode = RoundMode.Significant;
                m_doubleFormatter.NumberDigits = 6;

                m_decimalFormatter.RoundingMode = RoundMode.Significant;
                m_decimalFormatter.NumberDigits = 6;
            }

            /// <summary>
            /// Example: -12.3456789 comes out rounded to six significant digits.
            /// </summary>
            protected override decimal RoundOutDecimal(decimal val)
            {
                return m_decimalFormatter.RoundNumber(val);
            }

            protected override double RoundOutDouble(double val)
            {
                return m_doubleFormatter.RoundNumber(val);
            }
        }
    }
}
