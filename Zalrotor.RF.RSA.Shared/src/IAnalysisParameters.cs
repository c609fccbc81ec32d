/*
 * Exposes an analysis's controls as parameter objects. These are boolean parameters for run,
 * suspend, resume, abort, hardware refresh and free run, a read-only reanalysing setting, markers
 * and a status manager, plus ReAnalyze taking a ReanalysisSelection.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using Zalrotor.RF.Lancer;

    public interface IAnalysisParameters
    {
        IBooleanParameter Run { get; }
        IBooleanParameter Suspend { get; }
        IBooleanParameter Resume { get; }
        IBooleanParameter Abort { get; }
        IBooleanParameter RefreshHardwareSettings { get; }
        IReadOnlyBooleanSetting Reanalysing { get; }
        IProvideAcquisitionHistory AcquisitionHistoryProvider { get; }
        IBooleanParameter FreeRun { get; }
        IResultsCollectionParameter[] ResultsConsumedParameters { get; }

        IMarkers Markers { get; }

        void ReAnalyze(ReanalysisSelection which);
        IStatusConditionsManager StatusManager { get; }
    }
}
