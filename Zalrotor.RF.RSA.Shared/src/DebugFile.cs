/*
 * A process-wide debug log that buffers comma-separated lines in memory and writes them to a file
 * on Close, or in numbered chunks whenever the buffer passes 50,000,000 bytes. The instance is
 * itself the MemoryStream, and m_writer writes into it, so the writer must be flushed before the
 * raw buffer is copied out. The static constructor creates a disabled singleton. Open either
 * replaces a closed one with a new enabled instance or enables the current one. Write, Enable,
 * Close and FlushToDisk all lock the instance, so lines from different threads never interleave.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
	public class DebugFile : MemoryStream, IDisposable
	{
		private const string s_format = "{0}, {1}, {2}, {3}, {4}";
		private const string s_starting = "Time, name, tid, ************* STARTING DEBUG LOG *****";
		private const string s_stopping = "************* STOPPING DEBUG LOG *****";
		private const string s_fileName = "dfile.csv";

		private string m_fileName;
		private bool m_enabled;
		private StringBuilder m_string;
		private bool m_empty;
		private StreamWriter m_writer;
		private DateTime m_start;
		int m_fileCount;
		private bool m_closed;

		// The SINGLETON
		private static DebugFile s_dfile;

		// Create an instance
		static DebugFile()
		{
			s_dfile = new DebugFile(s_fileName);
		}

		public static DebugFile dfile { get { return s_dfile; } }

		public static void Initialize()
		{
			// A no-op right now
		}

		public static void Open()
		{
			if (!dfile.Opened)
			{
				s_dfile = new DebugFile(s_fileName);
				s_dfile.Enable(true);
			}
			else if (!dfile.Enabled)
			{
				dfile.Enable(true);
			}
		}

		public void Enable(bool b)
		{
			lock (this)
			{
				if (m_closed)
					return;
				if (b)
				{
					m_enabled = b;		// so the next write doesn't end up getting discarded
					// The header is written straight to m_writer, without the timestamp fields,
					// and it leaves m_empty set, so a log holding only this header is never
					// written to disk.
					m_writer.Write(s_starting);
					m_writer.Write(Environment.NewLine);
				}
				else
				{
					// The stop marker is written while m_enabled is still true; reversing these
					// two lines would drop it.
					Write(s_stopping);
					m_enabled = b;
				}
			}

		}

		public bool Enabled { get { return m_enabled; } }
		public bool Opened { get { return !m_closed; } }

		public void Write(string buffer)
		{
			lock (this)
			{
				if (!m_enabled || m_closed)
					return;

				m_empty = false;
				TimeSpan ts = HighResClock.Now - m_start;
				m_string.Length = 0;
				// Fields are milliseconds since construction, thread name, thread id, the text,
				// then the newline, so each record ends with ", " before the line break.
				m_string.AppendFormat(s_format, ts.TotalMilliseconds, Thread.CurrentThread.Name, AppDomain.GetCurrentThreadId(), buffer, m_writer.NewLine);
				m_writer.Write(m_string.ToString());

				// Length counts only what the StreamWriter has already flushed into this stream,
				// so a chunk can run slightly past the limit.
				if (Length > 50000000)	// 50 MB seems pretty big
				{
					string name = Path.GetFileNameWithoutExtension(m_fileName);
					string ext = Path.GetExtension(m_fileName);
					// With "dfile.csv" and m_fileCount 0, the chunk goes to "dfile0.csv" and the
					// next to "dfile1.csv"; Close writes the rest to "dfile.csv".
					FlushToDisk(name+m_fileCount.ToString()+ext);
					m_fileCount++;
					SetLength(0);
				}
			}
		}

		// Close the underlying buffer and flush its content to the disk.
		public override void Close()
		{
			lock (this)
			{
				if (!m_closed)
				{
					// The flag is set before the flush, so any Write or Enable arriving afterwards
					// returns at once instead of touching a closed stream.
					m_closed = true;
					FlushToDisk(m_fileName);
					base.Close();
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
		   if (disposing)
		   {
			Close();
		   }
		   base.Dispose(disposing);
		}

		protected DebugFile()
			: this(null)
		{
		}

		/// <summary>
		/// The base MemoryStream starts with a capacity of one million bytes.
		/// </summary>
		protected DebugFile(string file)
			: base(1000000)
		{
			m_enabled = false;
			m_empty = true;
			m_fileName = file;
			m_string = new StringBuilder(1000);
			m_start = HighResClock.Now;
			m_writer = new StreamWriter(this);
		}

		/// <summary>
		/// Returns when nothing has been written since the last flush. FileMode.Create replaces any
		/// existing file. GetBuffer can be longer than the data, so only the first Length bytes are
		/// copied. Any failure is reported in a message box and leaves m_empty false.
		/// </summary>
		private void FlushToDisk(string fileName)
		{
			lock (this)
			{
				if (m_empty)
					return;
				try
				{
					using (FileStream fileStream = File.Open(fileName, FileMode.Create))
					{
						if (fileStream != null)
						{
							m_writer.Flush();
							fileStream.Write(GetBuffer(), 0, (int)Length);
							fileStream.Close();
							m_empty = true;
						}
					}
				}
				catch (Exception)
				{
					MessageBox.Show("DebugFile cant write to "+fileName);
				}
			}
		}

	}
}
