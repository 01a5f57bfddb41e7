namespace Intel.Ixterix.Networking.WakeManager.BackupDiscoveryService
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;

    /// <summary>
    /// Backup Discovery Service
    /// </summary>
    [ServiceContract(ConfigurationName = "BackupDiscoveryService.IBackupDiscoveryService")]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public interface IBackupDiscoveryService
    {
        /// <summary>
        /// For backup discovery - returns the system ID of the hosting system
        /// </summary>
        /// <returns>The system ID of the hosting system.</returns>
        [OperationContract(
            Action = "http://tempuri.org/IBackupDiscoveryService/DiscoveryIdentification",
            ReplyAction = "http://tempuri.org/IBackupDiscoveryService/DiscoveryIdentificationResponse")]
        string DiscoveryIdentification();
    }
}
