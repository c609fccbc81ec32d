/*
 * Enum-selection control for RBW_WindowType values, with no added behaviour.
 */
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class RBW_WindowTypeControl : EnumControl<RBW_WindowType> { }
}
