using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using Intel.Ixterix.Common;
using Intel.Ixterix.Logging;
using Intel.Ixterix.Console.NotificationService;

namespace Intel.Ixterix.NotificationAgent.Managers
{
    /// <summary>
    /// Manages the connection and subscription to the notification service 
    /// </summary>
    public class ServiceManager : IServiceManager, IDisposable
    {
        private readonly IDuplexNotificationServiceCallback callback;

        private DuplexNotificationServiceClient client;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceManager"/> class.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public ServiceManager(IDuplexNotificationServiceCallback callback)
        {
            this.callback = callback;
        }

        /// <summary>
        /// Gets a value indicating whether the client-side notification service is connected to the notification service.
        /// </summary>
        /// <value>
        /// True if connected; false if disconnected.
        /// </value>
        public bool IsConnected
        {
            get { return this.client != null && CommunicationState.Opened == this.client.State; }
        }

        /// <summary>
        /// Initialize and try to connect to the server. Will attempt to start the service if it is not running.
        /// </summary>
        public void Initialize()
        {
            LoggingManager.Logger.LogInformation("[{0}] Initializing...", "ServiceManager");

            if (!this.IsConnected)
            {
                try
                {
                    // A client whose channel faulted or closed is released before it is replaced.
                    if (this.client != null)
                    {
                        this.client.Abort();
                    }

                    LoggingManager.Logger.LogInformation("[{0}] TryOpenClient(...)", "ServiceManager");
                    this.client = this.TryOpenClient();
                    if (this.client == null)
                    {
                        LoggingManager.Logger.LogInformation("[{0}] Couldn't open client handle...", "ServiceManager");

                        IxterixServiceStatus status = new IxterixServiceStatus();
                        if (status.IsServiceInstalled() && ServiceControllerStatus.Running != status.GetCurrentServiceStatus())
                        {
                            LoggingManager.Logger.LogInformation("[{0}] Attempting to start service '{1}'", "ServiceManager", status.ServiceName);
                            status.StartService(TimeSpan.FromSeconds(10.0));
                        }

                        LoggingManager.Logger.LogInformation("[{0}] Attempting to open another connection to the HomeHub service...", "ServiceManager");
                        this.client = this.TryOpenClient();
                    }
                }
                catch (Exception ex)
                {
                    LoggingManager.Logger.LogError(ex);
                }

                if (this.client != null)
                {
                    LoggingManager.Logger.LogInformation("[{0}] Client connection is open - attempting to subscribe...", "ServiceManager");
                    //// Tell our server to send callbacks to us.
                    this.client.Subscribe();
                }
            }
            else
            {
                LoggingManager.Logger.LogInformation("[{0}] true == IsConnected", "ServiceManager");
            }
        }

        /// <summary>
        /// Gets the status list.
        /// </summary>
        /// <returns>target container</returns>
        public IList<PluginInfo> GetStatusList()
        {
            IList<PluginInfo> status = null;

            try
            {
                using (NotificationServiceClient client = new NotificationServiceClient())
                {
                    LoggingManager.Logger.LogInformation("[{0}] Getting status of source notification from service...", "ServiceManager");
                    status = client.GetStatus().ToList();
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Logger.LogError(ex);
            }

            return status ?? new List<PluginInfo>();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.client != null)
            {
                try
                {
                    this.client.Close();
                    this.client = null;
                }
                catch (Exception ex)
                {
                    LoggingManager.Logger.LogError(ex);
                    this.client.Abort();
                    this.client = null;
                }
            }
        }

        /// <summary>
        /// Attempts to create and open a connection to the <see cref="DuplexNotificationServiceClient"/>.
        /// </summary>
        /// <returns>
        /// The connected client -or- null on failure
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Dispose throws exception. According to the SDK samples, the best practice here is to use Abort(), which, incentally, never throws an exception.")]
        private DuplexNotificationServiceClient TryOpenClient()
        {
            InstanceContext ic = new InstanceContext(this.callback);
            DuplexNotificationServiceClient result = new DuplexNotificationServiceClient(ic);

            LoggingManager.Logger.LogInformation("[{0}] Opening notification service client...", "ServiceManager");

            try
            {
                result.Open();
                LoggingManager.Logger.LogInformation("[{0}] Service client connection successful...", "ServiceManager");
            }
            catch (Exception ex)
            {
                result.Abort();
                result = null;
                LoggingManager.Logger.LogError(ex);
            }

            return result;
        }
    }
}
