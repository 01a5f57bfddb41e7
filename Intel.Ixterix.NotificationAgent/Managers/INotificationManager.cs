using System;

namespace Intel.Ixterix.NotificationAgent.Managers
{
    /// <summary>
    /// Keeps the plugins' statuses and tells subscribers what they have not seen.
    /// </summary>
    public interface INotificationManager
    {
        /// <summary>
        /// Occurs when any information in the status list has changed.
        /// </summary>
        event EventHandler<StatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// Loads the statuses, connects to the notification service and starts the reconnection timer.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Marks every status item that is not an error as seen.
        /// </summary>
        void DismissWarnings();

        /// <summary>
        /// Marks every status item as seen.
        /// </summary>
        void DismissAll();
    }
}
