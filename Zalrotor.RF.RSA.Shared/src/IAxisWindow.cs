/*
 * Axis window settings: a settable pivot position, scale and offset as numeric parameters, a
 * read-only offset mode, and ResetWindow.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IAxisWindow
    {
        double PivotPosition { get; set; }
        INumericParameter Scale { get; }
        INumericParameter Offset { get; }
        OffsetMode OffsetMode { get; }
        bool SuspendAnalysisDuringDrag { get; }
        
        void ResetWindow();
    }
}
