using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Marker extension of the spectrogram: its markers keep the built-in readouts.
    /// </summary>
    public class SpectrogramMeasurementMarkerExtension : MeasurementMarkerExtensionBase
    {
        public SpectrogramMeasurementMarkerExtension(ISpectrogramResults results)
            : base(false)
        {
        }
    }
}
