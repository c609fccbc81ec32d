/*
 * Publishes the process's RSA system over .NET Remoting on a local TCP channel. RegisterChannel
 * builds and registers the channel kept in s_channel, RegisterRSASystemServer publishes Server as
 * a singleton under s_RSAServerName, and the two together make up SystemServerUrl.
 * UnregisterChannel releases the channel. RunServerMode decides from the product name and command
 * line whether server mode applies.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels.Ipc;
using System.Collections;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RemoteServer
{
	/// <summary>
	/// Remotable RSA system server
	/// </summary>
	public class Server : RemotableObject
	{
        public IRSASystem LancerSystem
        {
            // Returns the shared RSASystem.System, so remote calls through the singleton reach the
            // same in-process object.
            get { return Zalrotor.RF.RSA.Shared.RSASystem.System; }
        }

		static private TcpChannel s_channel = null;

        /// <summary>
        /// Port number used both in the channel properties and in ChannelUri, so changing it moves
        /// both.
        /// </summary>
        static private int s_channelPortName = 6123;

        static private string s_RSAServerName = "RSASystemServer";

        static public string ChannelUri
        {
            get
            {
                return @"tcp://localhost:" + s_channelPortName.ToString();
            }
        }

        static public string SystemServerUrl
        {
            get
            {
                // Appends a slash and the service name that RegisterRSASystemServer uses, giving
                // the endpoint clients connect to.
                return Server.ChannelUri + "/" + s_RSAServerName;
            }
        }
        
        /// <summary>
		/// Register the RSA channel
		/// </summary>
		static public void RegisterChannel()
		{
			AppDomain.CurrentDomain.AppendPrivatePath(Zalrotor.RF.RSA.Shared.RSASystem.RSADirectoryRelative + Zalrotor.RF.RSA.Shared.PluginManager.DefaultPluginPath); //required for .net remoting in Windows Vista

			System.Runtime.Remoting.Channels.BinaryClientFormatterSinkProvider clientProvider = null;

			System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider serverProvider = new System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider();
			// Full filter level lets any serializable type cross the channel; it is set on the
			// provider and again in the properties.
			serverProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;

			System.Collections.IDictionary properties = new System.Collections.Hashtable();
			properties["port"] = s_channelPortName;
			properties["typeFilterLevel"] = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;
			properties["name"] = "lancerChannel";
			// Refuses connections from other machines, matching the localhost host in ChannelUri.
			properties["rejectRemoteRequests"] = true;
			// A null client provider leaves the channel's default client formatter in place.
			s_channel = new System.Runtime.Remoting.Channels.Tcp.TcpChannel(properties, clientProvider, serverProvider);

			try
			{
				// Any exception here is discarded so registration below always runs.
				System.Runtime.Remoting.Channels.ChannelServices.UnregisterChannel(s_channel);
			}
			catch
			{
			}
			System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(s_channel);
		}
		
		static public void RegisterServer(Type type, string uri, WellKnownObjectMode mode)
		{
			System.Runtime.Remoting.RemotingConfiguration.RegisterWellKnownServiceType(type, uri, mode);
		}

        /// <summary>
        /// Register RSA System Server
        /// </summary>
        static public void RegisterRSASystemServer()
        {
            // Singleton mode makes one Server instance serve every client call.
            RegisterServer(typeof(Server), s_RSAServerName, WellKnownObjectMode.Singleton);
        }

		/// <summary>
		/// unregister channel
		/// </summary>
		static public void UnregisterChannel()
		{
			if (s_channel != null)
			{
				try
				{
					System.Runtime.Remoting.Channels.ChannelServices.UnregisterChannel(s_channel);
				}
				catch
				{
				}
				// Clearing the field makes a repeated UnregisterChannel call do nothing.
				s_channel = null;
			}
		}

		/// <summary>
		/// Determines if we should run as a server. If the command line contains /standalone mode is set to false
		/// </summary>
		static public bool RunServerMode
		{
			get
			{
				// Server mode defaults on only when the product name is exactly "SignalVu",
				// compared case-sensitively.
				bool ret = Shared.ApplicationInformation.Info.ProductName == "SignalVu";

				string[] args = System.Environment.GetCommandLineArgs();
				foreach (string arg in args)
				{
					// Arguments are lowercased first, so "/Standalone" also matches; any match
					// turns server mode off, even for SignalVu.
					if (arg.ToLower() == "/standalone")
					{
						ret = false;
						break;
					}
				}
				return ret;
			}
		}
	}	
}
