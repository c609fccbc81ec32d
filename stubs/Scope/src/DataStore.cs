// Stand-in for the oscilloscope's data store API (Beltara.Scope in mscope.dll): a registered reader
// waits for each acquisition sequence of the stand-in device (Device.cs), opens a view of a source's
// record and releases the sequence when finished with it.
using System;
using System.Threading;

namespace Beltara.Scope
{
    public enum ClientRole
    {
        ReaderController
    }

    public interface IDataWrapper
    {
    }

    public interface IDataStatus
    {
        long TOC { get; }
    }

    public interface INormalizedHorizontal
    {
        double Spacing { get; }
        double ZeroIndex { get; }
    }

    public interface INormalizedVector
    {
        long Count { get; }
        double get_Data(long index);
        INormalizedHorizontal Horizontal { get; }
    }

    public class DataStore : IDisposable
    {
        private bool m_registered = true;
        private long m_kicks;

        private DataStore()
        {
        }

        /// <summary>
        /// Connects to the scope; throws when the stand-in has no waveform to serve.
        /// </summary>
        public static void InitializeDDI()
        {
            Device.Connect();
        }

        public static void InitializeMemorySite(int siteId, int bytes)
        {
        }

        public static DataStore Register(string client, ClientRole role)
        {
            Device.Connect();
            lock (Device.Sync)
            {
                Device.Readers++;
                return new DataStore { m_kicks = Device.Kicks };
            }
        }

        /// <summary>
        /// Wakes the waiting readers with the current (possibly unchanged) record.
        /// </summary>
        public static void StartSequence()
        {
            lock (Device.Sync)
            {
                Device.Kicks++;
                Monitor.PulseAll(Device.Sync);
            }
        }

        /// <summary>
        /// Blocks until a new record is held for this reader or a sequence is started; false once unregistered.
        /// </summary>
        public bool WaitForSequence()
        {
            lock (Device.Sync)
            {
                while (m_registered && !Device.Pending && m_kicks == Device.Kicks)
                    Monitor.Wait(Device.Sync);
                m_kicks = Device.Kicks;
                return m_registered;
            }
        }

        /// <summary>
        /// A view of the current record of the named source (only "CH1" carries a signal), at most viewSize points.
        /// </summary>
        public IDataWrapper Open(string sourceName, int viewSize)
        {
            Device.Acquisition a = Device.Current;
            if (a == null || sourceName != "CH1")
                return null;
            return new View(a, Math.Min(a.Length, viewSize));
        }

        public void FinishedWithSequence(bool keep)
        {
            lock (Device.Sync)
            {
                Device.Pending = false;
                Monitor.PulseAll(Device.Sync);
            }
        }

        public void DeleteViews(int siteId)
        {
        }

        public void UnRegister()
        {
            lock (Device.Sync)
            {
                if (m_registered)
                {
                    m_registered = false;
                    Device.Readers--;
                    Device.Pending = false;
                }
                Monitor.PulseAll(Device.Sync);
            }
        }

        public void Dispose()
        {
            UnRegister();
        }

        private class View : IDataWrapper, IDataStatus, INormalizedVector, INormalizedHorizontal
        {
            private Device.Acquisition m_acq;
            private long m_count;

            public View(Device.Acquisition acq, long count)
            {
                m_acq = acq;
                m_count = count;
            }

            public long TOC { get { return m_acq.TOC; } }
            public long Count { get { return m_count; } }
            public INormalizedHorizontal Horizontal { get { return this; } }
            public double Spacing { get { return m_acq.Spacing; } }
            public double ZeroIndex { get { return m_acq.ZeroIndex; } }

            public double get_Data(long index)
            {
                return Device.Samples[(m_acq.Start + index) % Device.Samples.Length];
            }
        }
    }
}
