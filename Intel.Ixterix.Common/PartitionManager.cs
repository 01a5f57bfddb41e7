#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using Intel.Ixterix.Logging;

namespace Intel.Ixterix.Common
{
    /// <summary>
    /// Class to get RAID volume information.
    /// </summary>
    public class PartitionManager : IPartitionManager
    {
        /// <summary>
        /// Only controllers whose WMI DriverName equals this string exactly are treated as RAID
        /// controllers.
        /// </summary>
        private const string RaidDriverName = "iaStor";
        /// <summary>
        /// Holds the serial numbers found by the last Initialize call, and stays empty until
        /// Initialize runs.
        /// </summary>
        private readonly IList<string> disks;

        /// <summary>
        /// Initializes a new instance of the <see cref="PartitionManager"/> class.
        /// </summary>
        public PartitionManager()
        {
            disks = new List<string>();
        }

        /// <summary>
        /// Initializes the PartitionManager.
        /// </summary>
        public void Initialize()
        {
            // The driver name is placed inside double quotes in the WQL filter, so it must not
            // contain a quote character.
            const string RaidDiskWmiQuery = "SELECT * FROM Win32_SCSIController WHERE DriverName = \"{0}\"";
            using (var raidsearcher = new ManagementObjectSearcher(string.Format(CultureInfo.InvariantCulture, RaidDiskWmiQuery, RaidDriverName)))
            {
                // Clearing first means each call replaces the serial list instead of adding to it,
                // and a failed lookup leaves it empty.
                this.disks.Clear();

                // ToList runs the WMI query once, so the count check and the walk below read the
                // same controller set.
                var controllers = raidsearcher.Get().Cast<ManagementObject>().ToList();

                // With no matching controller this is logged as information, not an error, and the
                // list stays empty.
                if (controllers.Count == 0)
                {
                    LoggingManager.Logger.LogInformation(
                        string.Format(CultureInfo.InvariantCulture, "Unable to find RAID controller with DriverName '{0}'", RaidDriverName));

                    return;
                }

                // Walks controller to PnP entity to disk drive. A disk reachable through two
                // entities is listed twice, because nothing removes duplicates.
                var disksEnumeration =
                    controllers.SelectMany(controller => controller.GetRelated("Win32_PnPEntity").Cast<ManagementObject>())
                    .SelectMany(entity => entity.GetRelated("Win32_DiskDrive").Cast<ManagementObject>(), (entity, disk) => new { entity, disk })
                    .Select(pair => pair.disk.GetPropertyValue("SerialNumber").ToString());

                // The WMI walk runs here, once, before any serial is added, so an exception while
                // reading one disk leaves the list empty rather than partly filled.
                var serialNumbers = disksEnumeration.ToList();

                foreach (var serialNumber in serialNumbers)
                {
                    this.disks.Add(serialNumber);
                }
            }
        }

        /// <summary>
        /// Returns a list of all RAID physical disk enclosure serial numbers.
        /// </summary>
        /// <returns>Enumeration of serial numbers.</returns>
        public IEnumerable<string> GetVolumeSerialNumbers()
        {
            // Returns a copy, so callers cannot change the stored list and a later Initialize does
            // not change a list already handed out.
            return new List<string>(this.disks);
        }

        /// <summary>
        /// Returns a volume partition matching the serial number.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns>Enumeration of partition matching the serial number.</returns>
        /// <exception cref="ArgumentNullException">If serial number is null.</exception>
        public IEnumerable<string> GetPartitionList(string serialNumber)
        {
            // An empty string is accepted and only matches a disk whose trimmed serial is also
            // empty or missing.
            if (serialNumber == null)
            {
                throw new ArgumentNullException("serialNumber");
            }

            const string PartitionWql = "SELECT * FROM Win32_DiskDrive";

            using (var driveSearcher = new ManagementObjectSearcher(PartitionWql))
            {
                // Walks disk to partition to logical disk, so a disk with no partitions, or
                // partitions with no drive letter, contributes nothing.
                var drivesAndPartitions = driveSearcher.Get().Cast<ManagementObject>().SelectMany(
                        disk => disk.GetRelated("Win32_DiskPartition").Cast<ManagementObject>(),
                        (disk, partition) => new { disk, partition })
                    .SelectMany(
                        diskPartition => diskPartition.partition.GetRelated("Win32_LogicalDisk").Cast<ManagementObject>(),
                        (diskPartition, logicalDisk) => new { diskPartition, logicalDisk })
                     .Where(volume => Convert.ToString(volume.diskPartition.disk.GetPropertyValue("SerialNumber"), CultureInfo.InvariantCulture).Trim(' ', '\0') == serialNumber.Trim(' ', '\0'))
                     .Select(volume => (string)volume.logicalDisk.GetPropertyValue("DeviceId"));

                // The list is built before the searcher is disposed, because the query runs
                // lazily.
                return drivesAndPartitions.ToList();
            }
        }

        /// <summary>
        /// Gets the free space of all drives in bytes.
        /// </summary>
        /// <param name="drives">The drives volumes.</param>
        /// <returns>Free space total.</returns>
        /// <exception cref="ArgumentNullException">If drives is null.</exception>
        public long GetFreeSpace(IEnumerable<string> drives)
        {
            if (drives == null)
            {
                throw new ArgumentNullException("drives");
            }

            // The sum is a long, so large volumes can be added without overflowing an int.
            long freeSpace = 0;
            foreach (var driveLetter in drives)
            {
                // Each drive is queried on its own, so one missing or unready drive is logged and
                // skipped while the rest are still counted.
                try
                {
                    DriveInfo di = new DriveInfo(driveLetter);
                    // TotalFreeSpace counts all free space on the volume, regardless of any
                    // per-user quota.
                    freeSpace += di.TotalFreeSpace;
                }
                catch (Exception e)
                {
                    // A failed drive adds nothing, so the result can be lower than the real total,
                    // and never throws for a bad drive.
                    LogDriveInfoException(driveLetter, e);
                }
            }

            return freeSpace;
        }

        /// <summary>
        /// Gets the total space of all drives in bytes.
        /// </summary>
        /// <param name="drives">The drives volumes.</param>
        /// <returns>Total space total.</returns>
        /// <exception cref="ArgumentNullException">If drives is null.</exception>
        public long GetTotalSpace(IEnumerable<string> drives)
        {
            if (drives == null)
            {
                throw new ArgumentNullException("drives");
            }

            // Same rules as GetFreeSpace: drives that fail are skipped, and an empty input returns
            // 0.
            long totalSpace = 0;
            foreach (var driveLetter in drives)
            {
                try
                {
                    DriveInfo di = new DriveInfo(driveLetter);
                    totalSpace += di.TotalSize;
                }
                catch (Exception e)
                {
                    LogDriveInfoException(driveLetter, e);
                }
            }

            return totalSpace;
        }

        /// <summary>
        /// Logs a drive info exception caught as an inner exception.
        /// </summary>
        /// <param name="driveLetter">The drive letter requested.</param>
        /// <param name="ex">The exception to log.</param>
        private static void LogDriveInfoException(string driveLetter, Exception ex)
        {
            string message = string.Format(CultureInfo.InvariantCulture, 
                "Exception occurred when trying to query DriveInfo for drive letter '{0}'", driveLetter);
            LoggingManager.Logger.LogInformation(message);
            // The exception is logged on its own line so its details are kept apart from the drive
            // letter message.
            LoggingManager.Logger.LogInformation(ex);
        }
    }
}
