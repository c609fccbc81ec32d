/*
 * Implemented by types that add their PI grammar when asked.
 */
namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public interface IPiGrammar
    {
        void AddPIGrammar();
    }
}
