namespace Intel.Ixterix.Console.Models
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceProcess;
    using System.Timers;
    using Intel.Ixterix.Common;
    using Intel.Ixterix.Common.Extensions;
    using Intel.Ixterix.Common.Resources;
    using Intel.Ixterix.Console.NotificationService;
    using Intel.Ixterix.ConfigurationProviders;
    using Intel.Ixterix.Logging;
    using Unity;

    /// <summary>
    /// NotificationManager class
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1309:FieldNamesMustNotBeginWithUnderscore", Justification = "Reviewed. Suppression is OK here.")]
    public class NotificationManager : INotificationManager, IModel, IDuplexNotificationServiceCallback, IDisposable
    {
        /// <summary>
        /// currentStatus member
        /// </summary>
        private readonly IDictionary<string, PluginInfo> currentStatus;
        /// <summary>
        /// sourcesLookup member
        /// </summary>
        private readonly IDictionary<string, ConsoleItemModel> sourcesLookup;
        /// <summary>
        /// sourcesStatusLookup member
        /// </summary>
        private readonly IDictionary<string, StatusChangedEventArgs> sourcesStatusLookup;
        /// <summary>
        /// timer member
        /// </summary>
        private readonly Timer timer;
        /// <summary>
        /// syncLock member
        /// </summary>
        private readonly object syncLock = new object();

        /// <summary>
        /// service member
        /// </summary>
        private DuplexNotificationServiceClient service;
        /// <summary>
        /// isDisposed member
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationManager"/> class.
        /// </summary>
        public NotificationManager()
        {
            this.isDisposed = false;
            this.currentStatus = new ConcurrentDictionary<string, PluginInfo>();
            this.sourcesLookup = new Dictionary<string, ConsoleItemModel>();
            this.sourcesStatusLookup = new Dictionary<string, StatusChangedEventArgs>();

            // The timer starts disabled; its interval is set only in InitializeTimer. Elapsed runs
            // on a thread-pool thread.
            this.timer = new Timer();
            this.timer.Elapsed += new ElapsedEventHandler(this.ServiceAliveTimerElapsed);
        }

        /// <summary>
        /// Occurs when status changed.
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusChanged = (e, o) => { };

        /// <summary>
        /// Gets the notification sources.
        /// </summary>
        /// <value>The notification sources.</value>
        public IList<ConsoleItemModel> NotificationSources
        {
            get
            {
                // Returns a snapshot list, not a live view.
                return this.sourcesLookup.Values.ToList();
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            LoggingManager.Logger.LogInformation("Initializing NotificationManager...");

            if (this.service != null)
            {
                LoggingManager.Logger.LogInformation("Non-null service detected - killing service connection.");

                // Abort drops the channel at once without the graceful close handshake, which also
                // works on a faulted channel.
                this.service.Abort();
                this.service = null;
            }

            lock (this.syncLock)
            {
                // Disabled so no new keep-alive ticks start while the connection is rebuilt.
                if (this.timer.Enabled)
                {
                    LoggingManager.Logger.LogInformation("Disabling existing keep-alive timer.");

                    this.timer.Enabled = false;
                }
            }

            // Order: load status, subscribe, then restart the timer, so the timer only watches the
            // new connection.
            this.InitializeStatus();

            lock (this.syncLock)
            {
                // SubscribeService locks syncLock again; Monitor locks are re-entrant on the same
                // thread.
                this.SubscribeService();
            }

            this.InitializeTimer();
        }

        /// <summary>
        /// Shutdowns this instance.
        /// </summary>
        public void Shutdown()
        {
            if (this.service != null)
            {
                lock (this.syncLock)
                {
                    this.UnsubscribeService();
                }
            }

            lock (this.syncLock)
            {
                this.timer.Enabled = false;
            }
        }

        /// <summary>
        /// Statuses the update.
        /// </summary>
        /// <param name="status">The status.</param>
        public void StatusUpdate(PluginInfo status)
        {
            // Null updates are ignored.
            if (status == null)
            {
                return;
            }

            // Keyed by plugin name; a later update for the same name replaces the earlier one.
            this.currentStatus[status.Name] = status;

            try
            {
                // Handler exceptions are logged and rethrown to the caller, which may be the
                // service callback or the keep-alive timer.
                this.StatusChanged.Raise(this, new StatusChangedEventArgs(status));
            }
            catch (Exception exception)
            {
                LoggingManager.Logger.LogError(exception);
                throw;
            }
        }

        /// <summary>
        /// Informationals the notification.
        /// </summary>
        /// <param name="notification">The notification.</param>
        public void InformationalNotification(NotificationInfo notification)
        {
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // We need to unsubscribe from our service before we end up disposing the service
                // proxy - if the connection to the service still exists - otherwise the 
                // service will generate an exception that cannot be handled by us
                // (The service will not be able to find us since we're being destroyed.)
                if (this.service != null)
                {
                    this.Shutdown();
                }

                lock (this.syncLock)
                {
                    this.timer.Stop();
                    this.timer.Dispose();

                    // Set under the lock that the timer handler and InitializeTimer read it from.
                    this.isDisposed = true;
                }
            }
        }

        /// <summary>
        /// Gets the initial status list.
        /// </summary>
        /// <returns>A list of PluginInfo instances.</returns>
        private static IEnumerable<PluginInfo> GetInitialStatusList()
        {
            // Never returns null: any failure ends in an empty list. On a timeout or communication
            // error it tries to start the installed service, then asks a fresh proxy.
            IEnumerable<PluginInfo> list = null;

            var proxy = new NotificationServiceClient();

            try
            {
                try
                {
                    LoggingManager.Logger.LogInformation("Obtaining status list from service...");

                    // While we work on a UserApp connection have the SystemHost requirement, it's important to inform clients when
                    // the required dependency is missing. This attempts a secondary connection to the service, allowing the UserApp
                    // to start the service itself in the hopes that the client does not have sufficient privilege to do so themself.
                    // (For example, a standard User Account will not be able to start the service themselves.)
                    list = proxy.GetStatus().ToList();
                }
                catch (Exception exception)
                {
                    // Only timeout and communication errors get the restart attempt; other
                    // exceptions go to the outer catch and yield an empty list.
                    if (exception is System.TimeoutException || exception is CommunicationException)
                    {
                        LoggingManager.Logger.LogError(exception, "Exception thrown while trying to connect to service:");

                        var serviceStatus = new IxterixServiceStatus();

                        bool isServiceInstalled = serviceStatus.IsServiceInstalled();

                        LoggingManager.Logger.LogInformation("IsServiceInstalled? {0}", isServiceInstalled.ToString());

                        if (isServiceInstalled)
                        {
                            ServiceControllerStatus currentStatus = serviceStatus.GetCurrentServiceStatus();

                            LoggingManager.Logger.LogInformation("Service Status? {0}", currentStatus.ToString());

                            if (currentStatus != ServiceControllerStatus.Running)
                            {
                                // Waits up to 10 seconds for the service to reach Running.
                                TimeSpan timeout = TimeSpan.FromSeconds(10);

                                LoggingManager.Logger.LogInformation("Attempting to start service with timeout: {0} second(s)", timeout.TotalSeconds);

                                serviceStatus.StartService(timeout);
                            }
                        }

                        // Start a new proxy connection after trying fix the problem from a root process with more privilege.
                        // The failed channel is faulted, so it is aborted rather than closed.
                        proxy.Abort();
                        // Cleared so the finally block does not close this proxy again if the new
                        // one cannot be created.
                        proxy = null;

                        proxy = new NotificationServiceClient();

                        list = proxy.GetStatus();
                    }
                    else
                    {
                        throw;
                    }
                }

                LoggingManager.Logger.LogInformation("Retry: Obtaining status list from service...");

                // Runs on both paths, so on success the status is fetched a second time and this
                // result replaces the earlier one.
                list = proxy.GetStatus();
            }
            catch (Exception exception)
            {
                LoggingManager.Logger.LogError(exception, "General exception occured while trying to obtain server status");
            }
            finally
            {
                if (proxy != null)
                {
                    try
                    {
                        proxy.Close();
                    }
                    catch (Exception)
                    {
                        // A channel that failed cannot be closed, only aborted.
                        proxy.Abort();
                    }
                }
            }

            return list ?? new PluginInfo[] { };
        }

        /// <summary>
        /// Setup the notification model timer instance used to determine service connection recovery.
        /// </summary>
        private void InitializeTimer()
        {
            // No-op after disposal, so a late reconnect cannot re-enable a disposed timer.
            if (this.isDisposed)
            {
                return;
            }

            var configs = ServiceLocator.Current.Resolve<ConfigurationProvider>();

            var timeoutString = (string)configs.Read("Console::ServiceReconnectionTimeout");
            TimeSpan timeout;

            // Uses TimeSpan text such as "00:00:30", giving 30000 ms; a missing or unparsable
            // value gives the 5000 ms default. System.Timers.Timer rejects an interval of zero or
            // less.
            var parseSuccess = TimeSpan.TryParse(timeoutString, out timeout);

            lock (this.syncLock)
            {
                // Defensive programming only - ensure that the timer is always disabled before configuring it.
                this.timer.Enabled = false;

                this.timer.Interval = parseSuccess ? timeout.TotalMilliseconds : TimeSpan.FromSeconds(5).TotalMilliseconds;

                // AutoReset defaults to true, so the check repeats at each interval.
                this.timer.Enabled = true;
            }
        }

        /// <summary>
        /// Initializes the status.
        /// </summary>
        private void InitializeStatus()
        {
            // The whole load, including service calls and StatusChanged raising, runs under
            // syncLock.
            lock (this.syncLock)
            {
                var initialList = GetInitialStatusList();

                foreach (var item in initialList)
                {
                    var plugin = item.Name;
                    this.StatusUpdate(item);

                    // A model is created once per plugin name; re-initialisation keeps the
                    // existing model.
                    if (!this.sourcesLookup.ContainsKey(plugin))
                    {
                        LoggingManager.Logger.LogInformation(
                            "Discovered new notification source: '{0}' with status '{1}'",
                            plugin,
                            item.Status);

                        var model = new ConsoleItemModel(item);
                        model.Initialize();

                        this.sourcesLookup[plugin] = model;
                    }

                    this.sourcesStatusLookup[plugin] = new StatusChangedEventArgs(item);
                }
            }
        }

        /// <summary>
        /// Subscribes to the service - creates a connection client proxy instance, or re-uses existing instance.
        /// </summary>
        private void SubscribeService()
        {
            // Attempt to service-connect only if we do not already have a service reference.
            // Also do not attempt to connect if the service is not marked as being Opened.
            // If it is not open, we lost connection and need to have the timer try to reconnect us via ServiceAlive, below.
            if ((this.service == null) || (this.service.State != CommunicationState.Opened))
            {
                lock (this.syncLock)
                {
                    try
                    {
                        // InstanceContext(this) makes this object the target of the service's
                        // StatusUpdate and InformationalNotification callbacks.
                        this.service = new DuplexNotificationServiceClient(new InstanceContext(this));

                        this.service.Subscribe();

                        LoggingManager.Logger.LogInformation("Subscribed to change notifications from the HomeHub service.");
                    }
                    catch (Exception exception)
                    {
                        LoggingManager.Logger.LogError(exception, "Exception caught while trying to subscribe to change notifications from the HomeHub service");
                        if (this.service != null)
                        {
                            this.service.Abort();
                        }

                        // Left null on failure so the next keep-alive tick sees the service as
                        // unavailable and retries.
                        this.service = null;
                    }
                }
            }
            else
            {
                LoggingManager.Logger.LogInformation("Attempt to subscribe to a service connection was intercepted since a service connection is already active.");
            }
        }

        /// <summary>
        /// Unregisters the service.
        /// </summary>
        private void UnsubscribeService()
        {
            if (this.service != null)
            {
                try
                {
                    LoggingManager.Logger.LogInformation("Attempting to unsubscribe from service change notification.");

                    // Invoke the service method for unregistering our callback - note that if the
                    // service is down (for whatever reason) it will throw an exception here since it wont
                    // be able to remove us from it's list of active callbacks. 
                    // Because there is most likely nothing that we should or need to do about this, we're letting the "show go on".
                    this.service.Unsubscribe();

                    LoggingManager.Logger.LogInformation("Unsubscription returned no errors. Attempting to close the service connection.");

                    this.service.Close();

                    LoggingManager.Logger.LogInformation("Service connection is closed.");
                }
                catch (Exception exception)
                {
                    LoggingManager.Logger.LogError(exception);
                    this.service.Abort();
                }

                // Cleared whether or not unsubscribe and close succeeded.
                this.service = null;
            }
        }

        /// <summary>
        /// Services the alive timer elapsed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ElapsedEventArgs"/> instance containing the event data.</param>
        private void ServiceAliveTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (this.isDisposed)
            {
                return;
            }

            var serviceUnavailable = false;

            lock (this.syncLock)
            {
                // Opening counts as available so a connection still being set up is not torn down.
                serviceUnavailable = (this.service == null)
                    || ((this.service.State != CommunicationState.Opened)
                    && (this.service.State != CommunicationState.Opening));
            }

            LoggingManager.Logger.LogInformation("Service Keep-Alive Event Fired:");
            LoggingManager.Logger.LogInformation("Service connection available? {0}", (!serviceUnavailable).ToString());

            // If the service is not available, mark all the plugin events as unknown (as report once back online.)
            if (serviceUnavailable)
            {
                // ToList is required because StatusUpdate writes into currentStatus; changing a
                // Dictionary while enumerating its Values throws.
                foreach (var plugin in this.currentStatus.Values.ToList())
                {
                    // Changes the stored PluginInfo in place, so earlier StatusChangedEventArgs
                    // holding it see Unknown too.
                    plugin.Status = PluginStatus.Unknown;

                    // Report that plugins are offline on behalf of our disconnected service plugin.
                    this.StatusUpdate(plugin);
                }

                // Attempt to resuscitate the service connection by re-connecting and registering for events.
                this.Initialize();
            }
        }
    }
}
