using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Provides functionality individual pulse analysis to share logic that
    /// is common among the various ControlPanels
    /// </summary>
    public interface IVerticalCells
    {
        /// <summary>
        /// Vertical axis cells shared by the panels, so scaling logic can be written once against
        /// this interface.
        /// </summary>
        NumericCell dBperDivCell { get; }
        NumericCell ScaleCell { get; }
        NumericCell TopOfGraphCell { get; }
        NumericCell BottomOfGraphCell { get; }
        NumericCell OffsetCell { get; }
        BooleanCell AutoScaleCell { get; }
        IAxisWindow VerticalAxisWindow { get; }
        BooleanCell ResetScaleCell { get; }

        /// <summary>
        /// Sets the vertical axis from an offset and a length rather than from a top and a bottom.
        /// </summary>
        void SetScale(decimal offset, decimal length);

        bool LogMode { get; }
    }
}
