/*
 * Enum-selection control for SignalPathSelection values, with no added behaviour.
 */
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class SignalPathSelectionControl : EnumControl<SignalPathSelection> { }
}
