using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// The channels of the channel power measurement, laid out from the main channels (count,
    /// spacing, bandwidth) and the adjacent pairs (count, spacing, bandwidth) beside the outer mains.
    /// Rebuilding the channels changes this cell with Insert and Remove.
    /// </summary>
    public class ACPRChannelCollectionCells : CompositeCell, IACPRChannelParametersCollection
    {
        INumericParameter m_mainCount, m_mainSpacing, m_mainBandwidth, m_pairs, m_spacing, m_bandwidth;
        List<ACPRChannelCells> m_channels = new List<ACPRChannelCells>();

        public ACPRChannelCollectionCells(InstrumentStateDatabase db, string name, INumericParameter mainCount, INumericParameter mainSpacing,
            INumericParameter mainBandwidth, INumericParameter pairs, INumericParameter spacing, INumericParameter bandwidth)
            : base(db, name)
        {
            m_mainCount = mainCount;
            m_mainSpacing = mainSpacing;
            m_mainBandwidth = mainBandwidth;
            m_pairs = pairs;
            m_spacing = spacing;
            m_bandwidth = bandwidth;
            Rebuild();
        }

        public event EventHandler ChildAdded;
        public event EventHandler ChildRemoved;
        public event EventHandler ChildChanged;

        public IACPRChannelParameters[] ChannelParameters
        {
            get { return m_channels.ToArray(); }
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            foreach (INumericParameter p in new INumericParameter[] { m_mainCount, m_mainSpacing, m_mainBandwidth, m_pairs, m_spacing, m_bandwidth })
            {
                MakeDependentOn(p);
            }
        }

        public override void Update()
        {
            base.Update();
            int before = m_channels.Count;
            Rebuild();
            Changed(ChangeReason.Change1 | ChangeReason.Change2);
            if (m_channels.Count > before && ChildAdded != null)
            {
                ChildAdded(this, EventArgs.Empty);
            }
            if (m_channels.Count < before && ChildRemoved != null)
            {
                ChildRemoved(this, EventArgs.Empty);
            }
            if (ChildChanged != null)
            {
                ChildChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Mains are centered on zero offset; with one main it is named "Main", else "Main1".."MainN".
        /// Pair k lies k spacings below the lowest main ("Lowerk") and above the highest ("Upperk").
        /// </summary>
        void Rebuild()
        {
            RemoveAllChildren();
            m_channels.Clear();
            int mains = Math.Max(1, (int)m_mainCount.Value);
            double mainSpacing = m_mainSpacing.Value;
            double first = -(mains - 1) * mainSpacing / 2;
            for (int i = 0; i < mains; i++)
            {
                Add(mains == 1 ? "Main" : "Main" + (i + 1), true, first + i * mainSpacing, m_mainBandwidth.Value);
            }
            for (int k = 1; k <= (int)m_pairs.Value; k++)
            {
                Add("Lower" + k, false, first - k * m_spacing.Value, m_bandwidth.Value);
                Add("Upper" + k, false, -first + k * m_spacing.Value, m_bandwidth.Value);
            }
        }

        void Add(string name, bool main, double offset, double bw)
        {
            ACPRChannelCells ch = new ACPRChannelCells(ISDB, name, main, offset, bw);
            m_channels.Add(ch);
            AddChild(ch);
        }
    }
}
