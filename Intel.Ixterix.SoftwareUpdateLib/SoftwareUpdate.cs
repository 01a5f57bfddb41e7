/*
 * Checks a remote manifest for a newer build of one product, downloads the package for the
 * best-matching language, verifies its signature and trust chain, and launches it as an installer.
 * Callers use it in order: RunUpdateCheck stores the chosen manifest entry and language key,
 * DownloadAndVerifyUpdate reads both to fetch and verify the file, and InvokeInstaller re-verifies
 * the saved file and starts it. The three stages share manifest, path and language state under one
 * lock object. Every outcome, including failures, is also reported to subscribers through the
 * StatusUpdate event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using System.Linq;
using Intel.Ixterix.Logging;
using Intel.Ixterix.SoftwareUpdateLib.TrustVerification;

namespace Intel.Ixterix.SoftwareUpdateLib
{
    /// <summary>
    /// Callers must follow the check, download, invoke order, because each stage only reads the
    /// state the previous stage left behind.
    /// </summary>
    public class SoftwareUpdate : IDisposable
    {
        #region Private properties

        /// <summary>
        /// Entry chosen by the last update check; it stays null when no newer matching update was
        /// found or the check failed.
        /// </summary>
        private UpdateManifest availableUpdateManifest = null;
        /// <summary>
        /// Entry whose package is downloaded and verified, or being downloaded; InvokeInstaller
        /// refuses to run while this is null.
        /// </summary>
        private UpdateManifest readyUpdateManifest = null;
        /// <summary>
        /// Full path of the verified package on disk; it is set only after verification succeeds.
        /// </summary>
        private string readyUpdatePath = null;

        private readonly string manifestUrl;
        private string productName;
        private Version currentProductVersion;
        /// <summary>
        /// Starts true in the constructor, so signature and trust-chain checks run unless a caller
        /// turns them off.
        /// </summary>
        private bool requireDigitallySigned;
        private readonly string tempPath;
        /// <summary>
        /// Kept as a field so that CancelDownload can reach the download currently running; each
        /// new download disposes and replaces it.
        /// </summary>
        private WebDownload webDownloader;
        private CultureInfo language;
        /// <summary>
        /// Download-location key picked by GetClosestLanguageMatch during the update check and used
        /// as the lookup key when downloading; it is empty until a check finds a match.
        /// </summary>
        private string languageMatch;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Future Extensibility (pulled source from original SoftwareUpdateLib)")]
        private string platform;

        /// <summary>
        /// Certificates that the signer's chain is checked against; callers fill it through
        /// RequiredChainTrustCertificateData.
        /// </summary>
        private readonly List<byte[]> trustedCertificateData = new List<byte[]>();
        /// <summary>
        /// Guards the shared state; the public stages and verification all take it, and nested
        /// locking from the same thread is allowed because Monitor locks are reentrant.
        /// </summary>
        private object synchLock = new object();
        #endregion
        #region Events

        /// <summary>
        /// Raised synchronously on the calling thread, and in most paths while the lock is held, so
        /// handlers run before the calling stage continues.
        /// </summary>
        public event EventHandler<UpdateStatusEventArgs> StatusUpdate;
        #endregion

        /// <summary>
        /// Every string argument must be non-empty and currentVersion non-null, or construction
        /// fails before any field is set; a null language becomes the "en" culture.
        /// </summary>
        public SoftwareUpdate(string tempFilePath, string manifestUrl, string productName, Version currentVersion, CultureInfo language, string platform)
        {
            if (string.IsNullOrEmpty(manifestUrl))
                throw new ArgumentException("A manifest URL must be defined", "manifestUrl");

            if (string.IsNullOrEmpty(productName))
                throw new ArgumentException("A product name must be defined", "productName");

            if (string.IsNullOrEmpty(tempFilePath))
                throw new ArgumentException("A temporary path must be provided", "tempFilePath");

            if (currentVersion == null)
                throw new ArgumentNullException("currentVersion");

            if (string.IsNullOrEmpty(platform))
                throw new ArgumentException("A platform type must be provided", "platform");

            if (language == null)
                this.language = new CultureInfo("en");
            else
                this.language = language;

            this.manifestUrl = manifestUrl;
            this.productName = productName;
            this.currentProductVersion = currentVersion;
            // Signature checking is on by default and has to be turned off explicitly.
            requireDigitallySigned = true;
            this.tempPath = tempFilePath;
            this.platform = platform;
            // Empty means no language has been chosen yet, so a download before a successful check
            // finds no location.
            languageMatch = string.Empty;
        }

        #region Public methods
        /// <summary>
        /// Returns the version of the update available if the last update check returned successful
        /// </summary>
        public Version UpdateVersion { get; private set; }

        /// <summary>
        /// Returns a list of trusted certificate data that is used to verify that the update file is signed with
        /// a a chain of trust containing a certificate from this list.
        /// </summary>
        public IList<byte[]> RequiredChainTrustCertificateData
        {
            get
            {
                lock (synchLock)
                {
                    // Returns the same list instance that verification reads, not a copy, so
                    // certificates a caller adds here are used by the next verification.
                    return trustedCertificateData;
                }
            }
        }

        /// <summary>
        /// If true (by default), the downloaded update will be verified via a PKI for validitiy.
        /// </summary>
        public bool RequireDigitallySignedBinaries
        {
            get
            {
                lock (synchLock)
                {
                    return requireDigitallySigned;
                }
            }
            set
            {
                lock (synchLock)
                {
                    requireDigitallySigned = value;
                }
            }
        }

        /// <summary>
        /// Cancels any registered web downloads in progress
        /// </summary>
        public void CancelDownload()
        {
            // Does not take the lock, so a cancel from another thread is not blocked while
            // DownloadAndVerifyUpdate holds the lock waiting in JoinDownload.
            if (webDownloader != null)
            {
                webDownloader.CancelDownload();
            }
        }

        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", Justification = "Verification performed on application being run")]
        public bool InvokeInstaller(out Process invokedProcess)
        {
            // The out value is set first so that it is null on every false return.
            invokedProcess = null;
            lock (synchLock)
            {
                //make sure we have a system ready for launch, and the release candidate exists on disk
                if (readyUpdateManifest == null || string.IsNullOrEmpty(readyUpdatePath))
                {
                    // Nothing has been downloaded and verified yet, so there is nothing to launch.
                    return false;
                }

                //ensure the file path exists
                if (!File.Exists(readyUpdatePath))
                {
                    // The package disappeared after verification; clearing the ready state below
                    // forces a fresh download next time.
                    Trace.TraceError("Provided update file {0} does not exist", readyUpdatePath);
                    OnStatusUpdate(new UpdateStatusEventArgs { Status = SoftwareUpdateStatus.Error });
                    readyUpdateManifest = null; //trigger the code path for download an recheck
                    readyUpdatePath = null;
                    return false;
                }

                OnStatusUpdate(SoftwareUpdateStatus.VerifyingUpdate, readyUpdateManifest, true);

                try
                {
                    // The file stays open for reading, with only read sharing allowed, through
                    // both verification and launch, so other handles cannot open it for writing
                    // between the check and the start.
                    using (var updateFile = new FileStream(readyUpdatePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // The package is verified again at launch time, since the file on disk may
                        // have changed after the download-time check.
                        bool verified = ValidateAvailableUpdate(updateFile);
                        if (!verified)
                        {
                            OnStatusUpdate(new UpdateStatusEventArgs { Status = SoftwareUpdateStatus.Error });
                            Trace.TraceError("Software update failed verification during update invocation");
                            return false;
                        }

                        OnStatusUpdate(SoftwareUpdateStatus.StartingUpdateProcess, readyUpdateManifest, true);

                        // The manifest's install parameters are passed as the installer's
                        // command-line arguments.
                        var process = Process.Start(readyUpdatePath, readyUpdateManifest.InstallParameters);
                        invokedProcess = process;
                        Trace.TraceInformation("Update process started. PID = {0}, Updater = {1}", process.Id, readyUpdatePath);
                    }
                }
                catch (System.ComponentModel.Win32Exception w32Exception)
                {
                    // Failures to start the process are reported as a generic Error status, the
                    // same as other exceptions.
                    Trace.TraceError("Exception caught during update, Win32 Exception: {0}", w32Exception);
                    OnStatusUpdate(new UpdateStatusEventArgs { Status = SoftwareUpdateStatus.Error });
                    return false;
                }
                catch (Exception e)
                {
                    Trace.TraceError("Exception caught during update invocation - {0}", e);
                    OnStatusUpdate(new UpdateStatusEventArgs { Status = SoftwareUpdateStatus.Error });
                    return false;
                }

                // True means the installer process was started, not that the installation
                // succeeded.
                return true;
            }
        }

        /// <summary>
        /// Needs a prior successful RunUpdateCheck, because both the manifest entry and the
        /// language key come from it. Returns true only when the package is downloaded, renamed and
        /// verified.
        /// </summary>
        public bool DownloadAndVerifyUpdate()
        {
            lock (synchLock)
            {
                if (availableUpdateManifest != null && availableUpdateManifest.DownloadLocations != null)
                {
                    try
                    {
                        // Reports zero progress before any bytes arrive, so listeners see the
                        // download begin.
                        OnStatusUpdateDownloadUpdate(availableUpdateManifest, true, 0.0M, 0, AcquireStatus.Downloading);

                        // Set before verification because ValidateAvailableUpdate rejects
                        // everything while readyUpdateManifest is null.
                        readyUpdateManifest = availableUpdateManifest;

                        //make sure our destination directory exists
                        Directory.CreateDirectory(tempPath);

                        //find correct localization match
                        Uri downloadLocation = null;
                        // The location is looked up with the language key stored by the last
                        // update check; a missing key skips the download and ends in
                        // DownloadError.
                        bool downloadLocationMatchFound = availableUpdateManifest.DownloadLocations.TryGetValue(languageMatch, out downloadLocation);

                        if (downloadLocationMatchFound && (downloadLocation != null))
                        {
                            // Downloads to a temporary name first, for example a LocalPath of
                            // /files/Setup.exe gives tempPath\Setup.temp, so a partial download
                            // never sits under the final name.
                            var fileName = Path.Combine(tempPath, Path.GetFileNameWithoutExtension(downloadLocation.LocalPath)) + ".temp";
                            AcquireStatus result = AcquireStatus.Error;
                            // FileMode.Create truncates any leftover temporary file from an
                            // earlier attempt.
                            using (var downloadFile = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                //perform the download
                                if (webDownloader != null)
                                {
                                    // The previous downloader is disposed before being replaced,
                                    // so at most one is kept.
                                    webDownloader.Dispose();
                                }

                                webDownloader = new WebDownload(downloadLocation.OriginalString, downloadFile);
                                // Forwards the downloader's progress to StatusUpdate; only
                                // Downloading and Error statuses produce events there.
                                webDownloader.AcquireStatusUpdate += delegate (object send, AcquireStatusUpdateEventArgs args) { OnStatusUpdateDownloadUpdate(availableUpdateManifest, args.Indeterminate, args.PercentageComplete, args.DownloadRate, args.Status); };
                                webDownloader.AsyncBeginDownload();
                                // Blocks until the transfer finishes, is cancelled or fails; the
                                // lock is held throughout.
                                result = webDownloader.JoinDownload();
                            }

                            //check if download was cancelled, if so just skip the rest of this
                            if (webDownloader.DownloadCancelled)
                            {
                                // A cancelled download clears the ready state and removes the
                                // partial file without raising any status event.
                                readyUpdateManifest = null;
                                readyUpdatePath = null;
                                File.Delete(fileName);
                                return false;
                            }

                            //cleanup and rename only the file name, not the path...
                            var destination = Path.Combine(tempPath, Path.GetFileName(downloadLocation.LocalPath));
                            // An older copy under the final name is removed first, because
                            // File.Move fails when the destination already exists.
                            if (File.Exists(destination))
                            {
                                File.Delete(destination);
                            }

                            // The file is renamed even when the download did not complete, and is
                            // then deleted below unless it verifies.
                            File.Move(fileName, destination);

                            //perform verification
                            using (var updateFile = new FileStream(destination, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                // Only a completed download is verified; any other result falls
                                // through to deletion and a DownloadError.
                                if (result == AcquireStatus.Completed)
                                {
                                    OnStatusUpdate(SoftwareUpdateStatus.VerifyingUpdate, availableUpdateManifest, true);
                                    bool verified = ValidateAvailableUpdate(updateFile);
                                    if (verified)
                                    {
                                        // The path is recorded only after verification succeeds,
                                        // which is what InvokeInstaller later checks for.
                                        readyUpdatePath = destination;
                                        OnStatusUpdate(SoftwareUpdateStatus.UpdateReadyForInstall, readyUpdateManifest, false);
                                        return true;
                                    }
                                    else
                                    {
                                        // A verification failure is reported as InvalidSignature,
                                        // followed by the DownloadError raised after the file is
                                        // deleted.
                                        OnStatusUpdate(new UpdateStatusEventArgs { Status = SoftwareUpdateStatus.InvalidSignature });
                                    }
                                }
                            }
                            File.Delete(destination);
                        }
                        // Reached on every non-success path inside the try block, so a
                        // half-prepared manifest is never left ready.
                        readyUpdateManifest = null;
                        OnStatusUpdate(SoftwareUpdateStatus.DownloadError, availableUpdateManifest, false);
                        return false;
                    }
                    catch (Exception e)
                    {
                        // An exception falls through to the final DownloadError event below, so
                        // listeners see both Error and DownloadError.
                        Trace.TraceError("Exception caught during update download / verification - {0}", e);
                        OnStatusUpdate(new UpdateStatusEventArgs { Status = SoftwareUpdateStatus.Error });
                        readyUpdateManifest = null;
                        readyUpdatePath = null;
                    }
                }

                // if we have reached this point then something above has failed
                OnStatusUpdate(new UpdateStatusEventArgs { Status = SoftwareUpdateStatus.DownloadError, Indeterminate = false, DownloadCompletionPercentage = 0.0M, DownloadRate = 0, UpdateDate = DateTime.Now });
                // Also reached when there is no available manifest or it has no download
                // locations.
                return false;
            }
        }

        /// <summary>
        /// Replaces the previously stored manifest on every call, even with null when the check
        /// fails. UpdateVersion keeps its last value when nothing newer is found.
        /// </summary>
        public bool RunUpdateCheck()
        {
            lock (synchLock)
            {
                availableUpdateManifest = CheckUpdateAvailable();

                if (availableUpdateManifest != null && availableUpdateManifest.UpdateVersion != null)
                {
                    UpdateVersion = availableUpdateManifest.UpdateVersion;
                }

                // True means a newer version with a usable language was found.
                return availableUpdateManifest != null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only managed cleanup happens here; it releases the manifests and the active downloader.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                availableUpdateManifest = null;
                readyUpdateManifest = null;

                if (webDownloader != null)
                {
                    webDownloader.Dispose();
                }
            }
        }

        #endregion
        #region Verification

        /// <summary>
        /// Stream position is left as the caller provides it; both callers pass a freshly opened
        /// stream. Fails closed: an exception while setting up verification returns false.
        /// </summary>
        private bool ValidateAvailableUpdate(FileStream updateFile)
        {
            lock (synchLock)
            {
                //max for sanity sake...
                if (readyUpdateManifest == null)
                {
                    // Without a ready manifest nothing is considered valid, whatever the file
                    // contains.
                    return false;
                }

                // With signing disabled every file passes, even one with no signature at all.
                if (!requireDigitallySigned)
                {
                    return true;
                }

                SoftwareTrustVerification trustVerification = null;

                //initialize the needed CSP and return false on an exception
                try
                {
                    // Built from the live certificate list, so any certificates added before this
                    // call are included.
                    trustVerification = new SoftwareTrustVerification(this.trustedCertificateData);
                }
                catch (Exception e)
                {
                    Trace.TraceError("Exception caught initializing trust verification library: {0}", e);
                    return false;
                }

                //perform the digital signature verification
                if (!trustVerification.VerifyFileSignature(updateFile))
                {
                    // The signature is checked first and must pass before the trust chain is
                    // checked.
                    return false;
                }

                // The signer must chain to one of the trusted certificates, so with none configured
                // no package passes.
                if (!trustVerification.VerifyFileTrustChain(updateFile))
                {
                    return false;
                }
                
                return true;
            }
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Downloads the manifest into memory, parses it, and returns the first entry for this
        /// product that is newer than the current version and has a usable language. Returns null
        /// on no update, download failure or any exception, raising a matching status event.
        /// </summary>
        private UpdateManifest CheckUpdateAvailable()
        {
            //notify the UI of our check
            UpdateManifest availableUpdate = null;

            try
            {
                // Indeterminate is set because the size of the manifest download is not known up
                // front.
                OnStatusUpdate(new UpdateStatusEventArgs { Status = SoftwareUpdateStatus.CheckingForUpdates, Indeterminate = true });

                // The whole manifest is held in memory, which the parser then reads from the
                // start.
                using (var updateStream = new MemoryStream())
                {
                    //acquire the signed manifest
                    var manifestDownloader = new WebDownload(manifestUrl, updateStream); //if we ever support encrypted manifests, we will want to pass in a trusted CSP here for verification
                    // Started asynchronously but joined immediately, so the check is effectively
                    // synchronous.
                    manifestDownloader.AsyncBeginDownload();

                    var result = manifestDownloader.JoinDownload();
                    manifestDownloader.Dispose();
                    // Any result other than Completed, including cancellation, counts as a
                    // manifest error.
                    if (result != AcquireStatus.Completed)
                    {
                        OnStatusUpdate(new UpdateStatusEventArgs { Status = SoftwareUpdateStatus.ManifestError });
                        return null;
                    }

                    //reset our stream...
                    updateStream.Seek(0, SeekOrigin.Begin);

                    //process the manifest
                    var availableDownloads = UpdateManifest.ProcessManifestFile(updateStream);

                    //find update version and platform relevant to our product
                    foreach (var update in availableDownloads.Where(v => v.ProductName == productName))
                    {
                        //check local version against our last version
                        LoggingManager.Logger.LogInformation("Current Product Version: " + currentProductVersion.ToString());
                        LoggingManager.Logger.LogInformation("Manifest Version: " + update.UpdateVersion.ToString());
                        // Version comparison works component by component, for example 1.2.0 <
                        // 1.3.0 qualifies while an equal version does not. The first qualifying
                        // entry in manifest order is taken, not necessarily the highest.
                        if (currentProductVersion < update.UpdateVersion)
                        {
                            // Stored on the instance so the later download uses the same key; a
                            // newer entry with no usable language is skipped and the search
                            // continues.
                            languageMatch = GetClosestLanguageMatch(update);
                            if (!string.IsNullOrEmpty(languageMatch))
                            {
                                OnStatusUpdate(SoftwareUpdateStatus.UpdateAvailable, update, false);
                                availableUpdate = update;
                                break;
                            }
                        }
                    }
                }

                // Raised only when nothing qualified; a found update already raised
                // UpdateAvailable inside the loop.
                if (availableUpdate == null || string.IsNullOrEmpty(languageMatch))
                {
                    OnStatusUpdate(new UpdateStatusEventArgs { Status = SoftwareUpdateStatus.NoUpdateAvailable });
                }
            }
            catch (Exception e)
            {
                // Parsing errors and missing fields end up here and are reported as ManifestError,
                // not NoUpdateAvailable.
                Trace.TraceError("Caught exception during update check - {0}", e);
                OnStatusUpdate(new UpdateStatusEventArgs { Status = SoftwareUpdateStatus.ManifestError });
                return null;
            }

            return availableUpdate;
        }

        /// <summary>
        /// Returns the first manifest key that matches, searching from most to least specific. For
        /// language "fr-CA" it tries "fr-CA", then the parent "fr", then the console fallback
        /// culture, then "en", then "en-US", and returns an empty string if none is listed.
        /// </summary>
        private string GetClosestLanguageMatch(UpdateManifest manifest)
        {
            Trace.TraceInformation("Looking for a language match for {0}", language.Name);
            // The invariant culture has an empty name, so in that case only the English defaults
            // are tried.
            if (!string.IsNullOrEmpty(language.Name))
            {
                // Direct comparison of current and target language names
                if (LanguageMatchAvailable(ref manifest, language.Name))
                {
                    return language.Name;
                }

                // Going up the chain of CultureInfo.Parent
                CultureInfo currentLanguage = language.Parent;
                // The loop stops at the invariant culture, whose name is empty and which is the
                // root of every parent chain.
                while (currentLanguage != null && !string.IsNullOrEmpty(currentLanguage.Name))
                {
                    if (LanguageMatchAvailable(ref manifest, currentLanguage.Name))
                    {
                        return currentLanguage.Name;
                    }
                    currentLanguage = currentLanguage.Parent;
                }

                // Check for the fallback language from the user's console UI culture
                CultureInfo fallbackLanguage = language.GetConsoleFallbackUICulture();
                // GetConsoleFallbackUICulture supplies a culture that console output can display,
                // tried after the parent chain.
                if (fallbackLanguage != null && !string.IsNullOrEmpty(fallbackLanguage.Name) && LanguageMatchAvailable(ref manifest, fallbackLanguage.Name))
                {
                    return fallbackLanguage.Name;
                }
            }

            // Check for and return the default English language name
            if (LanguageMatchAvailable(ref manifest, "en"))
            {
                // The English defaults are the last resort before returning an empty string.
                Trace.TraceInformation("Could not find appropriate language match. Using default english update.");
                return "en";
            }

            // Check for and return the default US English language name
            if (LanguageMatchAvailable(ref manifest, "en-US"))
            {
                Trace.TraceInformation("Could not find appropriate language match. Using default US english update.");
                return "en-US";
            }

            // We didn't find a language match or a default language
            Trace.TraceError("Could not find appropriate language match. No default language update available.");
            return string.Empty;
        }

        /// <summary>
        /// The ref modifier does not change anything here; the manifest is only read.
        /// </summary>
        private bool LanguageMatchAvailable(ref UpdateManifest manifest, string requestedlanguage)
        {
            if (manifest != null && manifest.DownloadLocations != null)
            {
                foreach (string language in manifest.DownloadLocations.Keys)
                {
                    // Comparison ignores case under the configured culture, so "EN-us" matches
                    // "en-US"; the requested name, not the manifest's key, is what the caller
                    // returns.
                    if (string.Compare(requestedlanguage, language, this.language, CompareOptions.IgnoreCase) == 0)
                    {
                        Trace.TraceInformation("Language match found for {0}", requestedlanguage);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps downloader progress to update statuses; statuses other than Downloading and Error
        /// raise no event.
        /// </summary>
        private void OnStatusUpdateDownloadUpdate(UpdateManifest availableUpdate, bool indeterminateProgress, decimal progressPctg, uint downloadRate, AcquireStatus status)
        {
            if (status == AcquireStatus.Downloading)
            {
                OnStatusUpdate(new UpdateStatusEventArgs
                {
                    Status = SoftwareUpdateStatus.DownloadingUpdate,
                    UpdateDate = availableUpdate.PublishDate,
                    UpdateVersion = availableUpdate.UpdateVersion,
                    Indeterminate = indeterminateProgress,
                    DownloadCompletionPercentage = progressPctg,
                    DownloadRate = downloadRate
                });
            }
            else if (status == AcquireStatus.Error)
            {
                // Carries the same progress values as the Downloading case, so listeners can show
                // how far a download got before failing.
                OnStatusUpdate(new UpdateStatusEventArgs
                {
                    Status = SoftwareUpdateStatus.DownloadError,
                    UpdateDate = availableUpdate.PublishDate,
                    UpdateVersion = availableUpdate.UpdateVersion,
                    Indeterminate = indeterminateProgress,
                    DownloadCompletionPercentage = progressPctg,
                    DownloadRate = downloadRate
                });
            }
        }

        /// <summary>
        /// Fills the version and publish date from the manifest entry, so the entry passed in must
        /// not be null.
        /// </summary>
        private void OnStatusUpdate(SoftwareUpdateStatus status, UpdateManifest availableUpdate, bool indeterminateProgress)
        {
            OnStatusUpdate(new UpdateStatusEventArgs
            {
                Status = status,
                UpdateVersion = availableUpdate.UpdateVersion,
                UpdateDate = availableUpdate.PublishDate,
                Indeterminate = indeterminateProgress
            });
        }

        //invoke callers
        private void OnStatusUpdate(UpdateStatusEventArgs args)
        {
            // Copying the delegate to a local first means a subscriber removed on another thread
            // cannot null it between the check and the call.
            EventHandler<UpdateStatusEventArgs> handler = StatusUpdate;
            if (handler != null)
                handler(this, args);
        }

        #endregion
    }
}
