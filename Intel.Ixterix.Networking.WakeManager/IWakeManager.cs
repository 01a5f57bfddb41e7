namespace Intel.Ixterix.Networking.WakeManager
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Wake Manager Interface.  Provides a way to configure and use Wake Manager
    /// </summary>
    public interface IWakeManager
    {
        /// <summary>
        /// Configures the Wake Manager with setting defined in the default configuration file. 
        /// The default configuration file is ({CurrentDirectory}\ServerSetupValues.dat) that is creates
        /// when a successful remote Embedded installation is completed.
        /// </summary>
        void Initialize();
        
        /// <summary>
        /// Configures the Wake Manager with setting defined in the provided configuration file
        /// </summary>
        /// <param name="filePath">Full path to the configuration file.</param>
        void Initialize(string filePath);
        
        /// <summary>
        /// Configures the Wake Manager with setting defined in the provided configuration file
        /// </summary>
        /// <param name="serverMacAddresses">MAC Addresses of the remote machine.</param>
        /// <param name="serverSystemId">System Identifier of the remote machine.</param>
        void Initialize(List<byte[]> serverMacAddresses, string serverSystemId);

        /// <summary>
        /// Wake the server as defined in the current Wake Manager configuration data.
        /// </summary>
        /// <param name="timeout">The "time to live" for the entire mechanism.</param>
        /// <returns>True if wake was successful, false otherwise.</returns>
        bool WakeServer(TimeSpan timeout);
    }
}
