/*
 * Opens one port in the Windows Firewall for both TCP and UDP. Both protocols use the same entry
 * name, all scopes and any IP version. Each attempt goes through FirewallManager.TryOpenPort,
 * which also treats an already open port as success, and every attempt and success is logged.
 */
namespace Intel.Ixterix.Common
{
    using System.Diagnostics.CodeAnalysis;

    using Intel.Ixterix.Logging;

    using NetFwTypeLib;

    /// <summary>
    /// General utility functions related to checking and opening specified network ports
    /// </summary>
    public static class NetworkUtilities
    {
        /// <summary>
        /// Tries to open a specified port number
        /// </summary>
        /// <param name="portNumber">The port number to open</param>
        /// <returns>True if the port could be opened, false otherwise</returns>
        public static bool TryOpenFirewallPort(int portNumber)
        {
            // One manager, and so one firewall COM object, serves both the TCP attempt and the UDP
            // attempt.
            FirewallManager manager = new FirewallManager();

            LoggingManager.Logger.LogInformation(
                "[{0}] Attempting to open {1} port {2} through the Windows Firewall", 
                "NetworkUtilities", 
                "TDP", 
                portNumber);

            // TCP is tried first; if it fails, the method returns false at once and UDP is never
            // tried.
            if (!manager.TryOpenPort("Intel(R) HomeHub Backup", portNumber, NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY))
            {
                return false;
            }

            LoggingManager.Logger.LogInformation(
                "[{0}] Opened {1} port {2} through the Windows Firewall", 
                "NetworkUtilities", 
                "TDP", 
                portNumber);

            LoggingManager.Logger.LogInformation(
                "[{0}] Attempting to open {1} port {2} in Windows Firewall",
                "NetworkUtilities",
                "UDP",
                portNumber);

            // Reached only after TCP is open; a UDP failure returns false but leaves the TCP entry
            // in place.
            if (!manager.TryOpenPort("Intel(R) HomeHub Backup", portNumber, NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY))
            {
                return false;
            }

            LoggingManager.Logger.LogInformation(
                "[{0}] Opened {1} port {2} in Windows Firewall",
                "NetworkUtilities",
                "UDP",
                portNumber);

            // True means both protocols are open, either newly added or already present.
            return true;
        }
    }
}
