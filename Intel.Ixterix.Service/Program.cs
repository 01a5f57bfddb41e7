/*
 * Registers the service initializer in the shared locator, then checks the Intel key under HKLM
 * for a FactoryMode entry. When it is present the program logs and exits without hosting anything;
 * otherwise it runs IxterixService under the service control manager and logs any exception raised
 * while building or running it.
 */
namespace Intel.Ixterix.Service
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.ServiceProcess;
    using Intel.Ixterix.Common;
    using Intel.Ixterix.ConfigurationProviders;
    using Intel.Ixterix.Logging;
    using Intel.Ixterix.Service.ServiceCore;
    using Unity;
    using Microsoft.Win32;

    public static class Program
    {
        private const string RegistryKeyIntel = @"SOFTWARE\Intel";
        private const string FactoryModeKeyName = "FactoryMode";

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000", Justification = "ContainedControlledLifetimeManager implements IDisposable, but we don't have cleanup required for it. //")]
        public static void Main()
        {
            // register ServiceInitializer
            ServiceInitializer serviceInitialzer = new ServiceInitializer();
            // This must come before IxterixService is constructed, because its constructor
            // resolves AppInitializerBase.
            ServiceLocator.Current.RegisterInstance<AppInitializerBase>(serviceInitialzer);


            // check factory mode setting
            if (IsFactoryModeEnabled())
            {
                // logger has not been initialized, yet
                LoggingManager.Logger.LogInformation("Factory mode setting is detected. Shutting down.");
                // Returning before ServiceBase.Run means the service never reports a start to the
                // service control manager.
                return;
            }

            try
            {
                ServiceBase[] servicesToRun;

                servicesToRun = new ServiceBase[] { new IxterixService() };

                // Run blocks until the hosted service stops.
                ServiceBase.Run(servicesToRun);
            }
            catch (Exception e)
            {
                // Logging has not been initalized, yet
                LoggingManager.Logger.LogError(e);
            }
        }

        private static bool IsFactoryModeEnabled()
        {
            bool isEnabled = false;

            // CreateSubKey opens the Intel key and creates it if it is absent, which needs write
            // access to HKLM.
            using (RegistryKey baseRegistryKey = Registry.LocalMachine.CreateSubKey(RegistryKeyIntel, RegistryKeyPermissionCheck.ReadSubTree))
            {
                RegistryProvider provider = new RegistryProvider(baseRegistryKey);
                // Only whether the name appears in Keys is tested; the entry's contents are not
                // read here.
                isEnabled = provider.Keys.Contains(FactoryModeKeyName);
            }

            return isEnabled;
        }
    }
}
