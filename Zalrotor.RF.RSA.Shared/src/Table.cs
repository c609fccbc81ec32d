/*
 * Holds a segment array, an absolute flag and an X interpolation type, set only by the
 * constructors and read through getters.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Segment list of a limit mask or correction table.
    /// </summary>
    [Serializable]
    public partial class Table
    {
        private ISegment[] m_segments;
        private bool m_absolute;
        private XInterpolation m_interpolation;

        /// <summary>
        /// Without an interpolation argument, default(XInterpolation) is used.
        /// </summary>
        public Table(ISegment[] segments, bool absolute)
            : this(segments, absolute, default(XInterpolation))
        {
        }

        public Table(ISegment[] segments, bool absolute, XInterpolation interpolation)
        {
            m_segments = segments;
            m_absolute = absolute;
            m_interpolation = interpolation;
        }

        public ISegment[] Segments
        {
            // The stored array itself is returned, so edits to its elements by any holder change
            // this table.
            get { return m_segments; }
        }

        public bool Absolute
        {
            get { return m_absolute; }
        }

        public XInterpolation XInterpolationType
        {
            get { return m_interpolation; }
        }
    }
}
