/*
 * Lets the user pick a folder, then installs the client into it on a thread-pool thread.
 * IsPrepareFinished reports progress as a three-state value: false at the start, null while the
 * install runs, true on success and false on failure. If no installer was injected, it is resolved
 * from the service locator.
 */
using System;
using System.Windows.Input;
using Intel.Ixterix.Common;
using Intel.Ixterix.Common.Resources.Managers;
using Intel.Ixterix.Common.Wpf;
using Intel.Ixterix.ConfigurationProviders;
using Intel.Ixterix.Console.Models;
using Intel.Ixterix.Console.Views;
using Intel.Ixterix.Logging;
using Intel.Ixterix.SoftwareUpdateLib;
using Unity;
namespace Intel.Ixterix.Console.ViewModels
{
    public partial class ClientBackupViewModel : ViewModel<ClientBackupViewModel>
    {
        public ClientBackupViewModel()
        {
            IsPrepareFinished = false;
        }
        public IClientInstallModel ClientInstaller { get; set; }

        public bool? IsPrepareFinished { get; set; }

        public ICommand NextCommand
        {
            // A new command is built on every read of the property.
            get { return new RelayCommand(parameter => Next()); }
        }

        private void Next()
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            var result = folderDialog.ShowDialog();
            // Cancelling the dialog returns without changing IsPrepareFinished.
            if (System.Windows.Forms.DialogResult.OK != result)
            {
                return;
            }

            PrepareFolder(folderDialog.SelectedPath);
        }
        private void PrepareFolder(string targetDirectory)
        {
            // Resolved on the calling thread before queueing, so the worker always finds a
            // non-null installer.
            EnsureClientInstallerResolved();

            System.Threading.ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    SetIsPrepareFinishedProperty(null);
                    ClientInstaller.InstallToDirectory(targetDirectory);
                    SetIsPrepareFinishedProperty(true);
                }
                catch(Exception exception)
                {
                    // The exception is logged at information level and reported as false. Letting
                    // it escape a thread-pool thread would end the process.
                    LoggingManager.Logger.LogInformation(exception);
                    SetIsPrepareFinishedProperty(false);
                }
            });
        }

        private void EnsureClientInstallerResolved()
        {
            if (ClientInstaller == null)
            {
                ClientInstaller = ServiceLocator.Current.Resolve<IClientInstallModel>();
            }
        }
    }
}
