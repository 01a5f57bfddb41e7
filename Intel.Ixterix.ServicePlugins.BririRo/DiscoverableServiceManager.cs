/*
 * Hosts the service so that clients can find it over UDP discovery and read its contract through a
 * metadata endpoint. Like the base manager, GetService first tries the default port and then
 * random ports in the dynamic range until a host opens or the attempts run out. Host and
 * ServiceHostUri are written on success and cleared after each failed attempt.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;
using System.ServiceModel.Web;
using Intel.Ixterix.Common;
using Intel.Ixterix.Logging;

namespace Intel.Ixterix.ServicePlugins.BririRo
{
    /// <summary>
    /// Manages the lifetime of bririro service(s)
    /// </summary>
    public class DiscoverableServiceManager<T> : ServiceManager<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoverableServiceManager{T}"/> class.
        /// </summary>
        public DiscoverableServiceManager() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoverableServiceManager&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="baseUriFormat">The base URI format.</param>
        /// <param name="defaultPort">The default port.</param>
        /// <param name="tryRandomPortCount">The try random port count.</param>
        public DiscoverableServiceManager(string baseUriFormat, int defaultPort, int tryRandomPortCount) :
            base(baseUriFormat, defaultPort, tryRandomPortCount) { }

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <returns></returns>
        public override T GetService()
        {
            Random rng = new Random();
            int totalTries = this.TryRandomPortCount;

            int uriPort = this.DefaultPort;
            string uriStr = string.Format(CultureInfo.InvariantCulture, this.BaseUriFormat, uriPort);

            // A format without a {0} placeholder formats to itself, so a new port could never
            // change the URI and only one attempt is made. A count of zero or less skips the loop
            // entirely.
            if (string.Equals(uriStr, this.BaseUriFormat, StringComparison.Ordinal))
            {
                totalTries = 1;
            }

            while (totalTries > 0)
            {
                try
                {
                    // The URI is rebuilt on each pass because uriPort changes after every failure.
                    uriStr = string.Format(CultureInfo.InvariantCulture, this.BaseUriFormat, uriPort);

                    NetworkUtilities.TryOpenFirewallPort(uriPort);

                    this.ServiceHostUri = new Uri(uriStr);

                    this.Host = new WebServiceHost(this.Service, this.ServiceHostUri);

                    // The discovery behaviour and the UDP endpoint answer probes from clients
                    // looking for the service. The metadata behaviour with the "mex" endpoint
                    // publishes the contract description.
                    this.Host.Description.Behaviors.Add(new ServiceDiscoveryBehavior());
                    this.Host.Description.Behaviors.Add(new ServiceMetadataBehavior());
                    this.Host.AddServiceEndpoint(new UdpDiscoveryEndpoint());

                    var mex = MetadataExchangeBindings.CreateMexHttpBinding();

                    var basic = new System.ServiceModel.BasicHttpBinding();
                    // The empty relative address places the discovery contract at the base URI
                    // itself.
                    this.Host.AddServiceEndpoint(typeof(IBackupDiscoveryService), basic, string.Empty);
                    this.Host.AddServiceEndpoint(typeof(IMetadataExchange), mex, "mex");

                    LoggingManager.Logger.LogInformation("[{0}] Attempting to open service host...", this.GetType().Name);

                    this.Host.Open(); // Non-Blocking

                    LoggingManager.Logger.LogInformation("[{0}] Service host opened on '{1}'...", this.GetType().Name, this.ServiceHostUri);
                    break;
                }
                catch (Exception e)
                {
                    // The half-built host is aborted and both fields are cleared, so the next
                    // attempt starts from nothing.
                    if (this.Host != null)
                    {
                        this.Host.Abort();
                        this.ServiceHostUri = null;
                        this.Host = null;
                    }

                    LoggingManager.Logger.LogError(e, string.Format(CultureInfo.InvariantCulture, "[{0}] Exception occured while trying to open service host on '{1}'", this.GetType().Name, uriStr));
                    // Update the port number
                    uriPort = rng.Next(49152, 65535);
                    // rng.Next(49152, 65535) gives ports 49152 to 65534, because the upper bound
                    // is exclusive. With the default count of 60, that means the default port plus
                    // up to 59 random ones.
                    totalTries -= 1;
                }
            }

            LoggingManager.Logger.LogInformation("[{0}] Started discoverable service at {1}", this.ServiceHostUri, uriStr);

            return this.Service;
        }
    }
}
