namespace Intel.Ixterix.Service.ServiceCore
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.ServiceModel;
    using Intel.Ixterix.Common;
    using Intel.Ixterix.Logging;
    using Intel.Ixterix.Service.ServiceCore.Interfaces;
    using Intel.Ixterix.Service.ServiceCore.Services;
    using Unity;

    /// <summary>
    /// Core object for the purposes of controlling and exposing the LSP Service Core.
    /// </summary>
    public class ServiceCore : IServiceCore, IDisposable
    {
        /// <summary>
        /// Container for hosted plugins internal to the service.
        /// </summary>
        private readonly IList<IServicePlugin> hostedPlugins;

        /// <summary>
        /// Container for available plugins internal to the service.
        /// </summary>
        private IEnumerable<IServicePlugin> availablePlugins;

        /// <summary>
        /// The service host we are using for our internal WCF services.
        /// </summary>
        private ServiceHost service;

        /// <summary>
        /// Object used for synchronization locking.
        /// </summary>
        private readonly object syncLock = new object();

        /// <summary>
        /// Initializes a new instance of the ServiceCore class.
        /// </summary>
        public ServiceCore()
        {
            hostedPlugins = new List<IServicePlugin>();
        }

        /// <summary>
        /// Gets or sets a list of the available plugins.
        /// </summary>
        /// <value>Property is backed by: Field:availablePlugins;</value>
        public IEnumerable<IServicePlugin> AvailableServicePlugins
        {
            get
            {
                // Plugins are resolved from the container once, on first read, and then cached.
                // Setting the property to null causes a fresh resolve on the next read.
                if (this.availablePlugins == null)
                {
                    lock (this.syncLock)
                    {
                        this.availablePlugins = ServiceLocator.Current.ResolveAll<IServicePlugin>();
                    }
                }

                return this.availablePlugins;
            }

            set
            {
                this.availablePlugins = value;
            }
        }

        /// <summary>
        /// Starts the LSP Service Core service.
        /// </summary>
        public void Start()
        {
            // The hosted list is rebuilt on each Start. Only plugins whose Start returned true are
            // added, so only those are stopped later and reported by GetStatus.
            this.hostedPlugins.Clear();
            foreach (IServicePlugin plugin in this.AvailableServicePlugins)
            {
                LoggingManager.Logger.LogInformation("Discovered notification source '{0}'. Attempting to start...", plugin.PluginInfo.Name);
                try
                {
                    // Handlers are attached before Start so that status changes and notifications
                    // raised while the plugin is starting are forwarded to clients. They are
                    // removed first, so a plugin started again is not subscribed twice.
                    plugin.StatusChanged -= this.PluginStatusChanged;
                    plugin.Notification -= this.PluginNotification;
                    plugin.StatusChanged += this.PluginStatusChanged;
                    plugin.Notification += this.PluginNotification;
                    if (plugin.Start())
                    {
                        this.hostedPlugins.Add(plugin);
                        LoggingManager.Logger.LogInformation("Notification source '{0}' successfully started.", plugin.PluginInfo.Name);
                    }
                    else
                    {
                        LoggingManager.Logger.LogInformation("Notification source '{0}' failed to start.", plugin.PluginInfo.Name);
                    }
                }
                catch (Exception e)
                {
                    // A failure in one plugin is logged and the loop continues, so the remaining
                    // plugins still start and the host is still opened.
                    LoggingManager.Logger.LogError(e, string.Format(CultureInfo.InvariantCulture, "Error adding plugin {0}: {1}", plugin, e));
                }
            }

            // The host opens after all plugins have been tried, even when none started. An
            // exception from Open propagates to the caller.
            this.OpenService();
        }

        /// <summary>
        /// Aborts an in-process LSP Service Core service request.
        /// </summary>
        public void Abort()
        {
            // Abort tears down the host before stopping plugins, while Stop stops plugins before
            // closing the host.
            if (this.service != null)
            {
                LoggingManager.Logger.LogInformation("Issuing an Abort to current service host.");
                this.service.Abort();
                this.service = null;
            }

            this.Cleanup();
        }

        /// <summary>
        /// Stops the LSP Service Core service.
        /// </summary>
        public void Stop()
        {
            this.Cleanup();

            if (this.service != null)
            {
                LoggingManager.Logger.LogInformation("Attempting to close the current service host.");
                this.service.Close();
                this.service = null;
            }
        }

        /// <summary>
        /// Gets a list of currently hosted plugins.
        /// </summary>
        /// <returns>An enumerable list of service plugin information.</returns>
        public IEnumerable<PluginInfo> GetStatus()
        {
            // The query is deferred, so it reads the hosted list when enumerated rather than when
            // called. It yields nothing after Stop or Abort has cleared the list.
            IEnumerable<PluginInfo> ret = from x in this.hostedPlugins select x.PluginInfo;
            return ret;
        }

        /// <summary>
        /// Disposes the instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the instance.
        /// </summary>
        /// <param name="disposing">Disposes the instance if disposing and has not been disposed already.</param>
        protected virtual void Dispose(bool disposing)
        {
            // check to see if Dispose has already been called
            if (disposing && this.service != null)
            {
                // Close can throw, for example on a faulted host. Abort then forces teardown, and
                // the finally block nulls the field so a second Dispose does nothing.
                try
                {
                    this.service.Close();
                }
                catch
                {
                    this.service.Abort();
                }
                finally
                {
                    this.service = null;
                }
            }
        }

        /// <summary>
        /// Handles a service plugin status change event.
        /// </summary>
        /// <param name="sender">Who sent the event.</param>
        /// <param name="e">Event arguments for the event.</param>
        private void PluginStatusChanged(object sender, ServicePluginChangedEventArgs e)
        {
            NotificationService.SendPluginNotification(e.PluginInfo);
        }

        /// <summary>
        /// Passes a plugin notification event to the client application.
        /// </summary>
        /// <param name="sender">Who sent the event.</param>
        /// <param name="e">Event arguments for the event.</param>
        private void PluginNotification(object sender, ServicePluginNotificationEventArgs e)
        {
            NotificationService.SendNotificationInfo(e.Notification);
        }

        /// <summary>
        /// Opens a reference to the LSP Service Core service.
        /// </summary>
        private void OpenService()
        {
            // A host left open by an earlier Start is closed first, so only one host exists per
            // instance.
            if (this.service != null)
            {
                LoggingManager.Logger.LogInformation("Closing existing active (?) service host");
                this.service.Close();
                this.service = null;
            }

            LoggingManager.Logger.LogInformation("Attempting to open service host...");

            // open the new service host
            this.service = new ServiceHost(typeof(NotificationService));
            this.service.Open();

            LoggingManager.Logger.LogInformation("Service host status: {0}", this.service.State);
        }

        /// <summary>
        /// Cleans up resources as part of the Stop process.
        /// </summary>
        private void Cleanup()
        {
            foreach (IServicePlugin plugin in this.hostedPlugins)
            {
                LoggingManager.Logger.LogInformation("Attempting to stop notification source '{0}'.", plugin.PluginInfo.Name);
                // An exception from a plugin's Stop propagates, leaving later plugins unstopped
                // and the list uncleared.
                plugin.Stop();
                LoggingManager.Logger.LogInformation("Notification source '{0}' stopped without an exception.", plugin.PluginInfo.Name);
            }

            this.hostedPlugins.Clear();
        }
    }
}
