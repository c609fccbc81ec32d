/*
 * Receives notice when an overlapped command's wait starts and ends.
 */
namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public interface IOverlappedCmdWaitTarget
    {
        void StartWait(IOverlappedCommand olc);

        void EndWait(IOverlappedCommand olc);
    }
}
