using System;

namespace Intel.Ixterix.ServicePlugins.BririRo
{
    /// <summary>
    /// Model for the event args of the backup service state change
    /// </summary>
    public sealed class BackupStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BackupStatusChangedEventArgs"/> class.
        /// </summary>
        /// <param name="device">The device that has changed state</param>
        public BackupStatusChangedEventArgs(IBackupDevice device)
        {
            // Not checked for null; the status handler ignores this device and rebuilds from the
            // whole service.
            Device = device;
        }

        /// <summary>
        /// Gets the device that changed state
        /// </summary>
        /// <value>The device that changed state</value>
        public IBackupDevice Device { get; private set; }
    }
}
