namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Spectrum waveform that hides y values at negative x.
    /// </summary>
    public class ImplicitXSpectrumWaveform : Zalrotor.RF.RSA.Shared.ImplicitXWaveform
    {
        public ImplicitXSpectrumWaveform() { }

        public ImplicitXSpectrumWaveform(int capacity, bool minMax)
            : base(capacity, minMax) 
        { }

        private ImplicitXSpectrumWaveform(ImplicitXSpectrumWaveform w)
            : base(w)
        { }

        public override Zalrotor.RF.RSA.Shared.IWaveform Clone()
        {
            return new ImplicitXSpectrumWaveform(this);
        }

        public override Zalrotor.RF.RSA.Shared.WaveformPoint this[int index]
        {
            get 
            {
                Zalrotor.RF.RSA.Shared.WaveformPoint p = base[index];
                if (p.x < 0.0)
                {
                    // Channel power waveforms return potentially unsupported frequencies
                    // to the system, which then asks for y values at those frequencies.
                    // These frequencies cause asserts in IQAnalyzer.  Fix it by returning
                    // InvalidResult for the y values, which is enough to short circuit 
                    // IQAnalzyer's NaN and inf checks to keep it from issuing a recoverable
                    // assert.
                    p.yMaximum = Zalrotor.RF.RSA.Shared.WaveformPoint.InvalidValue;
                    p.yMinimum = Zalrotor.RF.RSA.Shared.WaveformPoint.InvalidValue;
                }
                return p; 
            }
        }
    }
}
