/*
 * Defines a service plugin named "Networking" that the service core can start, stop and dispose;
 * its only work is logging start and stop under the plugin's name.
 */
namespace Intel.Ixterix.ServicePlugins.Networking
{
    using Intel.Ixterix.Logging;
    using Intel.Ixterix.Service.ServiceCore;
    using Intel.Ixterix.Service.ServiceCore.Interfaces;
    using System;

    public class NetworkingNotificationSource : IServicePlugin, IDisposable
    {
        public NetworkingNotificationSource()
        {
            this.PluginInfo = new PluginInfo { Name = "Networking", Status = Intel.Ixterix.Service.ServiceCore.PluginStatus.Initialized, Description = string.Empty, ConfigurationApplication = string.Empty };
        }

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event EventHandler<ServicePluginChangedEventArgs> StatusChanged = (sender, e) => { };

        public event EventHandler<ServicePluginNotificationEventArgs> Notification = (sender, e) => { };

        public event EventHandler<SourceCausedExceptionEventArgs> ExceptionOccurred = (sender, e) => { };

        #region Public Methods

        /// <summary>
        /// Always reports success after logging.
        /// </summary>
        public bool Start()
        {
            LoggingManager.Logger.LogInformation("[{0}] Started", this.PluginInfo.Name);
            return true;
        }

        public void Stop()
        {
            LoggingManager.Logger.LogInformation("[{0}] Stopped", this.PluginInfo.Name);
        }

        #endregion

        #region Interface Parameters
        public PluginInfo PluginInfo
        {
            get;
            // Derived classes can replace the info set in the constructor.
            protected set;
        }

        #endregion

        #region dispose

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty hook for derived classes; Dispose calls it with true, then suppresses
        /// finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion

    }
}
