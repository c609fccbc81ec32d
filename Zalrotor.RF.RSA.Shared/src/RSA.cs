namespace
Zalrotor.RF.RSA.Shared
{
	using System;
	using System.IO;
	using System.Windows.Forms;

	[Serializable]
	public class SaveRestoreException : System.ApplicationException
	{
		/// <summary>
		/// Public field naming the file whose save or restore failed, kept beside the message and
		/// inner exception.
		/// </summary>
		public string FileName;

		public SaveRestoreException( string fileName, string message, Exception e ) : base( message, e )
		{
			this.FileName = fileName;
		}
	}

	/// <summary>
	/// This class represents the RSA application. This class is a SINGLETON, so
	/// that you can reach the system through RSASystem.System.
	/// </summary>
	public class RSASystem : RemotableObject
	{
		/// <summary>
		/// Shared by every caller and null until a setter assigns it; the getter never creates one.
		/// </summary>
		private static IRSASystem s_system = null;

		//We do not allow instantiating of the SINGLETON
		private RSASystem()
		{
			
		}

		public static IRSASystem System
		{
			get
			{
				return s_system;
			}
			set
			{
				s_system = value;
			}
		}

		public static string RSADirectoryRelative
		{
			get
			{
				// The platform's separator: on Mono a backslash path loads a second copy of an assembly
				// that probing already loaded.
				return "RSA" + Path.DirectorySeparatorChar;
			}
		}

		public static string AppInfoDirectory
		{
			get
			{
				const Environment.SpecialFolder FOLDER =
					Environment.SpecialFolder.CommonApplicationData;
				string directory = Environment.GetFolderPath( FOLDER );
				// Gives, for example, CommonApplicationData\Zalrotor\RSA\ProductName. It reads
				// ApplicationInformation.Info, which may run the type scan or the configuration
				// fallback the first time.
				directory = Path.Combine( directory, @"Zalrotor\RSA\" );
				directory = Path.Combine( directory, ApplicationInformation.Info.ProductName );
				return directory;
			}
		}

		public static string AppSysDirectory
		{
			get
			{
				return Path.Combine( AppInfoDirectory, "System" );
			}
		}

		public static string RSADirectory
		{
			get
			{
				// The path relative to the executable's base directory, not to the current working
				// directory.
				return Path.Combine( AppDomain.CurrentDomain.BaseDirectory,
									 RSADirectoryRelative );
			}
		}

		public static string RSAPluginsDirectory
		{
			get
			{
				return Path.Combine( RSADirectory,
									 PluginManager.DefaultPluginPathRelRSA );
			}
		}
	}
}
