using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Trace readout of the spectrogram view: shows the spectrogram's traces.
    /// </summary>
    public class SpectrogramTraceReadoutControl : TraceReadoutControl
    {
        public ISpectrogramParameters Parameters
        {
            set { TraceCollection = value.GenericTraces; }
        }
    }
}
