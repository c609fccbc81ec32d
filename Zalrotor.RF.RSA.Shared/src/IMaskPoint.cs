/*
 * One mask point with X and Y numeric parameters and a Selected flag.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IMaskPoint
    {
        INumericParameter X { get; }
        INumericParameter Y { get; }
        bool Selected { get; }
    }
}
