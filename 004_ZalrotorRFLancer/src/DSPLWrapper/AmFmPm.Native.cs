namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The AM/FM/PM demodulation calls are filled by the plug-in issue (GP analog demodulation);
    /// only the release is here.
    /// </summary>
    unsafe public partial class AmFmPm
    {
        void DoDispose()
        {
            DSPL.Delete(m_meas);
            DSPL.VecCplx32.Delete(m_input);
            DSPL.VecReal32.Delete(m_output);
            DSPL.VecReal32.Delete(m_output2);
            m_meas = null;
            m_input = null;
            m_output = m_output2 = null;
        }
    }
}
