/*
 * Extends the public measurement interface with lifecycle and data calls. These cover
 * initialization, creation and activation completion, adding and removing acquisition sources,
 * setup, processing records or whole record sets, and stop-state transitions. It also covers
 * reanalysis flags and save, restore, default and export. Change events announce shifts in setup,
 * analysis length, minimum offset, acquisitions needed and data sources used.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System;
    using System.Xml;

    /// <summary>
    /// Used internally by the Analysis to communicate with the individual
    /// measurements.
    /// </summary>
    public interface IMeasurementInternal : IMeasurement, IDisposable
    {
        int NumberAcquisitionsNeeded { get; }
        IMarkerTrace[] Traces { get; }
        double AnalysisLength { get; }
        double MinimumAnalysisOffset { get; }

        bool Primary { get; set; }

        string SaveTraceFileExtension { get; }
        string RecallTraceFileExtension { get; }
        
        /// <summary>
        /// One call sets both reanalysis flags, which are read back separately through Reanalyzing
        /// and ReanalyzingPaused.
        /// </summary>
        void SetReanalyzing(bool reanalysisActive, bool reanalysisPaused);

        bool Reanalyzing { get; }
        bool ReanalyzingPaused { get; }

        void Initialize(IAnalysis analysis);

        void CreationComplete();
        /// <summary>
        /// This method is called by the analysis when it is activated after a change.
        /// This allows measurements that spawn overview measurements to
        /// activate them as needed.
        /// </summary>
        void ActivationComplete();

        /// <summary>
        /// Sources are added together with ISourceSettings but removed by the source alone.
        /// </summary>
        void AddSource(IAcquisitionSourceInternal source,
            ISourceSettings settings);

        void RemoveSource(IAcquisitionSourceInternal source);

        DataSourceInstance[] DataSourcesUsed { get; }

        void Setup();
        void SetupComplete();
        /// <summary>
        /// Both processing calls name the data source by type string and index and return a
        /// ProcessDataResult. Only this per-record call takes singleShotMode and sets
        /// lastInRecordSet.
        /// </summary>
        ProcessDataResult ProcessRecord(string dataSourceType,
            int dataSourceIndex,
            IRecordSetCollection recordSets,
            IRecordInformation recordInfo,
            bool singleShotMode,
            out bool lastInRecordSet);
        ProcessDataResult ProcessRecordSet(string dataSourceType,
            int dataSourceIndex,
            IRecordSetCollection recordSets,
            IRecordInformation recordSetInfo);

        void SetupForNextMultiAcquisition();
        void ClearResults();

        void Abort();
        void EnteringStoppedState();
        void LeavingStoppedState(bool resuming);
        void InitializeStopState(bool stop);

        void Save(XmlWriter writer, SaveSubset saveWhat);
        void Restore(XmlReader reader, SaveSubset restoreWhat);
        void Default(SaveSubset defaultWhat);
        /// <summary>
        /// Reports success as a bool and hands back a title and the exported content as a byte
        /// array through out parameters.
        /// </summary>
        bool Export(ExportWhat what, ExportFormat format,
            out string title, out byte[] export);

        event EventHandler SetupChanged;
        event EventHandler SetupChangedSetupAndReanalysis;

        event EventHandler AnalysisLengthChanged;
        event EventHandler MinimumAnalysisOffsetChanged;
        event EventHandler NumberAcquisitionsNeededChanged;
        event EventHandler DataSourcesUsedChanged;
    }
}
