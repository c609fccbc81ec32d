/*
 * Invokes delegates with arguments, either returning the result or discarding it through
 * BlindInvoke, and exposes an integer ID.
 */
using System;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public interface IPIClient
    {
        object Invoke(Delegate d, object[] args);
        void BlindInvoke(Delegate d, object[] args);
        int ID
        {
            get;
        }
    }
}
