/*
 * Adds a setter to Value and a SetValue returning SetVal.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using Zalrotor.RF.Lancer;

    public interface IEnumSetting<T> : IEnumReadOnlySetting<T>
    {
        new T Value { get; set; }
        SetVal SetValue(T val);
    }
}
