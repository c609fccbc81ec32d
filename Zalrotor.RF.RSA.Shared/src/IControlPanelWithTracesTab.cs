/*
 * One call, ShowTraceTab, with no arguments and no result.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IControlPanelWithTracesTab
    {
        void ShowTraceTab();
    }
}
