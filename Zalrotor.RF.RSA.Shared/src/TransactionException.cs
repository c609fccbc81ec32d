/*
 * Application exception type with an optional message, adding no members.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    public class TransactionException : ApplicationException
    {
        public TransactionException() { }
        public TransactionException(string msg)
            : base(msg) { }
    }
}
