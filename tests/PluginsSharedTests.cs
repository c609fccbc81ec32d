/*
 * xUnit tests that drive shared plugin pieces through small, hand-checked inputs: a sample cache
 * that drops its oldest record set when full, multi-trace and scalar averaging and hold modes, a
 * time-to-symbol converter that applies an offset only once it is complete, and waveform
 * decimation. Each test builds its own state database or cache, so the tests share no state.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    public class PluginsSharedTests
    {
        /// <summary>
        /// Fills one record set with values that encode their owner and position, so a read can
        /// show which set came back. For example, set 3, sample 5 holds 3005. The write follows the
        /// prepare, write and close sequence.
        /// </summary>
        private static void WriteRecordSet(DataCache cache, int recordSetId, int samples)
        {
            int[] buffer;
            int transfers;
            cache.PrepareWrite(recordSetId, 0, samples, out buffer, out transfers);
            for (int i = 0; i < samples; i++)
            {
                buffer[i] = recordSetId * 1000 + i;
            }
            cache.WriteData(recordSetId, 0, 0, samples);
            cache.CloseWrite(recordSetId, 0);
        }

        [Fact]
        public void DataCacheReadsRecordsBackByIdAndDropsTheOldestWhenFull()
        {
            // The cache runs over an empty file at this path, so any file left by an earlier run
            // is deleted and a fresh empty one is created.
            Directory.CreateDirectory(RSASystem.AppSysDirectory);
            string file = Path.Combine(RSASystem.AppSysDirectory, "rsa0.bin");
            File.Delete(file);
            File.Create(file).Close();
            List<int> removed = new List<int>();
            using (DataCache cache = new DataCache())
            {
                // 1024 samples of cache: three record sets of 300 fit, the fourth drops the first.
                cache.Initialize(ids => removed.AddRange(ids ?? new int[0]), 1024, 512, 512);
                for (int id = 1; id <= 4; id++)
                {
                    WriteRecordSet(cache, id, 300);
                }
                // Three sets take 900 samples, and the fourth would make 1200 of 1024, so exactly
                // one set, the oldest, is evicted.
                Assert.Equal(new[] { 1 }, removed.ToArray());
                for (int id = 2; id <= 4; id++)
                {
                    int[] data;
                    // ReadData returns the number of samples it read, and every value must match
                    // the pattern written for that ID.
                    Assert.Equal(300u, cache.ReadData(id, 0, 0, 300, out data));
                    for (int i = 0; i < 300; i++)
                    {
                        Assert.Equal(id * 1000 + i, data[i]);
                    }
                }
                int[] none;
                // Once a set has been evicted, reading its ID throws instead of returning stale
                // data.
                Assert.Throws<DataCacheIDException>(() => cache.ReadData(1, 0, 0, 300, out none));
            }
        }

        /// <summary>
        /// Runs the traces through WaveformProcessing in the given multi-trace mode and returns the
        /// yMaximum of each point in the result waveform. It reads the waveform only after every
        /// trace has been added.
        /// </summary>
        private static float[] Process(TraceProcessing processing, params float[][] traces)
        {
            ImplicitXWaveform waveform = new ImplicitXWaveform(traces[0].Length, false);
            WaveformCell cell = new WaveformCell(new InstrumentStateDatabase(null), "trace", waveform, MarkerX.Frequency, null);
            using (WaveformProcessing processing2 = new WaveformProcessing())
            {
                processing2.Result = cell;
                processing2.MultiTraceProcessing = processing;
                // Sets the span to cover every index of a trace, 0 to length minus 1, before any
                // trace arrives.
                processing2.Reset(traces[0].Length, 0, traces[0].Length - 1, UnitsType.None);
                foreach (float[] t in traces)
                {
                    FloatArray trace = new FloatArray(t.Length);
                    trace.AddRange(t);
                    processing2.AddTrace(trace, 0, AcquisitionTimeSpan.InvalidTimeSpan, 0, t.Length - 1, false, UnitsType.None, false, true, false, true);
                }
                float[] y = new float[waveform.Count];
                for (int i = 0; i < y.Length; i++)
                {
                    y[i] = waveform[i].yMaximum;
                }
                return y;
            }
        }

        [Fact]
        public void TraceProcessingAveragesAndHoldsKnownTraces()
        {
            float[] a = { 1, 5, 3 };
            float[] b = { 3, 1, 9 };
            // With no processing, the last trace added, b, is the result. Average gives (1+3)/2=2,
            // (5+1)/2=3 and (3+9)/2=6. The holds keep each point's maximum or minimum.
            Assert.Equal(new float[] { 3, 1, 9 }, Process(TraceProcessing.None, a, b));
            Assert.Equal(new float[] { 2, 3, 6 }, Process(TraceProcessing.Average, a, b));
            Assert.Equal(new float[] { 3, 5, 9 }, Process(TraceProcessing.MaxHold, a, b));
            Assert.Equal(new float[] { 1, 1, 3 }, Process(TraceProcessing.MinHold, a, b));
        }

        [Fact]
        public void ScalarProcessingAveragesAndHoldsKnownValues()
        {
            InstrumentStateDatabase db = new InstrumentStateDatabase(null);
            foreach (TraceProcessing p in new[] { TraceProcessing.Average, TraceProcessing.MaxHold, TraceProcessing.MinHold })
            {
                // Each mode gets its own cell name inside the one database.
                ScalarResultCell result = new ScalarResultCell(db, "scalar" + p, UnitsType.None);
                using (ScalarProcessing processing = new ScalarProcessing())
                {
                    processing.Result = result;
                    processing.Processing = p;
                    processing.ResetProcessing();
                    foreach (double v in new double[] { 2, 8, 5 })
                    {
                        processing.Add(v, AcquisitionTimeSpan.InvalidTimeSpan, UnitsType.None);
                    }
                }
                // The value is checked after processing has been disposed. Average gives
                // (2+8+5)/3=5, MaxHold gives 8 and MinHold gives 2, compared to 6 decimal places.
                Assert.Equal(p == TraceProcessing.Average ? 5.0 : p == TraceProcessing.MaxHold ? 8.0 : 2.0, result.Value, 6);
            }
        }

        /// <summary>
        /// A symbol offset of 1 us at 1 MS/s: 5 us is 5 symbols while the offset is partial, and 4 symbols once
        /// the measurement's transaction re-sets the same offset as a complete result.
        /// </summary>
        [Fact]
        public void TimeUnitsAdaptorTakesTheOffsetOnceItsStatusTurnsCompleteAtTheSameValue()
        {
            InstrumentStateDatabase db = new InstrumentStateDatabase(null);
            EnumCell<AnalysisTimeUnits> units = new EnumCell<AnalysisTimeUnits>(db, "units", AnalysisTimeUnits.Symbols, AnalysisTimeUnits.Symbols);
            NumericCell rate = new NumericCell(db, "rate", 1e6M, 1e6M);
            ScalarResultCell offset = new ScalarResultCell(db, "offset", UnitsType.s);
            TimeDynamicUnitsCellAdaptor adaptor = new TimeDynamicUnitsCellAdaptor(db, units, rate, offset, false);
            // The last argument false leaves the offset in a partial state.
            offset.SetValue(1e-6, AcquisitionTimeSpan.InvalidTimeSpan, false);
            // At 1 MS/s, 5 us is 5 symbols. The partial 1 us offset is not subtracted.
            Assert.Equal(5m, adaptor.Convert(5e-6m, UnitsType.s, UnitsType.Sym));
            using (db.BeginTransaction())
            {
                // Inside the transaction the offset is invalidated and then set again to the same
                // value, this time marked complete.
                offset.Invalidate();
                offset.SetValue(1e-6, AcquisitionTimeSpan.InvalidTimeSpan, true);
            }
            Assert.Equal(ResultStatus.ValidComplete, offset.Status);
            // The complete offset now counts: (5 us - 1 us) at 1e6 symbols per second gives 4
            // symbols.
            Assert.Equal(4m, adaptor.Convert(5e-6m, UnitsType.s, UnitsType.Sym));
        }

        [Fact]
        public void DecimationKeepsPeaksAndAveragesOfEachGroup()
        {
            FloatArray input = new FloatArray(8);
            input.AddRange(new float[] { 1, 7, 2, 4, 9, 3, 5, 5 });
            FloatArray output = new FloatArray(4);
            // The 4 asks for four output points, so the eight inputs form the pairs (1,7), (2,4),
            // (9,3) and (5,5).
            WaveformDecimate.Decimate(input, output, 4, WaveformDecimate.DecimationMethod.Max, UnitsType.None, null);
            Assert.Equal(new float[] { 7, 4, 9, 5 }, output.ToArray());
            WaveformDecimate.Decimate(input, output, 4, WaveformDecimate.DecimationMethod.Min, UnitsType.None, null);
            Assert.Equal(new float[] { 1, 2, 3, 5 }, output.ToArray());
            WaveformDecimate.Decimate(input, output, 4, WaveformDecimate.DecimationMethod.Average, UnitsType.None, null);
            // The pair averages are 4, 3, 6 and 5.
            Assert.Equal(new float[] { 4, 3, 6, 5 }, output.ToArray());
            // A point without a value is left out of its group's average.
            input.Clear();
            input.AddRange(new float[] { 2, float.NaN, 4, 6 });
            WaveformDecimate.Decimate(input, output, 2, WaveformDecimate.DecimationMethod.Average, UnitsType.None, null);
            // The first pair is (2, NaN), so its average is just 2. The second pair is (4,6),
            // giving 5.
            Assert.Equal(new float[] { 2, 5 }, output.ToArray());
            // 5 points by 3: one whole group, its maximum and minimum; the 2 left over make none.
            input.Clear();
            input.AddRange(new float[] { 1, 7, 2, 4, 9 });
            WaveformDecimate.Decimate(input, output, 2, WaveformDecimate.DecimationMethod.MinMax, UnitsType.None, null);
            // MinMax gives two outputs for its one group (1,7,2): its maximum 7, then its minimum
            // 1.
            Assert.Equal(new float[] { 7, 1 }, output.ToArray());
        }
    }
}
