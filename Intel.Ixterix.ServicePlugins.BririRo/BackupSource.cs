using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Intel.Ixterix.Common;
using Intel.Ixterix.Common.Extensions;
using Intel.Ixterix.Logging;
using Intel.Ixterix.Service.ServiceCore;
using Intel.Ixterix.Service.ServiceCore.Interfaces;
using Unity;

namespace Intel.Ixterix.ServicePlugins.BririRo
{
    /// <summary>
    /// Base class that exposes the Intel.Ixterix.Service IBackupService.
    /// </summary>
    public class BackupSource : IServicePlugin, IDisposable
    {
        #region locals
        /// <summary>
        /// Name key in the registry for the Backup interop service URL
        /// </summary>
        private const string SERVICEREGISTRYKEYNAME = "BririRoNotificationServiceV1BaseUri";

        /// <summary>
        /// ServiceManager used to publish backup service
        /// </summary>
        private IServiceManager<IBackupService> serviceManager;

        /// <summary>
        /// Service manager used to publish the discovery id
        /// </summary>
        /// <remarks>Moved from local scope to instance scope to facilitate testing - we need a way to ensure it is closed on tests</remarks>
        private IServiceManager<IBackupDiscoveryService> discoverServiceManager;
        #endregion

        // handles for the service
        #region Service Implementation Variables
        /// <summary>
        /// Lock used around creating shared objects
        /// </summary>
        private readonly object locker = new object();

        /// <summary>
        /// Configuration settings
        /// </summary>
        private ConfigurationProviders.ConfigurationProvider configProvider;

        /// <summary>
        /// Configuration settings
        /// </summary>
        private ConfigurationProviders.ConfigurationProvider backupInteropConfigurationProvider;
        
        /// <summary>
        /// The status changed event
        /// </summary>
        private EventHandler<ServicePluginChangedEventArgs> StatusChangedEvent = (o, e) => { };
        /// <summary>
        /// The notification event
        /// </summary>
        private EventHandler<ServicePluginNotificationEventArgs> NotificationEvent = (o, e) => { };
        /// <summary>
        /// The exception occurred event
        /// </summary>
        private EventHandler<SourceCausedExceptionEventArgs> ExceptionOccurredEvent = (o, e) => { };
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="BackupSource"/> class.
        /// </summary>
        public BackupSource()
        {
            // Status starts as NotInitialized and changes only in BackupServiceStateChanged, so a
            // successful Start leaves it unchanged until the backup service raises its first state
            // change. Name prefixes every log line.
            PluginInfo = new PluginInfo
            {
                Name = "BririRoBackupPluginV1",
                Status = PluginStatus.NotInitialized
            };

            // Registered at construction, so the implementations are in place before Start calls
            // GetService on either manager.
            ServiceLocator.Current.RegisterType<IBackupService, BackupService>();
            ServiceLocator.Current.RegisterType<IBackupDiscoveryService, BackupDiscoveryService>();
        }
        #endregion

        #region IServicePlugin methods and events
        /// <summary>
        /// The status changed event for the instance
        /// </summary>
        public event EventHandler<ServicePluginChangedEventArgs> StatusChanged
        {
            [System.Diagnostics.DebuggerStepThrough]
            add
            {
                // Lock-free subscribe: delegates are immutable, so a new combined delegate is
                // built and swapped in only if no other thread replaced the field meanwhile;
                // otherwise it retries. The field starts as a no-op lambda, so it is never null
                // when raised.
                EventHandler<ServicePluginChangedEventArgs> original;
                EventHandler<ServicePluginChangedEventArgs> current;
                do
                {
                    original = StatusChangedEvent;
                    current = original + value;
                }
                while (System.Threading.Interlocked.CompareExchange(ref StatusChangedEvent, current, original) != original);
            }
            [System.Diagnostics.DebuggerStepThrough]
            remove
            {
                // Same retry loop for removal. Removing the last real handler leaves the initial
                // no-op in place, never null.
                EventHandler<ServicePluginChangedEventArgs> original;
                EventHandler<ServicePluginChangedEventArgs> current;
                do
                {
                    original = StatusChangedEvent;
                    current = original - value;
                }
                while (System.Threading.Interlocked.CompareExchange(ref StatusChangedEvent, current, original) != original);
            }
        }

        /// <summary>
        /// Event to indicate that the source has encountered a condition that should be relayed to a consumer that may want to render a user prompt
        /// </summary>
        public event EventHandler<ServicePluginNotificationEventArgs> Notification
        {
            [System.Diagnostics.DebuggerStepThrough]
            add
            {
                // Same compare-and-swap pattern as StatusChanged.
                EventHandler<ServicePluginNotificationEventArgs> original;
                EventHandler<ServicePluginNotificationEventArgs> current;
                do
                {
                    original = NotificationEvent;
                    current = original + value;
                }
                while (System.Threading.Interlocked.CompareExchange(ref NotificationEvent, current, original) != original);
            }
            [System.Diagnostics.DebuggerStepThrough]
            remove
            {
                EventHandler<ServicePluginNotificationEventArgs> original;
                EventHandler<ServicePluginNotificationEventArgs> current;
                do
                {
                    original = NotificationEvent;
                    current = original - value;
                }
                while (System.Threading.Interlocked.CompareExchange(ref NotificationEvent, current, original) != original);
            }
        }

        /// <summary>
        /// Event to indicate that the source has encountered an exception
        /// </summary>
        public event EventHandler<SourceCausedExceptionEventArgs> ExceptionOccurred
        {
            [System.Diagnostics.DebuggerStepThrough]
            add
            {
                // Same compare-and-swap pattern as StatusChanged.
                EventHandler<SourceCausedExceptionEventArgs> original;
                EventHandler<SourceCausedExceptionEventArgs> current;
                do
                {
                    original = ExceptionOccurredEvent;
                    current = original + value;
                }
                while (System.Threading.Interlocked.CompareExchange(ref ExceptionOccurredEvent, current, original) != original);
            }
            [System.Diagnostics.DebuggerStepThrough]
            remove
            {
                EventHandler<SourceCausedExceptionEventArgs> original;
                EventHandler<SourceCausedExceptionEventArgs> current;
                do
                {
                    original = ExceptionOccurredEvent;
                    current = original - value;
                }
                while (System.Threading.Interlocked.CompareExchange(ref ExceptionOccurredEvent, current, original) != original);
            }
        }

        /// <summary>
        /// Initializes the source.
        /// </summary>
        /// <returns>
        /// returns a value indicating success
        /// </returns>
        public bool Start()
        {
            LoggingManager.Logger.LogInformation("[{0}] Starting...", PluginInfo.Name);

            try
            {
                // Reading ServiceManager and DiscoveryServiceManager creates each manager on first
                // use.
                BackupService = ServiceManager.GetService();
                DiscoveryService = DiscoveryServiceManager.GetService();
                LoggingManager.Logger.LogInformation("[{0}] Initialized Discovery Service", PluginInfo.Name);

                // The discovery service gets the default configuration provider, not the
                // "Registry" one that receives the published URI.
                DiscoveryService.ConfigurationProvider = ConfigurationProvider;

                // With no backup service, no StateChanged handler is attached and no status events
                // are ever raised, but the URI is still published.
                if (BackupService != null)
                {
                    // Subscribed before Initialize so a state change raised during initialization
                    // reaches the handler.
                    BackupService.StateChanged += BackupServiceStateChanged;
                    BackupService.Initialize();
                    LoggingManager.Logger.LogInformation("[{0}] Initialized Backup Service", PluginInfo.Name);
                }

                // Published last, so the URI appears only after both services were obtained. A
                // failure here still leaves the handler attached until the catch removes it.
                BackupInteropConfigurationProvider.Write(SERVICEREGISTRYKEYNAME, BaseAddress.ToString());
                LoggingManager.Logger.LogInformation("[{0}] Published service location", PluginInfo.Name);
            }
            catch (Exception ex)
            {

                // Exceptions are logged and reported as false, not thrown. The managers stay
                // assigned for Stop or Dispose to release.
                LoggingManager.Logger.LogError(ex);
                if (BackupService != null)
                {
                    BackupService.StateChanged -= BackupServiceStateChanged;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops Execution of Plugin
        /// </summary>
        public void Stop()
        {
            LoggingManager.Logger.LogInformation("[{0}] Attempting to stop...", PluginInfo.Name);

            // Unpublished first, so the URI is withdrawn before the hosts are closed. This
            // resolves the registry provider if it was never created.
            UnpublishServiceUri();
            // Managers are nulled, so the next read of ServiceManager, DiscoveryServiceManager or
            // BaseAddress builds a new one and Start can run again.
            if (serviceManager != null)
            {
                serviceManager.Dispose();
                serviceManager = null;
            }

            if (discoverServiceManager != null)
            {
                discoverServiceManager.Dispose();
                discoverServiceManager = null;
            }

            if (BackupService != null)
            {
                // Detached so the released service can no longer update this plugin's status.
                BackupService.StateChanged -= BackupServiceStateChanged;
                BackupService = null;
            }

            DiscoveryService = null;

            LoggingManager.Logger.LogInformation("[{0}] Stopped.", PluginInfo.Name);
        }

        /// <summary>
        /// Uri for the services
        /// </summary>
        public Uri BaseAddress
        {
            // Reading this creates the ServiceManager if none exists, including after Stop.
            get { return ServiceManager.ServiceHostUri; }
        }

        #endregion

        #region IDisposable methods

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources used by the <see cref="BackupSource"/>.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Same teardown as Stop but without detaching the backup service. After Stop, this
            // only removes the registry value again, since both managers are already null.
            if (disposing)
            {
                UnpublishServiceUri();
                if (serviceManager != null)
                {
                    serviceManager.Dispose();
                    serviceManager = null;
                }

                if (discoverServiceManager != null)
                {
                    discoverServiceManager.Dispose();
                    discoverServiceManager = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets the backup WCF interface.
        /// </summary>
        public IBackupService BackupService { get; private set; }

        /// <summary>
        /// Removes the published service URI from the backup interop configuration provider. This method will 
        /// effectively inform all clients that the service is no longer present.
        /// </summary>
        protected void UnpublishServiceUri()
        {
            // Reading the property resolves the "Registry" provider if needed, so the null check
            // only skips when the container yields null or the property was set to null.
            if (BackupInteropConfigurationProvider != null)
            {
                LoggingManager.Logger.LogInformation("[{0}] Removing published URI from config...", PluginInfo.Name);
                BackupInteropConfigurationProvider.Remove(SERVICEREGISTRYKEYNAME);
            }
        }

        #region properties

        /// <summary>
        /// The service used to expose the backup discovery interface.
        /// </summary>
        public IBackupDiscoveryService DiscoveryService { get; private set; }

        /// <summary>
        /// Gets or sets the configuration provider.
        /// </summary>
        /// <value>The configuration provider.</value>
        public ConfigurationProviders.ConfigurationProvider ConfigurationProvider
        {
            get
            {
                // Double-checked lazy creation. All four lazy properties share one lock, and the
                // setter replaces the instance without it.
                if (configProvider == null)
                {
                    lock (locker)
                    {
                        if (configProvider == null)
                        {
                            configProvider = Common.ServiceLocator.Current.Resolve<ConfigurationProviders.ConfigurationProvider>();
                        }
                    }
                }

                return configProvider;
            }

            set { configProvider = value; }
        }

        /// <summary>
        /// Gets or sets the backup interop configuration provider.
        /// </summary>
        /// <value>The backup interop configuration provider.</value>
        public ConfigurationProviders.ConfigurationProvider BackupInteropConfigurationProvider
        {
            get
            {
                if (backupInteropConfigurationProvider == null)
                {
                    lock (locker)
                    {
                        if (backupInteropConfigurationProvider == null)
                        {
                            // Named "Registry" registration, distinct from the default provider
                            // above; this is where SERVICEREGISTRYKEYNAME is written and removed.
                            backupInteropConfigurationProvider = Common.ServiceLocator.Current.Resolve<ConfigurationProviders.ConfigurationProvider>("Registry");
                        }
                    }
                }

                return backupInteropConfigurationProvider;
            }

            set { backupInteropConfigurationProvider = value; }
        }

        /// <summary>
        /// Gets or sets the discovery service manager.
        /// </summary>
        /// <value>
        /// The discovery service manager.
        /// </value>
        public IServiceManager<IBackupDiscoveryService> DiscoveryServiceManager
        {
            get
            {
                if (discoverServiceManager == null)
                {
                    lock (locker)
                    {
                        if (discoverServiceManager == null)
                        {
                            // The host name is read once, when the manager is first built. The {0}
                            // placeholder is left in the template for the manager to fill.
                            discoverServiceManager = new DiscoverableServiceManager<IBackupDiscoveryService>("http://" + System.Net.Dns.GetHostName() + ":{0}/ixterix/backupDiscovery/", 50306, 60);
                        }
                    }
                }

                return discoverServiceManager;
            }

            set { discoverServiceManager = value; }
        }

        /// <summary>
        /// Gets the service manager.
        /// </summary>
        /// <value>The service manager.</value>
        public IServiceManager<IBackupService> ServiceManager
        {
            get
            {
                if (serviceManager == null)
                {
                    lock (locker)
                    {
                        if (serviceManager == null)
                        {
                            serviceManager = new ServiceManager<IBackupService>();
                        }
                    }
                }

                return serviceManager;
            }

            set { serviceManager = value; }
        }
        #endregion

        /// <summary>
        /// Gets or sets the plugin info.
        /// </summary>
        /// <value>The plugin info.</value>
        public PluginInfo PluginInfo { get; private set; }

        /// <summary>
        /// Builds the status changed event arg.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <returns>The event args describing the current plugin status.</returns>
        protected ServicePluginChangedEventArgs BuildStatusChangedEventArg(IBackupService service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            // A fresh PluginInfo is built rather than editing the current one, so the caller can
            // still read the previous status for comparison.
            PluginInfo info = new PluginInfo();
            ServicePluginChangedEventArgs args = new ServicePluginChangedEventArgs(info);
            
            info.Name = PluginInfo.Name;
            info.Description = PluginInfo.Description;
            info.ConfigurationApplication = PluginInfo.ConfigurationApplication;

            // Priority order: any client BackupFailed gives Error, then any client
            // NotEnoughDiskSpace gives Error, then any BackupMissed gives Warning, then server
            // LowDiskSpace gives Warning, else Ok. If client A missed and client B failed, the
            // result is Error with ClientId B.
            IEnumerable<Status> errorStatusList = new[]
                                                      {
                                                          Status.BackupFailed
                                                      };

            // Contains uses exact equality, so a combined flag value such as NotEnoughDiskSpace |
            // Unknown (9) does not match.
            IEnumerable<BackupSpaceStates> errorStateList = new[]
                                                               {
                                                                   BackupSpaceStates.NotEnoughDiskSpace
                                                               };

            // Only the first matching client's Id is reported. With no clients every client branch
            // is skipped.
            if (service.Clients.Any(x => errorStatusList.Contains(x.Status)))
            {
                var client = service.Clients.First(x => errorStatusList.Contains(x.Status));
                info.Description = client.Status.ToString();
                info.PropertyBag.Add("ClientId", client.Id);
                info.Status = PluginStatus.Error;
            }
            else if (service.Clients.Any(x => errorStateList.Contains(x.State)))
            {
                var client = service.Clients.First(x => errorStateList.Contains(x.State));
                info.Description = client.State.ToString();
                info.PropertyBag.Add("ClientId", client.Id);
                info.Status = PluginStatus.Error;
            }
            else if (service.Clients.Any(x => x.Status == Status.BackupMissed))
            {
                info.Description = Status.BackupMissed.ToString();
                info.PropertyBag.Add("ClientId", service.Clients.First(x => x.Status == Status.BackupMissed).Id);
                info.Status = PluginStatus.Warning;
            }
            else if (service.Device != null && service.Device.State == BackupStorageStates.LowDiskSpace)
            {
                info.Description = BackupStorageStates.LowDiskSpace.ToString();
                info.Status = PluginStatus.Warning;
            }
            else
            {
                // This literal is not a BackupStorageStates name, so consumers that match
                // descriptions must use it as written.
                info.Description = "BackupStorageSpaceNormal";
                info.Status = PluginStatus.Ok;
            }

            // Always added; Unknown stands in when there is no device.
            info.PropertyBag.Add("BackupDeviceState", service.Device == null ? BackupStorageStates.Unknown.ToString() : service.Device.State.ToString());

            return args;
        }

        /// <summary>
        /// Handles the StateChanged event of the BackupService control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="BackupStatusChangedEventArgs"/> instance containing the event data.</param>
        protected void BackupServiceStateChanged(object sender, BackupStatusChangedEventArgs e)
        {
            // Sender and event data are ignored; status is rebuilt from the whole service each
            // time.
            var args = BuildStatusChangedEventArg(BackupService);

            // Logged before the update, so "from" shows the previous status.
            LoggingManager.Logger.LogInformation("[{0}] status changed from {1} to {2}", PluginInfo.Name, PluginInfo.Status, args.PluginInfo.Status);

            foreach (var entry in args.PluginInfo.PropertyBag)
            {
                LoggingManager.Logger.LogInformation("\tPropertyBag[\"{0}'] = \"{1}\"", entry.Key, entry.Value);
            }

            // Updated before raising, so handlers reading PluginInfo see the new status.
            PluginInfo.Status = args.PluginInfo.Status;

            StatusChangedEvent.Raise(this, args);

            LoggingManager.Logger.LogInformation("[{0}] Status changed event fired...", PluginInfo.Name);
        }
    }
}
