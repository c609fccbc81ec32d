using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public partial class OffsetScaleCells
    {
        /// <summary>Units and number format of the scale (scaleUnits) and of the offset, bottom and top (offsetUnits).</summary>
        public void SetNumericDisplayAttributes(UnitsType scaleUnits, UnitsType offsetUnits, MetricPrefix prefix, RoundMode mode, int digits)
        {
            m_scale.SetNumericDisplayAttributes(scaleUnits, prefix, mode, digits);
            m_offset.SetNumericDisplayAttributes(offsetUnits, prefix, mode, digits);
            m_bottom.SetNumericDisplayAttributes(offsetUnits, prefix, mode, digits);
            m_top.SetNumericDisplayAttributes(offsetUnits, prefix, mode, digits);
        }
    }
}
