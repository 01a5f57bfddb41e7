using System.Collections.Generic;

namespace Intel.Ixterix.RstInterop
{
    /// <summary>
    /// Contract for working with one storage volume and its member disks.
    /// </summary>
    public interface IRstInteropDevice
    {
        /// <summary>
        /// Information about the RST volume.
        /// </summary>
        VolumeInformation VolumeInformation { get; set; }

        /// <summary>
        /// These are the disks that are connected to this volume.
        /// </summary>
        List<DiskInformation> DiskInformation { get; }

        /// <summary>
        /// Progress of a running migration as a percentage.
        /// </summary>
        decimal MigrationPercent { get; }

        /// <summary>
        /// Whether the volume can be resized, to be checked before calling ResizeVolume.
        /// </summary>
        bool CanExpand { get; }

        /// <summary>
        /// Connect to the RST Volume
        /// </summary>
        bool Connect();

        /// <summary>
        /// Update information about the RST Volume
        /// </summary>
        VolumeInformation UpdateVolumeStatus();

        /// <summary>
        /// Update information about the disks connected to the RST volume
        /// </summary>
        List<DiskInformation> UpdateDiskStatus();

        /// <summary>
        /// Gets the current configuration information.
        /// </summary>
        ConfigInformation GetConfigurationInformation();

        /// <summary>
        /// Replaces a failed drive in the RST volume
        /// </summary>
        void ReplaceFailedDisk(DiskInformation newDisk);

        /// <summary>
        /// Adds a new drive to the RST volume
        /// </summary>
        void AddNewDisk(DiskInformation newDisk);

        /// <summary>
        /// Resize the RST volume
        /// </summary>
        void ResizeVolume();

        /// <summary>
        /// Get the detailed drive information of a disk
        /// </summary>
        IdentifyData GetDiskIdentifyData(DiskInformation disk);

    }
}
