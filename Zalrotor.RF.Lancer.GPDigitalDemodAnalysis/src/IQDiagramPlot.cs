/*
 * Supplies the I/Q diagram plot: it draws with an IQDiagramRenderer, and each marker renderer it
 * creates is given the plot's current results.
 */
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using System.Windows.Forms;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    class IQDiagramPlot : DiagramPlot
    {
        public override MarkerRenderer CreateMarkerRenderer(IMeasurementMarkerParameter mmp, IXDomainDescription xDomain)
        {
            IQDiagramMarkerRenderer ret = new IQDiagramMarkerRenderer(mmp);
            ret.Results = results;
            return ret;
        }

        protected override DiagramRenderer GetDiagramRenderer()
        {
            return new IQDiagramRenderer();
        }
    }
}
