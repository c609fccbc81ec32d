/*
 * Specializes the generic EnumControl base for the TimingReference enum.
 */
namespace Zalrotor.RF.Lancer.PluginsShared
{
    using Zalrotor.RF.RSA.HI;

    public class TimingReferenceControl : EnumControl<TimingReference>
    {
        public TimingReferenceControl() : base()
        {
        }
    }
}
