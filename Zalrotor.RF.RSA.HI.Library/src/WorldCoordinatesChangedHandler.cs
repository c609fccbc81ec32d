namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Handles <see cref="Plot.WorldCoordinatesChanged"/>.
    /// </summary>
    public delegate void WorldCoordinatesChangedHandler(object sender, WorldCoordinatesChangedArgs args);
}
