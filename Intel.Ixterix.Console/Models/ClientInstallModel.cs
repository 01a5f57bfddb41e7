namespace Intel.Ixterix.Console.Models
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Packaging;
    using System.Linq;
    using Intel.Ixterix.Common;
    using Intel.Ixterix.Common.Extensions;
    using Intel.Ixterix.ConfigurationProviders;
    using Intel.Ixterix.Logging;
    using Microsoft.VisualBasic.FileIO;
    using FileSystem = Microsoft.VisualBasic.FileIO.FileSystem;

    /// <summary>
    /// ClientInstallModel class
    /// </summary>
    public class ClientInstallModel : IClientInstallModel
    {
        /// <summary>
        /// BririRoArchiveFileName member
        /// </summary>
        private const string BririRoArchiveFileName = "BririroFiles.zip";

        /// <summary>
        /// provider member
        /// </summary>
        private readonly ConfigurationProvider provider;
        /// <summary>
        /// uncompressedDirectory member
        /// </summary>
        private readonly string uncompressedDirectory;
        /// <summary>
        /// compressedDirectory member
        /// </summary>
        private readonly string compressedDirectory;
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientInstallModel"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public ClientInstallModel(ConfigurationProvider provider)
        {
            this.provider = provider;
            this.uncompressedDirectory = this.provider["Console::ClientInstall::UncompressedDirectory"].ToString();
            this.compressedDirectory = this.provider["Console::ClientInstall::CompressedDirectory"].ToString();
        }

        /// <summary>
        /// Installs to directory.
        /// </summary>
        /// <param name="targetDirectory">The target directory.</param>
        /// <returns>A bool value</returns>
        public bool InstallToDirectory(string targetDirectory)
        {
            if (targetDirectory == null)
            {
                throw new ArgumentNullException("targetDirectory");
            }

            var uncompressedDir = new DirectoryInfo(this.uncompressedDirectory);
            var compressedDir = new DirectoryInfo(this.compressedDirectory);

            // The archive goes directly into the target directory; FileMode.Create replaces an
            // archive of the same name.
            string archive = Path.Combine(targetDirectory, BririRoArchiveFileName);
            Directory.CreateDirectory(targetDirectory);

            using (Package packageFile = Package.Open(archive, FileMode.Create))
            {
                // Contents of the compressed directory, including subdirectories, are packed at
                // the archive root, so location starts empty.
                AddDirectoryToPackageFile(packageFile, compressedDir, string.Empty);

                // Closing writes the package's parts and content-type data to disk before the
                // uncompressed copy begins.
                packageFile.Close();
            }

            try
            {
                var targetDir = new DirectoryInfo(targetDirectory);
                if (!targetDir.Exists)
                {
                    targetDir.Create();
                }

                // Only target files matching top-level files of the uncompressed directory are
                // removed first; files in its subdirectories are left for the copy to meet.
                foreach (FileInfo file in uncompressedDir.GetFiles())
                {
                    if (File.Exists(Path.Combine(targetDir.FullName, file.Name)))
                    {
                        File.Delete(Path.Combine(targetDir.FullName, file.Name));
                    }
                }

                // With AllDialogs the shell shows progress and error dialogs; a user cancel throws
                // OperationCanceledException, handled below as a false result. Other exceptions
                // propagate to the caller.
                FileSystem.CopyDirectory(uncompressedDir.FullName, targetDir.FullName, UIOption.AllDialogs, UICancelOption.ThrowException);

                return true;
            }
            catch (OperationCanceledException ocex)
            {
                LoggingManager.Logger.LogError(ocex, "Error occured while trying to copy files");

                return false;
            }
        }

        /// <summary>
        /// Canuses the directory.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <returns>Whether we can use a specific directory</returns>
        public CanUseDirectoryResponse CanUseDirectory(string directory)
        {
            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }

            var directoryToUse = new DirectoryInfo(directory);

            // A missing directory is created as a side effect, even if the later checks answer no.
            if (!directoryToUse.Exists)
            {
                LoggingManager.Logger.LogInformation("Creating directory " + directoryToUse.FullName + " as target for install file copy");

                try
                {
                    directoryToUse.Create();
                }
                catch (IOException)
                {
                    return CanUseDirectoryResponse.NoWritePermission;
                }
                catch (UnauthorizedAccessException)
                {
                    return CanUseDirectoryResponse.NoWritePermission;
                }
            }

            // Sum of the lengths of the files in the two source directories and their
            // subdirectories, e.g. 10 MB, 20 MB and 30 MB give 60 MB.
            ulong requiredspace = this.CalculateRequiredSpace();

            return CanUseDirectory(directoryToUse, requiredspace);
        }

        /// <summary>
        /// Adds the files of a directory and its subdirectories to the package.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <param name="directory">The directory.</param>
        /// <param name="location">The location inside the package.</param>
        private static void AddDirectoryToPackageFile(Package package, DirectoryInfo directory, string location)
        {
            // Recursive walk; location builds up per level, e.g. "" then "\bin" then "\bin\x86",
            // so a file a.dll in bin gets the relative URI ".\bin\a.dll".
            foreach (var file in directory.GetFiles("*", System.IO.SearchOption.TopDirectoryOnly))
            {
                var partUriDocument = PackUriHelper.CreatePartUri(new Uri("." + location + "\\" + file.Name, UriKind.Relative));
                // Parts get an empty content type and normal compression.
                var packagePart = package.CreatePart(partUriDocument, string.Empty, CompressionOption.Normal);

                using (var fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                {
                    // A null part is logged and skipped; the using block still releases the source
                    // file.
                    if (packagePart == null)
                    {
                        LoggingManager.Logger.LogWarning("Error copying file to Package, CreatePart for {0} resulted in a null", partUriDocument);
                        continue;
                    }

                    fileStream.CopyTo(packagePart.GetStream());
                }
            }

            foreach (var subDirectory in directory.GetDirectories("*", System.IO.SearchOption.TopDirectoryOnly))
            {
                // Recursion depth equals the nesting depth of the source tree.
                AddDirectoryToPackageFile(package, subDirectory, location + "\\" + subDirectory.Name);
            }
        }

        /// <summary>
        /// Can the inastalled use this directory.
        /// </summary>
        /// <param name="directoryInfo">The directory.</param>
        /// <param name="requiredspace">The requiredspace.</param>
        /// <returns>Whether we can use a specific directory</returns>
        private CanUseDirectoryResponse CanUseDirectory(DirectoryInfo directoryInfo, ulong requiredspace)
        {
            // Attempt to create a file in that directory, under a name no user file has.
            var testFile = new FileInfo(Path.Combine(directoryInfo.FullName, Path.GetRandomFileName()));

            try
            {
                using (var writer = testFile.CreateText())
                {
                    writer.Write(false);
                }

                testFile.Delete();
            }
            catch (IOException)
            {
                return CanUseDirectoryResponse.NoWritePermission;
            }
            catch (UnauthorizedAccessException)
            {
                return CanUseDirectoryResponse.NoWritePermission;
            }

            // Now get required diskspace and see if it the directory has the needed space.
            if (directoryInfo.GetFreeSpace() < requiredspace)
            {
                return CanUseDirectoryResponse.NotEnoughFreeSpace;
            }

            return CanUseDirectoryResponse.Yes;
        }

        /// <summary>
        /// Calculates the required space.
        /// </summary>
        /// <returns>A ulong value</returns>
        private ulong CalculateRequiredSpace()
        {
            var files = new List<FileInfo>();

            var uncompressedDir = new DirectoryInfo(this.uncompressedDirectory);
            files.AddRange(uncompressedDir.GetFiles("*", System.IO.SearchOption.AllDirectories));

            var compressedDir = new DirectoryInfo(this.compressedDirectory);
            files.AddRange(compressedDir.GetFiles("*", System.IO.SearchOption.AllDirectories));

            return this.CalculateRequiredSpace(files);
        }

        /// <summary>
        /// Calculates the required space.
        /// </summary>
        /// <param name="files">The files to search into.</param>
        /// <returns>A ulong value</returns>
        private ulong CalculateRequiredSpace(IEnumerable<FileInfo> files)
        {
            // An empty sequence gives 0; file lengths are summed as ulong.
            return files.Aggregate(0ul, (acc, file) => acc + (ulong)file.Length);
        }
    }
}
