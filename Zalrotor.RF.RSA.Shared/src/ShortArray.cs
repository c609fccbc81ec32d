/*
 * A buffer of short values over RSAArray, created empty or with an initial capacity.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>Short buffer.</summary>
    [Serializable]
    public partial class ShortArray : RSAArray<short>
    {
        public ShortArray() { }
        public ShortArray(int capacity) : base(capacity) { }
    }
}
