using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace Zalrotor.Data
{
    /// <summary>
    /// Helper class derived from BinaryReader to expose
    /// additional functions for reading data.
    /// </summary>
	public class ExtendedBinaryReader : BinaryReader
	{
		private const Int32 sizeOfInt32 = 4;	// in bytes

        #region Kernel32 Functions
		/// <summary>
		/// Declared for native file reads, but nothing in this class calls it.
		/// </summary>
		[DllImport( "kernel32", SetLastError = true)]
		private static extern unsafe bool ReadFile( IntPtr hFile,             // handle to file
			void* pBuffer,        // data buffer
			Int32 NumberOfBytesToRead,  // number of bytes to read
			Int32* pNumberOfBytesRead,  // number of bytes read
			Int32 Overlapped           // overlapped buffer
			);

        #endregion
        public ExtendedBinaryReader(Stream input) : base(input)
        {
        }

        public ExtendedBinaryReader(Stream input, Encoding encoding) : base(input, encoding)
        {
        }

	}

    /// <summary>
    /// Helper class derived from BinaryWriter to expose
    /// additional functions for writing data.
    /// </summary>
	public class ExtendedBinaryWriter : BinaryWriter
	{
		private const Int32 sizeOfInt32 = 4;	// in bytes

        #region Kernel32 Functions
		/// <summary>
		/// Declared for native file writes, but nothing in this class calls it.
		/// </summary>
		[DllImport("kernel32", SetLastError = true)]
		private static extern unsafe bool WriteFile( IntPtr hFile,            // handle to file
			void *pBuffer,        // data buffer
			Int32 nNumberOfBytesToWrite,  // number of bytes to write
			Int32 *pNumberOfBytesWritten, // number of bytes written
			Int32 Overlapped           // overlapped buffer
			);
        #endregion

        public ExtendedBinaryWriter(Stream input) : base(input)
        {
        }

        public ExtendedBinaryWriter(Stream input, Encoding encoding) : base(input, encoding)
        {
        }
	}
}
