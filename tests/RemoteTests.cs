using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.RemoteServer;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// Remote commands against the running program: the program serves its system on the remote channel
    /// as it does in server mode, and the GPIB host stand-in (PiHost.exe, which starts the PI client)
    /// takes the program messages on standard input and gives the responses on standard output.
    /// </summary>
    public class RemoteTests
    {
        internal static string TiqFile
        {
            get { return Path.Combine(Path.GetTempPath(), "lancer-remote.tiq"); }
        }

        [Fact]
        public void ContinuousRunIsSetAndQueried()
        {
            string log = ProgramRunner.Start<RemoteJob>("INIT:CONT OFF\n:INITiate:CONTinuous?\nSYST:ERR?");
            Assert.True(log.StartsWith("0;0,\"No error\";freeRun=False;"), log);
        }

        [Fact]
        public void ColourSchemeGoesThroughItsKeywordMap()
        {
            string log = ProgramRunner.Start<RemoteJob>("col:sch thun\nCOLor:SCHemes BLIZzard\nCOL:SCH?\nCOL:SCH PURPle\nSYST:ERR?");
            Assert.True(log.StartsWith("BLIZ;-224,\"Illegal parameter value; PURPle\";freeRun=True;scheme=Light"), log);
        }

        [Fact]
        public void ErrorQueueHoldsTheErrorOfABadCommand()
        {
            string log = ProgramRunner.Start<RemoteJob>("MMEMory:LOAD:IQ 'missing.tiq';:INITiate:SPIN ON\nSYST:ERR:COUN?\nSYSTem:ERRor?\nSYST:ERR?\nSYST:ERR?");
            PIErrorAttribute restore = AttributedPIError.ErrorInformation(LancerPIErrors.RestoreError);
            Assert.True(log.StartsWith("2;" + restore.EventQueueErrorNumber + ",\"" + restore.Description), log);
            Assert.True(log.Contains(";-113,\"Undefined header\";0,\"No error\";freeRun="), log);
        }

        /// <summary>
        /// A flat mask at -30 dBm loaded remotely over the spectrum's Trace 1 of the stand-in
        /// scope's 21 MHz tone (-10 dBm): the search fails at the tone.
        /// </summary>
        [Fact]
        public void RemoteMaskOverTheSpectrumTraceFailsAtTheTone()
        {
            string mask = Path.Combine(Path.GetTempPath(), "lancer-remote-mask.csv");
            File.WriteAllText(mask, "abs,2,1,Hz,dBm,\nupper,2\n0,-30,\n6e9,-30,\n");
            string log = AcquisitionTests.WithScope<RemoteSpectrumJob>("SEARch:MATCh:FEED:RF \"Trace 1:Trace 1\"\nSEARch:SELect:FEED RF\nSEARch:LIMit:MASK:LOAD:OUTSide \"" + mask + "\"\nSEARch:ENABle 1\nINIT:IMM\n*WAI\nSEARch:FAIL?\nSEARch:REPort?\nSYST:ERR?");
            Assert.True(log.StartsWith("1;") && log.Contains("2.100000000E+07") && log.Contains(";0,\"No error\";"), log);
        }

        /// <summary>
        /// A flat mask at -20 dBm loaded remotely as an inside mask over the spectrum's Trace 1 (the
        /// 21 MHz tone at -10 dBm): the search is the inside one and matches the trace below the mask,
        /// from the band's start at 10 MHz, but not the tone.
        /// </summary>
        [Fact]
        public void RemoteInsideMaskMatchesTheTraceBelowIt()
        {
            string mask = Path.Combine(Path.GetTempPath(), "lancer-remote-inside-mask.csv");
            File.WriteAllText(mask, "abs,2,1,Hz,dBm,\nupper,2\n0,-20,\n6e9,-20,\n");
            string log = AcquisitionTests.WithScope<RemoteSpectrumJob>("SEARch:MATCh:FEED:RF \"Trace 1:Trace 1\"\nSEARch:SELect:FEED RF\nSEARch:LIMit:MASK:LOAD:INSide \"" + mask + "\"\nSEARch:ENABle 1\nINIT:IMM\n*WAI\nSEARch:OPERation?\nSEARch:FAIL?\nSEARch:POINts?\nSEARch:REPort?\nSYST:ERR?");
            Assert.True(log.StartsWith("IMAS;1;") && log.Contains(";1.000000000E+07,") && !log.Contains("2.100000000E+07") && log.Contains(";0,\"No error\";"), log);
        }

        /// <summary>A record file whose extension is written in capitals loads as the instrument's own data file.</summary>
        [Fact]
        public void IqFileWithItsExtensionInCapitalsLoads()
        {
            string file = Path.Combine(Path.GetTempPath(), "lancer-remote-caps.TIQ");
            double[] i = new double[10000], q = new double[i.Length];
            for (int k = 0; k < i.Length; k++)
            {
                i[k] = 0.1 * Math.Cos(2 * Math.PI * k / 10);
                q[k] = 0.1 * Math.Sin(2 * Math.PI * k / 10);
            }
            ProgramRunner.WriteTiq(file, 20e6, 6.25e6, i, q);
            string log = ProgramRunner.Start<RemoteJob>("MMEMory:LOAD:IQ \"" + file + "\"\nSYST:ERR?");
            Assert.True(log.StartsWith("0,\"No error\";"), log);
        }

        /// <summary>A correction table file with a bad line: the error queue holds the load error and the next command runs.</summary>
        [Fact]
        public void BadCorrectionTableFileQueuesTheLoadErrorAndTheSessionGoesOn()
        {
            string csv = Path.Combine(Path.GetTempPath(), "lancer-bad-gain.csv");
            File.WriteAllText(csv, "abs,lin,2,1,Hz,dBm,\nupper,2\n1e9,10,\nnot a point\n");
            string log = ProgramRunner.Start<RemoteJob>("MMEM:LOAD:SENS:CORR:EXT:EDIT1 \"" + csv + "\"\nSYST:ERR?\nCOL:SCH BLIZ\nCOL:SCH?");
            PIErrorAttribute load = AttributedPIError.ErrorInformation(LancerPIErrors.LoadError);
            Assert.True(log.Contains(load.EventQueueErrorNumber + ",\"" + load.Description + "\";BLIZ;"), log);
        }

        /// <summary>A value below the centre frequency's range ends at its minimum (the source's 10 kHz), as one above it ends at its maximum.</summary>
        [Fact]
        public void MeasurementFrequencyTakesTheValueSet()
        {
            string log = ProgramRunner.Start<RemoteJob>("MEASurement:FREQuency 21e6\nMEASurement:FREQuency?\nMEASurement:FREQuency -5e9\nMEASurement:FREQuency?");
            Assert.True(log.StartsWith("2.100000000E+07;1.000000000E+04;"), log);
        }

        /// <summary>
        /// After a host ended by kill -9, File > Recall of a file that is no setup reports its own error
        /// only: the error system no longer calls the ended host's client (a RemotingException, "Connection
        /// refused", came out of the recall).
        /// </summary>
        [Fact]
        public void RecallAfterAKilledHostReportsItsOwnErrorOnly()
        {
            string log = ProgramRunner.Start<KilledHostJob>("SYST:ERR?");
            Assert.True(log.StartsWith("error ") && log.Contains(";0,\"No error\";freeRun=") && !log.Contains("Remoting"), log);
        }

        /// <summary>
        /// With a record recalled, a FETCh of a signal-quality result finds no signal-quality display: the
        /// display belongs to the GP digital demod option, which no key enables, so the query answers
        /// nothing and queues the handler's "measurement not open" error.
        /// </summary>
        [Fact]
        public void SignalQualityFetchOnARecalledRecordAnswersMeasurementNotOpenWithoutTheOption()
        {
            double fs = 6.25e6;
            double[] i = new double[100000], q = new double[i.Length];
            for (int k = 0; k < i.Length; k++)
            {
                i[k] = 0.1 * Math.Cos(2 * Math.PI * 0.5e6 / fs * k);
                q[k] = 0.1 * Math.Sin(2 * Math.PI * 0.5e6 / fs * k);
            }
            ProgramRunner.WriteTiq(TiqFile, 20e6, fs, i, q);
            string log = ProgramRunner.Start<RemoteRecallJob>("FETCh:SQUality:EVM:RMS?\nSYST:ERR?");
            Assert.True(log.StartsWith("recalled;option off;-221,\"Settings conflict; Measurement not open: signalquality\";"), log);
        }
    }

    /// <summary>
    /// Serves the system on the remote channel as MainApplication does in server mode, runs the host
    /// stand-in beside the program with the job's program messages (one a line) and logs its responses,
    /// then the continuous-run and colour-scheme settings.
    /// </summary>
    public class RemoteJob : ProgramRunner
    {
        protected override void Job(IAnalysis analysis)
        {
            Prepare(analysis);
            Server.RegisterChannel();
            Server.RegisterRSASystemServer();
            try
            {
                ProcessStartInfo start = new ProcessStartInfo("mono", "PiHost.exe");
                start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                start.UseShellExecute = false;
                start.RedirectStandardInput = true;
                start.RedirectStandardOutput = true;
                using (Process host = Process.Start(start))
                {
                    Log(Answer(host));
                    host.WaitForExit();
                }
            }
            finally
            {
                Server.UnregisterChannel();
            }
            Log("freeRun=" + ((ILancerAnalysisParameters)analysis.SystemParameters).FreeRun.Value + ";scheme=" + ((ILancerSystem)m_system).GlobalHIParameters.ColorScheme.Value);
        }

        /// <summary>Gives the host the job's messages and ends its input; its responses, one a line.</summary>
        protected virtual string Answer(Process host)
        {
            host.StandardInput.Write(Argument + "\n");
            host.StandardInput.Close();
            // A host that hangs on the program is ended, so the test fails with what it answered so far.
            System.Threading.Tasks.Task<string> answered = host.StandardOutput.ReadToEndAsync();
            if (!answered.Wait(TimeSpan.FromMinutes(2)))
            {
                host.Kill();
                Log("host killed");
            }
            return answered.Result.Trim().Replace("\r", string.Empty).Replace('\n', ';');
        }

        protected virtual void Prepare(IAnalysis analysis)
        {
        }
    }

    /// <summary>
    /// Kills the host (kill -9) once it answered the job's message, then recalls a text file named as a
    /// setup, as File > Recall does.
    /// </summary>
    public class KilledHostJob : RemoteJob
    {
        protected override string Answer(Process host)
        {
            host.StandardInput.WriteLine(Argument);
            string answer = host.StandardOutput.ReadLine();
            host.Kill();
            host.WaitForExit();
            string setup = Path.Combine(Path.GetTempPath(), "lancer-not-a-setup.Setup");
            File.WriteAllText(setup, "not a setup\n");
            HISubsystem.MainWindow.Invoke((MethodInvoker)(() => m_system.Restore(setup, SaveSubset.SavedSetup, HISubsystem.MainWindow.AnalysisChainID)));
            return answer;
        }
    }

    /// <summary>Adds the spectrum display first (Setup > Displays).</summary>
    public class RemoteSpectrumJob : RemoteJob
    {
        protected override void Prepare(IAnalysis analysis)
        {
            using (m_system.ISDB.BeginTransaction())
            {
                m_system.AnalysisChains.GetAnalysisChain(analysis.ID).RequestAddMeasurementView(MeasurementViewParser.MeasurementViewIdentifier("specan", 0), false);
            }
            Wait(() => ((ILancerAnalysisParameters)analysis.SystemParameters).SearchSystem.Sources.Length > 0);
            // The first start's 40 MHz band at 40 MHz lies past the scope's Nyquist frequency: the band is moved onto the tone.
            using (m_system.ISDB.BeginTransaction())
            {
                ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumCenterFrequency.Value = 20e6;
                ((ILancerAnalysisParameters)analysis.SystemParameters).SpectrumSpan.Value = 20e6;
            }
        }
    }

    /// <summary>Recalls the record into the spectrum display first.</summary>
    public class RemoteRecallJob : RemoteJob
    {
        protected override void Prepare(IAnalysis analysis)
        {
            ISpectrumAnalyzerMeasurement spectrum = AddAndRecall<ISpectrumAnalyzerMeasurement>(analysis, "specan", RemoteTests.TiqFile, 20e6, 2e6);
            if (Wait(() => spectrum.Results.Trace1.Count > 0))
            {
                Log("recalled");
            }
            Log("option " + (m_system.Options.EnabledOptions.SoftwareOptionEnabled((int)LancerSoftwareOptions.GPDemod) ? "on" : "off"));
        }
    }
}
