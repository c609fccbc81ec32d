/*
 * Boolean parameter that adds a writable Value, a DefaultValue and a SetValue returning SetVal to
 * the read-only boolean parameter.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using Zalrotor.RF.Lancer;

    public interface IBooleanParameter : IReadOnlyBooleanParameter, IParameter, IDisposed2, IDefaultable
    {
        bool Value { get; set; }
        bool DefaultValue { get; }
        SetVal SetValue(bool val);
        string ToString(BooleanAttribute whichAttribute);
        string ToString();
    }
}
