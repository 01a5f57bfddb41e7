namespace Intel.Ixterix.ServicePlugins.BririRo
{
    /// <summary>
    /// Model for the server's device information
    /// </summary>
    public sealed class ServerDevice : IBackupDevice
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerDevice"/> class.
        /// </summary>
        /// <param name="id">The id of the server device</param>
        public ServerDevice(string id)
        {
            // A new server device starts Ok, so it adds no warning until its state becomes exactly
            // LowDiskSpace.
            Id = id;
            State = BackupStorageStates.Ok;
        }

        #region IBackupDevice fields

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public string Id
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        public BackupStorageStates State
        {
            get;set;
        }
    }
}
