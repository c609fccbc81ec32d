namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Spectrogram lines kept for the acquisitions in the record history (the collection used
    /// for normal processing of single acquisitions). Lines are built and held as by the
    /// unbacked collection.
    /// </summary>
    public class BackedSpectrogramLines : UnbackedSpectrogramLines
    {
    }
}
