/*
 * Minimal read-write boolean with a ValueChanged event and no parameter metadata.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System;

    public interface IBooleanSetting
    {
        bool Value {get; set;}

        event System.EventHandler ValueChanged;
    }
}
