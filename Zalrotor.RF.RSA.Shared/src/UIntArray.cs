/*
 * A buffer of uint values over RSAArray, created empty or with an initial capacity.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>Unsigned int buffer.</summary>
    [Serializable]
    public partial class UIntArray : RSAArray<uint>
    {
        public UIntArray() { }
        public UIntArray(int capacity) : base(capacity) { }
    }
}
