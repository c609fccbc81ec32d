/*
 * Makes sure an existing file is at least size bytes long. If the file is already that long or
 * longer, it returns the current length without writing. Otherwise it writes zero bytes from the
 * start of the file in 1024-byte blocks until size is reached, so the result rounds up.
 */
using System;

using System.IO;

namespace Zalrotor.RF.Lancer.Sources
{
	class MyWriter
	{
		public MyWriter()
		{
		}


		public long CreateFile(string fileName, long size)
		{

			FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite);
			if (fs == null)
			{
				return -1;
			}
			FileInfo fi = new FileInfo(fileName);
			if (fi == null)
			{
				fs.Close();
				return -1;
			}
			if (fi.Length == size)
			{
				fs.Close();
				return size;
			}
			if (fi.Length > size)
			{
				fs.Close();
				return fi.Length;
			}

			BinaryWriter writer = new BinaryWriter(fs);
			if (writer == null)
			{
				return -1;
			}
			int Size = 1024;
			byte[] out_buffer = new Byte[Size];
			long pos = 0;
			try
			{
				while (pos < size)
				{
					writer.Write(out_buffer);
					// The count grows by a whole block each time, so a size of 2500 writes three
					// blocks and returns 3072.
					pos += Size;
				}
			}
			finally
			{
				writer.Close();
				fs.Close();
			}

			return pos;
		}
	}
}
