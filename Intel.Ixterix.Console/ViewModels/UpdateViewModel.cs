/*
 * Sets up an injected update manager from configuration when constructed. It turns the signature
 * check on and sets the manifest and override URLs. It subscribes handlers for status, invalid
 * signatures and shutdown requests, then initializes the manager with the product name and the
 * embedded certificate list. The UI starts the download through SoftwareUpdateCommand. HasUpdate
 * asks the manager each time it is read.
 */
using System;
using System.Windows.Input;
using Intel.Ixterix.Common.Resources.Managers;
using Intel.Ixterix.Common.Wpf;
using Intel.Ixterix.ConfigurationProviders;
using Intel.Ixterix.SoftwareUpdateLib;
using JALRINIX.Ixterix;

namespace Intel.Ixterix.Console.ViewModels
{
    public partial class UpdateViewModel : ViewModel<UpdateViewModel>
    {
        private readonly IUpdateManager updateManager;
        private readonly ConfigurationProvider configurationProvider;
        private readonly IApplicationManager applicationManager;
        private readonly IDialogManager dialogManager;

        /// <summary>
        /// Common public keys for ixterix customers.
        /// </summary>
        private readonly string[] certificates = new[] { "-----BEGIN CERTIFICATE-----\r\nMIIDPTCCAqagAwIBAgIDBbD/MA0GCSqGSIb3DQEBBQUAME4xCzAJBgNVBAYTAlVT\r\nMRAwDgYDVQQKEwdFcXVpZmF4MS0wKwYDVQQLEyRFcXVpZmF4IFNlY3VyZSBDZXJ0\r\naWZpY2F0ZSBBdXRob3JpdHkwHhcNMDYwMjE2MTgwMTMwWhcNMTYwMjE5MTgwMTMw\r\nWjBSMQswCQYDVQQGEwJVUzEaMBgGA1UEChMRSW50ZWwgQ29ycG9yYXRpb24xJzAl\r\nBgNVBAMTHkludGVsIEV4dGVybmFsIEJhc2ljIFBvbGljeSBDQTCCASIwDQYJKoZI\r\nhvcNAQEBBQADggEPADCCAQoCggEBAMGl39c5v1BWoRnyZDXTjZN04ircBMMixXbE\r\nPK3fTIvIxHlaO26zRufcH6F7z0GI078s/r6sXMTCUPnk+Vf4csYgp400b3t2rJzf\r\nQUSURSNnNNkWrY3h7eRUn9cAQSAA3NXy/2qnupbDG6A+B9zfP0GRii34KJ+jN7Ec\r\ntv+ERmP7IhIJTrWRFm+5JDQTXXJgvh1GByCUl5oejehfnuu8hyRouxhXn/UCP5Hw\r\nMzU+mT3rldAAqwd+fJPsLhLnRPiVWfiXPfrA501mf/N6AbXOnjWWehMV9Pgq4pUk\r\nfnHtgPWnopuAkIoui+e6Ma6iGq4E191cqlmS/Pqka/6ILUdrAl0CAwEAAaOBoDCB\r\nnTAOBgNVHQ8BAf8EBAMCAQYwHQYDVR0OBBYEFBrGDErER2+o260r8PRWBqPtN1QM\r\nMDoGA1UdHwQzMDEwL6AtoCuGKWh0dHA6Ly9jcmwuZ2VvdHJ1c3QuY29tL2NybHMv\r\nc2VjdXJlY2EuY3JsMB8GA1UdIwQYMBaAFEjmaPkr0rKV10fYIyAQTzOYkJ/UMA8G\r\nA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQEFBQADgYEAExA4raRUpUiVRbAtN3LA\r\nn57Y748L+5CW0rYXeVHKs98Gfr206Qg/hKAMk5+zHKhsis8t7vmQEvD4OibXc4EO\r\nn8QxklnUKCVB9VXxyj2ZPdpkyNIYZCIyCQktHeMx+v3TR9dkqPld6oIn4k/SYSEk\r\nYR1UJj4UWWSwmNXzp8OurVA=\r\n-----END CERTIFICATE-----" };

        /// <summary>
        /// Initialize comes last, so any event raised while it runs already has a handler and sees
        /// the final URL and signature settings.
        /// </summary>
        public UpdateViewModel(IApplicationManager applicationManager, IUpdateManager updateManager, IDialogManager dialogManager, ConfigurationProvider config)
        {
            configurationProvider = config;
            this.applicationManager = applicationManager;
            this.dialogManager = dialogManager;
            this.updateManager = updateManager;
            // False means package signatures are checked rather than bypassed.
            this.updateManager.BypassSignatureCheck = false;
            // Read returns an object, so the cast throws InvalidCastException if the configured
            // value is not a string. A missing null value passes through as null.
            this.updateManager.ManifestUrl = (string) configurationProvider.Read("Console::SoftwareUpdate::ManifestLocation");
            this.updateManager.OverrideUrl = (string) configurationProvider.Read("Console::SoftwareUpdate::OverrideUrl");
            this.updateManager.OnStatusUpdate += UpdateManagerStatusUpdated;
            this.updateManager.InvalidPackageSignature += UpdateManagerInvalidPackageSignature;
            // A shutdown request from the updater closes the application, with this view model as
            // sender and empty arguments. The lambda cannot be unsubscribed later.
            this.updateManager.ShutdownRequested += (sender, e) => this.applicationManager.Shutdown(this, ApplicationShutdownEventArgs.Empty);
            // Set before Initialize, so the state is defined before the manager can report
            // anything.
            State = ViewModelOperationState.NoUpdateAvailable;
            this.updateManager.Initialize((string) config.Read("Console::SoftwareUpdate::ProductName"), certificates);


        }

        public ICommand SoftwareUpdateCommand
        {
            // A new command is built on every read, and each execution starts a download.
            get { return new RelayCommand(parameter => StartSoftwareUpdate()); }
        }

        public virtual bool HasUpdate
        {
            get
            {
                // Not cached: every binding read calls into the update manager.
                return updateManager.IsUpdateAvailable();
            }
        }

        /// <summary>
        /// The private setter means only this class can change the state.
        /// </summary>
        public virtual ViewModelOperationState State { get; private set; }

        public virtual double DownloadCompletionPercent { get; private set; }

        private void StartSoftwareUpdate()
        {
            updateManager.BeginDownloadUpdate();
        }
    }
}
