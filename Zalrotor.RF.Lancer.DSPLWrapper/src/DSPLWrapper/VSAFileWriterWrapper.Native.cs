namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// The half of VSAFileWriterWrapper that calls the DSPL VSAFileWriter (IQ export file).
    /// </summary>
    public partial class VSAFileWriterWrapper
    {
        public unsafe VSAFileWriterWrapper(string fileName)
        {
            m_meas = DSPL.VSAFileWriter.New(fileName);
            m_input = DSPL.VecCplx32.New(0);
        }

        /// <summary>Writes data[offset .. offset+count) with its centre frequency and sample rate.</summary>
        public unsafe void WriteFile(double centerFrequency, double sampleRate, IQArray data, int offset, int count)
        {
            Helper.CopyIQ32(data, m_input, offset, count);
            DSPL.VSAFileWriter.WriteFile(m_meas, centerFrequency, sampleRate, m_input);
        }

        private unsafe void Wrap_Finalize()
        {
            DSPL.Delete(m_meas);
            DSPL.VecCplx32.Delete(m_input);
            m_meas = null;
            m_input = null;
        }
    }
}
