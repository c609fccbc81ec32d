/*
 * Moves raw bytes between a cache file and an int array. Open obtains an IFileDiskCacheReader from
 * the parent DataCache's DiskCache, and Read, Seek and Close then forward to that reader. Open
 * must succeed before the other calls, because until then reader is null. A separate path through
 * OpenWin32 and ReadWin32 goes straight to kernel32 CreateFile and ReadFile with a raw handle,
 * then converts the bytes to ints with BitConverter.
 */
using System;
using System.Runtime.InteropServices; // for DLL import

namespace Zalrotor.RF.Lancer.Sources
{
	class FileReaderUnsafeInt32Array 
	{
		[DllImport("kernel32", SetLastError = true)]
		static extern IntPtr CreateFile (
			  string FileName,// lpFileName 
			  uint DesiredAccess, // dwDesiredAccess 
			  uint ShareMode, // dwShareMode 
			  uint SecurityAttributes, // lpSecurityAttributes 
			  uint CreationDisposition, // dwCreationDisPosition 
			  uint FlagsAndAttributes, // dwFlagsAndAttributes 
			  int hTemplateFile // hTemplateFile 
			  ); 
		[DllImport("kernel32", SetLastError = true)]
		static unsafe extern bool ReadFile(
			IntPtr hFile,// handle to file 
			void* pBuffer, // data buffer 
			int NumberOfBytesToRead, // number of bytes to read 
			int* pNumberOfBytesRead, // number of bytes read 
			int Overlapped // overlapped buffer 
			); 

		[DllImport("kernel32", SetLastError = true)]
		static unsafe extern bool SetFilePointerEx(
			IntPtr hFile,// handle to file 
			long lDistanceToMove, // bytes to move pointer 
			long* lpDistanceToMoveHigh, // bytes to move pointer 
			uint dwMoveMethod);// starting point 
		[DllImport("kernel32", SetLastError = true)]
		static extern bool CloseHandle(IntPtr hObject); // handle to object 

		/// <summary>
		/// Standard Win32 values for read access, write sharing and the open-existing disposition,
		/// passed the same way to the disk cache and to CreateFile.
		/// </summary>
		const uint GENERIC_READ = 0x80000000;
		const uint FILE_SHARE_WRITE = 0x00000002;
		const uint OPEN_EXISTING = 3;
		const long FILE_BEGIN = 0;
		IntPtr	handle;
		DataCache parent;
		IFileDiskCacheReader reader;
		/// <summary>
		/// Mirrors the last position passed to Seek.
		/// </summary>
		long	m_offset = 0;

		public FileReaderUnsafeInt32Array(DataCache parent)
		{
			this.parent = parent;
		}

		public bool Open(string FileName)
		{
			return OpenDiskCache(FileName);
		}
		public int Read(int[] buffer, int bufferOffset, int byteLength)
		{
			return ReadDiskCache(buffer, bufferOffset, byteLength);
		}


		public unsafe long Seek(long position)
		{
			m_offset = position;
			// The absolute position goes straight to the reader, and the reader's result is
			// returned unchanged.
			return reader.Seek(position, null, 0);
		}
		public bool Close()
		{
			return reader.Close();
		}

		bool OpenDiskCache(string FileName)
		{
			// The reader is built from access, share and disposition flags; the FileName argument
			// is not passed to the disk cache.
			reader = parent.DiskCache.CreateFileRead(GENERIC_READ,FILE_SHARE_WRITE,0,OPEN_EXISTING,0,0);

			if(reader!=null)
			{
				return true;
			}
			return false;
		}
		bool OpenWin32(string FileName)
		{
            handle = CreateFile(
                FileName,
                FileReaderUnsafeInt32Array.GENERIC_READ,
                FileReaderUnsafeInt32Array.FILE_SHARE_WRITE,
                0,
                FileReaderUnsafeInt32Array.OPEN_EXISTING, 
                0,0);
			if(handle != IntPtr.Zero)
			{
				return true;
			}
			return false;
		}

		unsafe int ReadDiskCache(int[] buffer, int bufferOffset, int byteLength)
		{

			// Both values are counted in bytes, and buffer.Length * 4 is the array's size in
			// bytes.
			if(bufferOffset+byteLength>buffer.Length*4)
			{
				throw new ApplicationException("DataCache : exceed array range");
			}

		
			int numberOfBytesRead=0;


			// fixed pins the array so the GC cannot move it while the reader writes through the
			// pointer. Casting to byte* makes bufferOffset a byte offset, so an offset of 8 lands
			// at buffer[2].
			fixed(int* pBuffer = buffer)
			{
                reader.Read((byte*)pBuffer + bufferOffset, byteLength, &numberOfBytesRead);
			}


			// The count comes from the reader through the pointer and stays 0 if the reader never
			// sets it.
			return numberOfBytesRead;
		}

		/// <summary>
		/// Reads byteLength bytes into a temporary array. If fewer bytes arrive than requested it
		/// returns 0; otherwise it copies them into buffer four bytes per int, starting at word
		/// bufferOffset &gt;&gt; 2.
		/// </summary>
		public  int ReadWin32(int[] buffer, int bufferOffset, int byteLength)
		{
			byte[] byteBuffer = new byte[byteLength];
			
			if(bufferOffset+byteLength>buffer.Length*4)
			{
				throw new ApplicationException("DataCache : exceed array range");
			}
			int numberOfBytesRead=0;
			unsafe
			{
				fixed(byte* pBuffer = byteBuffer)
				{
					ReadFile(handle , pBuffer, byteLength , &numberOfBytesRead , 0);
				}
			}

			if(numberOfBytesRead!=byteLength)
			{
				return 0;
			}
			

			int wordBufferOffset = bufferOffset>>2;
			
			for(int i=0;i<byteLength;i+=4 )
			{
				buffer[wordBufferOffset + (i>>2)] = BitConverter.ToInt32(byteBuffer , i); 
			}

			return numberOfBytesRead;
		}


	}
}
