/*
 * Exposes a Disposed flag and a Disposed2 event, and the parameter interfaces inherit it.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System;

    public interface IDisposed2
    {
        bool Disposed { get; }

        event EventHandler Disposed2;
    }
}
