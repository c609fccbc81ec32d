namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Marks the spectrum measurement of an analysis; the analysis timing gives its spectrum
    /// length and offset to the measurements that implement it.
    /// </summary>
    public interface ISpectrumMeasurement
    {
    }
}
