namespace Intel.Ixterix.ServicePlugins.BririRo
{
    using System;

    /// <summary>
    /// Interface for Service Manager
    /// </summary>
    /// <typeparam name="T">type of interface that this manager is managing</typeparam>
    public interface IServiceManager<T> : IDisposable
    {
        /// <summary>
        /// Gets the service host URI.
        /// </summary>
        Uri ServiceHostUri
        {
            // Read-only, so the host address is fixed by the implementation.
            get;
        }

        /// <summary>
        /// Gets the WCF service instance.
        /// </summary>
        /// <returns>service instance</returns>
        T GetService();
    }
}
