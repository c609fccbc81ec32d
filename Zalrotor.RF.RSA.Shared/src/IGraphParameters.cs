/*
 * Three boolean parameters for graticule, marker readout and trace legend display.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IGraphParameters
    {
        IBooleanParameter ShowGraticule { get; }
        IBooleanParameter ShowMarkerReadout { get; }
        IBooleanParameter ShowTraceLegend { get; }
    }
}
