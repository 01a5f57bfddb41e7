/*
 * Turns the software update manager's status events into the view model's State and download
 * progress, raising a change notice so the bound window follows. A separate handler shows an error
 * dialog when a package signature is reported invalid. The two methods are event handlers and
 * share only the view model's properties and its dialog manager.
 */
using System;
using Intel.Ixterix.Common.Resources;
using Intel.Ixterix.Common.Wpf;
using Intel.Ixterix.SoftwareUpdateLib;

namespace Intel.Ixterix.Console.ViewModels
{
    public partial class UpdateViewModel
    {
        /// <summary>
        /// Follows the update manager's steps; checking, verifying and starting the installer keep
        /// the state they find.
        /// </summary>
        private void UpdateManagerStatusUpdated(object sender, UpdateStatusEventArgs e)
        {
            // The four error statuses fall through to one Error state; any other status returns
            // early, so State keeps its value and no notice is raised.
            switch (e.Status)
            {
                case SoftwareUpdateStatus.UpdateAvailable:
                    State = ViewModelOperationState.UpdateAvailable;
                    break;
                case SoftwareUpdateStatus.NoUpdateAvailable:
                    State = ViewModelOperationState.NoUpdateAvailable;
                    break;
                case SoftwareUpdateStatus.DownloadingUpdate:
                    // Each downloading event sets the percentage and its notice, then sets State
                    // to Downloading again, so State is re-announced on every progress step.
                    DownloadCompletionPercent = (double)e.DownloadCompletionPercentage;
                    RaisePropertyChanged("DownloadCompletionPercent");
                    State = ViewModelOperationState.Downloading;
                    break;
                case SoftwareUpdateStatus.ManifestError:
                case SoftwareUpdateStatus.DownloadError:
                case SoftwareUpdateStatus.InvalidSignature:
                case SoftwareUpdateStatus.Error:
                    State = ViewModelOperationState.Error;
                    break;
                default:
                    return;
            }

            // Raised for every case that assigned State, even when the new value equals the old
            // one.
            RaisePropertyChanged("State");
        }

        private void UpdateManagerInvalidPackageSignature(object sender, EventArgs e)
        {
            // The title and text are looked up in the application resources by key and shown as an
            // error notification.
            dialogManager.ShowDialog(
                ViewModelHelper.GetApplicationResource("SoftwareUpdate_Title"),
                ViewModelHelper.GetApplicationResource("SoftwareUpdate_InvalidSignature"),
                NotificationType.Error);
        }
    }
}
