using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public partial class ScaleControl
    {
        /// <summary>Binds the horizontal controls with the offset editable.</summary>
        public void SetHorizParameters(INumericParameter offset, INumericParameter scale, IBooleanParameter resetScale)
        {
            SetHorizParameters(offset, scale, resetScale, true);
        }
    }
}
