/*
 * Front panel control with start and stop monitoring and seven settable LED flags. A write-only
 * MessageDispatchDelegate can be assigned but not read back.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IFrontPanelDriver
    {
        void StartMonitor();
        void StopMonitor();
        bool AcquireLED { get; set; }
        bool AnalysisLED { get; set; }
        bool DisplaysLED { get; set; }
        bool RunLED { get; set; }
        bool SettingsLED { get; set; }
        bool TouchLED { get; set; }
        bool TriggerLED { get; set; }
        MessageDispatchDelegate MessageDispatcher { set; }

    }
}
