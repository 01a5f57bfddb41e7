namespace Intel.Ixterix.Networking.WakeManager
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Discovery;
    using System.Threading;

    /// <summary>
    /// Default implementation of the IWakeupManager.
    /// </summary>
    public class WakeManager : IWakeManager
    {
        /// <summary>
        /// The milliseconds to wait between wake packet sends
        /// </summary>
        private const int MsBetweenWakePacketSends = 100;

        /// <summary>
        /// The amount of time to send wake requests and listen for a response
        /// </summary>
        private const int SecondsToDiscover = 3;

        /// <summary>
        /// The default name of the file from which to read configuration data.
        /// </summary>
        private const string DefaultFileName = "ServerSetupValues.dat";

        /// <summary>
        /// The length of a MAC Address, in bytes.
        /// </summary>
        private const int MacAddressLength = 6;

        /// <summary>
        /// The object has been successfully initialized.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// The target system identifier.
        /// </summary>
        private string systemId;

        /// <summary>
        /// The target system MAC address(es).
        /// </summary>
        private List<byte[]> serverMacs;

        /// <summary>
        /// Initializes a new instance of the WakeManager class.
        /// Initializes the object with default sockets and default configuration file.
        /// </summary>
        public WakeManager()
        {
            this.NetworkManager = new NetworkManager();
            this.ConfigurationReader = new ConfigurationReader();
        }

        /// <summary>
        /// Gets or sets the network manager
        /// </summary>
        internal INetworkManager NetworkManager { get; set; }

        /// <summary>
        /// Gets or sets the configuration file reader
        /// </summary>
        internal IConfigurationReader ConfigurationReader { get; set; }

        /// <summary>
        /// Wake the remote machine specified by the currently configured Wake Manager settings
        /// </summary>
        /// <param name="timeout">Time to wait for a response.</param>
        /// <returns>True, if the remote machine responded, False if not (due to timeout).</returns>
        public bool WakeServer(TimeSpan timeout)
        {
            if (!this.isInitialized)
            {
                throw new InvalidOperationException("Object must be initialized prior to calling method");
            }

            if (timeout.Ticks < 0)
            {
                throw new ArgumentOutOfRangeException("timeout", "Must not be negative");
            }

            using (ManualResetEvent wasFound = new ManualResetEvent(false))
            {
                // This absolute deadline is shared by both delegates. Because it uses local clock
                // time, a change to the system clock during the call moves it.
                DateTime timeoutTime = DateTime.Now.AddMilliseconds(timeout.TotalMilliseconds);

                Action<List<byte[]>> wakeAction = (macAddresses) =>
                    {
                        do
                        {
                            this.NetworkManager.WakeRemoteMachine(macAddresses);
                        } 
                        // Sends at least once, even when the timeout is zero. After that it waits
                        // up to 100 ms per round, and stops as soon as the listener signals the
                        // event or the deadline passes.
                        while (timeoutTime > DateTime.Now
                            && !wasFound.WaitOne(MsBetweenWakePacketSends));
                    };

                Action<string> listenAction = (sysId) =>
                    {
                        // Each discovery pass blocks for about 3 seconds, so the call can run past
                        // the deadline by up to that long. A pass that starts just before the
                        // timeout still runs to completion.
                        while ((timeoutTime > DateTime.Now) && !wasFound.WaitOne(0))
                        {
                            FindResponse findResponse = DoBackupDiscover();

                            // The loop stops at the first match or at the deadline, so no further
                            // endpoints are contacted once the server is found.
                            for (int count = 0; (count < findResponse.Endpoints.Count)
                                && (timeoutTime > DateTime.Now)
                                && !wasFound.WaitOne(0);
                                count++)
                            {
                                if (IsServiceCorrectOne(findResponse.Endpoints[count], sysId))
                                {
                                    wasFound.Set();
                                }
                            }
                        }
                    };

                // Sending and listening run at the same time on thread-pool delegates, so wake
                // packets keep going out while discovery is blocked.
                IAsyncResult wakeResult = wakeAction.BeginInvoke(this.serverMacs, null, null);
                IAsyncResult listenResult = listenAction.BeginInvoke(this.systemId, null, null);

                // Both EndInvoke calls must finish before the using block disposes the event the
                // delegates wait on. They also rethrow any exception raised inside either
                // delegate.
                try
                {
                    listenAction.EndInvoke(listenResult);
                }
                finally
                {
                    wakeAction.EndInvoke(wakeResult);
                }

                // The event is read again rather than tracked in a flag, because only the listener
                // sets it.
                return wasFound.WaitOne(0);
            }
        }

        /// <summary>
        /// Configures the Wake Manager with setting defined in the default configuration file.
        /// The default configuration file is ({CurrentDirectory}\ServerSetupValues.dat) that is creates
        /// when a successful remote Embedded installation is completed.
        /// </summary>
        public void Initialize()
        {
            string currentDirectory = Directory.GetCurrentDirectory();
            string fileName = currentDirectory + "\\" + DefaultFileName;

            try
            {
                this.Initialize(fileName);
            }
            catch (ArgumentException e)
            {
                // Converts a missing or incomplete default file into an error about object state.
                // A null path cannot happen here, because the path is always built.
                throw new InvalidOperationException("Valid default settings file not present", e);
            }
        }

        /// <summary>
        /// Configures the Wake Manager with setting defined in the provided configuration file
        /// </summary>
        /// <param name="filePath">Full path to the configuration file.</param>
        public void Initialize(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }
            
            this.ConfigurationReader.InitializeConfigurationReader(filePath);
            
            this.systemId = this.ConfigurationReader.GetSystemIdentifier();
            this.serverMacs = this.ConfigurationReader.GetServerMacAddresses();
            // Set only after the reader's getters succeed. Those getters throw unless the reader
            // finished initializing.
            this.isInitialized = true;
        }

        /// <summary>
        /// Configures the Wake Manager with setting defined in the provided configuration file
        /// </summary>
        /// <param name="serverMacAddresses">MAC Addresses of the remote machine.</param>
        /// <param name="serverSystemId">System Identifier of the remote machine.</param>
        public void Initialize(List<byte[]> serverMacAddresses, string serverSystemId)
        {
            if (serverMacAddresses == null)
            {
                throw new ArgumentNullException("serverMacAddresses");
            }

            foreach (byte[] serverMacAddress in serverMacAddresses)
            {
                if (serverMacAddress.Length != MacAddressLength)
                {
                    throw new ArgumentException(string.Format(
                        CultureInfo.InvariantCulture,
                        "MAC Address must be {0} bytes long.",
                        MacAddressLength), 
                        "serverMacAddresses");
                }
            }

            // The caller's list is stored, not copied, so changing it later changes what gets
            // sent. The system identifier is not checked, and a null one can never match a
            // discovered endpoint.
            this.serverMacs = serverMacAddresses;
            this.systemId = serverSystemId;
            this.isInitialized = true;
        }

        /// <summary>
        /// Performs a Backup Discovery, which will find main services and also backup services.
        /// </summary>
        /// <returns>The Backup Discovery find response.</returns>
        private static FindResponse DoBackupDiscover()
        {
            UdpDiscoveryEndpoint udpEndpoint = new UdpDiscoveryEndpoint();
            using (DiscoveryClient discoveryClient = new DiscoveryClient(udpEndpoint))
            {
                FindCriteria findCriteria = new FindCriteria(typeof(BackupDiscoveryService.IBackupDiscoveryService));
                findCriteria.Duration = TimeSpan.FromSeconds(SecondsToDiscover);

                return discoveryClient.Find(findCriteria);
            }
        }

        /// <summary>
        /// Checks the WS endpoint to ensure it corresponds to the appropriate one.
        /// </summary>
        /// <param name="endpoint">Discovered WS endpoint.</param>
        /// <param name="serverSystemId">Correct system's System ID.</param>
        /// <returns>True if the WS endpoint matches the provided system ID.</returns>
        private static bool IsServiceCorrectOne(EndpointDiscoveryMetadata endpoint, string serverSystemId)
        {
            // Any failure to reach or query an endpoint counts as no match, so one unreachable
            // service cannot abort the search.
            try
            {
                BasicHttpBinding webServiceBinding = new BasicHttpBinding();
                using (BackupDiscoveryService.BackupDiscoveryServiceClient backupChannel
                    = new BackupDiscoveryService.BackupDiscoveryServiceClient(webServiceBinding, endpoint.Address))
                {
                    backupChannel.Open();
                    string machinesSystemId = backupChannel.DiscoveryIdentification();
                    // object.Equals treats two nulls as a match and does an ordinal,
                    // case-sensitive comparison otherwise.
                    return object.Equals(machinesSystemId, serverSystemId);
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
