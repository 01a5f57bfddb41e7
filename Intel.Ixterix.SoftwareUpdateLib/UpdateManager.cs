/*
 * Wraps a SoftwareUpdate behind IUpdateManager. Initialize reads the URLs and the bypass flag when
 * it builds the SoftwareUpdate, so those properties must be set before it, and it must run before
 * the check or the download. IsUpdateAvailable runs the check on the caller's thread.
 * BeginDownloadUpdate moves the download, the verification and the installer start to the thread
 * pool. Status events from SoftwareUpdate are passed on with this manager as sender.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Intel.Ixterix.Logging;

namespace Intel.Ixterix.SoftwareUpdateLib
{
    public interface IUpdateManager
    {
        bool BypassSignatureCheck { get; set; }

        string ManifestUrl { get; set; }

        /// <summary>
        /// When not empty, used instead of ManifestUrl.
        /// </summary>
        string OverrideUrl { get; set; }

        event EventHandler<UpdateStatusEventArgs> OnStatusUpdate;

        event EventHandler InvalidPackageSignature;

        event EventHandler ShutdownRequested;

        void Initialize(string productName, string[] certificates);

        bool IsUpdateAvailable();

        void BeginDownloadUpdate();
    }

    /// <summary>
    /// Runs a SoftwareUpdate for the product's own version: check the manifest, then download and
    /// verify the package, start it and ask the application to shut down.
    /// </summary>
    public class UpdateManager : IUpdateManager
    {
        private SoftwareUpdate softwareUpdate;

        public bool BypassSignatureCheck { get; set; }

        public string ManifestUrl { get; set; }

        public string OverrideUrl { get; set; }

        public event EventHandler<UpdateStatusEventArgs> OnStatusUpdate;

        public event EventHandler InvalidPackageSignature;

        public event EventHandler ShutdownRequested;

        /// <param name="certificates">PEM certificates, one of which the package's signer must chain to.</param>
        public void Initialize(string productName, string[] certificates)
        {
            var url = string.IsNullOrEmpty(OverrideUrl) ? ManifestUrl : OverrideUrl;
            // The work folder is IxterixUpdate under the temp path. The platform is x64 or x86 by
            // the operating system's bitness, not this process's.
            softwareUpdate = new SoftwareUpdate(Path.Combine(Path.GetTempPath(), "IxterixUpdate"), url, productName, new Version(VersionInformation.Version), CultureInfo.CurrentUICulture, Environment.Is64BitOperatingSystem ? "x64" : "x86");
            softwareUpdate.RequireDigitallySignedBinaries = !BypassSignatureCheck;
            foreach (var certificate in certificates)
            {
                // Each PEM text is handed over as its ASCII bytes.
                softwareUpdate.RequiredChainTrustCertificateData.Add(Encoding.ASCII.GetBytes(certificate));
            }

            softwareUpdate.StatusUpdate += SoftwareUpdateStatusUpdate;
        }

        public bool IsUpdateAvailable()
        {
            return softwareUpdate.RunUpdateCheck();
        }

        public void BeginDownloadUpdate()
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                Process installer;
                // Short-circuits: the installer starts only after a successful download and
                // verification. ShutdownRequested is raised on the pool thread, and only when the
                // installer started.
                if (softwareUpdate.DownloadAndVerifyUpdate() && softwareUpdate.InvokeInstaller(out installer))
                {
                    Raise(ShutdownRequested);
                }
            });
        }

        private void SoftwareUpdateStatusUpdate(object sender, UpdateStatusEventArgs e)
        {
            // The delegate is copied first, so an unsubscribe between the null check and the call
            // can't leave it null.
            EventHandler<UpdateStatusEventArgs> handler = OnStatusUpdate;
            if (handler != null)
                handler(this, e);

            // Comes after the forwarded status, so subscribers see InvalidSignature there before
            // this event.
            if (e.Status == SoftwareUpdateStatus.InvalidSignature)
                Raise(InvalidPackageSignature);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
