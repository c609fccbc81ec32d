namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.Lancer.GPAnalogDemod;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the parameters for time domain measurements like
    /// Time Over View, Spectrogram, Magnitude vs Time, etc
    /// </summary>
    public interface IPhaseVsTimeParameters : 
        ISignalVsTimeParameters,
        IDefaultable
    {
        /// <summary>
        /// Gets the phase wrap behaviour of the y axis
        /// </summary>
        IEnumParameter<PhaseWrap> YAxisBehaviour { get; }

        /// <summary>
        /// Gets the phase reference
        /// </summary>
        INumericParameter PhaseReference { get; }
    }
}
