using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using Intel.Ixterix.Common;
using Intel.Ixterix.Common.Extensions;
using Intel.Ixterix.Logging;

namespace Intel.Ixterix.ServicePlugins.BririRo
{
    /// <summary>
    /// Service implementing status notification
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class BackupService : IBackupService
    {

        readonly IDictionary<string, ClientDevice> clients;
        public event EventHandler<BackupStatusChangedEventArgs> StateChanged = (s, a) => { /* Not handled */ };

        /// <summary>
        /// Constructor
        /// </summary>
        public BackupService()
        {
            this.clients = new Dictionary<string, ClientDevice>();
        }

        /// <summary>
        /// The clients registered with the service.
        /// </summary>
        /// <value>The clients.</value>
        public IEnumerable<ClientDevice> Clients
        {
            get { return this.clients.Values.AsEnumerable(); }
        }

        /// <summary>
        /// The Bririro device
        /// </summary>
        /// <value>The Bririro device</value>
        public ServerDevice Device
        {
            get;
            private set;
        }

        /// <summary>
        /// Adds a new client device
        /// </summary>
        /// <param name="clientId">The client ID.</param>
        public void AddClient(string clientId)
        {
            var device = new ClientDevice(clientId);
            this.clients[clientId] = device;
            LoggingManager.Logger.LogInformation(string.Format(CultureInfo.InvariantCulture, "[BackupService] Client ID '{0}' added.", clientId));
            this.NotifyStateChanged(device);
        }

        /// <summary>
        /// Removes a client device
        /// </summary>
        /// <param name="clientId">The client ID.</param>
        public void RemoveClient(string clientId)
        {
            // removes the device (if present) from the list
            this.clients.Remove(clientId);
            this.NotifyStateChanged(new ClientDevice(clientId));
            LoggingManager.Logger.LogInformation(string.Format(CultureInfo.InvariantCulture, "[BackupService] Client with ID '{0}' removed", clientId));
        }


        /// <summary>
        /// Sets the state and status for a client device.
        /// </summary>
        /// <param name="clientId">The client ID.</param>
        /// <param name="clientStatus">The client status.</param>
        /// <param name="clientState">State of the client.</param>
        public void SetClient(string clientId, int clientStatus, int clientState)
        {
            var device = this.clients[clientId];
            var status = Enum.IsDefined(typeof(Status), clientStatus) ? (Status)clientStatus : Status.Unknown;
            var state = Enum.IsDefined(typeof(BackupSpaceStates), clientState) ? (BackupSpaceStates)clientState : BackupSpaceStates.Unknown;

            if (device.Status != status || device.State != state)
            {
                device.Status = status;
                device.State = state;

                this.NotifyStateChanged(device);
            }
            LoggingManager.Logger.LogInformation(string.Format(CultureInfo.InvariantCulture, "[BackupService] Client with ID '{0}' reported client state '{1}' and status '{2}'", clientId, state.ToString(), status.ToString()));
        }

        /// <summary>
        /// Sets the state and status for a client device.
        /// </summary>
        /// <param name="clientId">The client ID.</param>
        /// <param name="state">The client state.</param>
        public void SetDeviceState(string clientId, int state)
        {
            bool changed = false;
            var deviceState = Enum.IsDefined(typeof(BackupStorageStates), state) ? (BackupStorageStates)state : BackupStorageStates.Unknown;
            LoggingManager.Logger.LogInformation(string.Format(CultureInfo.InvariantCulture, "[BackupService] Client with ID '{0}' reported client state '{1}'", clientId, deviceState.ToString()));

            if (Device == null || !string.Equals(Device.Id, clientId, StringComparison.CurrentCulture))
            {
                Device = new ServerDevice(clientId);
                changed = true;
            }
            changed |= Device.State != deviceState;

            if (changed)
            {
                Device.State = deviceState;
                this.NotifyStateChanged(Device);
            }
        }

        /// <summary>
        /// Initializes the Backup device state
        /// </summary>
        public void Initialize()
        {
            try
            {
                using (var bririro = new JALRINIX.Ixterix.Bririro())
                {
                    var status = bririro.GetDeviceStatus();
                    var deviceState = Enum.IsDefined(typeof(BackupStorageStates), status) ? (BackupStorageStates)status : BackupStorageStates.Unknown;
                    LoggingManager.Logger.LogInformation("[BackupService] Initial BririRo state was reported as '{0}' (BackupStorageStage={1})",
                                                         status.ToString(CultureInfo.InvariantCulture), deviceState);
                    this.SetDeviceState(string.Empty, status);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Logger.LogError(ex, "[BackupService] Failed to get initial bririro state");
            }
        }

        /// <summary>
        /// Broadcast the client state changed event
        /// </summary>
        private void NotifyStateChanged(IBackupDevice client)
        {
            this.StateChanged.Raise(this, new BackupStatusChangedEventArgs(client));
        }
    }
}
