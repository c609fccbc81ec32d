namespace Zalrotor.RF.RSA.Shared
{
    public partial class IntArray
    {
        /// <summary>Copies the elements of source over the first source.Count elements of this array.</summary>
        public void CopyFrom(RSAArray<int> source)
        {
            for (int i = 0; i < source.Count; i++)
            {
                this[i] = source[i];
            }
        }
    }
}
