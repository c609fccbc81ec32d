using System.Linq;
using System.Reflection;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>The signal vs time displays in the window, on the stand-in scope's live input.</summary>
    public class SignalVsTimeTests
    {
        /// <summary>
        /// Amplitude vs Time beside the Spectrum at the 21 MHz tone, Span 1 MHz, on the Spectrogram
        /// preset's acquisition (40 MHz, 10 ms): RMS at the tone's -10 dBm and no message on its plot
        /// (the records' trigger lay half a sample off their samples, and the trace's shift by it used
        /// a buffer never made: "Analysis failure" on every record).
        /// </summary>
        [Fact]
        public void AmplitudeVsTimeAtSpan1MHzAnalysesEachRecord()
        {
            string log = AnalogDemodTests.Live<AmplitudeSpanJob>("Amplitude vs Time");
            Assert.True(log.EndsWith(";no message"), log);
            Assert.InRange(AnalogDemodTests.Readout(log), -10.1, -9.9);
        }
    }

    /// <summary>
    /// <see cref="LongAcquisitionJob"/>: logs the RMS readout and the message on the plot once a record
    /// after the first whole trace has been analysed.
    /// </summary>
    public class AmplitudeSpanJob : LongAcquisitionJob
    {
        private ulong m_first;

        protected override string Shown(IMeasurement measurement)
        {
            IWaveformResult trace = ((Zalrotor.RF.Lancer.Measurements.IMagnitudeVsTimeMeasurement)measurement).Results.Trace1;
            if (!Whole(trace))
            {
                return null;
            }
            if (m_first == 0)
            {
                m_first = trace.NewValueCount;
            }
            if (trace.NewValueCount < m_first + 2)
            {
                return null;
            }
            return OnWindow(() =>
            {
                object status = typeof(TimePlot).GetField("m_status", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DataJobsTests.Find(View(Id(Argument)), typeof(TimePlot)));
                IStatusCondition shown = ((IFilteredStatusConditions)status.GetType().GetField("StatusConditions").GetValue(status)).CurrentCondition;
                return View(Id(Argument)).Controls.Find("resultAverage", true).Single().Text + ";" + (shown == null ? "no message" : shown.Message);
            });
        }
    }
}
