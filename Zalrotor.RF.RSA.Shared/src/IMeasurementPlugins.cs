/*
 * Mirrors IMeasurementFactory's per-analysis state, creation, view and save, restore and default
 * calls. It lists AvailableMeasurementViews instead and has no Name, Initialize or Dispose.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System.Xml;

    public interface IMeasurementPlugins
    {
        IMeasurementViewInformation[] AvailableMeasurementViews { get; }

        void CreateState(Identifier analysisId);
        void DisposeState(Identifier analysisId);

        IMeasurementInternal CreateMeasurement(IAnalysis analysis,
            string measurementIdentifier);

        RSAView CreateMeasurementView(IMeasurement measurement,
            int viewIdentifier);


        void Save(Identifier analysisId, XmlWriter writer, SaveSubset saveWhat);
        void Restore(Identifier analysisId, XmlReader reader, SaveSubset restoreWhat);
        void Default(Identifier analysisId, SaveSubset defaultWhat);

    }
}
