/*
 * Writes 32-bit words from an int array to a file through a FileStream opened with OpenOrCreate
 * and write access, while other handles may still read the file. Open must run before Seek, Write
 * or Close. Write turns each int into four bytes with BitConverter, gathers them in a reusable
 * staging buffer, and writes that buffer out chunk by chunk at the current seek position.
 */
using System;
using System.Text;
using System.Runtime.InteropServices; // for DLL import

namespace Zalrotor.RF.Lancer.Sources
{
	class FileWriterDotNet 
	{
		#region member variables

		/// <summary>
		/// 123456 is divisible by 4, so a full chunk holds exactly 30864 whole words.
		/// </summary>
		const int writeChunkInBytes = 123456;
		byte[] m_byteBuffer;
		System.IO.FileStream myFStream;

		#endregion 
		#region constructor

		public FileWriterDotNet()
		{
			m_byteBuffer = new byte[writeChunkInBytes];
		}

		#endregion constructor

		#region public methods

		public bool Open(string fileName)
		{
			// OpenOrCreate does not truncate, so existing bytes past the written range stay in the
			// file.
			myFStream = new System.IO.FileStream(fileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, System.IO.FileShare.Read);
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

		public int Write(int[] buffer, int bufferOffset, int byteLength)
		{
			if (bufferOffset + byteLength > buffer.Length * 4)
			{
				throw new ApplicationException("DataCache : exceed array range");
			}
			int wordBufferOffset = bufferOffset / 4;
			// Bytes beyond a multiple of four are ignored, so a byteLength of 10 writes 8 bytes.
			int wordLength = byteLength / 4;
			byte[] cBuffer = new byte[4];
			int writeChunkInWords = writeChunkInBytes / 4;
			int i = 0;

			while (i < wordLength)//convert the integer array to a byte array
			{
				// 40000 words go out as one chunk of 30864 words and then one of 9136.
				if (wordLength - i > writeChunkInWords)
				{
					for (int j = 0; j < writeChunkInWords; j++)
					{
						// GetBytes uses the same platform byte order that BitConverter.ToInt32
						// reads back.
						cBuffer = BitConverter.GetBytes(buffer[wordBufferOffset + i + j]);
						for (int n = 0; n < 4; n++)
						{
							m_byteBuffer[j * 4 + n] = cBuffer[n];
						}
					}
					myFStream.Write(m_byteBuffer, 0, writeChunkInBytes);
					i += writeChunkInWords;
				}
				else
				{
					for (int j = 0; j < wordLength - i; j++)
					{
						cBuffer = BitConverter.GetBytes(buffer[wordBufferOffset + i + j]);
						for (int k = 0; k < 4; k++)
						{
							m_byteBuffer[j * 4 + k] = cBuffer[k];
						}
					}
					myFStream.Write(m_byteBuffer, 0, (wordLength - i) * 4);
					i += wordLength - i;
				}
			}
			// Readers of the cache file open their own stream, so the data goes to the file now.
			myFStream.Flush();

			// Returns the bytes written, which is the word count times four.
			return i * 4;
		}
		#endregion

	}

}
