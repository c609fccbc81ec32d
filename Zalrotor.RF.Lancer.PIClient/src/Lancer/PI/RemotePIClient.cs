namespace Zalrotor.RF.Lancer.PI
{
    using System;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.RSA.PiNativeWrapperdll;
    using System.Windows.Forms;
    using System.Threading;
    using System.Runtime.CompilerServices;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Tcp;
    using System.Runtime.Serialization.Formatters;
    using System.Collections;
    using System.Reflection;
    using RemoteServer = Zalrotor.RF.RSA.RemoteServer;


    //
    // This implements the client side of a remote PI. It is responsible for
    // communicating with the RSA server process and forwarding externally visible
    // PI events to the client through the RCA library to the client's C# PI librariy.
    public class RemotePIClient : RemotableObject,
        IOverlappedCmdWaitTarget, IPIClient
    {
        //
        // Public enumerations and delegates
        public enum ClientState { NotInitialized, Waiting, Connected, NotConnected };

        private delegate void OverlappedCommandDelegate(IOverlappedCommand olc);

        //
        // Members
        private EventHandler m_ClientState = null;
        private TcpChannel m_channel = null;
        private STADelegator m_PIClientDelegator = null;
        private int m_ID = 0;
        private RemotePIClient.OverlappedCommandDelegate m_startWait = null;
        private RemotePIClient.OverlappedCommandDelegate m_endWait = null;

        // This is used to indicate that the client application has been disposed.
        private bool m_disposed;

        private bool m_serverExiting = false;
        private bool m_clientExiting = false;

        //
        // Shutdown synchronization event.
        //
        private AutoResetEvent m_clientExitEvent = new AutoResetEvent(false);

        //
        // Client and Server shutdown syncher threads
        //
        private Thread m_serverShutdownThread = null;

        //
        // Client message pump thread. 
        //
        private Thread m_clientThread = null;
        //
        // Client pump exit when host exits thread
        //
        private Thread m_hostExitingThread = null;
        //
        // Client pump exit when host exits thread target
        //
        private Thread m_hostThread = null;

        //
        // Status thread
        //
        private Thread m_statusThread = null;
        //
        // Status thread target
        private STADelegator m_statusDelegator = null;

        //
        // Client/Server link status
        //
        private ClientState m_state = ClientState.NotInitialized;

        //
        // If the user wants us to check the private path, we need to
        // hook the assembly preloaded event
        //
        private bool m_checkLoadedAssemblies = false;

        //
        // Used as an event to tell the client thread that Startup has completed
        // and that it is now safe to continue.
        //
        private static AutoResetEvent clientStarted = new AutoResetEvent(false);
        private static AutoResetEvent clientStopped = new AutoResetEvent(false);

        // Used by ShutdownSequencer
        private static string s_synchronizerName = @"scopeClient";

        //
        // This method initiates the process of connecting to the RSA
        // system.  It will throw exceptions of the client is not able
        // to contact the system.
        //
        public RemotePIClient()
        {
            m_disposed = false;

            // Create delegates
            m_startWait = new OverlappedCommandDelegate(startWaitHandler);
            m_endWait = new OverlappedCommandDelegate(endWaitHandler);
        }

        //
        // This method actually kicks off the client thread.  When it returns
        // false then the startup has failed.
        //
        public bool Startup(bool exitOnScopeExit, bool statusForm)
        {
            //
            // Check the registry if we want to include the private path checker and turn
            // it on if the key is present
            //
            m_checkLoadedAssemblies = (RSARegistry.GetValueFromRSAKey("StingerDebug") != null);
            if (m_checkLoadedAssemblies)
            {
                AppDomain.CurrentDomain.AssemblyLoad += new AssemblyLoadEventHandler(OnAssemblyLoad);
            }


            PiNativeWrapper.LoadGrammars();


            // All Generated Grammars need to be loaded before attempting to connect 
            // do to instructions ins the Remote Server initialization due to Command Lags

            //
            // If the client is running scope side, watch for the host exiting and kill
            // the client as well
            //
            if (exitOnScopeExit)
            {
                //
                // Watch the local host exiting
                //
                m_hostThread = Thread.CurrentThread;
                m_hostExitingThread = new Thread(new ThreadStart(HostExitingThread));
                ManagedThreads.Threads.Add(m_hostExitingThread);
                m_hostExitingThread.Start();
            }

            //
            // Status form thread
            //
            if (statusForm)
            {
                m_statusThread = new Thread(new ThreadStart(StatusThread));
                ManagedThreads.Threads.Add(m_statusThread);
                m_statusThread.Start();
            }

            //
            // Start the Client Thread
            //
            m_clientThread = new Thread(new ThreadStart(ClientThread));
            ManagedThreads.Threads.Add(m_clientThread);
            m_clientThread.Start();

            //
            // Wait for the client thread to notify us that it is initialized (should be quick)
            // This needs to return success/failure to the caller so that the client can exit
            // if the connection fails.
            //
            if (!clientStarted.WaitOne(10000, false))
            {
                // No server 
                return false;
            }

            return true;
        }

        //
        // This method shuts down the client thread
        //
        public void CloseClient()
        {
            //
            // Shut down the status thread first
            //
            CloseStatusThread();

            //
            // Shut down the client thread
            //
            EventHandler e = new EventHandler(OnClientExit);
            if (m_PIClientDelegator == null)
            {
                m_clientExiting = true;
                m_clientExitEvent.Set();
                return;
            }
            BlindInvoke(e, new object[] { null, System.EventArgs.Empty });
        }

        private void OnClientExit(object sender, System.EventArgs e)
        {
            m_clientExiting = true;
            m_clientExitEvent.Set();
            Application.ExitThread();
        }

        //
        // An enumeration of client states, the client state change event
        // is fired to inform managed code about the current state of
        // the client so that meaningful feedback can be given (status
        // form)
        //
        public ClientState State
        {
            get
            {
                return m_state;
            }
        }

        //
        // Allow external entities to monitor the states of this
        // client.
        //
        public event EventHandler ClientStateChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_ClientState += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_ClientState -= value;
            }
        }

        private void SetState(ClientState state)
        {
            if (state != m_state)
            {
                m_state = state;
                if (m_ClientState != null)
                {
                    m_ClientState(this, System.EventArgs.Empty);
                }
            }
        }

        //
        // This method runs in a thread and waits for the server thread to
        // either exit or the user closing the client causes the PI event
        // loop
        //

        private void ClientThread()
        {
            Thread.CurrentThread.Name = "RemotePIClient";

            bool startup = false;
            try
            {
                // Install this client object into the C# PI event class for outgoing events
                CABase.CA.SetClient(this);

                //
                // Add the default plugin and subsystem paths to the search path so 
                // that the preloading works
                //
                AppDomain.CurrentDomain.AppendPrivatePath(RSASystem.RSADirectoryRelative + PluginManager.DefaultPluginPathRelRSA);
                AppDomain.CurrentDomain.AppendPrivatePath(RSASystem.RSADirectoryRelative + @"Subsystems");
                //
                // Since we are still hanging in this thread, we signal the
                // startup event to allow the caller to continue and return
                //
                clientStarted.Set();
                startup = true;
            }
            catch (Exception e)
            {
                HandleException(e);
                startup = false;
            }

            // If startup was successful, then run the message pump
            // and server reconnect logic
            if (startup)
            {
                //
                // Monitor exceptions thrown on the user interface thread
                //
                Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

                //
                // Wait for the server to start up the first time 
                // or the user to shut down the client
                //
                bool connected = false;

                do
                {
                    try
                    {
                        //
                        // On a reconnect, we need to attempt to reconnect to the server
                        // until one is found
                        //
                        if (!connected)
                        {
                            connected = ConnectToServer();

                            // If we have still not connected
                            // and the client has not exited, wait 
                            // one second before checking again
                            if (!connected)
                            {
                                Thread.Sleep(1000);
                            }
                        }

                        if (connected)
                        {
                            Application.Run();
                            //
                            // The process of disconnecting either disposes of
                            // the class ScopeClient or not depending on if the
                            // client has closed the client or not 
                            //
                            DisconnectFromServer();
                            //
                            // At this point we need to attempt to reconnect to the server
                            //
                            connected = false;
                        }
                    }
                    catch (Exception e)
                    {
                        HandleException(e);
                    }

                } while (!m_clientExiting);

                //
                // The user has shut down the client
                //

                //
                // Unhook the assembly load event
                //
                if (m_checkLoadedAssemblies)
                {
                    AppDomain.CurrentDomain.AssemblyLoad -= new AssemblyLoadEventHandler(OnAssemblyLoad);
                }
            }

            //
            // If the user has wishes to shutdown the server, then do so
            //
            if (m_clientExiting)
            {
                ShutdownServer();
            }

            //
            // Let the client thread know that we are shutting down
            //
            clientStopped.Set();

            Application.ThreadException -= new ThreadExceptionEventHandler(Application_ThreadException);
        }

        //
        // This event is fired when the scope client successfully preloads each assemblies 
        // found in the application directory.   
        //
        private void OnAssemblyLoad(Object sender, AssemblyLoadEventArgs args)
        {
            //
            // Version check against the executing PI assembly (the only one which
            // should preload automatically, all other are loaded by the plugin manager
            //
            AssemblyName candidateAssemblyName = new AssemblyName(args.LoadedAssembly.FullName);
            AssemblyName thisAssemblyName = new AssemblyName(Assembly.GetExecutingAssembly().FullName);

            if (candidateAssemblyName.Version == thisAssemblyName.Version)
            {
                bool badCandidate = false;

                //
                // Build a list of assemblies which are legal in the client process
                // to preload, these are added to system by Readme Manager
                //
                string[] legalAssemblyNames = new string[1] { "DataFile" };
                string[] legalEndsWithSharedAssemblyNames = new string[1] { "RSAPluginsShared" };

                //
                // Check for any exact matches for specific assemblies to ignore
                //
                foreach (string name in legalAssemblyNames)
                {
                    if (candidateAssemblyName.Name == name)
                    {
                        //
                        // Match, return here ignore
                        //
                        return;
                    }
                }

                //
                // Check for any assembies we consider legal but which do not make the EndsWith 
                // requirement
                //
                foreach (string name in legalEndsWithSharedAssemblyNames)
                {
                    if (candidateAssemblyName.Name == name)
                    {
                        //
                        // Match, skip the suffix check and flag this assembly
                        //
                        badCandidate = true;
                        break;
                    }
                }

                //
                // Assembly legality checking
                //
                if (!badCandidate)
                {
                    badCandidate = (!candidateAssemblyName.Name.EndsWith("PI") && !candidateAssemblyName.Name.EndsWith("Shared"));
                }

                if (badCandidate)
                {
                    MessageBox.Show("SignalVu: The " + candidateAssemblyName.Name + ".dll assembly is being loaded into the client process illegally");
                }

            }
        }


        //
        // This method runs in the watchdog thread
        //

        private void ServerShutdownThread()
        {
            Thread.CurrentThread.Name = "RemoteServerShutdown";

            try
            {
                //
                // Wait for the shutdown of the remote ScopeServer process
                //
                ShutdownSequencer.Wait(m_clientExitEvent, @"server");
                //
                // This needs to run in the thread where it was
                // created
                //
                EventHandler e = new EventHandler(OnServerShuttingDown);
                BlindInvoke(e, new object[] { null, System.EventArgs.Empty });
            }
            catch (Exception)
            {
                //
                // If we got an exception, then the client process is gone, 
                // so we are done here...
                //
            }
        }

        private void OnServerShuttingDown(object sender, System.EventArgs e)
        {
            m_serverExiting = true;
            System.Windows.Forms.Application.ExitThread();
        }

        //
        // This is the host exiting thread.  This thread runs in remote processes
        // and waits for a given host process to terminate.  When the host goes away
        // the client will quickly go away as well and the host does not have to 
        // wait for the user to explicitly terminate the client process
        //
        private void HostExitingThread()
        {
            Thread.CurrentThread.Name = "LocalHostExiting";

            if (m_hostThread != null)
            {
                try
                {
                    try
                    {
                        // Wait for the exit of this scope process
                        ScopeProcess.WaitForExit();

                    }
                    catch (System.Exception) { }
                }
                finally
                {
                    CloseClient();
                }

            }
        }

        //
        // This is the Status form thread, this is used in debug mode to give a remote process a visual status indicator
        //
        private void StatusThread()
        {
            Thread.CurrentThread.Name = "RemotePIClientStatus";

            ClientContext.Initialize();
            m_statusDelegator = ClientContext.ClientID.Delegator;

            Application.Run(new StatusForm(this));
        }

        //
        // This method shuts down the status thread
        //
        private void CloseStatusThread()
        {
            if (m_statusDelegator != null)
            {
                m_statusDelegator.BlindInvoke(new EventHandler(OnStatusExit), new object[] { null, System.EventArgs.Empty });
            }
        }

        private void OnStatusExit(object sender, System.EventArgs e)
        {
            Application.ExitThread();
        }

        // This is the public method to start a wait on a given overlapped command
        public void StartWait(IOverlappedCommand olc)
        {
            try
            {
                m_PIClientDelegator.Invoke(m_startWait, new object[1] { olc });
            }
            catch (Exception e)
            {
                new Error(e.Message, Severity.Warning, String.Empty).Fire(null);
            }

        }

        // This method is invoked through delegation to start a command wait
        private void startWaitHandler(IOverlappedCommand olc)
        {
            olc.StartWait();
        }

        // This is the public method to end a wait on a given overlapped command
        public void EndWait(IOverlappedCommand olc)
        {
            try
            {
                m_PIClientDelegator.Invoke(m_endWait, new object[1] { olc });
            }
            catch (Exception e)
            {
                new Error(e.Message, Severity.Warning, String.Empty).Fire(null);
            }
        }

        // This method is invoked through delegation to end a command wait
        private void endWaitHandler(IOverlappedCommand olc)
        {
            olc.AbortWait();
        }

        // used for events. since the event may not need all the parameters on the delegator 
        // might through an exception, so we just eat it
        public void BlindInvoke(Delegate d, object[] args)
        {
            try
            {
                m_PIClientDelegator.BlindInvoke(d, args);
            }
            catch
            {
            }
        }

        // If we have an exception during the invoke
        // something is wrong
        // returns the value of delegated call without throwing
        // this exception. The return type is of type object and
        // need to be cast back to the type of the delegate used as
        // the first parameter to invoke
        public object Invoke(Delegate d, object[] args)
        {
            try
            {
                return m_PIClientDelegator.Invoke(d, args);
            }
            catch
            {
                return null;
            }
        }

        // Every client has a unique client ID
        public int ID
        {
            get
            {
                return m_ID;
            }
        }

        //
        // Dispose of the client and release all the resources.
        //
        public override void Dispose()
        {
            base.Dispose();

            if (!m_disposed)
            {
                m_disposed = true;
            }
        }

        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
        }

        private void HandleException(Exception e)
        {
            //
            // It seems unlikely that we would be able to communicate with the server (again, in this
            // very same case) that is crashing because we can't communicate with it, so we try to 
            // protect ourselves from a crash in the client process
            //
            try
            {
                //
                // If the server is still connected, then send the information
                //
                if (RSASystem.System != null)
                {
                    new Error(e, ErrorSource.CompanionProcess).Fire(null);
                }
            }
            catch (Exception)
            {
            }
        }

        //
        // Handle an error from the server.  This message indicates that the system had an internal
        // error.
        //
        private void ClientServiceError(Error e, object errorContext)
        {
            //
            // If for some reason we are not able to pass error events
            // on to the user.  The RCA channel won't be set up to 
            // send error events until ScopeClient marks itself as
            // connected.
            if ((e == null) || (e.ErrorInformation == null))
            {
                return;
            }

            CABase.CA.AddErrorToEventQueue(e.ErrorInformation, null);
        }

        //
        // This method sets up the client context, it is invoked by the ManagedClientInit function imported
        // from the RCA library.
        //
        private void SetupClientContext()
        {
            ClientContext.Initialize(ClientType.PI);
            m_PIClientDelegator = ClientContext.ClientID.Delegator;
            m_ID = ClientContext.ClientID.ID;
        }

        //
        //
        // This method tears down the client context 
        //

        private void TeardownClientContext()
        {
            ClientContext current = ClientContext.Replace(null);
            if (current != null)
            {
                current.Dispose();
            }

            m_PIClientDelegator = null;
        }

        //
        //  set up a tcp channel that takes type filter params. We do this here instead of through a .cfg file since
        //  the Client has no direct config file to specify this stuff.
        //
        private void SetupChannel()
        {
            if (m_channel == null)
            {
                BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
                BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
                serverProvider.TypeFilterLevel = TypeFilterLevel.Full;

                IDictionary props = new Hashtable();
                props["port"] = 0;
                props["rejectRemoteRequests"] = true;
                string name = Guid.NewGuid().ToString();
                props["name"] = name;
                props["typeFilterLevel"] = TypeFilterLevel.Full;

                m_channel = new TcpChannel(props, clientProvider, serverProvider);
                ChannelServices.RegisterChannel(m_channel);
            }
        }

        //
        // Teardown the ScopeClient Object.
        //
        private void TeardownChannel()
        {
            ChannelServices.UnregisterChannel(m_channel);
            m_channel = null;
        }

        //
        // This method connects the client to the server
        //
        private bool ConnectToServer()
        {
            bool ret = true;

            //
            // Connect to every new server
            //
            if (RSASystem.System == null)
            {
                //
                // Waiting for service to be enabled, clear the status
                //
                SetState(ClientState.Waiting);
                ret = RemoteService.Wait("rsa", m_clientExitEvent, @"server");

                if (!ret)
                {
                    //
                    // Only on user abort, which does not assert
                    //
                    return false;
                }

                //
                // Attempt to connect to the .Net remote server
                //
                try
                {
                    //
                    // Use our remote channel to set up the remote server
                    //
                    SetupChannel();

                    //
                    // Get a proxy to the Remote server
                    //
                    RemoteServer.Server remoteServer = (RemoteServer.Server)Activator.GetObject(typeof(RemoteServer.Server), @"tcp://localhost:6123/RSASystemServer");
                    if (remoteServer == null)
                    {
                        throw new InvalidOperationException("Cannot connect to remote server");
                    }

                    //
                    // Retrieve the interface.  This remote call marks
                    // us as the default client.
                    //
                    RSASystem.System = remoteServer.LancerSystem;
                }
                catch (Exception)
                {
                    ret = false;
                }

                if (ret)
                {
                    //
                    // Set up event for synchronizing the shut-down
                    //
                    ShutdownSequencer.Initialize(s_synchronizerName);

                    //
                    // Set a class factory for the client plugins
                    //
                    SetupClientContext();

                    //
                    // Register for notifies
                    //
                    RSASystem.System.ISDB.RegisterForNotifies();

                    //
                    // Register as an error listener
                    //
                    ErrorSystemDelegate m_ErrorEventHandler = new ErrorSystemDelegate(ClientServiceError);
                    RSASystem.System.Error.Register(m_ErrorEventHandler, null);


                    //
                    // Install the IRSASystem interface in the C# PI event doop
                    //
                    CABase.CA.SetSystem(RSASystem.System);

                    //
                    // Link the events from the c# PI to this object so that the 
                    // events get delivered to the client by calling the CA channel directly
                    //
                    CABase.CA.SubscribeToEvents(true);

                    //
                    // Finally, start the server watchdog thread
                    //
                    m_serverShutdownThread =
                       new Thread(new ThreadStart(ServerShutdownThread));
                    m_serverShutdownThread.Start();

                    // Client is Connected 
                    RSASystem.System.ClientConnected(s_synchronizerName);
                    SetState(ClientState.Connected);
                }
                else
                {
                    SetState(ClientState.NotConnected);
                }

            }

            return ret;
        }

        //
        // This method disonnects the Client from the server. This method does not remove the ScopeClient
        // class if the user is closing the application and the server is still active.
        //
        private void DisconnectFromServer()
        {

            if (m_serverExiting || m_clientExiting)
            {
                if (RSASystem.System == null)
                {
                    throw new InvalidOperationException("Cannot connect to remote server");
                }

                //
                // We should not send messages if we know that the server
                // has already terminated
                //
                if (!m_serverExiting)
                {
                    //
                    // Unregister for notifies
                    //
                    RSASystem.System.ISDB.UnregisterForNotifies();

                    //
                    // Unregister as an error listener
                    //
                    RSASystem.System.Error.Unregister();

                    //
                    // Unsubscribe from events firing from the C# PI so that they
                    // are not delivered to the client.
                    //
                    CABase.CA.UnsubscribeFromEvents(true);
                }

                //
                // Remove all data from the connection to the server
                //
                CABase.CA.SetSystem(null);
                RSASystem.System = null;
                TeardownChannel();
            }

            //
            // Tear down the system in the context of the local instance of the client
            //
            TeardownClientContext();
            m_serverExiting = false;
            SetState(ClientState.NotConnected);

            if (m_clientExiting)
            {
                //
                // Let the scope know that the shutdown has completed
                //
                ShutdownSequencer.ShutdownComplete(s_synchronizerName);
            }
        }

        //
        // When the client is in full control and wants to shut down the server, it
        // will call this method to initiate the close of all the other processes
        //
        private void ShutdownServer()
        {
            if (RSASystem.System != null)
            {
                RSASystem.System.Shutdown.ShutdownTheSystem();
                m_serverExiting = true;

                //
                // The call to shutdown the system will trigger the shutdown of other processes,
                // including this one.  We need to perform a semi-graceful shutdown
                //
                DisconnectFromServer();
            }
        }
    }
}
