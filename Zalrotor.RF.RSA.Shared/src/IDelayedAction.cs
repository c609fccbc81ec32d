/*
 * Single Completed callback with no arguments and no result.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IDelayedAction
    {
        void Completed();
    }
}
