/*
 * Enum-typed parameter combining the settable and read-only enum settings with the string-based
 * base. Its new Value hides the inherited ones, and the ToString overloads format an attribute,
 * the current value or a given value, optionally abbreviated.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using Zalrotor.RF.Lancer;

    public interface IEnumParameter<T> : IEnumSetting<T>, IEnumReadOnlySetting<T>, IEnumParameterBase, IParameter, IDisposed2, IDefaultable
    {
        new T Value { get; set; }
        T DefaultValue { get; }
        string ToString(EnumParameterAttribute whichAttribute);
        string ToString();
        string ToString(T val);
        string ToString(T val, bool abbreviation);
    }
}
