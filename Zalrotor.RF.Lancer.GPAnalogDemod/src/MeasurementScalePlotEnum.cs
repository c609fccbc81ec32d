namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>Number of digits of the time scale cells, as the other time plots use.</summary>
    internal enum MeasurementScalePlotEnum
    {
        TimeScaleRight = 9
    }
}
