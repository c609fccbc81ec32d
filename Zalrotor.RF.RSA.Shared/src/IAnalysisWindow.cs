/*
 * Single call, OpenMeasurementControlPanel, with no arguments and no result.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IAnalysisWindow
    {
        void OpenMeasurementControlPanel();

    }
}
