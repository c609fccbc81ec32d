using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Editing model of a limit mask or correction table: points by segment, sorting, range and
    /// duplicate checks, undo.
    /// </summary>
    public partial class InternalTableEditorCell
    {
        public delegate void changeRequest(object sender, ChangeRequestEventArgs e);

        /// <summary>
        /// The points of one segment.
        /// </summary>
        public partial class PointCollectionCell
        {
        }
    }
}
