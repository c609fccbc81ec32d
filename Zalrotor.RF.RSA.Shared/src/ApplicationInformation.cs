/*
 * Describes the running application: its icon, splash image, product type, main window name,
 * product name, options classification and a per-product files folder. Both constructors funnel
 * into Initialize, which loads the two images from the entry assembly's manifest resources and
 * stores the strings as given. The static Info property builds one shared instance on first use
 * and returns that same object afterwards. It first looks for a concrete implementation of the
 * interface in the entry assembly. If none is found, it builds this class from appSettings values,
 * with defaults for some keys.
 */
namespace
Zalrotor.RF.RSA.Shared
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
    using System.Configuration;

	public class
	ApplicationInformation : IApplicationInformation
	{
		public ApplicationInformation( string iconResourceName,
									   string splashImageResourceName,
									   string productType,
									   string windowName,
									   string productName,
									   string productClassification )
		{
			// Enum parsing by name is case-sensitive and throws for a null or unknown name, so an
			// invalid classification string fails construction.
			ProductClassification product = (ProductClassification) ProductClassification.Parse(typeof(ProductClassification), productClassification);
			Initialize(iconResourceName, splashImageResourceName, productType, windowName, productName, product);
		}

		public ApplicationInformation( string iconResourceName,
									   string splashImageResourceName,
									   string productType,
									   string windowName,
									   string productName,
									   ProductClassification product )
		{
			Initialize(iconResourceName, splashImageResourceName, productType, windowName, productName, product);
		}

		private void Initialize( string iconResourceName,
								string splashImageResourceName,
								string productType,
								string windowName,
								string productName,
								ProductClassification product )
		{
			// Resources are looked up in the entry assembly, not in this library. If there is no
			// entry assembly, the lookup below throws, that is caught, and both images stay null.
			m_resourceAssembly = Assembly.GetEntryAssembly();
			Stream resource;

			// A null or unknown resource name gives a null stream, either directly or through the
			// caught exception, so a missing resource leaves the icon unset instead of failing.
			resource = GetResourceStream( iconResourceName );
			if( null != resource )
			{
				m_icon = new Icon( resource );
			}

			resource = GetResourceStream( splashImageResourceName );
			if( null != resource )
			{
				m_splash = new Bitmap( resource );
			}

			m_productType = productType;
			m_windowName = windowName;
			m_productName = productName;
			// For example, productName "Foo" gives "Foo Files", which AppFilesDirectory places
			// under C:\ on Windows.
			m_appDir = productName + " Files";
			m_productClassification = product;
		}

		public static IApplicationInformation Info
		{
			get
			{
				if( null == s_info )
				{
					Assembly assembly = Assembly.GetEntryAssembly();
					Type interfaceType = typeof( IApplicationInformation );
					if( null != assembly )
					{
						Type infoType = null;
						// Takes the first concrete assignable type the scan returns, skipping
						// interfaces and abstract classes. Activator then fails if that type
						// has no public parameterless constructor. GetTypes may throw on load
						// errors.
						foreach( Type t in assembly.GetTypes() )
						{
							if( !t.IsAbstract && interfaceType.IsAssignableFrom( t ) )
							{
								infoType = t;
								break;
							}
						}
						if( null != infoType )
						{
							s_info = Activator.CreateInstance( infoType ) as IApplicationInformation;
						}
					}
					// This also runs when there is no entry assembly or the scan found no type.
					if( null == s_info )
					{
						// ok, nothing available, try the old school approach
						string icon = ConfigurationManager.AppSettings["iconResource"];
						string splash = ConfigurationManager.AppSettings["splashResource"];
						string type = ConfigurationManager.AppSettings["productType"];
						if( null == type )
						{
							type = "Unknown";
						}
						string window = ConfigurationManager.AppSettings["windowName"];
						if( null == window )
						{
							window = "Unknown";
						}
						string product = ConfigurationManager.AppSettings["productName"];
						string classification = ConfigurationManager.AppSettings["productConfiguration"];
						if( null == classification )
						{
							// The default goes through the same string parse as a configured
							// value, so the parse cannot fail on a missing key.
							classification = ProductClassification.Ignore.ToString();
						}
						s_info = new ApplicationInformation( icon, splash,
															 type, window,
															 product, classification );
					}
				}

				return s_info;
			}
		}

		public Icon AppIcon
		{
			get
			{
				return m_icon;
			}
		}

		public Image SplashImage
		{
			get
			{
				return m_splash;
			}
		}

		public string ProductType
		{
			get
			{
				return m_productType;
			}
		}

		public string MainWindowName
		{
			get
			{
				return m_windowName;
			}
		}

		public string AppFilesDirectory
		{
			get
			{
				// Mono has no drive letters: there the files go under the user's home folder.
				return System.IO.Path.Combine( Environment.OSVersion.Platform == PlatformID.Unix
					? Environment.GetFolderPath( Environment.SpecialFolder.Personal ) : @"C:\", m_appDir );
			}
		}

		public string ProductName
		{
			get
			{
				return m_productName;
			}
		}

		public ProductClassification OptionsClassification
		{
			get
			{
				return m_productClassification;
			}
		}

		private Stream GetResourceStream( string resourceName )
		{
			// Any exception, including a null name or a null assembly, turns into a null stream
			// for the caller's check.
			try
			{
				return m_resourceAssembly.GetManifestResourceStream( resourceName );
			}
			catch( Exception )
			{
				return null;
			}
		}

		/// <summary>
		/// Stays null when the icon resource is missing or cannot be read.
		/// </summary>
		private Icon			m_icon;
		private Bitmap			m_splash;
		private string			m_productType;
		private string			m_windowName;
		private string			m_appDir;
		private string			m_productName;
		private Assembly		m_resourceAssembly;
		private ProductClassification	m_productClassification;

		/// <summary>
		/// Once set, this cache is never cleared, so the first successful lookup fixes Info for the
		/// rest of the process.
		/// </summary>
		private static IApplicationInformation s_info = null;
	}
}
