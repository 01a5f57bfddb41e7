using System.Collections.Generic;
using Intel.Ixterix.Console.NotificationService;

namespace Intel.Ixterix.NotificationAgent.Managers
{
    /// <summary>
    /// Connects and subscribes to the notification service.
    /// </summary>
    public interface IServiceManager
    {
        /// <summary>
        /// Gets a value indicating whether the subscription to the notification service is open.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Connects to the notification service and subscribes.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Gets the plugins' statuses from the notification service.
        /// </summary>
        /// <returns>The statuses; empty when the service cannot be reached.</returns>
        IList<PluginInfo> GetStatusList();
    }
}
