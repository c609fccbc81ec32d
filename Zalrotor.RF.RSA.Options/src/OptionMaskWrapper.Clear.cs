namespace Zalrotor.RF.RSA.Options
{
    public partial class OptionMaskWrapper
    {
        /// <summary>
        /// Makes a mask with all option bits cleared.
        /// </summary>
        public unsafe OptionMaskWrapper()
        {
            Mask = OptionMask.Create();
        }
    }
}
