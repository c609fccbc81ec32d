/*
 * Provides a selector control for AudioDemodFrequencyControl values and adds nothing to its
 * generic base.
 */
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements 
{
	public class AudioDemodFrequencyControlControl : EnumControl<AudioDemodFrequencyControl>
	{
        public AudioDemodFrequencyControlControl()
        {
        }
    }
}
