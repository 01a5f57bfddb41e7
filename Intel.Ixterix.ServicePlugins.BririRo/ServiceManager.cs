using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Web;
using Intel.Ixterix.Common;
using Intel.Ixterix.Logging;
using Unity;

namespace Intel.Ixterix.ServicePlugins.BririRo
{
    /// <summary>
    /// Manages the lifetime of bririro service(s)
    /// </summary>
    public class ServiceManager<T> : IServiceManager<T>, IDisposable
    {
        private readonly string baseUriFormat;
        private readonly int defaultPort;
        private readonly int tryRandomPortCount;
        private T service;
        private ServiceHost host;
        private readonly object locker = new Object();

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceManager{T}"/> class.
        /// </summary>
        public ServiceManager() : 
            this("http://localhost:{0}/ixterix/notifications/backup/", 50246, 60)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceManager{T}"/> class.
        /// </summary>
        /// <param name="baseUriFormat">The base URI format.</param>
        /// <param name="defaultPort">The default port.</param>
        /// <param name="tryRandomPortCount">The try random port count.</param>
        public ServiceManager(string baseUriFormat, int defaultPort, int tryRandomPortCount)
        {
            this.baseUriFormat = baseUriFormat;
            this.defaultPort = defaultPort;
            this.tryRandomPortCount = tryRandomPortCount;
        }

        /// <summary>
        /// Gets the service.
        /// </summary>
        public T Service
        {
            get
            {
                if (service == null)
                {
                    lock(locker)
                    {
                        if (service == null)
                        {
                            service = ServiceLocator.Current.Resolve<T>();
                        }
                    }
                }

                return service;
            }

            set { this.service = value; }
        }        

        /// <summary>
        /// Gets or sets the service host URI.
        /// </summary>
        public Uri ServiceHostUri { get; protected set; }

        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        protected ServiceHost Host
        {
            get { return host; }
            set { host = value; }
        }

        /// <summary>
        /// Gets the default port.
        /// </summary>
        /// <value>The default port.</value>
        protected int DefaultPort
        {
            get { return this.defaultPort; }
        }

        /// <summary>
        /// Gets the base URI format.
        /// </summary>
        /// <value>The base URI format.</value>
        protected string BaseUriFormat
        {
            get { return this.baseUriFormat; }
        }

        /// <summary>
        /// Gets the try random port count.
        /// </summary>
        /// <value>The try random port count.</value>
        protected int TryRandomPortCount
        {
            get { return this.tryRandomPortCount; }
        }

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <returns></returns>
        public virtual T GetService()
        {
            var rng = new Random();
            int totalTries = this.tryRandomPortCount;

            int uriPort = this.defaultPort;
            string uriStr = string.Format(CultureInfo.InvariantCulture, this.baseUriFormat, uriPort);

            if (string.Equals(uriStr, this.baseUriFormat, StringComparison.Ordinal))
            {
                totalTries = 1;
            }

            while (totalTries > 0)
            {
                try
                {
                    uriStr = string.Format(CultureInfo.InvariantCulture, this.baseUriFormat, uriPort);

                    this.ServiceHostUri = new Uri(uriStr);

                    LoggingManager.Logger.LogInformation("[{0}] Attempting to open service host on '{1}'...", this.GetType().Name, this.ServiceHostUri);

                    this.host = new WebServiceHost(this.Service, this.ServiceHostUri);
                    this.host.Open(); // Non-Blocking

                    LoggingManager.Logger.LogInformation("[{0}] Service host opened on '{1}'...", this.GetType().Name, this.ServiceHostUri);
                    break;
                }
                catch (Exception e)
                {
                    if (this.host != null)
                    {
                        this.host.Abort();
                        this.ServiceHostUri = null;
                        this.host = null;
                    }

                    LoggingManager.Logger.LogError(e, string.Format(CultureInfo.InvariantCulture, "[{0}] Exception occured while trying to open service host on '{1}'", this.GetType().Name, uriStr));
                    // Update the port number
                    uriPort = rng.Next(49152, 65535);
                    totalTries -= 1;
                };
            }

            if (this.host == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "[{0}] No service host could be opened", this.GetType().Name));
            }

            return this.Service;
        }

        #region IDisposable Members

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        protected virtual void Dispose(bool disposing)
        {
            // Dispose managed resources
            if (this.host != null)
            {
                try
                {
                    this.host.Abort();
                    this.host = null;
                }
                catch (Exception ex)
                {
                    LoggingManager.Logger.LogError(ex);
                }
            }
        }

        #endregion
    }
}
