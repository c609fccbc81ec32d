/*
 * Lists the choices for spectrum trace length; each member's description holds its point count as
 * text.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Number of points of a spectrum trace.
    /// </summary>
    [Serializable]
    public enum SpectrumTracePoints
    {
        /// <summary>
        /// This is the same count as SpectrogramLine.Length, the fixed size of every spectrogram
        /// line.
        /// </summary>
        [ValueDescription("801")]
        Points801,
        [ValueDescription("2401")]
        Points2401,
        [ValueDescription("4001")]
        Points4001,
        [ValueDescription("8001")]
        Points8001,
        [ValueDescription("10401")]
        Points10401
    }
}
