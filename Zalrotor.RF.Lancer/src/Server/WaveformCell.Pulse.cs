using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public partial class WaveformCell
    {
        /// <summary>Makes waveform the cell's waveform and returns the one it held.</summary>
        protected IWaveformInternal ReplaceWaveform(IWaveformInternal waveform)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                IWaveformInternal old = m_waveform as IWaveformInternal;
                m_waveform = waveform;
                Changed(ChangeReason.ValueChanged);
                return old;
            }
        }

        /// <summary>Units and number format of the Y readouts, keeping the Y names.</summary>
        public void SetYNumericDisplayAttributes(UnitsType units, MetricPrefix prefix, RoundMode mode, int digits)
        {
            DisplayAttributes names = YDisplayAttributes;
            SetYDisplayAttributes(new DisplayAttributes(names == null ? string.Empty : names.ShortName, names == null ? string.Empty : names.LongName, units, prefix, mode, digits));
        }
    }
}
