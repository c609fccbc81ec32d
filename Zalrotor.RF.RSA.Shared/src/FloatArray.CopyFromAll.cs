namespace Zalrotor.RF.RSA.Shared
{
    public partial class FloatArray
    {
        /// <summary>
        /// Makes this array a copy of the source (same count and values).
        /// </summary>
        public void CopyFrom(FloatArray source)
        {
            Count = source.Count;
            CopyFrom(source, source.Count);
        }
    }
}
