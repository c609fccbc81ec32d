/*
 * One method, ResetToDefaults, which the parameter and marker interfaces inherit.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IDefaultable
    {
        void ResetToDefaults();
    }
}
