namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using Zalrotor.RF.Lancer.Sources;

    /// <summary>
    /// Internal side of a signal path: converts between reference level and the digitizer's
    /// vertical scale.
    /// </summary>
    public interface IRFInputSourceSignalPathInternal : IRFInputSourceSignalPath
    {
        double GetVerticalScale(double referenceLevel);

        double GetReferenceLevel(double verticalScale);
    }
}
