using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Security.Policy;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Plugin manager
    /// </summary>
    public class PluginManager : RemotableObject
    {
        #region Public Static methods

        /// <summary>
        /// Loads plugin types.
        /// </summary>
        /// <param name="criteriaTypes">The types of plugin to load.</param>
        /// <returns>Types loaded</returns>
        public static Type[][] LoadPluginTypes(Type[] criteriaTypes)
        {
            // Defaults to every .dll in PluginPath.
            return LoadPluginTypes(criteriaTypes, "*.dll");
        }

        /// <summary>
        /// Loads plugin types.
        /// </summary>
        /// <param name="criteriaTypes">The types of plugin to load.</param>
        /// <param name="searchPattern">Search pattern to use to discover plugins.</param>
        /// <returns>Types</returns>
        public static Type[][] LoadPluginTypes(Type[] criteriaTypes, string searchPattern)
        {
            // Read once, so a PluginPath change during the call does not apply to it.
            string pluginPath = PluginPath;
            Type[][] types;
            
            string[] error = null;

            AppDomainSetup  ads = new AppDomainSetup();
            ads.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            ads.PrivateBinPath = AppDomain.CurrentDomain.RelativeSearchPath;

            // A new domain with a unique name per call; its base directory and probing path copy
            // the current domain's so it can resolve the same assemblies.
            AppDomain uniqueAppDomain = AppDomain.CreateDomain("TempDom" + Guid.NewGuid().ToString(), null, ads);
            string fullName = Assembly.GetExecutingAssembly().FullName;
            uniqueAppDomain.Load(fullName);

            // Set Binding Flags
            BindingFlags bfs = BindingFlags.CreateInstance | BindingFlags.Instance | BindingFlags.Public;
            // Creates the loader inside the temporary domain; the handle unwraps to a proxy
            // because the class derives from RemotableObject.
            ObjectHandle handle = uniqueAppDomain.CreateInstance(fullName, typeof(PluginManager).ToString(), false, bfs, null, null, null, null, null);

            PluginManager loader = (PluginManager)handle.Unwrap();
            try
            {
                string[][] assemblies;

                // Discovery runs in the temporary domain; errors come back as strings so no
                // exception object crosses the domain boundary.
                assemblies = loader.DiscoverPluginAssembliesHelper(pluginPath, criteriaTypes, searchPattern, out error);
                if(error != null)
                {
                    // Goes straight to the finally block, which throws an exception built from the
                    // error text.
                    throw new Exception();
                }

                // Runs in this domain, so the plugin assemblies matched here stay loaded in the
                // caller's domain after the temporary one is unloaded.
                types = LoadPluginTypesHelper(assemblies, criteriaTypes, out error);
            }
            catch(System.Reflection.ReflectionTypeLoadException)
            {
                // This exception is expected to happen when we try and load a null plugin directory.
                types = new Type[0][];
            }
            finally
            {
                // Only raise exceptions from outside the loader domain.
                Exception ex = null;
                if(error != null)
                {
                    // Slot 0 holds the message and slot 1 the source.
                    ex = new Exception(error[0]);
                    ex.Source = error[1];
                }

                // Unloaded before rethrowing so that a failure never leaves the temporary domain
                // behind.
                AppDomain.Unload(uniqueAppDomain);
                if(ex != null)
                {
                    throw ex;
                }
            }
            return types;
        }

        /// <summary>
        /// Helper method that loads the matching types from the discovered assemblies.
        /// </summary>
        private static Type[][] LoadPluginTypesHelper(string[][] assemblies, Type[] criteriaTypes, out string[] errorInformation)
        {
            string fileBeingLoading = null;
            errorInformation = null;

            // One slot per criteria type, in the same order; a slot stays null when discovery
            // found no assemblies for that type.
            Type[][] types = new Type[criteriaTypes.Length][];
            Type curCriteriaType = null;
            string loadingAssemblyInfo = null;
            try
            {
               for(int i = 0; i < criteriaTypes.Length; ++i)
               {
                   curCriteriaType = criteriaTypes[i];
                   ArrayList matchingTypes = new ArrayList();
                   
                   if(assemblies[i] != null)
                   {
                       foreach(string assemblyFile in assemblies[i])
                       {
                           fileBeingLoading = assemblyFile;
                           // Keeps a trail of every assembly loaded so far for the error text.
                           loadingAssemblyInfo += "Loading assembly:" + fileBeingLoading + "\n";
                           Assembly assem = Assembly.LoadFrom(assemblyFile);
                           if(assem != null)
                           {
                               // Only public types are considered, unlike discovery, which looks
                               // at all types.
                               Type[] exportedTypes = assem.GetExportedTypes();
                               foreach(Type t in exportedTypes)
                               {
                                   if(IncludeType(t, curCriteriaType))
                                   {
                                       matchingTypes.Add(t);
                                   }
                               }
                           }
                       }
                       // Duplicates are possible if the same file is listed twice for a criteria
                       // type.
                       types[i] = new Type[matchingTypes.Count];
                       matchingTypes.CopyTo(types[i]);
                   }
               }
            } 
            catch (Exception e)
            {
                // The first failure ends the whole load; the array returned keeps the slots filled
                // before it.
                string debugInfo = "LoadPluginTypesHelper(.. , " + curCriteriaType + ")\n" + loadingAssemblyInfo;

                errorInformation = new string[2];
                if(fileBeingLoading != null)
                {
                    errorInformation[0] = debugInfo + e.Message.ToString() + "\n" + fileBeingLoading + ";" + curCriteriaType.ToString();
                }
                else
                {
                    errorInformation[0] = e.Message.ToString() + "\n";
                }
                // e.Source can be null, in which case this line throws from inside the catch.
                errorInformation[1] = e.Source.ToString();
                

                if(e is System.Reflection.ReflectionTypeLoadException)
                {
                    System.Reflection.ReflectionTypeLoadException rtle = e as System.Reflection.ReflectionTypeLoadException;
                    foreach(Exception loadEx in rtle.LoaderExceptions)
                    {
                        errorInformation[0] += loadEx.GetType().Name + " msg:";
                        errorInformation[0] += loadEx.Message + ";\n";
                    }                    
                }
 
            }
            return types;
        }

        /// <summary>
        /// Create an instance of a plugin type
        /// </summary>
        /// <param name="type">The plugin type to create</param>
        /// <param name="args">Args to create the plugin</param>
        /// <returns>The created plugin instance</returns>
        public static object CreateInstance(Type type, object[] args)
        {
            // With null args the public parameterless constructor is used.
            return Activator.CreateInstance(type, args);
            
        }

        /// <summary>
        /// Create an instance of a plugin type
        /// </summary>
        /// <param name="type">The plugin type to create</param>
        /// <returns>The created plugin instance</returns>
        public static object CreateInstance(Type type)
        {
            return CreateInstance(type, null);
        }
        #endregion

        #region Public Static Properties
        /// <summary>
        /// Default plugin path for programatic plugins.
        /// </summary>
        public static string DefaultPluginPath
        {
            // Relative to RSASystem.RSADirectoryRelative, and later combined with the domain base
            // directory during discovery.
            get { return RSASystem.RSADirectoryRelative + DefaultPluginPathRelRSA; }
        }

        /// <summary>
        /// Default plugin path for programatic plugins.
        /// </summary>
        public static string DefaultPluginPathRelRSA
        {
            get { return s_defaultPathRelRSA; }
        }

        /// <summary>
        /// Get/set the plugin path.
        /// </summary>
        public static string PluginPath
        {
            get { return s_pluginPath; }
            set { s_pluginPath = value; }
        }
        #endregion

        #region Public Methods

		/// <summary>
		/// Gets the list of assemblies that contain at least one type that implements one of the
		/// requested types.
		/// </summary>
		/// <param name="path">Path to look for plugins in</param>
		/// <param name="criteriaTypes">The types to look for</param>
		/// <param name="searchPattern">Search pattern to discover plugins with</param>
		/// <returns>An array of arrays of file names, one array for each requested type.</returns>
		public string[][] DiscoverPluginAssembliesHelper(string path, Type[] criteriaTypes, string searchPattern, out string[] errorInformation)
		{
            errorInformation = null;
            string[] fileNames;
            string curFile = null;
            string debugInfo = string.Empty;
            // Every slot stays null unless the directory exists and holds at least one matching
            // file.
            string[][] ret = new string[criteriaTypes.Length][];
            ArrayList[] matchingFiles = new ArrayList[criteriaTypes.Length];
            for(int i = 0; i < matchingFiles.Length; ++i)
            {
                matchingFiles[i] = new ArrayList();
            }

            try
            {
                // Make absolute path from relative path.
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);

                if(Directory.Exists(path))
                {
                    fileNames = Directory.GetFiles(path, searchPattern);

                    if (fileNames.Length != 0)
                    {
                        foreach (string fn in fileNames)
                        {
                            curFile = fn;
                            //The following code raises the possibility of being 
                            //surprised by a BadImageFormatException, but client 
                            //can protect themselves from this just by filtering 
                            //all non-managed dlls from this list
                            Assembly assem = null;
                            try
                            {
                                debugInfo += "Discovering assembly:" + curFile + "\n";
                                assem = Assembly.LoadFrom(fn);
                            } 
                                //for use cases which load Win32 DLLs as plugins.
                            catch
                            {
                                continue; 
                            }

                            // GetTypes throws ReflectionTypeLoadException when some types cannot
                            // load, which ends discovery for every remaining file.
                            Type[] types = assem.GetTypes();
                            for (int i = 0; i < criteriaTypes.Length; ++i)
                            {
                                foreach (Type t in types)
                                {
                                    if (IncludeType(t, criteriaTypes[i]))
                                    {
                                        matchingFiles[i].Add(curFile);
                                        // A file is listed at most once per criteria type, however
                                        // many types in it match.
                                        break;
                                    }
                                }
                            }
                        }

                        for (int i = 0; i < criteriaTypes.Length; ++i)
                        {
                            ret[i] = new string[matchingFiles[i].Count];
                            matchingFiles[i].CopyTo(ret[i]);
                        }

                    }
                }
                
            } 
            catch(Exception e)
            {
                string errorString = "DiscoverPluginAssembliesHelper(" + path + ")\n" + debugInfo;

                errorInformation = new string[2];

                if(curFile != null)
                {
                    errorInformation[0] = errorString + e.Message + "\n" + curFile + "\n";
                }
                else
                {
                    errorInformation[0] = e.Message + "\n";
                }
                // Loader exceptions give the per-type reasons that the outer message leaves out.
                if(e is System.Reflection.ReflectionTypeLoadException)
                {
                    System.Reflection.ReflectionTypeLoadException rtle = e as System.Reflection.ReflectionTypeLoadException;
                    foreach(Exception loadEx in rtle.LoaderExceptions)
                    {
                        errorInformation[0] += loadEx.GetType().Name + " msg:";
                        errorInformation[0] += loadEx.Message + ";\n";
                    }                    
                }

                errorInformation[1] = e.Source.ToString();

            }
            return ret;
		}

        #endregion

        #region private

		/// <summary>
		/// Checks to see if the type is an acceptable type.
		/// </summary>
		/// <param name="type">Types</param>
		/// <param name="criteriaType">The type the given type must be assignable from.</param>
		/// <returns>True if assignable and does not have ignore attributes. False otherwise</returns>
		private static bool IncludeType(Type type, Type criteriaType)
		{
			bool rtnValue = false;

			// Enums, structs and other value types are rejected as criteria.
			if (!criteriaType.IsInterface && !criteriaType.IsClass)
			{
				throw new ArgumentException("Criteria type must be interface or class.");
			}

			// The criteria type itself, and abstract classes or interfaces deriving from it, also
			// count as matches.
			if(criteriaType.IsAssignableFrom(type))
			{
				object[] ignoreAttrs = type.GetCustomAttributes(typeof(IgnorePluginTypeAttribute), false);
				// Types marked with IgnorePluginTypeAttribute directly are excluded; the attribute
				// is not inherited through the lookup.
				if(ignoreAttrs == null || ignoreAttrs.Length == 0)
				{
					rtnValue = true;
				}
			}
			return rtnValue;
		}
        #endregion

        #region data
        static PluginManager()
        {
            // Runs before the first use of the class, so PluginPath starts as the default and can
            // be replaced afterwards.
            s_pluginPath = DefaultPluginPath;
        }

        /// <summary>
        /// Default plugin path
        /// </summary>
        static string s_pluginPath;

        /// <summary>
        /// Default plugin path string.
        /// </summary>
        static string s_defaultPathRelRSA = @"Plugins\";

        #endregion
    }
}
