namespace Intel.Ixterix.Networking.WakeManager.BackupDiscoveryService {
    using System.Diagnostics;
    
    
    /// <summary>
    /// Represents a client for the backup discovery service.
    /// Inherits from <see cref="System.ServiceModel.ClientBase{T}"/> to provide WCF client capabilities.
    /// </summary>
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BackupDiscoveryServiceClient : System.ServiceModel.ClientBase<IBackupDiscoveryService>, IBackupDiscoveryService {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="BackupDiscoveryServiceClient"/> class.
        /// </summary>
        public BackupDiscoveryServiceClient() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupDiscoveryServiceClient"/> class with the specified endpoint configuration name.
        /// </summary>
        /// <param name="endpointConfigurationName">The name of the endpoint configuration to use.</param>
        public BackupDiscoveryServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupDiscoveryServiceClient"/> class with the specified endpoint configuration name and remote address.
        /// </summary>
        /// <param name="endpointConfigurationName">The name of the endpoint configuration to use.</param>
        /// <param name="remoteAddress">The remote address of the service.</param>
        public BackupDiscoveryServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupDiscoveryServiceClient"/> class with the specified endpoint configuration name and remote address.
        /// </summary>
        /// <param name="endpointConfigurationName">The name of the endpoint configuration to use.</param>
        /// <param name="remoteAddress">The remote address of the service as an <see cref="System.ServiceModel.EndpointAddress"/>.</param>
        public BackupDiscoveryServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupDiscoveryServiceClient"/> class with the specified binding and remote address.
        /// </summary>
        /// <param name="binding">The binding to use for the client.</param>
        /// <param name="remoteAddress">The remote address of the service as an <see cref="System.ServiceModel.EndpointAddress"/>.</param>
        public BackupDiscoveryServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        /// <summary>
        /// Calls the DiscoveryIdentification method on the service to get the identification string of the discovery service.
        /// </summary>
        /// <returns>The identification string of the backup discovery service.</returns>
        public string DiscoveryIdentification() {
            return base.Channel.DiscoveryIdentification();
        }
    }
}
