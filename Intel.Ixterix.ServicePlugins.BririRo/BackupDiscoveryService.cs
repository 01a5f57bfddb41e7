/*
 * Answers discovery requests with the system ID stored in configuration under
 * "BackupPlugin::ServiceSystemId", logging each request. The configuration provider is resolved
 * from the service locator on first use unless it was assigned earlier. Because the service runs
 * as a single instance, every call shares that cached provider.
 */
using System;
using System.ServiceModel;
using Intel.Ixterix.Common;
using Intel.Ixterix.ConfigurationProviders;
using Intel.Ixterix.Logging;
using Unity;

namespace Intel.Ixterix.ServicePlugins.BririRo
{
    /// <summary>
    /// Discovery service to get information from registered desktop
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class BackupDiscoveryService : IBackupDiscoveryService
    {
        private readonly object locker = new object();
        private ConfigurationProvider configProvider;
        /// <summary>
        /// Gets or sets the configuration provider.
        /// </summary>
        public ConfigurationProvider ConfigurationProvider
        {
            get
            {
                if (configProvider == null)
                {
                    lock(locker)
                    {
                        // The second null check stops two threads that both saw null outside the
                        // lock from resolving the provider twice.
                        if (configProvider == null)
                        {
                            configProvider = ServiceLocator.Current.Resolve<ConfigurationProvider>();
                        }
                    }
                }

                return configProvider;
            }
            set { configProvider = value; }
        }

        #region IBackupDiscoveryService Members

        /// <summary>
        /// Requests the identification.
        /// </summary>
        /// <returns></returns>
        public string DiscoveryIdentification()
        {
            LoggingManager.Logger.LogInformation("Discovery info requested: " + ConfigurationProvider["BackupPlugin::ServiceSystemId"]);
            // The value is read again, and "as string" yields null when the stored value is not a
            // string.
            return ConfigurationProvider["BackupPlugin::ServiceSystemId"] as string;
        }
        #endregion
    }
}
