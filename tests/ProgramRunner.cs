using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// Starts the program in-process, from its output folder (028's bin) in an application domain
    /// rooted there, the way Program.Main does, without persist.xml; once the main window and the
    /// analysis of the default chain are up, runs the job of the subclass and shuts down.
    /// </summary>
    public abstract class ProgramRunner : MarshalByRefObject
    {
        private readonly List<string> m_log = new List<string>();
        private System.Windows.Forms.Timer m_timer;
        private volatile bool m_done;
        private bool m_started;

        protected LancerSystem m_system;

        public static string Start<T>() where T : ProgramRunner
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
            AppDomain domain = AppDomain.CreateDomain("Lancer" + typeof(T).Name, null, setup);
            try
            {
                // Loaded from its bytes, this assembly takes the program's assemblies from the
                // program's folder rather than the copies beside it.
                domain.Load(File.ReadAllBytes(new Uri(typeof(T).Assembly.CodeBase).LocalPath));
                return ((T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName)).Run();
            }
            finally
            {
                AppDomain.Unload(domain);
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
            }
            lock (m_log)
            {
                return string.Join(";", m_log);
            }
        }

        /// <summary>Runs on a thread of its own while the window's thread runs; window work goes through Invoke.</summary>
        protected abstract void Job(IAnalysis analysis);

        protected void Log(string text)
        {
            lock (m_log)
            {
                m_log.Add(text);
            }
        }

        private void RunSystem()
        {
            try
            {
                ClientContext.Initialize();
                m_system = new LancerSystem();
                File.Delete(Path.Combine(RSASystem.AppInfoDirectory, "persist.xml"));
                SystemManager.Run(m_system, SystemIsUp, SystemRestoreComplete);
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
            m_system.Error.Register((error, context) => Log("error " + error.Message), null);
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
            new Thread(delegate()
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
            }).Start();
        }
    }
}
