using System.Collections.Generic;

namespace Zalrotor.RF.RSA.Shared
{
    public partial class RSAArray<T>
    {
        /// <summary>An array holding the given items, in order.</summary>
        public RSAArray(IEnumerable<T> items)
            : this(0)
        {
            AddRange(items);
        }

        /// <summary>Appends the items at the end.</summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                Count = Count + 1;
                this[Count - 1] = item;
            }
        }
    }
}
