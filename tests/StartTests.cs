using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// Starts the system in-process from the program's output folder (028's bin: the executable, the
    /// core assemblies and RSA/Subsystems, RSA/Plugins), in an application domain rooted there, the
    /// way Program.Main does; then saves and recalls a setup and shuts the system down.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void SystemStartsRecallsASetupAndShutsDownAndItsSettingsPersist()
        {
            string log = Start(true);
            Assert.True(log == "up;restored;window;chain;saved;changed;recalled;exported;preset;shutdown;persist.xml", log);
            log = Start(false);
            Assert.True(log == "up;restored;window;chain;persisted;shutdown;persist.xml", log);
        }

        private static string Start(bool fresh)
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "028_ZalrotorRF")))
            {
                dir = dir.Parent;
            }
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = Path.Combine(dir.FullName, "028_ZalrotorRF", "bin", "Debug") + Path.DirectorySeparatorChar;
            setup.PrivateBinPath = @"RSA\Subsystems;RSA\Plugins";
            setup.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            AppDomain domain = AppDomain.CreateDomain("LancerStart", null, setup);
            try
            {
                // Loaded from its bytes, this assembly takes the program's assemblies from the program's
                // folder rather than the copies beside it.
                domain.Load(File.ReadAllBytes(new Uri(typeof(StartRunner).Assembly.CodeBase).LocalPath));
                StartRunner runner = (StartRunner)domain.CreateInstanceAndUnwrap(typeof(StartRunner).Assembly.FullName, typeof(StartRunner).FullName);
                return runner.Run(Path.Combine(Path.GetTempPath(), "lancer-start-test.Setup"), fresh);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }

    /// <summary>
    /// Runs the system on an STA thread of the program's domain, like MainApplication.RunApplication.
    /// </summary>
    public class StartRunner : MarshalByRefObject
    {
        private List<string> m_log = new List<string>();
        private LancerSystem m_system;
        private string m_setupFile;
        private System.Windows.Forms.Timer m_timer;
        private double m_saved;
        private bool m_fresh;
        private int m_waits;

        /// <summary>
        /// Fresh: starts without persist.xml, saves a setup, changes and recalls it, exports it as
        /// text and presets. Else: checks the setting the last run left (persist.xml) came back.
        /// </summary>
        public string Run(string setupFile, bool fresh)
        {
            m_setupFile = setupFile;
            m_fresh = fresh;
            Thread thread = new Thread(RunSystem);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(TimeSpan.FromMinutes(3)))
            {
                m_log.Add("timeout");
            }
            return string.Join(";", m_log);
        }

        private void RunSystem()
        {
            try
            {
                ClientContext.Initialize();
                m_system = new LancerSystem();
                string persist = Path.Combine(RSASystem.AppInfoDirectory, "persist.xml");
                if (m_fresh)
                {
                    File.Delete(persist);
                }
                SystemManager.Run(m_system, SystemIsUp, SystemRestoreComplete);
                m_log.Add("shutdown");
                if (File.Exists(persist))
                {
                    m_log.Add("persist.xml");
                }
            }
            catch (Exception e)
            {
                m_log.Add(e.ToString());
            }
        }

        private void SystemIsUp(object sender, EventArgs e)
        {
            m_log.Add("up");
            ((IAnalysisPluginsInternal)m_system.Analyses).PluginStateCreate = AnalysisPluginState.Create;
        }

        private void SystemRestoreComplete(object sender, EventArgs e)
        {
            m_log.Add("restored");
            m_system.Error.Register((error, context) => m_log.Add("error " + error.Message), null);
            m_system.Error.CreationComplete();
            m_timer = new System.Windows.Forms.Timer();
            m_timer.Interval = 200;
            m_timer.Tick += OnTick;
            m_timer.Start();
        }

        /// <summary>
        /// Waits for the main window and the analysis of the default chain, then saves a setup,
        /// changes the reference level, recalls the setup, exports, presets, sets the reference level
        /// and shuts down (the system persists).
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            if (!m_log.Contains("window") && HISubsystem.MainWindow != null && HISubsystem.MainWindow.Visible)
            {
                m_log.Add("window");
            }
            IAnalysis analysis = m_system.Analyses.GetAnalysisInstance(m_system.AnalysisChains.ActiveAnalysis);
            if (!m_log.Contains("window") || analysis == null || m_system.AnalysisChains.PendingChanges)
            {
                return;
            }
            INumericParameter refLevel = ((ILancerAnalysisParameters)analysis.SystemParameters).RFReferenceLevel;
            // The persisted settings may reach the analysis a little after its chain is up.
            if (!m_fresh && refLevel.Value != -7 && ++m_waits < 50)
            {
                return;
            }
            m_timer.Stop();
            m_log.Add("chain");
            if (!m_fresh)
            {
                if (refLevel.Value == -7)
                {
                    m_log.Add("persisted");
                }
                m_system.Shutdown.ShutdownTheSystem();
                return;
            }
            refLevel.Value = -12;
            m_saved = refLevel.Value;
            m_system.Save(m_setupFile, SaveSubset.SavedSetup, analysis.ID);
            if (File.Exists(m_setupFile))
            {
                m_log.Add("saved");
            }
            refLevel.Value = -30;
            if (refLevel.Value != m_saved)
            {
                m_log.Add("changed");
            }
            m_system.Restore(m_setupFile, SaveSubset.SavedSetup, analysis.ID);
            if (refLevel.Value == m_saved)
            {
                m_log.Add("recalled");
            }
            string export = Path.ChangeExtension(m_setupFile, ".txt");
            m_system.Export(export, SaveSubset.SelectedSetup, ExportFormat.TXT, analysis.ID);
            if (File.ReadAllText(export).Contains("refLvl"))
            {
                m_log.Add("exported");
            }
            m_system.Preset();
            if (refLevel.Value == refLevel.DefaultValue)
            {
                m_log.Add("preset");
            }
            refLevel.Value = -7;
            m_system.Shutdown.ShutdownTheSystem();
        }
    }
}
