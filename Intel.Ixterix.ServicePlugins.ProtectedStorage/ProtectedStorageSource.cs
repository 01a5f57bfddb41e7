namespace Intel.Ixterix.ServicePlugins.ProtectedStorage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using Intel.Ixterix.Common.Extensions;
    using Intel.Ixterix.Logging;
    using Intel.Ixterix.RstInterop;
    using Intel.Ixterix.Service.ServiceCore;
    using Intel.Ixterix.Service.ServiceCore.Interfaces;

    /// <summary>
    /// The protected storage plugin: connects to the RST RAID device, hosts ProtectedStorageService
    /// for clients and polls the device, pushing what changed to them.
    /// </summary>
    public class ProtectedStorageSource : IServicePlugin
    {
        /// <summary>
        /// Milliseconds between two readings of the device.
        /// </summary>
        private const int PollInterval = 1000;

        /// <summary>
        /// The device serves one request at a time; the poll and the clients' calls take turns.
        /// </summary>
        private readonly object deviceLock = new object();

        private IRstInteropDevice device;

        private ProtectedStorageService service;

        private ServiceHost host;

        private Timer timer;

        /// <summary>
        /// The disks of the last reading, to tell which were added or removed since.
        /// </summary>
        private List<DiskInformation> lastDisks;

        public ProtectedStorageSource()
        {
            this.PluginInfo = new PluginInfo { Name = "Storage", Status = PluginStatus.NotInitialized, Description = string.Empty, ConfigurationApplication = string.Empty };
        }

        public event EventHandler<ServicePluginChangedEventArgs> StatusChanged = (sender, e) => { };

        public event EventHandler<ServicePluginNotificationEventArgs> Notification = (sender, e) => { };

        public event EventHandler<SourceCausedExceptionEventArgs> ExceptionOccurred = (sender, e) => { };

        public PluginInfo PluginInfo { get; private set; }

        /// <summary>
        /// Gets a value indicating whether an RST RAID volume was found when the plugin started.
        /// </summary>
        public bool RaidArrayValid { get; private set; }

        /// <summary>
        /// Hosts the service even when no array is found, so a client's Connect is told so.
        /// </summary>
        public bool Start()
        {
            LoggingManager.Logger.LogInformation("[{0}] Starting...", this.PluginInfo.Name);
            try
            {
                this.device = new RstInteropDevice();
                this.RaidArrayValid = this.device.Connect();

                this.service = new ProtectedStorageService { ProtectedStorageSource = this };
                this.host = new ServiceHost(this.service);
                this.host.Open();

                if (this.RaidArrayValid)
                {
                    this.lastDisks = this.GetDiskInformation();
                    this.SetStatus(this.service.GetInformation().Volume.ProtectedStorageState);
                    this.timer = new Timer(this.Poll, null, PollInterval, Timeout.Infinite);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Logger.LogError(ex);
                if (this.host != null)
                {
                    this.host.Abort();
                    this.host = null;
                }

                return false;
            }

            LoggingManager.Logger.LogInformation("[{0}] Started, RAID array present: {1}", this.PluginInfo.Name, this.RaidArrayValid);
            return true;
        }

        public void Stop()
        {
            lock (this.deviceLock)
            {
                if (this.timer != null)
                {
                    this.timer.Dispose();
                    this.timer = null;
                }
            }

            if (this.host != null)
            {
                this.host.Close();
                this.host = null;
            }

            LoggingManager.Logger.LogInformation("[{0}] Stopped.", this.PluginInfo.Name);
        }

        public VolumeInformation GetVolumeInformation()
        {
            lock (this.deviceLock)
            {
                return this.device.UpdateVolumeStatus();
            }
        }

        /// <summary>
        /// A list of its own: the device's list gives the disk indexes its actions use.
        /// </summary>
        public List<DiskInformation> GetDiskInformation()
        {
            lock (this.deviceLock)
            {
                return new List<DiskInformation>(this.device.UpdateDiskStatus());
            }
        }

        public IdentifyData GetDiskExtendedInformation(DiskInformation disk)
        {
            lock (this.deviceLock)
            {
                return this.device.GetDiskIdentifyData(disk);
            }
        }

        public void ReplaceFailedDisk(DiskInformation newDisk)
        {
            lock (this.deviceLock)
            {
                this.device.ReplaceFailedDisk(newDisk);
            }
        }

        public void AddNewDisk(DiskInformation newDisk)
        {
            lock (this.deviceLock)
            {
                this.device.AddNewDisk(newDisk);
            }
        }

        /// <summary>
        /// Reads the device and pushes the changes to the clients: volume state and migration
        /// percent, disks added and removed, then all of it as one events occurred.
        /// </summary>
        private void Poll(object state)
        {
            try
            {
                EventsOccurredInformation events = new EventsOccurredInformation();
                this.service.UpdateVolumeInformation(this.GetVolumeInformation(), events);

                List<DiskInformation> disks = this.GetDiskInformation();
                foreach (DiskInformation disk in disks.Except(this.lastDisks))
                {
                    events.DisksAdded.Add(ProtectedStorageService.CreateDisk(disk, this.GetDiskExtendedInformation(disk)));
                    this.service.DiskAdded(disk);
                }

                foreach (DiskInformation disk in this.lastDisks.Except(disks))
                {
                    string serialNumber = disk.SerialNumber.Trim(' ', '\0');
                    events.DisksRemoved.Add(serialNumber);
                    this.service.DiskRemoved(serialNumber);
                }

                this.lastDisks = disks;

                if (events.VolumeState != ProtectedStorageVolumeState.Unchanged || events.MigrationPercent != -1 || events.DisksAdded.Count > 0 || events.DisksRemoved.Count > 0)
                {
                    this.service.SendEventsOccurred(events);
                }

                if (events.VolumeState != ProtectedStorageVolumeState.Unchanged)
                {
                    this.SetStatus(events.VolumeState);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Logger.LogError(ex);
            }
            finally
            {
                lock (this.deviceLock)
                {
                    if (this.timer != null)
                    {
                        this.timer.Change(PollInterval, Timeout.Infinite);
                    }
                }
            }
        }

        /// <summary>
        /// Normal is Ok; a volume that is verifying, expanding or repairing is a Warning; degraded,
        /// failed or unknown is an Error. The state's name is the description.
        /// </summary>
        private void SetStatus(ProtectedStorageVolumeState state)
        {
            switch (state)
            {
                case ProtectedStorageVolumeState.Normal:
                    this.PluginInfo.Status = PluginStatus.Ok;
                    break;
                case ProtectedStorageVolumeState.Verifying:
                case ProtectedStorageVolumeState.Expanding:
                case ProtectedStorageVolumeState.Repairing:
                    this.PluginInfo.Status = PluginStatus.Warning;
                    break;
                default:
                    this.PluginInfo.Status = PluginStatus.Error;
                    break;
            }

            this.PluginInfo.Description = state.ToString();
            LoggingManager.Logger.LogInformation("[{0}] Status {1}: {2}", this.PluginInfo.Name, this.PluginInfo.Status, state);
            this.StatusChanged.Raise(this, new ServicePluginChangedEventArgs(this.PluginInfo));
        }
    }
}
