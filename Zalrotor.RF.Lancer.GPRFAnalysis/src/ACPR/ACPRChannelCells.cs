/*
 * Holds one channel of the channel layout as child cells in the state database: a frequency offset
 * and a bandwidth in Hz, an inactive flag, and a main flag fixed at construction.
 * ACPRChannelCollectionCells creates one of these per channel each time it rebuilds. The
 * measurement and ChannelDefinitionRenderer read it through IACPRChannelParameters.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// One channel of the channel power measurement: its offset from the center, its bandwidth and
    /// whether it is a main channel.
    /// </summary>
    public class ACPRChannelCells : CompositeCell, IACPRChannelParameters
    {
        NumericCell m_offset;
        NumericCell m_bandwidth;
        BooleanCell m_inactive;
        /// <summary>
        /// This is a plain field, not a child cell, so it cannot change during the channel's life.
        /// A change in the main count yields new channel objects through the collection's rebuild
        /// instead.
        /// </summary>
        bool m_isMain;

        public ACPRChannelCells(InstrumentStateDatabase db, string name, bool isMain, double offset, double bandwidth)
            : base(db, name)
        {
            m_isMain = isMain;
            m_offset = new NumericCell(db, "offset", (decimal)offset, (decimal)offset);
            m_offset.SetDisplayAttributes(DisplayAttributes.GetDefault("Offset", UnitsType.Hz));
            AddChild(m_offset);
            m_bandwidth = new NumericCell(db, "bw", (decimal)bandwidth, (decimal)bandwidth);
            m_bandwidth.SetDisplayAttributes(DisplayAttributes.GetDefault("Bandwidth", UnitsType.Hz));
            AddChild(m_bandwidth);
            // Starts false, so every newly built channel is shaded by ChannelDefinitionRenderer
            // until this flag is set.
            m_inactive = new BooleanCell(db, "inactive", false, false);
            AddChild(m_inactive);
        }

        public INumericParameter FrequencyOffset { get { return m_offset; } }
        public INumericParameter Bandwidth { get { return m_bandwidth; } }
        public IBooleanParameter Inactive { get { return m_inactive; } }
        public bool IsMain { get { return m_isMain; } }
    }
}
