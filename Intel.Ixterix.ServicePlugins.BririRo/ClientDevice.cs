namespace Intel.Ixterix.ServicePlugins.BririRo
{
    /// <summary>
    /// Model for the backup device of the client
    /// </summary>
    public sealed class ClientDevice : IBackupDevice
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientDevice"/> class.
        /// </summary>
        /// <param name="id">The id of the client device</param>
        public ClientDevice(string id)
        {
            // A new client starts Ok on both Status and State, so it does not affect the plugin
            // status until one of them changes.
            Id = id;
            State = BackupSpaceStates.Ok;
            Status = Status.Ok;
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
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public Status Status
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        public BackupSpaceStates State
        {
            get;
            set;
        }
    }
}
