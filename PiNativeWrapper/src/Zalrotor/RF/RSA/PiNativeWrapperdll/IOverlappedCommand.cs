/*
 * Lets callers start an overlapped command's wait or abort it.
 */
namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public interface IOverlappedCommand
    {
        void StartWait();
        void AbortWait();
    }
}
