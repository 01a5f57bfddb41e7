/*
 * Windows Installer custom actions that the installer calls with a session. DecompressZip reads a
 * package path and destination folder from the action's data, logs each character code of the
 * path, and writes every part the packaging API returns into files under the destination, copied
 * through CopyStream. GetBririroServerCredentials reads two Base64 values from a configuration
 * file named by a session property and stores their decoded text back as session properties.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;

namespace SelveTra
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult DecompressZip(Session session)
        {
            session.Log("CA DecompressZip: Begin DecompressZip");

            // Both inputs come from CustomActionData, the single string the installer hands a
            // deferred action, not from ordinary session properties.
            string zipSourceFile = session.CustomActionData["ZipSourceFile"];
            session.Log("CA DecompressZip: ZipSourceFile: {0}", zipSourceFile);

            string zipDestinationDirectory = session.CustomActionData["ZipDestinationDirectory"];
            session.Log("CA DecompressZip: ZipDestinationDirectory: {0}", zipDestinationDirectory);

            if (string.IsNullOrEmpty(zipSourceFile))
            {
                session.Log("CA DecompressZip: ZipSourceFile parameter not defined");
                return ActionResult.Failure;
            }

            if (string.IsNullOrEmpty(zipDestinationDirectory))
            {
                session.Log("CA DecompressZip: ZipDestinationDirectory parameter not defined");
                return ActionResult.Failure;
            }

            session.Log("CA DecompressZip: ZipSourceFile: {0}", zipSourceFile);
            session.Log("CA DecompressZip: ZipDestinationDirectory: {0}", zipDestinationDirectory);

            // Each character becomes its decimal code plus a space, so "C:" logs as "67 58 ",
            // which shows invisible or look-alike characters in the path.
            string charCodes = string.Empty;
            for (int i = 0; i < zipSourceFile.Length; i++)
            {
                charCodes = charCodes + (int)zipSourceFile[i];
                charCodes += " ";
            }
            session.Log("CA DecompressZip: Int Vals: --{0}--", charCodes);

            FileInfo file = new FileInfo(zipSourceFile);
            string fileName = file.Name;
            session.Log("CA DecompressZip: file.Name {0}", fileName);
            string fileDirectory = file.DirectoryName;
            session.Log("CA DecompressZip: file.DirectoryName {0}", fileDirectory);
            string fileFullName = file.FullName;
            session.Log("CA DecompressZip: file.FullName {0}", fileFullName);

            // Only the source's existence is checked; a destination folder that is missing is
            // created part by part below.
            if (!file.Exists)
            {
                session.Log("CA DecompressZip: Source file {0} does not exist", zipSourceFile);
                return ActionResult.Failure;
            }

            using (Package zip = Package.Open(file.FullName, FileMode.Open, FileAccess.Read))
            {
                foreach (PackagePart part in zip.GetParts())
                {
                    // Part URIs begin with "/", so dropping the first character keeps Path.Combine
                    // from treating the name as rooted: "/bin/a.dll" with destination "D:\Out"
                    // gives "D:\Out\bin/a.dll".
                    FileInfo decompressedfile = new FileInfo(Path.Combine(zipDestinationDirectory, part.Uri.ToString().Substring(1)));

                    session.Log("CA DecompressZip: Decompressing {0} to {1}", part.Uri.ToString(), decompressedfile.FullName);

                    // Creates every missing parent folder of the target, and does nothing if it
                    // already exists.
                    decompressedfile.Directory.Create();

                    // FileInfo.Create truncates any file already at the target, so a reinstall
                    // overwrites earlier output.
                    using (var targetfileStream = decompressedfile.Create())
                    {
                        CopyStream(part.GetStream(), targetfileStream);
                    }
                }
            }

            session.Log("CA DecompressZip: End DecompressZip");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult GetBririroServerCredentials(Session session)
        {
            // Starts as success and only ever flips to failure, so both branches still reach the
            // closing log line.
            ActionResult result = ActionResult.Success;
            session.Log("Getting backup configuration values");

            string filePath = session["CONFIGURATION_FILE"];
                        
            // File.Exists returns false for a null or empty path, so an unset property also takes
            // the failure branch.
            if (!File.Exists(filePath)) 
            {
                result = ActionResult.Failure;
                session.Log("Configuration file not present: {0}", filePath);
            }
            else
            {
                try
                {
                    Intel.Ixterix.ConfigurationProviders.LocalStorageProvider localStorageProvider =
                        new Intel.Ixterix.ConfigurationProviders.LocalStorageProvider(filePath);
                    // FromBase64String throws on malformed text and the cast throws on a
                    // non-string value, and both land in the catch; SYSTEM_ID may already be set
                    // if only the password fails.
                    session["SYSTEM_ID"] = Encoding.UTF8.GetString(
                                                    Convert.FromBase64String(
                                                        (string)localStorageProvider["SystemIdentifier"]));
                    session["SYSTEM_PASSWORD"] = Encoding.UTF8.GetString(
                                                    Convert.FromBase64String(
                                                        (string)localStorageProvider["SystemPassword"]));
                }
                catch (Exception ex)
                {
                    result = ActionResult.Failure;
                    // Formats the whole exception, including its stack trace, into the installer
                    // log.
                    session.Log("Failed to read configuration values from file: {0}", ex);
                }
            }

            session.Log("End getting backup configuration values");

            return result;
        }

        private static void CopyStream(Stream source, Stream target)
        {
            // Reads in 4096-byte chunks; Read returns 0 only at end of stream, and writing
            // bytesRead rather than bufSize keeps the last partial chunk from being padded.
            const int bufSize = 0x1000;
            byte[] buf = new byte[bufSize];
            int bytesRead = 0;
            while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
                target.Write(buf, 0, bytesRead);
        }
    }
}
