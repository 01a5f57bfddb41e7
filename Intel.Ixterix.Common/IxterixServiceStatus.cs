namespace Intel.Ixterix.Common
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.ServiceProcess;

    /// <summary>
    /// Provided for the purpose of querying information about the Ixterix Service (iburnbourgeois) service running user.
    /// </summary>
    public class IxterixServiceStatus : IIxterixServiceStatus
    {
        /// <summary>
        /// Matched case-insensitively against the installed service names in IsServiceInstalled,
        /// and passed as is to ServiceController for status queries.
        /// </summary>
        private string defaultIxterixServiceName = "iburnbourgeois";
        private string pathToServiceLauncherUi = "Intel.Ixterix.ServiceControlUi.exe";
        private string pathToServiceLauncher = "Intel.Ixterix.ServiceControl.exe";

        /// <summary>
        /// Returns the name of the service
        /// </summary>
        public string ServiceName 
        { 
            get 
            {
                return defaultIxterixServiceName;
            } 
        }

        /// <summary>
        /// Determines if the specified user background service is installed on the local system.
        /// </summary>
        /// <returns>A boolean value indicating if the service is installed on the local system.</returns>
        public bool IsServiceInstalled()
        {
            // Attempt to find the service matching the one provided.
            var foundService = ServiceController
                .GetServices()
                .Any(x => String.Equals(x.ServiceName, defaultIxterixServiceName, StringComparison.OrdinalIgnoreCase));
            
            // Verify the service exists
            return foundService;
        }

        /// <summary>
        /// Checks the running status of a service.
        /// </summary>
        /// <returns>A <see cref="ServiceControllerStatus"/> enum value indicating the state of the service.</returns>
        public ServiceControllerStatus GetCurrentServiceStatus()
        {
            // Return the status
            ServiceController controller = new ServiceController(defaultIxterixServiceName);
            // Reading Status throws InvalidOperationException when no service of this name is
            // installed, so IsServiceInstalled can be checked first.
            ServiceControllerStatus result = controller.Status;
            controller.Dispose();
            return result;
        }

        /// <summary>
        /// Starts the service launcher UI and wait for max timeSpan for it to launch 
        /// </summary>
        public void StartService(TimeSpan timeout)
        {
            using (Process launchProcess = Process.Start(pathToServiceLauncherUi))
            {
                // WaitForExit's result is ignored. The method returns when the launcher exits or
                // the timeout elapses, and a launcher still running is left running after its
                // Process object is disposed. Example: TimeSpan.FromSeconds(30) waits at most
                // 30000 ms.
                launchProcess.WaitForExit((int)timeout.TotalMilliseconds);
            }
        }

        /// <summary>
        /// Starts the service launcher and wait for max timeout for it to launch
        /// </summary>
        public void StartServiceLauncher(TimeSpan timeout)
        {
            using (Process launchProcess = Process.Start(pathToServiceLauncher))
            {
                // Same waiting rule as StartService: it returns on exit or on timeout, without
                // telling which.
                launchProcess.WaitForExit((int)timeout.TotalMilliseconds);
            }
        }
    }
}
