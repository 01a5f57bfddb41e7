using System;

namespace Intel.Ixterix.ServicePlugins.BririRo
{
    /// <summary>
    /// Represents the defined states of the Bririro storage
    /// </summary>
    [Flags]
    [Serializable]
    public enum BackupStorageStates
    {
        /// <summary>
        /// Indicates that the server backup storage device is healthy
        /// </summary>
        Ok = 0,

        /// <summary>
        /// Indicates that the server backup storage device is low on disk space
        /// </summary>
        LowDiskSpace = 1,

        /// <summary>
        /// Indicates that the system cannot determine the backup status.
        /// </summary>
        Unknown = 8
    }
}
