using System.Reflection;

namespace Intel.Ixterix.Logging
{
    /// <summary>
    /// Reads the executing assembly to generate the version and
    /// configuration strings.
    /// </summary>
    public static class VersionInformation
    {
        #region Objects and Variables
        /// <summary>
        /// A single lock guards both caches, so each reflection lookup runs once even under
        /// concurrent first calls.
        /// </summary>
        static object synchLock = new object();
        static string versionString = null;
        static string configurationString = null;
        static bool configurationCached = false;
        #endregion

        #region Properties
        public static string Version
        {
            get
            {
                lock (synchLock)
                {
                    if (string.IsNullOrEmpty(versionString))
                    {
                        // GetExecutingAssembly is the assembly holding this class, the logging
                        // library, not the application's entry assembly.
                        versionString = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    }

                    return versionString;
                }// End Lock.
            }//End Get.
        }//End Property -- Version.

        public static string Configuration
        {
            get
            {
                lock (synchLock)
                {
                    // A separate flag is needed because the configuration stays null when the
                    // attribute is missing, and a null check alone would repeat the lookup on
                    // every call.
                    if (configurationCached == false)
                    {
                        //Find the configuration build setting.
                        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(false);
                        AssemblyConfigurationAttribute assemblyConfiguration = null;
                        // Only the first AssemblyConfigurationAttribute found is used.
                        foreach (object attribute in attributes)
                        {
                            assemblyConfiguration = attribute as AssemblyConfigurationAttribute;
                            if (assemblyConfiguration != null)
                            {
                                break;
                            }
                        }

                        if (assemblyConfiguration != null)
                        {
                            configurationString = assemblyConfiguration.Configuration;
                        }//End If -- we found an assembly configuration setting.

                        configurationCached = true;
                    }//End If -- we haven't cached the configuration yet.

                    return configurationString;
                }// End Lock.
            }//End Get.
        }//End Property -- Configuration.
        #endregion
    }//End Class -- VersionInformation.
}
