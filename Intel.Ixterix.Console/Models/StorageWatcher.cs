namespace Intel.Ixterix.Console.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Timers;
    using Intel.Ixterix.Common;
    using Intel.Ixterix.Common.Extensions;
    using Intel.Ixterix.ConfigurationProviders;
    using Intel.Ixterix.Logging;
    using Unity;

    /// <summary>
    /// StorageWatcher class
    /// </summary>
    public class StorageWatcher : IStorageWatcher, IDisposable
    {
        /// <summary>
        /// drives member
        /// </summary>
        private readonly List<string> drives;
        /// <summary>
        /// timer member
        /// </summary>
        private readonly Timer timer;
        /// <summary>
        /// partitionManager member
        /// </summary>
        private IPartitionManager partitionManager;
        /// <summary>
        /// configProvider member
        /// </summary>
        private ConfigurationProvider configProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageWatcher"/> class.
        /// </summary>
        public StorageWatcher()
        {
            this.drives = new List<string>();

            // The interval is never set here, so it stays at the System.Timers.Timer default of
            // 100 ms.
            this.timer = new Timer();
            this.timer.Elapsed += new ElapsedEventHandler(this.TimerElapsed);
        }

        /// <summary>
        /// Occurs when free space changed.
        /// </summary>
        public virtual event EventHandler<ValueChangedEventArgs> FreeSpaceChanged = (e, o) => { };

        /// <summary>
        /// Occurs when total space changed.
        /// </summary>
        public virtual event EventHandler<ValueChangedEventArgs> TotalSpaceChanged = (e, o) => { };

        /// <summary>
        /// Gets a value indicating whether this instance is started.
        /// </summary>
        /// <value><c>true</c> if this instance is started; otherwise, <c>false</c>.</value>
        public virtual bool IsStarted
        {
            get
            {
                return this.timer.Enabled;
            }
        }

        /// <summary>
        /// Gets the free space.
        /// </summary>
        /// <value>The free space.</value>
        public long FreeSpace { get; private set; }

        /// <summary>
        /// Gets the total space.
        /// </summary>
        /// <value>The total space.</value>
        public long TotalSpace { get; private set; }

        /// <summary>
        /// Gets or sets the configuration provider.
        /// </summary>
        /// <value>The configuration provider.</value>
        public ConfigurationProvider ConfigurationProvider
        {
            get
            {
                return this.configProvider ?? (this.configProvider = ServiceLocator.Current.Resolve<ConfigurationProvider>());
            }

            set
            {
                this.configProvider = value;
            }
        }

        /// <summary>
        /// Gets or sets the partition manager.
        /// </summary>
        /// <value>The partition manager.</value>
        public IPartitionManager PartitionManager
        {
            get
            {
                return this.partitionManager ?? (this.partitionManager = ServiceLocator.Current.Resolve<IPartitionManager>());
            }

            set
            {
                this.partitionManager = value;
            }
        }

        /// <summary>
        /// Starts watching the partitions of the specified volume.
        /// </summary>
        /// <param name="volumeName">Name of the volume.</param>
        public void Start(string volumeName)
        {
            // Clear any previously watched drives.
            this.drives.Clear();

            // Drives are already cleared, so a null or empty name leaves nothing watched.
            if (string.IsNullOrEmpty(volumeName))
            {
                this.timer.Stop();
                return;
            }

            var partitions = this.PartitionManager.GetPartitionList(volumeName);
            // Partitions are kept as strings, the form passed back to the partition manager.
            this.drives.AddRange(partitions.Select(x => x.ToString()));

            this.StartInternal();
        }

        /// <summary>
        /// Stops watching the drives.
        /// </summary>
        public void Stop()
        {
            this.drives.Clear();

            this.timer.Stop();
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && (this.timer != null))
            {
                this.timer.Enabled = false;
                this.timer.Dispose();
            }
        }

        ///<summary>
        /// Starts the internal.
        /// </summary>
        private void StartInternal()
        {
            this.drives.ForEach(driveLetter => LoggingManager.Logger.LogInformation("Adding drive '{0}' to the drive size watch list.", driveLetter));

            // We have to sneak in an initial check to make us start up with the values set in the public properties FreeSpace, TotalSpace
            // instead of waiting for the first tick to occur.
            this.FreeSpace = this.PartitionManager.GetFreeSpace(this.drives);
            this.TotalSpace = this.PartitionManager.GetTotalSpace(this.drives);

            // Initial events report 0 as the old value.
            this.FreeSpaceChanged.Raise(this, new ValueChangedEventArgs(this.FreeSpace, 0));
            this.TotalSpaceChanged.Raise(this, new ValueChangedEventArgs(this.TotalSpace, 0));

            this.timer.Start();
        }

        /// <summary>
        /// Timers the elapsed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ElapsedEventArgs"/> instance containing the event data.</param>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread. The event is raised before FreeSpace is updated, so
            // handlers reading the property still see the old value; e.g. a drop from 500 to 480
            // raises NewValue 480, OldValue 500.
            var newFreeSpace = this.PartitionManager.GetFreeSpace(this.drives);

            if (newFreeSpace != this.FreeSpace)
            {
                this.FreeSpaceChanged.Raise(this, new ValueChangedEventArgs(newFreeSpace, this.FreeSpace));
                this.FreeSpace = newFreeSpace;
            }

            // Do not be tempted to "clean up" the Free space and Total space in the same "if" statement, as you would be
            // modifying TotalSpace twice. You should only modify this class-level variable once.
            var newTotalSpace = this.PartitionManager.GetTotalSpace(this.drives);

            if (newTotalSpace != this.TotalSpace)
            {
                this.TotalSpaceChanged.Raise(this, new ValueChangedEventArgs(newTotalSpace, this.TotalSpace));
                this.TotalSpace = newTotalSpace;
            }
        }
    }
}
