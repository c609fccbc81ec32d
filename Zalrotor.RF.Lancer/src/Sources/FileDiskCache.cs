/*
 * Gives DataCache a managed implementation of its disk cache interface. Each Create call opens the
 * single named file through FileWriterDotNet or FileReaderDotNet and wraps it in a small adaptor.
 * The adaptor turns the pointer-based Read, Write and Seek calls into int-array calls on the
 * managed reader or writer. A failed open returns null instead of an adaptor.
 */
using System.Runtime.InteropServices;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.RSA.Shared.Database
{
    /// <summary>
    /// The disk cache file the DataCache reads and writes through: a read and a write handle on
    /// one cache file, each moved by Seek, carried out by the managed FileReaderDotNet and
    /// FileWriterDotNet.
    /// </summary>
    public class FileDiskCache : IFileDiskCache
    {
        private string m_fileName;

        /// <summary>
        /// The constructor is private, so instances come only from the CreateInstance factories.
        /// </summary>
        private FileDiskCache(string fileName)
        {
            m_fileName = fileName;
        }

        public static IFileDiskCache CreateInstance(string fileName)
        {
            return new FileDiskCache(fileName);
        }

        /// <summary>The size of the memory the native cache kept is of no use to the managed file access.</summary>
        public static IFileDiskCache CreateInstance(string fileName, int cacheSize)
        {
            return new FileDiskCache(fileName);
        }

        /// <summary>
        /// This returns null when Open fails, so callers must check the result before writing.
        /// </summary>
        public IFileDiskCacheWriter CreateFileWrite(uint DesiredAccess, uint ShareMode, uint SecurityAttributes, uint CreationDisposition, uint FlagsAndAttributes, int hTemplateFile)
        {
            FileWriterDotNet w = new FileWriterDotNet();
            return w.Open(m_fileName) ? new Writer(w) : null;
        }

        public IFileDiskCacheReader CreateFileRead(uint DesiredAccess, uint ShareMode, uint SecurityAttributes, uint CreationDisposition, uint FlagsAndAttributes, int hTemplateFile)
        {
            FileReaderDotNet r = new FileReaderDotNet();
            return r.Open(m_fileName) ? new Reader(r) : null;
        }

        private class Writer : IFileDiskCacheWriter
        {
            private FileWriterDotNet m_writer;

            public Writer(FileWriterDotNet writer)
            {
                m_writer = writer;
            }

            public unsafe bool Write(void* pBuffer, int NumberOfBytesToWrite, int* pNumberOfBytesWritten)
            {
                // The buffer is moved as 4-byte ints. For example, 4096 bytes become 1024 ints,
                // which are copied out of native memory before the managed write.
                int[] words = new int[NumberOfBytesToWrite / 4];
                Marshal.Copy((System.IntPtr)pBuffer, words, 0, words.Length);
                *pNumberOfBytesWritten = m_writer.Write(words, 0, words.Length * 4);
                // The call reports success only when every byte asked for was written.
                return *pNumberOfBytesWritten == NumberOfBytesToWrite;
            }

            public unsafe long Seek(long lDistanceToMove, long* lpDistanceToMoveHigh, uint dwMoveMethod)
            {
                return m_writer.Seek(lDistanceToMove);
            }

            public bool Close()
            {
                return m_writer.Close();
            }
        }

        private class Reader : IFileDiskCacheReader
        {
            private FileReaderDotNet m_reader;

            public Reader(FileReaderDotNet reader)
            {
                m_reader = reader;
            }

            public unsafe bool Read(void* pBuffer, int NumberOfBytesToRead, int* pNumberOfBytesRead)
            {
                // The reader fills a temporary int array of the same size. Then as many whole ints
                // as it reported are copied into the caller's buffer, and the result is true only
                // on a full read.
                int[] words = new int[NumberOfBytesToRead / 4];
                *pNumberOfBytesRead = m_reader.Read(words, 0, words.Length * 4);
                Marshal.Copy(words, 0, (System.IntPtr)pBuffer, *pNumberOfBytesRead / 4);
                return *pNumberOfBytesRead == NumberOfBytesToRead;
            }

            public unsafe long Seek(long lDistanceToMove, long* lpDistanceToMoveHigh, uint dwMoveMethod)
            {
                return m_reader.Seek(lDistanceToMove);
            }

            public bool Close()
            {
                return m_reader.Close();
            }
        }
    }
}
