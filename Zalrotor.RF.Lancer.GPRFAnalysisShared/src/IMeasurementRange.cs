/*
 * Describes one named frequency range with an on/off switch and start and stop frequencies.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    public interface IMeasurementRange
    {
        string RangeName { get; }
        IBooleanParameter Enabled { get; }
        INumericParameter StartFrequency { get; }
        INumericParameter StopFrequency { get; }
    }
}
