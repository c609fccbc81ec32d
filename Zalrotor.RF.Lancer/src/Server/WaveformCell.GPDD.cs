using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public partial class WaveformCell
    {
        private DisplayAttributes m_yDisplayAttributes;

        /// <summary>The cell's waveform (the object itself, not a copy).</summary>
        public IWaveform Waveform
        {
            get { return GetValue(); }
        }

        public DisplayAttributes YDisplayAttributes
        {
            get { return m_yDisplayAttributes; }
        }

        public void SetYDisplayAttributes(DisplayAttributes attributes)
        {
            m_yDisplayAttributes = attributes;
        }

        /// <summary>Copies the cell's waveform into copy.</summary>
        public void GetValue(IWaveform copy)
        {
            using (ISDB.BeginImplicitTransaction())
                copy.CopyFrom(m_waveform);
        }

        /// <summary>Tells dependents the waveform (changed in place) changed.</summary>
        public void WaveformChanged(ChangeReason reason)
        {
            Changed(reason);
        }
    }
}
