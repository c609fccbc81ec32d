/*
 * Adds a ShortArray constructor that sizes a new buffer to the source's count and copies each
 * element by index.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public partial class ShortArray
    {
        /// <summary>A copy of source.</summary>
        public ShortArray(RSAArray<short> source)
            : base(source.Count)
        {
            Count = source.Count;
            for (int i = 0; i < source.Count; i++)
            {
                this[i] = source[i];
            }
        }
    }
}
