/*
 * Backs the free-space actions shown to the user. It reports whether the Windows Disk Cleanup
 * executable exists under %windir%\system32 and launches it on request. It also supplies a
 * ready-made ProcessStartInfo for running protected storage with "--expand", and a command that
 * forwards to BririRoHelper.StartManage.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using Intel.Ixterix.Common;
using Intel.Ixterix.Common.Wpf;
using Intel.Ixterix.Console.Models;
using Intel.Ixterix.Logging;

namespace Intel.Ixterix.Console.ViewModels
{
    public class FreeSpaceViewModel : ViewModel<FreeSpaceViewModel>
    {
        /// <summary>
        /// The %windir% variable is expanded once, when the instance is created, so every later
        /// check and launch uses the same path.
        /// </summary>
        private readonly string diskCleanupManagerFileLocation
            = Environment.ExpandEnvironmentVariables(@"%windir%\system32\cleanmgr.exe");
        private readonly INotificationManager notificationManager;

        public virtual bool CanExpandProtectedStorage { get; private set; }

        public FreeSpaceViewModel() {}

        /// <summary>
        /// Gets a value indicating whether the disk cleanup manager is available.
        /// </summary>
        public virtual bool IsDiskCleanupAvailable
        {
            get
            {
                // The file is checked on every read, so the result reflects the disk at the moment
                // of binding or querying.
                return File.Exists(diskCleanupManagerFileLocation);
            }
        }

        public ICommand ManageBackupCommand
        {
            get
            {
                return new RelayCommand(parameter => BririRoHelper.StartManage());
            }
        }

        /// <summary>
        /// Gets the process information required for expanding Protected Storage.
        /// </summary>
        public ProcessStartInfo ExpandProcessStartInfo
        {
            get
            {
                // Only the start info is built here; the caller decides when and how to start the
                // process.
                return new ProcessStartInfo("Intel.Ixterix.ProtectedStorage.exe", "--expand");
            }
        }

        /// <summary>
        /// Starts the Windows Disk Cleanup process.
        /// </summary>
        public void StartDiskCleanup()
        {
            // Disposing the Process object at the end of the method releases the handle only; the
            // started cleanup program keeps running.
            using (Process process = new Process())
            {
                try
                {
                    process.StartInfo = new ProcessStartInfo(diskCleanupManagerFileLocation)
                    {
                        CreateNoWindow = true,
                        UseShellExecute = true
                    };
                    process.EnableRaisingEvents = true;
                    process.Start();
                    // The pid can only be read after Start succeeds, so logging follows the start.
                    LoggingManager.Logger.LogInformation("{0} started with pid={1}", diskCleanupManagerFileLocation,
                                                          process.Id);
                }
                catch (Exception ex)
                {
                    LoggingManager.Logger.LogError(ex, string.Format("Error starting {0}", diskCleanupManagerFileLocation));
                    // The failure is rethrown after logging, so the caller still sees it with its
                    // original stack.
                    throw;
                }
            }
        }
    }
}
