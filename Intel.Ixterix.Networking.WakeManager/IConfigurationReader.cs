namespace Intel.Ixterix.Networking.WakeManager
{
    using System.Collections.Generic;

    /// <summary>
    /// Configuration Reader interface, reads values from the configuration file in the same directory.
    /// </summary>
    internal interface IConfigurationReader
    {
        /// <summary>
        /// Sets the default configuration File path.
        /// </summary>
        /// <param name="filePath">Full path to where the configuration File should reside</param>
        void InitializeConfigurationReader(string filePath);

        /// <summary>
        /// Gets the MAC addresses of the server configured for Wake Manager.
        /// </summary>
        /// <returns>The server MAC addresses.</returns>
        List<byte[]> GetServerMacAddresses();

        /// <summary>
        /// Gets the system identifier of the server configured for Wake Manager.
        /// </summary>
        /// <returns>The server system identifier.</returns>
        string GetSystemIdentifier();

        /// <summary>
        /// Cleans up everything done in InitializeConfigurationReader
        /// </summary>
        void CleanupConfigurationReader();
    }
}
