using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Timers;
using Intel.Ixterix.Common;
using Intel.Ixterix.ConfigurationProviders;
using Intel.Ixterix.Logging;
using Intel.Ixterix.Console.NotificationService;
using Unity;
using Unity.Resolution;

namespace Intel.Ixterix.NotificationAgent.Managers
{
    /// <summary>
    /// Serves notifications out to subscribers, and the UI.
    /// </summary>
    /// <remarks>
    /// This class is built to update its internal list based on 
    /// callback data, which it serves out to client-subscribers.      
    /// </remarks>
    public class NotificationManager : INotificationManager, IDuplexNotificationServiceCallback, IDisposable
    {
        private readonly IList<PluginStatusWrapper> statusList;
        private readonly object locker = new object();

        private IServiceManager serviceManager;
        private ConfigurationProvider configurationProvider;
        private Timer timer;
        private EventHandler<StatusChangedEventArgs> onStatusChanged = (sender, e) => { };

        public NotificationManager()
        {
            this.statusList = new List<PluginStatusWrapper>();

            this.timer = new Timer();
            this.timer.Interval = TimeSpan.FromSeconds(20.0).TotalMilliseconds;
            this.timer.Elapsed += TimerElapsed;
        }

        /// <summary>
        /// Occurs when any information in the status list has changed.
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusChanged
        {
            add
            {
                EventHandler<StatusChangedEventArgs> wasSet;
                var overridden = this.onStatusChanged;
                do
                {
                    wasSet = overridden;
                    overridden = System.Threading.Interlocked.CompareExchange(
                        ref this.onStatusChanged,
                        (EventHandler<StatusChangedEventArgs>)System.Delegate.Combine(wasSet, value),
                        wasSet);
                }
                while (overridden != wasSet);
            }

            remove
            {
                EventHandler<StatusChangedEventArgs> wasSet;
                var overridden = this.onStatusChanged;
                do
                {
                    wasSet = overridden;
                    overridden = System.Threading.Interlocked.CompareExchange(
                        ref this.onStatusChanged,
                        (EventHandler<StatusChangedEventArgs>)System.Delegate.Remove(wasSet, value),
                        wasSet);
                }
                while (overridden != wasSet);
            }
        }

        /// <summary>
        /// Gets or sets the configuration provider for the process. Do not use this.
        /// </summary>
        /// <value>
        /// The unity-injected configuration provider.
        /// </value>
        public ConfigurationProvider ConfigurationProvider
        {
            get
            {
                if (this.configurationProvider == null)
                {
                    lock (locker)
                    {
                        if (this.configurationProvider == null)
                        {
                            LoggingManager.Logger.LogInformation("[{0}] ConfigurationProvider <-- ServiceLocator.Resolve<ConfigurationProvider>", "NotificationManager");
                            this.configurationProvider = ServiceLocator.Current.Resolve<ConfigurationProvider>();
                        }
                    }
                }

                return this.configurationProvider;
            }

            set
            {
                if (value != null)
                {
                    LoggingManager.Logger.LogInformation("[{0}] Overriding ConfigurationProvider with '{1}'", "NotificationManager", value.GetType());
                }

                this.configurationProvider = value;
            }
        }

        /// <summary>
        /// Gets or sets the service-layer manager for the process. Do not use this.
        /// </summary>
        /// <value>The client-side service layer manager.</value>
        public IServiceManager ServiceManager
        {
            get
            {
                if (this.serviceManager == null)
                {
                    lock (locker)
                    {
                        if (this.serviceManager == null)
                        {
                            LoggingManager.Logger.LogInformation("[{0}] ServiceManager <-- ServiceLocator.Resolve<ServiceManager>", "NotificationManager");
                            this.serviceManager = ServiceLocator.Current.Resolve<ServiceManager>(new ParameterOverride("callback", this));
                        }
                    }
                }

                return this.serviceManager;
            }

            set
            {
                if (value != null)
                {
                    LoggingManager.Logger.LogInformation("[{0}] Overriding ServiceManager with '{1}'", "NotificationManager", value.GetType());
                }

                this.serviceManager = value;
            }
        }

        /// <summary>
        /// Gets the last notification time.
        /// </summary>
        /// <value>The last notification time.</value>
        private DateTime LastNotificationTime
        {
            get
            {
                DateTime result = DateTime.MinValue;

                try
                {
                    result = this.statusList
                        .Where(x => (x.LastSeen <= DateTime.Now) && (x.LastSeen < DateTime.MaxValue))
                        .Max(x => x.LastSeen);
                }
                catch
                {
                }

                return result;
            }
        }

        /// <summary>
        /// Initialize the NotificationManager.
        /// </summary>
        public void Initialize()
        {
            LoggingManager.Logger.LogInformation("[{0}] Initializing...", "NotificationManager");

            this.LoadNotifications();
            this.TryConnectServiceManager();
            this.InitializeTimer();
        }

        /// <summary>
        /// Flushes all stored notifications to subscribers.
        /// </summary>
        public void FlushNotifications()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(
                callback =>
                    this.SendNotifications());
        }

        /// <summary>
        /// Sets the last-seen date for status items from all plugins which are not errors.
        /// </summary>        
        public void DismissWarnings()
        {
            LoggingManager.Logger.LogInformation("[{0}] Setting non-error based status items last seen date to now (DismissWarnings).", "NotificationManager");

            lock (locker)
            {
                foreach (var pluginStatusWrapper in this.statusList.Where(x => PluginStatus.Error != x.Status.Status))
                {
                    pluginStatusWrapper.LastSeen = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Sets the last-seen date for all items to now.
        /// </summary>
        public void DismissAll()
        {
            LoggingManager.Logger.LogInformation("[{0}] Setting last seen date for all items to now (DismissAll).", "NotificationManager");
            lock (locker)
            {
                foreach (var pluginStatusWrapper in this.statusList)
                {
                    pluginStatusWrapper.LastSeen = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Endpoint for NotificationService.StatusUpdate callback to forward information to subscribers of our own notification callback.
        /// </summary>
        /// <param name="status">The status.</param>
        public void StatusUpdate(PluginInfo status)
        {
            if (status == null)
                return;

            LoggingManager.Logger.LogInformation("[{0}] Status received on callback: '{1}', '{2}'", "NotificationManager", status.Name, status.Status);

            if (onStatusChanged != null)
            {
                this.AddNotification(status);
            }

            this.FlushNotifications();
        }

        /// <summary>
        /// Endpoint for NotificationService.InformationalNotification.
        /// </summary>
        /// <param name="notification">The notification.</param>
        public void InformationalNotification(NotificationInfo notification)
        {
            if (notification == null)
            {
                throw new ArgumentNullException("notification");
            }

            try
            {
                ProcessStartInfo appStart = new ProcessStartInfo(notification.Application, notification.Arguments)
                {
                    WorkingDirectory = Path.GetDirectoryName(notification.Application),
                    UseShellExecute = false,
                };

                LoggingManager.Logger.LogInformation("[{0}] Open Application commanded on {1}, working directory {2}", "NotificationManager", notification.Application, appStart.WorkingDirectory);

                Process p = Process.Start(appStart);
                LoggingManager.Logger.LogInformation("[{0}] Started '{1}' with command line args '{2}' (pid={3})", "NotificationManager", appStart.FileName, appStart.Arguments, p.Id);
                p.Dispose();
            }
            catch (Exception ex)
            {
                LoggingManager.Logger.LogWarning("Error starting Notification item: " + notification.Application + "   " + Directory.GetCurrentDirectory());
                LoggingManager.Logger.LogWarning(ex);
            }
        }


        /// <summary>
        /// Implements IDisposable.Dispose()
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the manager by removing all subscribers and closing child dependencies.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.timer != null)
                {
                    try
                    {
                        this.timer.Dispose();
                    }
                    catch (Exception ex)
                    {
                        LoggingManager.Logger.LogError(ex);
                    }

                    this.timer = null;
                }

                if (this.serviceManager != null)
                {
                    var disposable = this.serviceManager as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }

                    this.serviceManager = null;
                }
            }
        }

        /// <summary>
        /// If the ServiceManager is not connected, tries to initialize the object to make connection to the notification service.
        /// </summary>
        /// <returns>true if the ServiceManager is connected to the backend afterwards, otherwise false.</returns>
        private bool TryConnectServiceManager()
        {
            if (!this.ServiceManager.IsConnected)
            {
                this.ServiceManager.Initialize();
            }

            LoggingManager.Logger.LogInformation("[{0}] TryConnectServiceManager.IsConnected <-- {1}", "NotificationManager", serviceManager.IsConnected);
            return this.ServiceManager.IsConnected;
        }

        /// <summary>
        /// Loads the list of notifications from the notification service via service manager.
        /// </summary>
        private void LoadNotifications()
        {
            try
            {
                IList<PluginInfo> initialNotificationList = this.ServiceManager.GetStatusList();
                if (initialNotificationList.Count != 0)
                {
                    foreach (var pluginInfo in initialNotificationList)
                    {
                        this.AddNotification(pluginInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Initializes this.timer, which impacts how frequently status is refreshed.
        /// </summary>
        private void InitializeTimer()
        {
            TimeSpan interval;
            string value = (string)this.ConfigurationProvider.Read("NotificationAgent::DisplayEventsWindow");

            this.timer.Enabled = false;

            if (TimeSpan.TryParse(value, out interval))
            {
                this.timer.Interval = interval.TotalMilliseconds;
            }

            LoggingManager.Logger.LogInformation("[{0}] Initializing service reconnectiont timer with internal '{1}' milliseconds", "NotificationManager", this.timer.Interval);
            this.timer.Enabled = true;
        }

        /// <summary>
        /// Sends all notifications in statusList to subscribers of the notification callback whose LastSeen time is later than the notification user's LastSeen time.
        /// </summary>
        private void SendNotifications()
        {
            lock (locker)
            {
                if (this.statusList.Count > 0)
                {
                    LoggingManager.Logger.LogInformation("[{0}] Broadcasting all new notifications received since {1}", "NotificationManager", this.LastNotificationTime.ToString());
                    foreach (var eventHandler in this.onStatusChanged.GetInvocationList())
                    {
                        var handler = (EventHandler<StatusChangedEventArgs>)eventHandler;
                        try
                        {
                            handler(
                                this,
                                new StatusChangedEventArgs(
                                    this.statusList
                                        .Where(x => x.LastSeen > this.LastNotificationTime)
                                        .Select(x => x.Status)
                                        .ToList()));
                        }
                        catch (Exception ex)
                        {
                            LoggingManager.Logger.LogError(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new notification to our internal collection.
        /// </summary>
        /// <param name="notification">The notification.</param>
        private void AddNotification(PluginInfo notification)
        {
            PluginStatusWrapper notify = new PluginStatusWrapper(notification);

            lock (locker)
            {
                PluginStatusWrapper origStatus = this.statusList.SingleOrDefault(x => x.Status.Name == notification.Name);
                if (origStatus != null)
                {
                    // If the statuses are the same, don't update statusList or the LastSeen property.
                    // LastSeen is used to determine which messages subscribers have seen.
                    if (origStatus.Status.Status != notification.Status)
                    {
                        LoggingManager.Logger.LogInformation("[{0}] '{1}' changed status to '{2}'", "NotificationManager", notify.Status.Name, notify.Status.Status);
                        var index = this.statusList.IndexOf(origStatus);
                        if (index >= 0)
                        {
                            this.statusList[index] = notify;
                        }
                    }
                }
                else
                {
                    LoggingManager.Logger.LogInformation("[{0}] Adding new notification ('{1}') with status '{2}' to list", "NotificationManager", notify.Status.Name, notify.Status.Status);

                    // At startup - if we see status OK, mark it seen.
                    if (notify.Status.Status == PluginStatus.Ok)
                    {
                        notify.LastSeen = DateTime.Now;
                    }

                    this.statusList.Add(notify);
                }
            }
        }

        /// <summary>
        /// Checks to ensure the notification service is running, and re-attempts a connection if it is not.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ElapsedEventArgs" /> instance containing the event data.</param>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            LoggingManager.Logger.LogInformation("[{0}] TimerElapsed", "NotificationManager");

            if (!this.ServiceManager.IsConnected)
            {
                this.TryConnectServiceManager();
                this.LoadNotifications();
            }

            this.FlushNotifications();
        }

        /// <summary>
        /// Holds the plugin information and connected status data.
        /// </summary>
        private class PluginStatusWrapper
        {
            public PluginStatusWrapper(PluginInfo status)
            {
                this.Status = status;
                this.LastSeen = DateTime.MaxValue;
            }

            public DateTime LastSeen { get; set; }
            public PluginInfo Status { get; private set; }
        }
    }
}
