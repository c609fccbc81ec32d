namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// The drawing plane a <see cref="Renderer"/> paints on; a plot draws the planes in its
    /// rendering order (graticule first, readouts last).
    /// </summary>
    public enum RenderingPlaneType
    {
        Graticule,
        Background,
        Data,
        Overlay,
        Readout
    }
}
