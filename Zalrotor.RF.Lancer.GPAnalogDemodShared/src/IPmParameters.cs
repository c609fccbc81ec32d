/*
 * Adds a phase wrap choice for the Y axis and a numeric phase reference to the shared demodulation
 * settings.
 */
namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    using Zalrotor.RF.RSA.Shared;

    public interface IPmParameters : IAnalogDemodVsTimeParameters, IDefaultable
    {
        IEnumParameter<PhaseWrap> YAxisBehaviour { get; }
       
        INumericParameter PhaseReference { get; }
    }
}
