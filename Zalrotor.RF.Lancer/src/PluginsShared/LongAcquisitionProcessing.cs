namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Splits a long analysis window into back-to-back chunks of one processing length (for example
    /// one FFT frame), handed out one at a time.
    /// </summary>
    public class LongAcquisitionProcessing
    {
        int m_chunk, m_chunks, m_start, m_next;

        /// <summary>
        /// Chunks of chunkLength samples from acqStart covering as much of length as whole chunks can
        /// (at least one); analysisLength is the number of samples they take.
        /// </summary>
        public void Setup(int chunkLength, int length, int acqStart, out int analysisLength)
        {
            m_chunk = chunkLength;
            m_chunks = chunkLength > 0 ? System.Math.Max(1, length / chunkLength) : 0;
            m_start = acqStart;
            m_next = 0;
            analysisLength = m_chunks * m_chunk;
        }

        /// <summary>The next chunk's first sample and length; false when all have been given.</summary>
        public bool GetNext(out int start, out int length)
        {
            start = m_start + m_next * m_chunk;
            length = m_chunk;
            if (m_next >= m_chunks)
            {
                return false;
            }
            m_next++;
            return true;
        }
    }
}
