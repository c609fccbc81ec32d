/*
 * Extends IAnalysisPlugins with calls that change the set of analyses. These create and remove
 * analyses, connect and disconnect acquisition sources, add and remove measurements, name the
 * primary measurement and fetch per-type configuration.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using Zalrotor.RF.Lancer;

    public interface IAnalysisPluginsInternal : IAnalysisPlugins
    {
        IAnalysisInternal CreateAnalysis(
            string analysisType,
            Identifier identifier,
            int index,
            RestoreInstructions restoreInstructions,
            string initParam);
        /// <summary>
        /// Takes the same Identifier and RestoreInstructions types that CreateAnalysis takes, but
        /// returns a bool rather than an analysis object.
        /// </summary>
        bool FinishCreateAnalysis(
            Identifier identifier,
            RestoreInstructions restoreInstructions);
        void RemoveAnalysis(Identifier identifier, SaveType saveType);
        void ConnectAcquisitionSource(
            Identifier analysisId,
            IAcquisitionSourceInternal src);
        void DisconnectAcquisitionSource(
            Identifier analysisId,
            IAcquisitionSourceInternal src);
        /// <summary>
        /// AddMeasurement and RemoveMeasurement both take a MeasurementAddRemoveRequest and return
        /// an Identifier, and only adding has a makePrimary flag.
        /// </summary>
        Identifier AddMeasurement(
            Identifier analysisId,
            MeasurementAddRemoveRequest request,
            bool makePrimary);
        Identifier RemoveMeasurement(
            Identifier analysisId,
            MeasurementAddRemoveRequest request);


        void NewPrimaryMeasurement(
            Identifier analysisId,
            string primaryMeasurementIdentifier);

        /// <summary>
        /// Write-only: the delegate can be set but not read back through this interface.
        /// </summary>
        AnalysisPluginStateCreateDelegate PluginStateCreate { set; }

        IAnalysisConfiguration GetConfiguration(string analysisType);
    }
}
