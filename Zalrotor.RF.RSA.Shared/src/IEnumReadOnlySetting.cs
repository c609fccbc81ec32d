/*
 * Read-only enum value plus a Range array, each with its own change event.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System;

    public interface IEnumReadOnlySetting<T>
    {
        T Value { get; }
        T[] Range { get; }

        event EventHandler ValueChanged;
        event EventHandler RangeChanged;
    }
}
