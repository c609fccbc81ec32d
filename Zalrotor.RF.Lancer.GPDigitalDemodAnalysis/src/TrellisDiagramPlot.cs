/*
 * Supplies the trellis diagram plot by pairing a TrellisDiagramRenderer with a
 * TrellisDiagramGraticuleRenderer.
 */
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    class TrellisDiagramPlot : DiagramPlot
    {
        protected override DiagramRenderer GetDiagramRenderer()
        {
            return new TrellisDiagramRenderer();
        }

        protected override DiagramGraticuleRenderer GetDiagramGraticuleRenderer()
        {
            return new TrellisDiagramGraticuleRenderer();
        }
    }
}
