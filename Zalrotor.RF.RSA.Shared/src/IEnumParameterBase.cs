/*
 * Non-generic side of an enum parameter, reading and writing its value as a string.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using Zalrotor.RF.Lancer;

    public interface IEnumParameterBase : IParameter, IDisposed2, IDefaultable
    {
        string ValueString { get; set; }
        SetVal SetValueString(string val);
    }
}
