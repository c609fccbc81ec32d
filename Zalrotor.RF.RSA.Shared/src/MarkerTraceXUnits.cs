using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// An x domain a marker can be placed in on a trace, with the units it is measured in.
    /// </summary>
    [Serializable]
    public class MarkerTraceXUnits : IMarkerTraceXUnits
    {
        private IXDomainDescription m_info;

        public MarkerTraceXUnits(IXDomainDescription info)
        {
            m_info = info;
        }

        public IXDomainDescription Info
        {
            get { return m_info; }
        }

        public UnitsType Units
        {
            get { return m_info.Units; }
        }
    }
}
