/*
 * Disposable factory that lists supported measurement views and is initialized with an IRSASystem.
 * It offers per-analysis CreateState and DisposeState keyed by Identifier, creates measurements
 * and their views, and saves, restores and defaults by analysis Identifier and SaveSubset.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    using System.Xml;

    public interface IMeasurementFactory : IDisposable
    {
        IMeasurementViewInformation[] SupportedMeasurementViews { get; }
        string Name { get; }

        void CreateState(Identifier analysisId);
        void DisposeState(Identifier analysisId);
        void Initialize(IRSASystem system);
        IMeasurementInternal CreateMeasurement(IAnalysis analysis,
            string measurementIdentifier);
        RSAView CreateMeasurementView(IMeasurement measurement, int viewIdentifier);

        void Save(Identifier analysisId, XmlWriter writer, SaveSubset saveWhat);
        void Restore(Identifier analysisId, XmlReader reader, SaveSubset restoreWhat);
        void Default(Identifier analysisId, SaveSubset defaultWhat);
    }
}
