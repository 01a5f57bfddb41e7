/*
 * Runs the installer's custom actions against temp files, with each Session backed by a
 * dictionary. The action reads its input properties from that dictionary and writes its outputs
 * back to it. DecompressZip takes a package's source and destination from CustomActionData.
 * GetBririroServerCredentials reads the settings file named by CONFIGURATION_FILE and writes the
 * decoded values to SYSTEM_ID and SYSTEM_PASSWORD.
 */
namespace Intel.Ixterix.Tests.Installer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Packaging;

    using Microsoft.Deployment.WindowsInstaller;

    using SelveTra;

    using Xunit;

    public class CustomActionsTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own new random folder.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        [Fact]
        public void DecompressZipUnpacksEveryPartToItsRelativePath()
        {
            string zip = Path.Combine(this.folder, "BririroFiles.zip");
            using (var package = Package.Open(zip, FileMode.Create))
            {
                // Each part's text is its own name, so reading a file back checks both where it
                // landed and which part it came from.
                foreach (string name in new[] { "/setup.txt", "/docs/readme.txt" })
                {
                    using (var writer = new StreamWriter(package.CreatePart(new Uri(name, UriKind.Relative), "text/plain").GetStream()))
                    {
                        writer.Write(name);
                    }
                }
            }

            string target = Path.Combine(this.folder, "out");
            // CustomActionData holds key=value pairs separated by semicolons.
            var properties = new Dictionary<string, string> { { "CustomActionData", "ZipSourceFile=" + zip + ";ZipDestinationDirectory=" + target } };
            Assert.Equal(ActionResult.Success, CustomActions.DecompressZip(new Session(properties)));
            Assert.Equal("/setup.txt", File.ReadAllText(Path.Combine(target, "setup.txt")));
            Assert.Equal("/docs/readme.txt", File.ReadAllText(Path.Combine(target, "docs", "readme.txt")));
        }

        /// <summary>
        /// The first case names a zip that does not exist. The second names a directory as the
        /// source and gives an empty destination.
        /// </summary>
        [Theory]
        [InlineData("ZipSourceFile=/no/such.zip;ZipDestinationDirectory=/tmp")]
        [InlineData("ZipSourceFile=/tmp;ZipDestinationDirectory=")]
        public void DecompressZipFailsWithoutSourceFileOrDestination(string data)
        {
            var properties = new Dictionary<string, string> { { "CustomActionData", data } };
            Assert.Equal(ActionResult.Failure, CustomActions.DecompressZip(new Session(properties)));
        }

        [Fact]
        public void GetBririroServerCredentialsDecodesTheSettingsFile()
        {
            string file = Path.Combine(this.folder, "ServerSetupValues.dat");
            // Each line has the form Name = value, with the value base64 encoded; the asserts
            // below give the decoded text expected.
            File.WriteAllLines(file, new[] { "SystemIdentifier = c2VydmVyLTE=", "SystemPassword = cMOkc3M=" });
            var properties = new Dictionary<string, string> { { "CONFIGURATION_FILE", file } };
            Assert.Equal(ActionResult.Success, CustomActions.GetBririroServerCredentials(new Session(properties)));
            Assert.Equal("server-1", properties["SYSTEM_ID"]);
            Assert.Equal("päss", properties["SYSTEM_PASSWORD"]);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("SystemIdentifier = not base64!")]
        public void GetBririroServerCredentialsFailsOnMissingFileOrBadValue(string line)
        {
            string file = Path.Combine(this.folder, "ServerSetupValues.dat");
            // In the null case no file is written, and because the folder is new for this test,
            // CONFIGURATION_FILE names a file that does not exist.
            if (line != null)
            {
                File.WriteAllLines(file, new[] { line, "SystemPassword = cMOkc3M=" });
            }

            var properties = new Dictionary<string, string> { { "CONFIGURATION_FILE", file } };
            Assert.Equal(ActionResult.Failure, CustomActions.GetBririroServerCredentials(new Session(properties)));
            // A failed read leaves no SYSTEM_ID behind.
            Assert.False(properties.ContainsKey("SYSTEM_ID"));
        }
    }
}
