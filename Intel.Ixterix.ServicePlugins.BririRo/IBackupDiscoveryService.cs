using System.ServiceModel;
using Intel.Ixterix.ConfigurationProviders;

namespace Intel.Ixterix.ServicePlugins.BririRo
{
    /// <summary>
    /// Service contract to expose identifying information about the server.
    /// </summary>
    [ServiceContract]
    public interface IBackupDiscoveryService
    {
        /// <summary>
        /// Gets the discovery identification.
        /// </summary>
        /// <returns>The identifier of this server node.</returns>
        [OperationContract]
        string DiscoveryIdentification();

        /// <summary>
        /// Gets or sets the configuration provider.
        /// </summary>
        /// <value>The service's configuration provider.</value>
        ConfigurationProvider ConfigurationProvider { get; set; }
    }
}
