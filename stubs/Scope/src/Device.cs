// Stand-in for the oscilloscope itself: one channel (CH1) fed with a recorded real-valued waveform,
// a .wav file (PCM 16-bit or IEEE float 32/64-bit, first channel) named by the environment variable
// BELTARA_SCOPE_WAVEFORM, sampled at that file's sample rate. While running it acquires one record
// after another (record length from horzCmdr.mainSpectralRecLength) in real time, the file repeating
// end to start, and holds each record until the reading client finishes with it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Beltara.Scope.ISDB;

namespace Beltara.Scope
{
    /// <summary>
    /// Simulates the scope from a recorded .wav: Connect, on its first call, reads the file's first
    /// channel into Samples and builds the parameter table, whose Written hooks let a write to
    /// acqMgr.runStop start or stop acquisition. SetRun counts generations, an odd count meaning
    /// running, so a thread of an older generation returns on its next pass. Each Acquire pass
    /// sleeps one record time, waits while a record is Pending and a reader is registered, then
    /// publishes Current and advances the read position, wrapping at the file's end. Current and
    /// Pending change under Sync, and DataStore clears Pending to release the next record.
    /// </summary>
    internal static class Device
    {
        public const string WaveformVariable = "BELTARA_SCOPE_WAVEFORM";
        internal static readonly object Sync = new object();
        internal static Dictionary<string, ParameterBase[]> Parameters;
        internal static double[] Samples;
        internal static double Rate;
        internal static Acquisition Current;
        internal static bool Pending;
        internal static long Kicks;
        internal static int Readers;
        private static int s_generation;
        private static long s_toc;
        private static long s_position;

        internal class Acquisition
        {
            public long TOC, Start, Length;
            public double Spacing, ZeroIndex;
        }

        /// <summary>
        /// Reads the waveform and sets up the parameters on first use; throws when no waveform is connected.
        /// </summary>
        internal static void Connect()
        {
            lock (Sync)
            {
                if (Parameters != null)
                    return;
                string file = Environment.GetEnvironmentVariable(WaveformVariable);
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                    throw new InvalidOperationException("No scope input: set " + WaveformVariable + " to a .wav waveform file");
                ReadWav(file);
                Dictionary<string, ParameterBase[]> t = new Dictionary<string, ParameterBase[]>();
                Add(t, "acqMgr.dpoState", new AcqMgrDpoState(), EnumAcqMgrDpoState.DPOOff);
                Add(t, "acqMgr.UIrepet", new AcqMgrUIrepet(), EnumAcqMgrUIrepet.Auto);
                Add(t, "acqMgr.runStop", new AcqMgrRunStop(), EnumAcqMgrRunStop.Stop).Written = v => SetRun((EnumAcqMgrRunStop)v == EnumAcqMgrRunStop.Run);
                Add(t, "acqMgr.runStopIndicator", new AcqMgrRunStopIndicator(), EnumAcqMgrRunStopIndicator.Stopped);
                Add(t, "acqMgr.stopAfter", new AcqMgrStopAfter(), EnumAcqMgrStopAfter.RunStop);
                Add(t, "acqMgr.fastFrameMode", new AcqMgrFastFrameMode(), EnumAcqMgrFastFrameMode.Off);
                Add(t, "horzCmdr.horzModel", new HorzCmdrHorzModel(), EnumHorzCmdrHorzModel.Spectral);
                Add(t, "horzCmdr.acqMode", new HorzCmdrAcqMode(), EnumHorzCmdrAcqMode.Normal);
                Add(t, "setupMgr.factoryInit", new SetupMgrFactoryInit(), EnumSetupMgrFactoryInit.FactoryInit).Written = v => Defaults();
                Add(t, "utilityMgr.scopePowerupComplete", new UtilityMgrScopePowerupComplete(), EnumUtilityMgrScopePowerupComplete.Complete);
                Add(t, "horzCmdr.mainSpectralSampleRate", new DoubleListParameter { MinRange = Rate, MaxRange = Rate }, Rate);
                Add(t, "horzCmdr.mainSpectralRecLength", new LongListParameter { MinRange = 500, MaxRange = 20000000 }, 100000);
                Add(t, "tposMgr.mainHRef", new DoubleParameter(), 50.0);
                Add(t, "hwAccount.Acq_numChannels", new ShortParameter(), (short)1);
                Add(t, "wfmMgr.state", new WfmMgrState(), EnumWfmMgrState.Device);
                Add(t, "calFilter.allowed", new CalFilterAllowed(), EnumCalFilterAllowed.On);
                FloatParameter bandwidth = (FloatParameter)Add(t, "signalPathMgr.bandwidth", new FloatParameter(), (float)(Rate / 2));
                Add(t, "signalPathMgr.bandwidthReq", new FloatParameter(), (float)(Rate / 2)).Written = v => bandwidth.Put((float)Math.Min((float)v, Rate / 2));
                ParameterBase termination = Add(t, "signalPathMgr.termination", new SignalPathMgrTermination(), EnumSignalPathMgrTermination.FiftyOhms);
                Add(t, "signalPathMgr.terminationReq", new SignalPathMgrTerminationReq(), EnumSignalPathMgrTerminationReq.FiftyOhms).Written =
                    v => termination.Put(Enum.Parse(typeof(EnumSignalPathMgrTermination), v.ToString()));
                Add(t, "signalPathMgr.UIgain", new FloatParameter(), 0.1f);
                Add(t, "signalPathMgr.coupling", new SignalPathMgrCoupling(), EnumSignalPathMgrCoupling.DC);
                Add(t, "signalPathMgr.probeType", new StringParameter(), "None");
                Add(t, "signalPathMgr.UIbandwidth2Select", new LongParameter(), 0);
                Parameters = t;
            }
        }

        private static ParameterBase Add(Dictionary<string, ParameterBase[]> t, string name, ParameterBase p, object value)
        {
            p.Raw = value;
            t[name] = new ParameterBase[] { p };
            return p;
        }

        private static void Defaults()
        {
            Parameters["horzCmdr.mainSpectralRecLength"][0].Put(100000);
            Parameters["tposMgr.mainHRef"][0].Put(50.0);
            Parameters["signalPathMgr.UIgain"][0].Put(0.1f);
        }

        private static void ReadWav(string file)
        {
            using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
            {
                if (new string(r.ReadChars(4)) != "RIFF")
                    throw new InvalidDataException(file + " is not a .wav file");
                r.ReadInt32();
                r.ReadChars(4);
                int format = 0, channels = 1, bits = 0;
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    string id = new string(r.ReadChars(4));
                    int size = r.ReadInt32();
                    long next = r.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        format = r.ReadInt16();
                        channels = r.ReadInt16();
                        Rate = r.ReadUInt32();
                        r.ReadInt32();
                        r.ReadInt16();
                        bits = r.ReadInt16();
                        if (format == -2 && size >= 26)
                        {
                            r.ReadInt32();
                            r.ReadInt32();
                            format = r.ReadInt16();
                        }
                    }
                    else if (id == "data")
                    {
                        int n = size / (bits / 8) / channels;
                        Samples = new double[n];
                        for (int i = 0; i < n; i++)
                        {
                            for (int c = 0; c < channels; c++)
                            {
                                double v = format == 3 ? (bits == 64 ? r.ReadDouble() : r.ReadSingle()) : r.ReadInt16() / 32768.0;
                                if (c == 0)
                                    Samples[i] = v;
                            }
                        }
                    }
                    r.BaseStream.Position = next;
                }
                if (Samples == null || Samples.Length == 0 || Rate <= 0 || !(format == 3 || (format == 1 && bits == 16)))
                    throw new InvalidDataException(file + ": need PCM 16-bit or float samples");
            }
        }

        private static void SetRun(bool run)
        {
            int generation;
            lock (Sync)
            {
                if (run == (s_generation % 2 == 1))
                    return;
                generation = ++s_generation;
                Monitor.PulseAll(Sync);
            }
            if (run)
                new Thread(() => Acquire(generation)) { IsBackground = true, Name = "Scope acquisition" }.Start();
            Parameters["acqMgr.runStopIndicator"][0].Put(run ? EnumAcqMgrRunStopIndicator.Running : EnumAcqMgrRunStopIndicator.Stopped);
        }

        /// <summary>
        /// One record per record time (at least 10 ms apart), each waiting until the reader has
        /// finished with the one before.
        /// </summary>
        private static void Acquire(int generation)
        {
            while (true)
            {
                int length = (int)Parameters["horzCmdr.mainSpectralRecLength"][0].Raw;
                Thread.Sleep(Math.Max(10, (int)(length * 1000.0 / Rate)));
                lock (Sync)
                {
                    while (s_generation == generation && Pending && Readers > 0)
                        Monitor.Wait(Sync);
                    if (s_generation != generation)
                        return;
                    double hRef = (double)Parameters["tposMgr.mainHRef"][0].Raw;
                    Current = new Acquisition { TOC = ++s_toc, Start = s_position, Length = length, Spacing = 1.0 / Rate, ZeroIndex = Math.Round(length * hRef / 100.0) };
                    s_position = (s_position + length) % Samples.Length;
                    Pending = true;
                    Monitor.PulseAll(Sync);
                }
            }
        }
    }
}
