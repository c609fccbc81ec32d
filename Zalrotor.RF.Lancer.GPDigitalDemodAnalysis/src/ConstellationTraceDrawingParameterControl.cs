/*
 * Declares two empty controls that reuse EnumControl to edit the constellation drawing mode and
 * the phase multiplier.
 */
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class ConstellationTraceDrawingControl : EnumControl<ConstellationTraceDrawing>
    {
    }
    public class GPConstellationPhaseMultiplierControl : EnumControl<GPConstellationPhaseMultiplier>
    {
    }
}
