/*
 * Moves raw bytes from an int array into a cache file. Open obtains an IFileDiskCacheWriter from
 * the parent DataCache's DiskCache, and Write, Seek and Close forward to it. Open must succeed
 * before the other calls, because writer is null until then. OpenWin32 is a separate route that
 * opens the file by name through kernel32 CreateFile with the same flags and keeps the raw handle.
 */
using System;
using System.Runtime.InteropServices; // for DLL import

namespace Zalrotor.RF.Lancer.Sources
{
	class FileWriterUnsafeInt32Array 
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
		static unsafe extern bool WriteFile(
			IntPtr hFile,// handle to file 
			void* pBuffer, // data buffer 
			int NumberOfBytesToWrite, // number of bytes to write 
			int* pNumberOfBytesWritten, // number of bytes written 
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

		const uint GENERIC_READ = 0x80000000;
		const uint GENERIC_WRITE = 0x40000000;
		const uint FILE_SHARE_READ = 0x00000001;
		const long FILE_BEGIN = 0;
		const uint OPEN_EXISTING = 3;
		/// <summary>
		/// This has the same numeric value as GENERIC_READ, but it goes in the flags-and-attributes
		/// argument, where it requests write-through.
		/// </summary>
		const uint FILE_FLAG_WRITE_THROUGH= 0x80000000;

		IntPtr	handle;
		/// <summary>
		/// Mirrors the last position passed to Seek.
		/// </summary>
		long	m_offset;
		DataCache	parent;
		IFileDiskCacheWriter writer;

		public FileWriterUnsafeInt32Array(DataCache parent)
		{
			this.parent = parent;

		}

		public bool Open(string FileName)
		{
			return OpenDiskCache(FileName);
		}
		public int Write(int[] buffer, int bufferOffset, int byteLength)
		{


			return WriteDiskCache(buffer, bufferOffset, byteLength);
		}


		public unsafe long Seek(long position)
		{
			m_offset = position;
			// The absolute position is forwarded unchanged, and the writer's result is returned.
			return writer.Seek(position, null, 0);
		}
		public  bool Close()
		{
			return writer.Close();
		}

		bool OpenDiskCache(string FileName)
		{
			// Write access with read sharing lets readers open the same file at the same time.
			// OPEN_EXISTING requires that the file already exists. FileName is not passed to the
			// disk cache.
			writer = parent.DiskCache.CreateFileWrite(GENERIC_WRITE,FILE_SHARE_READ,0,OPEN_EXISTING,FILE_FLAG_WRITE_THROUGH,0);

			if(writer!=null)
			{
				return true;
			}
			return false;
		}

		bool OpenWin32(string FileName)
		{
            handle = CreateFile(
                FileName,
                FileWriterUnsafeInt32Array.GENERIC_WRITE,
                FileWriterUnsafeInt32Array.FILE_SHARE_READ,
                0,
                FileWriterUnsafeInt32Array.OPEN_EXISTING,
                FileWriterUnsafeInt32Array.FILE_FLAG_WRITE_THROUGH,
                0);
			if(handle != IntPtr.Zero)
			{
				return true;
			}
			return false;
		}

		unsafe int WriteDiskCache(int[] buffer, int bufferOffset, int byteLength)
		{

			// bufferOffset and byteLength are in bytes, checked against the array's size in bytes.
			if(bufferOffset+byteLength>buffer.Length*4)
			{
				throw new ApplicationException("DataCache : exceed array range");
			}

		
			int numberOfBytesWritten=0;


			// The array is pinned for the duration of the call. The byte* cast makes bufferOffset
			// count bytes, so an offset of 12 starts at buffer[3].
			fixed(int* pBuffer = buffer)
			{
                writer.Write((byte*)pBuffer + bufferOffset, byteLength, &numberOfBytesWritten);
			}


			// The count is whatever the writer stored through the pointer, or 0 if it stored
			// nothing.
			return numberOfBytesWritten;
		}

	}
}
