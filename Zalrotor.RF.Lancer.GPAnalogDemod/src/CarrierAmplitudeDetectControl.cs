/*
 * Specializes the generic EnumControl for CarrierAmplitudeDetect values, adding no members.
 */
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
	public class CarrierAmplitudeDetectControl : EnumControl<CarrierAmplitudeDetect>
	{
		public CarrierAmplitudeDetectControl()
		{ }
	}
}
