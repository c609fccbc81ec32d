/*
 * Reads 32-bit words from a file into an int array through a FileStream that is opened read-only
 * and lets other handles keep reading and writing. Open must run first, because Seek, Read and
 * Close all use the stream it creates. Seek sets an absolute byte position, and Read continues
 * from there. Read stages bytes in a reusable 100 KB buffer and turns every four bytes into one
 * int with BitConverter, in the platform's byte order.
 */
using System;
using System.Runtime.InteropServices; // for DLL import

namespace Zalrotor.RF.Lancer.Sources
{
	class FileReaderDotNet 
	{
		#region member variables

		/// <summary>
		/// 102400 is divisible by 4, so a full chunk holds exactly 25600 whole words.
		/// </summary>
		const int readChunkInBytes = 102400;
		byte[] m_byteBuffer;
		System.IO.FileStream myFStream;

		#endregion 
		#region constructor

		public FileReaderDotNet()
		{
			m_byteBuffer = new byte[readChunkInBytes];
		}

		#endregion constructor

		#region public methods

		public bool Open(string fileName)
		{
			myFStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
			if (myFStream == null)
			{
				return false;
			}
			return true;
		}

		public bool Close()
		{
			myFStream.Close();
			return true;
		}

		public long Seek(long position)
		{
			return myFStream.Seek(position, System.IO.SeekOrigin.Begin);
		}

		public int Read(int[] buffer, int bufferOffset, int byteLength)
		{
			// bufferOffset and byteLength are both counted in bytes, and buffer.Length * 4 is the
			// array's capacity in bytes.
			if (bufferOffset + byteLength > buffer.Length * 4)
			{
				throw new ApplicationException("DataCache : exceed array range");
			}
			int wordBufferOffset = bufferOffset / 4;
			// Bytes beyond a multiple of four are dropped: a byteLength of 10 reads 2 words, which
			// is 8 bytes.
			int wordLength = byteLength / 4;
			int readChunkInWords = readChunkInBytes / 4;
			int i = 0;
			int bytesRead = 0;
			while (i < wordLength)
			{
				// Full chunks are read while more than a chunk remains, then one final partial
				// read: 30000 words become 25600 and then 4400.
				if (wordLength - i > readChunkInWords)
				{
					bytesRead = myFStream.Read(m_byteBuffer, 0, readChunkInBytes);
					if (bytesRead != readChunkInBytes)
					{
						// A short read returns 0 even when earlier chunks have already been copied
						// into buffer and the stream has moved on.
						return 0;
					}
					for (int j = 0; j < readChunkInWords; j++)
					{
						buffer[wordBufferOffset + i + j] = BitConverter.ToInt32(m_byteBuffer, (j * 4));
					}
					i += readChunkInWords;
				}
				else
				{
					bytesRead = myFStream.Read(m_byteBuffer, 0, (wordLength - i) * 4);
					if (bytesRead != ((wordLength - i) * 4))
					{
						return 0;
					}
					for (int j = 0; j < wordLength - i; j++)
					{
						buffer[wordBufferOffset + i + j] = BitConverter.ToInt32(m_byteBuffer, j * 4);
					}
					i += wordLength - i;
				}
			}

			// Returns the number of bytes converted, which is the word count times four.
			return i * 4;
		}

		#endregion public methods
	}
}
