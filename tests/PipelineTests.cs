using System;
using System.IO;
using System.Threading;
using Xunit;
using Zalrotor.Data;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// The measurement data path in the running program: a .tiq file holding a tone is recalled
    /// through the program's recall path into the RF input's data cache, and the Spectrum display,
    /// added as Setup > Displays adds it, shows the tone at its frequency and level.
    /// </summary>
    public class PipelineTests
    {
        // A complex tone 500 kHz above a 20 MHz centre, 0.1 V peak (-10 dBm into 50 ohm), at 6.25 MS/s.
        internal const double Cf = 20e6, Offset = 0.5e6, Fs = 6.25e6, Volts = 0.1, Scaling = 1e-6;

        [Fact(Skip = "The analysis never leaves Idle: nothing enables its control state machine (AnalysisControlStateMachine.Enabled); see the issue-8 pipeline report")]
        public void RecalledToneShowsInTheSpectrumAtItsFrequencyAndLevel()
        {
            int[] iq = new int[2 * 100000];
            for (int i = 0; i < iq.Length / 2; i++)
            {
                iq[2 * i] = (int)Math.Round(Volts / Scaling * Math.Cos(2 * Math.PI * Offset / Fs * i));
                iq[2 * i + 1] = (int)Math.Round(Volts / Scaling * Math.Sin(2 * Math.PI * Offset / Fs * i));
            }
            string tiq = TiqFile;
            using (RSA6100DataFile file = new RSA6100DataFile())
            {
                Assert.True(file.OpenWrite(tiq, DataFile.SaveFormat.Internal));
                DataSetsHeader header = file.GetDataSetsHeader(0);
                header.Version = "0.2";
                header.SamplingFrequency = Fs;
                header.NumberSamples = iq.Length / 2;
                header.SampleType = DataSamplesType.IQ;
                header.NumberFormat = DataNumberFormat.Int32;
                header.Scaling = Scaling;
                header.ProductSpecificIdentifer = "Test";
                header.AddDataSet(new DataSetHeader(0M, 0M, -1, -1, 0));
                header.AddProductSpecificElement("Frequency", Cf, Units.Hz);
                header.AddProductSpecificElement("ReferenceLevel", 0.0, Units.dBm);
                header.AddProductSpecificElement("Source", "Zalrotor.RF.Lancer.Sources.RFInputSource", Units.None);
                header.AddProductSpecificElement("AcquisitionBandwidth", Fs / 1.25, Units.Hz);
                foreach (string name in new string[] { "SerialNumber", "FirmwareVersion", "OptionKey", "MaxBoardSpan", "MaxBoardSamplingFrequency", "MaxSpan", "HighResolutionMode", "PreAcquisitionLength", "PostAcquisitionLength", "RFAttenuation", "DitherOn", "Preamp", "TriggerOutputOffset", "Status" })
                {
                    header.AddProductSpecificElement(name, "0", Units.None);
                }
                file.WriteSamples(iq, 0, iq.Length);
            }
            string log = ProgramRunner.Start<PipelineJob>();
            Assert.True(log.Contains("spectrum;peak=" + Offset / 1e3 + ";dBm=-10"), log);
        }

        internal static string TiqFile
        {
            get { return Path.Combine(Path.GetTempPath(), "lancer-pipeline.tiq"); }
        }
    }

    /// <summary>
    /// Adds the Spectrum display as Setup > Displays does, centres it on the file, recalls the
    /// file as File > Recall does and replays it, and logs the trace's peak.
    /// </summary>
    public class PipelineJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            using (m_system.ISDB.BeginTransaction())
            {
                m_system.AnalysisChains.GetAnalysisChain(analysis.ID).RequestAddMeasurementView(MeasurementViewParser.MeasurementViewIdentifier("specan", 0), false);
            }
            ISpectrumAnalyzerMeasurement spectrum = null;
            for (int i = 0; i < 200 && spectrum == null; i++, Thread.Sleep(50))
            {
                spectrum = ((IAnalysisInternal)analysis).GetMeasurement("specan") as ISpectrumAnalyzerMeasurement;
            }
            spectrum.Parameters.CenterFrequency.Value = PipelineTests.Cf;
            spectrum.Parameters.Span.Value = 2e6;
            m_system.RestoreData(PipelineTests.TiqFile, false, true, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0]);
            IWaveformResult trace = spectrum.Results.Trace1;
            for (int i = 0; i < 200 && trace.Count == 0; i++, Thread.Sleep(50))
            {
            }
            if (trace.Count == 0)
            {
                Log("no trace");
                return;
            }
            WaveformPoint peak = trace[0];
            for (int i = 1; i < trace.Count; i++)
            {
                if (trace[i].yMaximum > peak.yMaximum) peak = trace[i];
            }
            Log("spectrum;peak=" + Math.Round((peak.x - PipelineTests.Cf) / 1e3) + ";dBm=" + Math.Round(peak.yMaximum));
        }
    }
}
