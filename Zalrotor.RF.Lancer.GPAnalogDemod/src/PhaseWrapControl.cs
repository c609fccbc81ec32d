using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Instrument Framework will automatically create an instance of this control when the corresponding parameter ( <see cref="PhaseWrap"/> )
    /// is added to a user control.
    /// </summary>
    public class PhaseWrapControl : RSA.HI.EnumControl<PhaseWrap>
    {
    }
}
