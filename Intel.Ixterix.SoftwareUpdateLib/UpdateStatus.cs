/*
 * Status enums and event argument types for the update flow: SoftwareUpdateStatus with update
 * details for the updater's subscribers, and AcquireStatus with progress for a single download.
 */
using System;

namespace Intel.Ixterix.SoftwareUpdateLib
{
    public enum SoftwareUpdateStatus
    {
        CheckingForUpdates,
        UpdateAvailable,
        NoUpdateAvailable,
        ManifestError,
        DownloadingUpdate,
        DownloadError,
        VerifyingUpdate,
        InvalidSignature,
        UpdateReadyForInstall,
        StartingUpdateProcess,
        Error
    }

    public class UpdateStatusEventArgs : EventArgs
    {
        public SoftwareUpdateStatus Status { get; set; }

        public Version UpdateVersion { get; set; }

        public DateTime UpdateDate { get; set; }

        public bool Indeterminate { get; set; }

        public decimal DownloadCompletionPercentage { get; set; }

        /// <summary>
        /// Bytes per second.
        /// </summary>
        public uint DownloadRate { get; set; }
    }

    public enum AcquireStatus
    {
        Downloading,
        Completed,
        Error
    }

    public class AcquireStatusUpdateEventArgs : EventArgs
    {
        public AcquireStatus Status { get; set; }

        /// <summary>
        /// True when the download size is unknown; the percentage then stays 0.
        /// </summary>
        public bool Indeterminate { get; set; }

        /// <summary>
        /// WebDownload sets this to bytes so far times 100 over the content length, so 50 means
        /// half.
        /// </summary>
        public decimal PercentageComplete { get; set; }

        /// <summary>
        /// Bytes per second.
        /// </summary>
        public uint DownloadRate { get; set; }
    }
}
