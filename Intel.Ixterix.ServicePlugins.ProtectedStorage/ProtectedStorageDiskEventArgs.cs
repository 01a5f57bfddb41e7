/*
 * Event data naming a disk by serial number and the action taken on it.
 */
using System;

namespace Intel.Ixterix.ServicePlugins.ProtectedStorage
{
    public class ProtectedStorageDiskEventArgs : EventArgs
    {
        public string SerialNumber { get; set; }
        public ProtectedStorageDiskEventAction Action { get; set; }
    }
}
