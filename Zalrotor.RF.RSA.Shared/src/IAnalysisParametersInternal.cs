/*
 * Setter-style calls that connect analysis parameters to an IDataSource, an acquisition history
 * provider and IMeasurementInternal objects, with a separate call naming the primary measurement.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using Zalrotor.RF.Lancer;
    
    public interface IAnalysisParametersInternal
    {
        void SetDataSource(IDataSource source);
        void AddMeasurement(IMeasurementInternal measurement);
        void RemoveMeasurement(IMeasurementInternal measurement);
        void PrimaryMeasurementChanged(IMeasurementInternal primaryMeasurement);

        void SetAcquisitionHistoryProvider(IProvideAcquisitionHistory provider);
    }
}
