using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Zalrotor.Data;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DigitizerSource;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// Starts the program in-process, from its output folder (Lancer's bin) in an application domain
    /// rooted there, the way Program.Main does, without persisted settings; once the main window and the
    /// analysis of the default chain are up, runs the job of the subclass and shuts down.
    /// </summary>
    public abstract class ProgramRunner : MarshalByRefObject
    {
        private readonly List<string> m_log = new List<string>();
        private System.Windows.Forms.Timer m_timer;
        private volatile bool m_done;
        private Thread m_job;
        private bool m_started;

        protected LancerSystem m_system;

        /// <summary>
        /// Starts the program with its own configuration file, or the one given, and runs the job of T;
        /// the job reads its argument from <see cref="Argument"/>.
        /// </summary>
        public static string Start<T>(string argument = null, string configurationFile = null) where T : ProgramRunner
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = ProgramFolder + Path.DirectorySeparatorChar;
            setup.PrivateBinPath = @"RSA\Subsystems;RSA\Plugins";
            setup.ConfigurationFile = configurationFile ?? Path.Combine(ProgramFolder, "Lancer.exe.config");
            AppDomain domain = AppDomain.CreateDomain("Lancer" + typeof(T).Name, null, setup);
            domain.SetData("job", argument);
            try
            {
                // Loaded from its bytes, this assembly takes the program's assemblies from the
                // program's folder rather than the copies beside it.
                domain.Load(File.ReadAllBytes(new Uri(typeof(T).Assembly.CodeBase).LocalPath));
                return ((T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName)).Run();
            }
            finally
            {
                // Unloading waits for the domain's threads to end: one stuck in native code would hold every later test.
                Thread unload = new Thread(() =>
                {
                    try
                    {
                        AppDomain.Unload(domain);
                    }
                    catch (CannotUnloadAppDomainException)
                    {
                    }
                });
                unload.IsBackground = true;
                unload.Start();
                if (!unload.Join(TimeSpan.FromMinutes(2)))
                {
                    throw new TimeoutException("The program's threads did not end: its domain did not unload");
                }
            }
        }

        /// <summary>The program's output folder (Lancer's bin), as the README builds it.</summary>
        public static string ProgramFolder
        {
            get
            {
                DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "Lancer")))
                {
                    dir = dir.Parent;
                }
                return Path.Combine(dir.FullName, "Lancer", "bin", "Debug");
            }
        }

        /// <summary>Runs the system on an STA thread, like MainApplication.RunApplication.</summary>
        public string Run()
        {
            Thread thread = new Thread(RunSystem);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(TimeSpan.FromMinutes(3)))
            {
                Log("timeout");
                // A job stuck on the window (a dialog it waits for and never saw) is stopped, the dialogs it
                // left open are closed and the program shuts down: the domain can't unload while its window runs.
                if (m_job != null)
                {
                    m_job.Abort();
                }
                m_done = true;
                if (HISubsystem.MainWindow != null)
                {
                    HISubsystem.MainWindow.BeginInvoke((System.Windows.Forms.MethodInvoker)(() =>
                    {
                        foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Modal).ToArray())
                        {
                            form.Close();
                        }
                    }));
                }
                thread.Join(TimeSpan.FromMinutes(1));
            }
            lock (m_log)
            {
                return string.Join(";", m_log);
            }
        }

        /// <summary>Runs on a thread of its own while the window's thread runs; window work goes through Invoke.</summary>
        protected abstract void Job(IAnalysis analysis);

        protected static string Argument
        {
            get { return (string)AppDomain.CurrentDomain.GetData("job"); }
        }

        /// <summary>Where the tests' runs keep their settings over File > Exit, in place of the program's persist.xml.</summary>
        protected static readonly string PersistFile = Path.Combine(Path.GetTempPath(), "lancer-persist.xml");

        /// <summary>False for a job that reads the settings the last run persisted (PersistFile).</summary>
        protected virtual bool Fresh
        {
            get { return true; }
        }

        /// <summary>Runs once the system has shut down.</summary>
        protected virtual void ShutDown()
        {
        }

        /// <summary>The acquisition source that the default chain instantiated, or null.</summary>
        protected IAcqSource Source()
        {
            IAcqSource source = null;
            foreach (IAcquisitionSourceInternal s in ((IAcquisitionSourcePluginsInternal)m_system.Sources).GetInstantiatedSources())
            {
                source = source ?? s as IAcqSource;
            }
            return source;
        }

        /// <summary>
        /// Writes a .tiq file of complex samples (volts, as the RF input saves them) taken at fs
        /// around the centre frequency cf.
        /// </summary>
        public static void WriteTiq(string path, double cf, double fs, double[] i, double[] q)
        {
            const double scaling = 1e-7;
            int[] iq = new int[2 * i.Length];
            for (int k = 0; k < i.Length; k++)
            {
                iq[2 * k] = (int)Math.Round(i[k] / scaling);
                iq[2 * k + 1] = (int)Math.Round(q[k] / scaling);
            }
            using (RSA6100DataFile file = new RSA6100DataFile())
            {
                file.OpenWrite(path, DataFile.SaveFormat.Internal);
                DataSetsHeader header = file.GetDataSetsHeader(0);
                header.Version = "0.2";
                header.SamplingFrequency = fs;
                header.NumberSamples = i.Length;
                header.SampleType = DataSamplesType.IQ;
                header.NumberFormat = DataNumberFormat.Int32;
                header.Scaling = scaling;
                header.ProductSpecificIdentifer = "Test";
                if (i.Length > 0)
                {
                    header.AddDataSet(new DataSetHeader(0M, 0M, -1, -1, 0));
                }
                header.AddProductSpecificElement("Frequency", cf, Units.Hz);
                header.AddProductSpecificElement("ReferenceLevel", 0.0, Units.dBm);
                header.AddProductSpecificElement("Source", "Zalrotor.RF.Lancer.Sources.RFInputSource", Units.None);
                header.AddProductSpecificElement("AcquisitionBandwidth", fs / 1.25, Units.Hz);
                foreach (string name in new string[] { "SerialNumber", "FirmwareVersion", "OptionKey", "MaxBoardSpan", "MaxBoardSamplingFrequency", "MaxSpan", "HighResolutionMode", "PreAcquisitionLength", "PostAcquisitionLength", "RFAttenuation", "DitherOn", "Preamp", "TriggerOutputOffset", "Status" })
                {
                    header.AddProductSpecificElement(name, "0", Units.None);
                }
                file.WriteSamples(iq, 0, iq.Length);
            }
        }

        /// <summary>
        /// Adds the display as Setup > Displays does, recalls the file as File > Recall does (data
        /// only, replayed) and tunes the analysis to the file's centre frequency and a span.
        /// </summary>
        protected T AddAndRecall<T>(IAnalysis analysis, string measurementId, string tiq, double cf, double span) where T : class
        {
            T measurement = Add<T>(analysis, measurementId);
            m_system.RestoreData(tiq, false, true, DataFormat.Internal, analysis.ID, new SourceRecordsetRange[0]);
            ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
            using (m_system.ISDB.BeginTransaction())
            {
                parameters.SpectrumCenterFrequency.Value = cf;
                parameters.SpectrumSpan.Value = span;
                parameters.MeasurementBandwidth.Value = span;
            }
            return measurement;
        }

        /// <summary>Adds the display as Setup > Displays does and waits for its measurement.</summary>
        protected T Add<T>(IAnalysis analysis, string measurementId) where T : class
        {
            using (m_system.ISDB.BeginTransaction())
            {
                m_system.AnalysisChains.GetAnalysisChain(analysis.ID).RequestAddMeasurementView(MeasurementViewParser.MeasurementViewIdentifier(measurementId, 0), false);
            }
            T measurement = null;
            Wait(() => (measurement = ((IAnalysisInternal)analysis).GetMeasurement(measurementId) as T) != null);
            return measurement;
        }

        /// <summary>Waits up to 30 s (or the seconds given) for the condition; logs "no results" when it stays false.</summary>
        protected bool Wait(Func<bool> done, int seconds = 30)
        {
            for (int i = 0; i < seconds * 20; i++, Thread.Sleep(50))
            {
                if (done())
                {
                    return true;
                }
            }
            Log("no results");
            return false;
        }

        /// <summary>A trace with points, none of them the no-value marker that a reset leaves until a result fills it.</summary>
        protected static bool Whole(IWaveformResult trace)
        {
            return trace.Count > 0 && Enumerable.Range(0, trace.Count).All(i => trace[i].yMaximum < Constants.InvalidValue);
        }

        protected void Log(string text)
        {
            lock (m_log)
            {
                m_log.Add(text);
            }
        }

        /// <summary>The latest record set, as the data stream names it to its measurements.</summary>
        protected class RecordSet : IRecordInformation
        {
            public int Id;

            public bool GetRecordInformation(out int recordSetId, out int recordId, out bool reanalysisMultiAcq, out bool cantGetRecordset, out bool firstOfAnalysisSet, out bool lastOfAnalysisSet)
            {
                recordSetId = recordId = 0;
                reanalysisMultiAcq = cantGetRecordset = firstOfAnalysisSet = lastOfAnalysisSet = false;
                return false;
            }

            public bool GetRecordSetInformation(out int recordSetId, out bool reanalysisMultiAcq, out bool cantGetRecordset)
            {
                recordSetId = Id;
                reanalysisMultiAcq = cantGetRecordset = false;
                return true;
            }
        }

        private void RunSystem()
        {
            try
            {
                ClientContext.Initialize();
                m_system = new LancerSystem();
                // The tests keep their settings in a file of their own: a user's persist.xml stays as it was.
                typeof(LancerSystem).GetField("m_persistFile", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_system, PersistFile);
                if (Fresh)
                {
                    File.Delete(PersistFile);
                }
                SystemManager.Run(m_system, SystemIsUp, SystemRestoreComplete);
                ShutDown();
            }
            catch (Exception e)
            {
                Log(e.ToString());
            }
        }

        private void SystemIsUp(object sender, EventArgs e)
        {
            ((IAnalysisPluginsInternal)m_system.Analyses).PluginStateCreate = AnalysisPluginState.Create;
        }

        private void SystemRestoreComplete(object sender, EventArgs e)
        {
            m_system.Error.Register((error, context) => Log("error " + error), null);
            m_system.Error.CreationComplete();
            m_timer = new System.Windows.Forms.Timer();
            m_timer.Interval = 200;
            m_timer.Tick += OnTick;
            m_timer.Start();
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (m_done)
            {
                m_timer.Stop();
                m_system.Shutdown.ShutdownTheSystem();
                return;
            }
            IAnalysis analysis = m_system.Analyses.GetAnalysisInstance(m_system.AnalysisChains.ActiveAnalysis);
            if (m_started || HISubsystem.MainWindow == null || !HISubsystem.MainWindow.Visible || analysis == null || m_system.AnalysisChains.PendingChanges)
            {
                return;
            }
            m_started = true;
            m_job = new Thread(delegate()
            {
                try
                {
                    Job(analysis);
                }
                catch (Exception x)
                {
                    Log(x.ToString());
                }
                m_done = true;
            });
            m_job.Start();
        }

        /// <summary>Calls the main window's handler of a menu item or button (e.g. "menuRunRun_Click") on its thread.</summary>
        protected void Click(string handler)
        {
            AnalysisWindow window = HISubsystem.MainWindow;
            window.Invoke((System.Windows.Forms.MethodInvoker)(() => typeof(AnalysisWindow).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { window, EventArgs.Empty })));
        }

        /// <summary>
        /// What the display's plot draws: the plot painted into a picture on the window's thread
        /// (as its paint draws it), and the world point (x, y) of each pixel the ink picks.
        /// </summary>
        protected static List<PointF> Drawn(string measurementId, Func<Color, bool> ink)
        {
            List<PointF> points = new List<PointF>();
            HISubsystem.MainWindow.Invoke((System.Windows.Forms.MethodInvoker)delegate
            {
                Plot plot = PlotOf(measurementId);
                Rectangle r = plot.ClientRectangle;
                CoordinateTransform t = (CoordinateTransform)typeof(Plot).GetField("transform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plot);
                using (Bitmap picture = new Bitmap(r.Width, r.Height))
                {
                    plot.DrawToBitmap(picture, r);
                    for (int x = 0; x < r.Width; x++)
                    {
                        for (int y = 0; y < r.Height; y++)
                        {
                            if (ink(picture.GetPixel(x, y)))
                            {
                                points.Add(new PointF((float)t.MapClientXToWorldX(x), (float)t.MapClientYToWorldY(y)));
                            }
                        }
                    }
                }
            });
            return points;
        }

        /// <summary>The display's plot (the largest in its view); on the window's thread.</summary>
        protected static Plot PlotOf(string measurementId)
        {
            Func<System.Windows.Forms.Control, IEnumerable<System.Windows.Forms.Control>> all = null;
            all = c => new[] { c }.Concat(c.Controls.Cast<System.Windows.Forms.Control>().SelectMany(all));
            RSAView view = HISubsystem.MainWindow.MdiChildren.OfType<RSAView>().First(v => v.MeasurementInformation.MeasurementIdentifier == measurementId);
            return all(view).OfType<Plot>().OrderBy(p => p.Width * p.Height).Last();
        }

        /// <summary>The ink of a trace of the display's colour scheme.</summary>
        protected Func<Color, bool> TraceInk(Func<PlotPalette, Color> trace)
        {
            int argb = trace(PlotPaletteManager.GetPalette(((ILancerSystem)m_system).GlobalHIParameters.ColorScheme.Value)).ToArgb();
            return c => c.ToArgb() == argb;
        }
    }
}
