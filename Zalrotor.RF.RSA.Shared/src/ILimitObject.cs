/*
 * Exposes a single LimitValue typed as object, so callers must cast it.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface ILimitObject
    {
        object LimitValue { get; }
    }
}
