/*
 * Looks up analysis instances and measurements either by Identifier or by analysis type plus index
 * within that type. It also builds measurement views, reports save and recall trace file
 * extensions, and runs save, restore, default and export over a SaveSubset.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System.Xml;

    public interface IAnalysisPlugins
    {
        RSAView CreateMeasurementView(
            Identifier analysisIdentifier,
            string measurementIdentifier,
            int viewIdentifier);
        IAnalysis GetAnalysisInstance(Identifier identifier);
        /// <summary>
        /// An analysis can be addressed by its Identifier or by its type string and indexInType,
        /// and GetMeasurement below offers both forms as well.
        /// </summary>
        IAnalysis GetAnalysisInstance(string analysisType, int indexInType);
        IMeasurement GetMeasurement(Identifier analysisId, string measurementId);
        IMeasurement GetMeasurement(string analysisType, int indexInType, string measurementId);
        string GetSaveTraceFileExtension(Identifier analysisId, string measurementId);
        string GetRecallTraceFileExtension(Identifier analysisId);

        void Save(XmlWriter writer, SaveSubset saveWhat);
        void Restore(XmlReader reader, SaveSubset restoreWhat);
        void Default(SaveSubset defaultWhat);
        void Export(
            string fileName,
            SaveSubset exportWhat,
            ExportFormat format);

        IAnalysisMeasurementsInformation GetAnalysisInformation(string analysisType);
        IAnalysisMeasurementsInformation[] AvailableAnalyses { get; }
        Identifier[] InstantiatedAnalyses { get; }
        Identifier ActiveAnalysis { get; set; }
    }
}
