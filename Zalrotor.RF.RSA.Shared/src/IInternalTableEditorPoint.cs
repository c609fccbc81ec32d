/*
 * One editable point with X, Y and Z numeric parameters and a read-only Selected flag.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IInternalTableEditorPoint
    {
        INumericParameter X { get; }
        INumericParameter Y { get; }
        INumericParameter Z { get; }
        bool Selected { get; }
    }
}
