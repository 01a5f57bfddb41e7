namespace Intel.Ixterix.Common
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Intel.Ixterix.Logging;

    using NetFwTypeLib;

    /// <summary>
    /// Class to wrap working with the Windows Firewall
    /// </summary>
    public class FirewallManager
    {
        /// <summary>
        /// ProgID for the PortOpen class
        /// </summary>
        private const string PROGIDOPENPORT = "HNetCfg.FwOpenPort";

        /// <summary>
        /// Class identifier for the Windows Firewall Manager class
        /// </summary>
        private readonly Guid CLSIDFIREWALLMANAGER = new Guid("{304CE942-6E39-40D8-943A-B913C40C9CD4}");
        
        /// <summary>
        /// A WindowsFirewallManager instance
        /// </summary>
        private INetFwMgr windowsFirewallManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="FirewallManager"/> class.
        /// </summary>
        public FirewallManager()
        {
            // Created once per instance. Every query and change below goes through this COM object
            // and its current profile.
            this.windowsFirewallManager = Activator.CreateInstance(Type.GetTypeFromCLSID(this.CLSIDFIREWALLMANAGER)) as INetFwMgr;
        }

        /// <summary>
        /// Gets a value indicating whether windows XP SP2's firewall enabled or not.
        /// </summary>
        public bool FirewallEnabled
        {
            // Read from the current profile on each call, so it follows profile changes.
            get { return this.windowsFirewallManager.LocalPolicy.CurrentProfile.FirewallEnabled; }
        }

        /// <summary>
        /// Determines if a port is open on the local system for a given protocol
        /// </summary>
        /// <param name="protocol">Indicates the protocol for which to check open ports</param>
        /// <param name="port">Indicates the port number being checked</param>
        /// <returns>True if the port is open on the specified protocol</returns>
        public bool IsPortOpen(NET_FW_IP_PROTOCOL_ protocol, int port)
        {
            bool result = false;
            // An entry matches only on both protocol and port. Scope and IP version are not
            // compared, so an entry with another scope still counts as open.
            foreach (INetFwOpenPort entry in this.windowsFirewallManager.LocalPolicy.CurrentProfile.GloballyOpenPorts)
            {
                if (entry.Protocol == protocol && entry.Port == port)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Attempts to open a specified port via Windows Firewall
        /// </summary>
        /// <param name="title">The title of the entry (firewall port name)</param>
        /// <param name="portNumber">The port number to open</param>
        /// <param name="scope">The scope of the port (all computers, local subnet only, etc)</param>
        /// <param name="protocol">The protocol of the entry (TCP or UDP)</param>
        /// <param name="version">The IP version supported on the port (IPv4, IPv6 or both)</param>
        /// <returns>True if the port is successfully opened or if the port is already enabled.</returns>
        public bool TryOpenPort(string title, int portNumber, NET_FW_SCOPE_ scope, NET_FW_IP_PROTOCOL_ protocol, NET_FW_IP_VERSION_ version)
        {
            // Determine if the port is already open
            if (this.IsPortOpen(protocol, portNumber))
            {
                // An existing entry is left as is, even if its name, scope or version differ from
                // the arguments.
                return true;
            }
            
            // Port is closed, try to open it
            try
            {
                // The new open-port object is filled in completely before Add, which registers it
                // with the settings it has at that moment.
                INetFwOpenPort port = Activator.CreateInstance(
                    Type.GetTypeFromProgID(PROGIDOPENPORT)) as INetFwOpenPort;
                
                port.Name = title;
                port.Port = portNumber;
                port.Scope = scope;
                port.Protocol = protocol;
                port.IpVersion = version;
                // Changing the firewall policy generally needs an elevated process. A refused
                // change throws, lands in the catch below, and the method returns false.
                this
                    .windowsFirewallManager
                    .LocalPolicy
                    .CurrentProfile
                    .GloballyOpenPorts
                    .Add(port);

                return true;
            }
            catch (Exception ex)
            {
                // Catching all exceptions here due to the com exposed type, 
                // if this fails we'll log the exception and return a failure
                // result.
                LoggingManager.Logger.LogError(ex, "Error occured while in FirewallManager::TryOpenPort");
            }
            
            // Open attepmt failed, return failure result
            return false;
        }
    }
}
