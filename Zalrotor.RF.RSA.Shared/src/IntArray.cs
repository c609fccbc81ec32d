/*
 * An int buffer built on RSAArray<int>, with default and capacity constructors.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>Int buffer.</summary>
    [Serializable]
    public partial class IntArray : RSAArray<int>
    {
        public IntArray() { }
        public IntArray(int capacity) : base(capacity) { }
    }
}
