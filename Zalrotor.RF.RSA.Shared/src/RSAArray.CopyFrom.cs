namespace Zalrotor.RF.RSA.Shared
{
    public partial class FloatArray
    {
        /// <summary>Copies the first count values of source to the start of this array.</summary>
        public void CopyFrom(FloatArray source, int count)
        {
            for (int k = 0; k < count; k++)
            {
                this[k] = source[k];
            }
        }
    }
}
