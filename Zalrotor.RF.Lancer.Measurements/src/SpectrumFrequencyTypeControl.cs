/*
 * Enum-selection control for FrequencyControlsType values, with no added behaviour.
 */
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class SpectrumFrequencyTypeControl : EnumControl<FrequencyControlsType> { }
}
