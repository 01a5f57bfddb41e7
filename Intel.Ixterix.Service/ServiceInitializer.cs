/*
 * Builds the service's Unity container in a fixed order: settings, a provider over the registry,
 * the logger, then the core, the native wrapper and the plugins. Two ConfigurationProvider
 * registrations live side by side: the unnamed one over settings.config and one named "Registry"
 * over an HKLM key. That key stays open from Initialize until Shutdown disposes it, so Shutdown
 * expects Initialize to have run.
 */
namespace Intel.Ixterix.Service
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Intel.Ixterix.Common;
    using Intel.Ixterix.Common.ManagedWrappers;
    using Intel.Ixterix.ConfigurationProviders;
    using Intel.Ixterix.Logging;
    using Intel.Ixterix.Service.ServiceCore.Interfaces;
    using Intel.Ixterix.ServicePlugins.BririRo;
    using Intel.Ixterix.ServicePlugins.Networking;
    using Intel.Ixterix.ServicePlugins.ProtectedStorage;
    using Microsoft.Win32;
    using Unity;

    /// <summary>
    /// Sets up the service: its settings, logging, the core and the plugins it hosts
    /// </summary>
    public class ServiceInitializer : AppInitializerBase
    {
        private const string LogPrefix = "ixterix-service";

        /// <summary>
        /// The product's data folder, shared with the console: settings.config and Logs
        /// </summary>
        private static readonly string DataDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Intel", "Ixterix");

        /// <summary>
        /// The key behind the "Registry" provider, where plugins publish what clients look up
        /// </summary>
        private RegistryKey publishedKey;

        public override void Initialize()
        {
            UnityContainer container = ServiceLocator.Current;

            // The defaults from GetDefaultSettings go in as a MemoryProvider, together with the
            // settings.config path under the shared data folder.
            var provider = new LocalStorageProvider(new MemoryProvider(GetDefaultSettings()), Path.Combine(DataDirectory, "settings.config"));
            container.RegisterInstance<ConfigurationProvider>(provider);

            // CreateSubKey opens the key, creating it when absent; the handle is kept for the
            // Registry provider and released in Shutdown.
            this.publishedKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Intel\Ixterix");
            container.RegisterInstance<ConfigurationProvider>("Registry", new RegistryProvider(this.publishedKey));

            // The logger gets the settings provider before its Initialize call, so it is in place
            // when logging is set up under the Logs folder.
            LoggingManager.Logger.ConfigurationProvider = provider;
            LoggingManager.Logger.Initialize(LogPrefix, Path.Combine(DataDirectory, "Logs"));

            Intel.Ixterix.Common.Extensions.UnityContainerExtensions.RegisterSingleton<IServiceCore, ServiceCore.ServiceCore>(container);
            // Registered without a lifetime, so each resolve builds a new wrapper, unlike the
            // ServiceCore singleton above.
            container.RegisterType<INativeMethodsWrapper, NativeMethodsWrapper>();

            // Each plugin under its own name, so that ResolveAll<IServicePlugin> finds them all.
            container.RegisterType<IServicePlugin, NetworkingNotificationSource>("Networking");
            container.RegisterType<IServicePlugin, BackupSource>("BririRoBackupPluginV1");
            // Unlike the other two plugins, Storage is a singleton: every resolve returns the same
            // ProtectedStorageSource.
            Intel.Ixterix.Common.Extensions.UnityContainerExtensions.RegisterSingleton(container, typeof(IServicePlugin), typeof(ProtectedStorageSource), "Storage");

            // Called last, once every registration is in place.
            base.OnInitializationComplete();
        }

        public override void Shutdown()
        {
            this.publishedKey.Dispose();
        }

        /// <summary>
        /// Seed values: storage volume number 0, and the backup system id set to this machine's
        /// name.
        /// </summary>
        private static IDictionary<string, object> GetDefaultSettings()
        {
            return new Dictionary<string, object>
                {
                    { "IxterixService::ProtectedStorageSource::VolumeNumber", 0 },
                    { "BackupPlugin::ServiceSystemId", Environment.MachineName },
                };
        }
    }
}
