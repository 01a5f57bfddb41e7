namespace Intel.Ixterix.ServicePlugins.BririRo
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.ServiceModel.Web;

    /// <summary>
    /// WCF service contract for Bririro backup service.
    /// </summary>
    [ServiceContract]
    public interface IBackupService
    {
        /// <summary>
        /// Raised when the backup service is initialized or backup state changes.
        /// </summary>
        event EventHandler<BackupStatusChangedEventArgs> StateChanged;

        /// <summary>
        /// Gets the sequence of client devices.
        /// </summary>
        IEnumerable<ClientDevice> Clients
        {
            // Clients, Device, Initialize and StateChanged have no OperationContract, so they are
            // reachable only in-process and not over the JSON web interface.
            get;
        }
        
        /// <summary>
        /// Gets the server device object.
        /// </summary>
        ServerDevice Device
        {
            // Read-only on the contract; callers cannot replace the server device through this
            // interface.
            get;
        }
        
        /// <summary>
        /// Initializes the backup service.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Adds the specified Bririro client device to the sequence of devices.
        /// </summary>
        /// <param name="clientId">unique ID of the client device</param>
        [OperationContract]
        [WebInvoke(UriTemplate = "/client/{clientID}", Method = "PUT",
              RequestFormat = WebMessageFormat.Json,
              ResponseFormat = WebMessageFormat.Json)]
        void AddClient(string clientId);
        
        /// <summary>
        /// Removes the speicifed Bririro client device from the sequence of devices.
        /// </summary>
        /// <param name="clientId">unique ID of the client device</param>
        [OperationContract]
        [WebInvoke(UriTemplate = "/client/{clientID}", Method = "DELETE",
              RequestFormat = WebMessageFormat.Json,
              ResponseFormat = WebMessageFormat.Json)]
        void RemoveClient(string clientId);

        /// <summary>
        /// Sets the status information of the specified Bririro client device.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/client/status/{clientID}?status={clientStatus}&state={clientState}", Method = "POST",
               RequestFormat = WebMessageFormat.Json,
               ResponseFormat = WebMessageFormat.Json)]
        void SetClient(string clientId, int clientStatus, int clientState);
        
        /// <summary>
        /// WCF matches the {clientID} template variable to the clientId parameter without regard to
        /// case. State comes from the query string as an int, so a non-numeric value fails binding
        /// before the method runs. Because this route is POST under /device, it does not collide
        /// with the PUT and DELETE routes on /client/{clientID}.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/device/state/{clientID}?state={state}", Method = "POST",
              RequestFormat = WebMessageFormat.Json,
              ResponseFormat = WebMessageFormat.Json)]
        void SetDeviceState(string clientId, int state);
    }
}
