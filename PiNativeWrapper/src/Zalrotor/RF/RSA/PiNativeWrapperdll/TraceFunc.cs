/*
 * Callback that takes one trace message string and returns nothing.
 */
using System;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public delegate void TraceFunc(String msg);
}
