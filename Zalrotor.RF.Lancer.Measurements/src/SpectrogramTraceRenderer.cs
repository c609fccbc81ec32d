using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Draws the spectrogram's selected line as a trace on the spectrum plot.
    /// </summary>
    public class SpectrogramTraceRenderer : TraceRenderer
    {
    }
}
