using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Threading;
using RSAHI = Zalrotor.RF.RSA.HI;
using RSARemoteServer = Zalrotor.RF.RSA.RemoteServer;
using RSAServer = Zalrotor.RF.RSA.Server;
using RSASources = Zalrotor.RF.Lancer.Sources;
using RSATypes = Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Startup shell: registers on request, or runs a single instance behind a splash screen and
    /// routes errors to dialogs.
    /// </summary>
    internal abstract class MainApplication
    {
        private RSATypes.IRSASystem m_system;
        private System.IO.FileStream m_instanceLock;
        /// <summary>
        /// Guards against reentrant error dialogs; shared by HandleError for all error sources.
        /// </summary>
        private bool s_handlingError = false;
        private bool s_handlingFatalError = false;
        /// <summary>
        /// Name passed to both the startup synchronizer and the shutdown sequencer, so the two must
        /// stay the same.
        /// </summary>
        private string s_synchronizerName = "server";

        // Constructor
        protected MainApplication()
        {
        } // Constructor

        /// <summary>
        /// With "/register" on the command line it only registers and returns; otherwise it runs
        /// the application once per machine session.
        /// </summary>
        public void RunMain()
        {
            // Mono probes the config's private path but does not report it, so the plug-in loader's
            // discovery domains would lack RSA\Subsystems and RSA\Plugins: name them to the domain too.
            if (string.IsNullOrEmpty(AppDomain.CurrentDomain.RelativeSearchPath))
            {
#pragma warning disable 618
                AppDomain.CurrentDomain.AppendPrivatePath(RSATypes.RSASystem.RSADirectoryRelative + "Subsystems");
                AppDomain.CurrentDomain.AppendPrivatePath(RSATypes.PluginManager.DefaultPluginPath);
#pragma warning restore 618
            }

            if (this.RegisterRequested)
            {
                this.RegisterProduct();
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Adds the UI thread to the managed thread list before anything else can start
                // threads.
                RSATypes.ManagedThreads.Threads.Add(Thread.CurrentThread);
                AppDomain.CurrentDomain.UnhandledException += this.OnUnhandledException;
                SystemEvents.SessionEnded += SystemEvents_SessionEnded;

                Mutex mutex = null;
                try
                {
                    bool createdNew;
                    // The mutex is named after this class, so any second copy of this program sees
                    // createdNew false and stops here.
                    mutex = new Mutex(true, typeof(MainApplication).FullName, out createdNew);
                    // Mono's named mutexes are per process: there a lock on a file marks the instance.
                    if (createdNew && Environment.OSVersion.Platform == PlatformID.Unix)
                    {
                        createdNew = this.LockInstanceFile();
                    }

                    if (!createdNew)
                    {
                        RSAHI.ErrorDialog.Show(null, RSATypes.Severity.High,
                            "Another instance of application is already running");
                    }
                    else
                    {
                        if (!this.IsProductRegistered)
                        {
                            string message = "A problem was detected with the instrument's files.\n"
                                + "To repair, reinstall the "
                                + RSATypes.ApplicationInformation.Info.ProductName + " application.\nIf the problem"
                                + " persists, contact Zalrotor Service.";

                            MessageBox.Show(message);
                            // The finally block still runs and signals shutdown complete, even
                            // though the system was never started.
                            return;
                        }

                        // If we are using stinger DLL directly, we need to put our DLL path prior to the system in
                        // the PATH environement for resolving our DLLs
                        string path = System.Environment.GetEnvironmentVariable("PATH");
                        // Prepends the RSA directory so its DLLs are found before any same-named
                        // DLLs elsewhere on PATH.
                        System.Environment.SetEnvironmentVariable(
                            "PATH", RSATypes.RSASystem.RSADirectory + ";" + path);

                        RSATypes.StartupSynchronizer.Initialize(this.s_synchronizerName);
                        RSATypes.ShutdownSequencer.Initialize(this.s_synchronizerName);

                        // Remote registration happens before RunApplication, so the channel exists
                        // before the system comes up.
                        if (RSARemoteServer.Server.RunServerMode == true)
                        {
                            RSATypes.RemoteService.Started(this.s_synchronizerName);
                            RSARemoteServer.Server.RegisterChannel();
                            RSARemoteServer.Server.RegisterRSASystemServer();
                        }

                        this.RunApplication();

                        // The channel registered above closes with the system: its listener thread
                        // ends here, not left to the runtime to stop after Main returns.
                        RSARemoteServer.Server.UnregisterChannel();
                    }
                }
                finally
                {
                    // Runs on every exit path, including the duplicate-instance and unregistered
                    // cases.
                    RSATypes.ShutdownSequencer.ShutdownComplete(this.s_synchronizerName);
                    if (mutex != null)
                    {
                        mutex.Close();
                    }
                }

                // Not reached if HandleError kills the process on a fatal error.
                SystemEvents.SessionEnded -= SystemEvents_SessionEnded;
            }
        }

        /// <summary>
        /// Blocks in SystemManager.Run until the system stops; the debug file is closed however Run
        /// ends.
        /// </summary>
        private void RunApplication()
        {
            RSAHI.SplashScreen.Start();
            Thread.CurrentThread.Name = "Main";

            RSATypes.ClientContext.Initialize();
            RSATypes.DebugFile.Initialize();
            RSATypes.DebugFile.dfile.Enable(true);

            //instantiate the RSAServer application
            LancerSystem system = new LancerSystem();
            this.m_system = system;

            try
            {
                // SystemIsUp may throw AppNotEnabledException, which surfaces here as a refusal to
                // run.
                RSAServer.SystemManager.Run(system, this.SystemIsUp, this.SystemRestoreComplete);
            }
            catch (AppNotEnabledException)   // unenable application
            {
                // present a  message to the user and then shut down
                RSAHI.ErrorDialog.Show(null, RSATypes.Severity.High,
                    "The Application is not enabled to run, and will now close.\nSee your local Zalrotor account manager for ordering information");
                // The splash is stopped here because the system never finished starting.
                RSAHI.SplashScreen.Stop();
            }
            catch   (Exception e)
            {
                ApplicationFatalError err = new ApplicationFatalError(e);
                // The error object may not exist if construction failed early, so logging is
                // skipped and only the dialog is shown.
                if ((system != null) && (system.Error != null))
                {
                    system.Error.LogError(err);
                }
                this.HandleError(err, null);
            }
            finally
            {
                RSATypes.DebugFile.dfile.Close();
            }
        }

        // ************************** observer ***************************
        private void HandleError(RSATypes.Error e, object errorContext)
        {
            // if we are already in the process of shutting down we should ignore normal errors.  A fatal error is
            // handled unless another fatal error is already being handled
            bool fatal = (e.ErrorLevel == RSATypes.Severity.Fatal);
            // A normal error is shown only when nothing else is being handled; a fatal one may
            // interrupt a normal one but not another fatal one.
            if ((!this.s_handlingError) || (fatal && !this.s_handlingFatalError))
            {
                this.s_handlingError = true;
                this.s_handlingFatalError = fatal;

                RSAHI.ErrorDialog.Show(null, e.ErrorLevel, (e.Message + "\n" + e.AdditionalMessage));

                if (fatal)
                {
                    RSATypes.ShutdownSequencer.ShutdownComplete(this.s_synchronizerName);
                    RSATypes.DebugFile.dfile.Close();
                    // Kills the process outright, so the lines after it in this branch never run.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                    this.s_handlingFatalError = false;
                }

                this.s_handlingError = false;
            }
        }

        /// <summary>
        /// Callback after the system is constructed; throwing here aborts startup.
        /// </summary>
        private void SystemIsUp(object sender, EventArgs a)
        {
            // enabled application
            if (!this.m_system.Options.EnabledOptions.ApplicationEnabled)
            {
                throw new AppNotEnabledException();
            }

            // indicate if not fully enabled
            if (this.m_system.Options.AllOptions.Enabled == true)
            {
                // indicate that device is running un-enabled
                RSAHI.SplashScreen.SetDemoMessage(this.m_system.Options.AllOptions.Message);
            }

            // during construction of our RSA system all Analyses have been created but are not
            // registered  with the framework or integrated into the analyses control.
            // so add the static method and type for integrating rf analyses, etc.
            RSATypes.IAnalysisPluginsInternal plugs = this.m_system.Analyses as
                RSATypes.IAnalysisPluginsInternal;

            if (plugs != null)
            {
                LancerSystem system = this.m_system as LancerSystem;
                if (system != null)
                {
                    // Hooks plugin-state creation in only when the system is a LancerSystem and
                    // the analyses expose the internal interface.
                    plugs.PluginStateCreate = new RSATypes.AnalysisPluginStateCreateDelegate(
                            AnalysisPluginState.Create);
                }
            }
        }

        private void SystemRestoreComplete(object sender, EventArgs e)
        {
            // Errors reach HandleError only after restore completes; earlier failures go through
            // the catch in RunApplication.
            this.m_system.Error.Register(this.HandleError, null);

            // you can start error logging
            this.m_system.Error.CreationComplete();
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Signals shutdown first, since a fatal error will kill the process.
            RSATypes.ShutdownSequencer.ShutdownComplete(this.s_synchronizerName);

            HandleUnhandledException(e.ExceptionObject);
        }

        private void HandleUnhandledException(object o)
        {
            // if the unhandled exception is one of ours we'll log it that way
            // and use our own exception handler.
            Exception exc = o as Exception;
            RSATypes.Error err;
            if (exc != null)
            {
                err = new RSATypes.Error(exc);
            }
            else
            {
                // Objects that are not exceptions are reported as a fatal internal error.
                err = new RSATypes.Error("Internal error", RSATypes.Severity.Fatal);
            }

            // if the system is up let's call the error logger.  Otherwise we'll just
            // inform the user of what happened
            if ((this.m_system != null) && (m_system.Error != null))
            {
                m_system.Error.LogError(err);
            }
            this.HandleError(err, null);
        }

        /// <summary>
        /// On logoff, does nothing until m_system has been set.
        /// </summary>
        private void SystemEvents_SessionEnded(object sender, SessionEndedEventArgs e)
        {
            if (this.m_system == null)
            {
                return;
            }
            // Shutting down RSA due to system logoff
            this.m_system.Shutdown.ShutdownTheSystem();
            RSATypes.DebugFile.dfile.Close();
        }

        private bool LockInstanceFile()
        {
            try
            {
                this.m_instanceLock = new System.IO.FileStream(System.IO.Path.Combine(System.IO.Path.GetTempPath(), typeof(MainApplication).FullName + ".lock"),
                    System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
                this.m_instanceLock.Lock(0, 1);
                return true;
            }
            catch (System.IO.IOException)
            {
                return false;
            }
        }

        private bool RegisterRequested
        {
            get
            {
                bool retval = false;

                string[] args = System.Environment.GetCommandLineArgs();
                foreach (string s in args)
                {
                    // Matching ignores case, so "/REGISTER" also counts.
                    if (s.ToLower() == "/register")
                    {
                        retval = true;
                        break;
                    }
                }

                return retval;
            }
        }

        protected virtual void RegisterProduct()
        {
            LancerSystem.RegisterApp();
            RSASources.DataCache.SetupCacheFile();
        }

        /// <summary>
        /// Both the registration and the data cache file must check out; either failing blocks
        /// startup.
        /// </summary>
        protected virtual bool IsProductRegistered
        {
            get
            {
                return LancerSystem.CheckRegistration()
                    && RSASources.DataCache.CheckCachefile();
            }
        }
    }

    /// <summary>
    /// Moves the exception's message into AdditionalMessage and replaces the main message with a
    /// shutdown notice.
    /// </summary>
    class ApplicationFatalError : RSATypes.Error
    {
        public ApplicationFatalError(Exception e)
            : base(e)
        {
            this.AdditionalMessage = message;
            message = "Fatal Error: The application is shutting down";
        }
    }

    class AppNotEnabledException : ApplicationException
    {
        public AppNotEnabledException()
            : base()
        {
        }
    }
}
