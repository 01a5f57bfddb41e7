/*
 * Tests ClientInstallModel, which checks whether a target folder can be used and then installs the
 * client setup into it. The constructor builds a temporary folder holding the setup files as
 * installed and the files to be packed, and points the model's two settings at them.
 * InstallToDirectory copies the setup tree and packs the other folder into BririroFiles.zip. The
 * tests cover a new folder, a folder with a user file, a path that cannot be made and files larger
 * than the free space.
 */
namespace Intel.Ixterix.Tests.Console
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Packaging;
    using System.Linq;

    using Intel.Ixterix.ConfigurationProviders;
    using Intel.Ixterix.Console.Models;

    using Xunit;

    public class ClientInstallModelTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly ClientInstallModel model;

        public ClientInstallModelTests()
        {
            // The client setup as installed: its files, and the files packed into BririroFiles.zip.
            Directory.CreateDirectory(Path.Combine(this.folder, "setup", "bin"));
            File.WriteAllText(Path.Combine(this.folder, "setup", "setup.exe"), "setup");
            File.WriteAllText(Path.Combine(this.folder, "setup", "bin", "client.dll"), "client");
            Directory.CreateDirectory(Path.Combine(this.folder, "packed", "cfg"));
            File.WriteAllText(Path.Combine(this.folder, "packed", "server.ini"), "server");
            File.WriteAllText(Path.Combine(this.folder, "packed", "cfg", "id.ini"), "id");
            this.model = new ClientInstallModel(new MemoryProvider(new Dictionary<string, object>
                {
                    { "Console::ClientInstall::UncompressedDirectory", Path.Combine(this.folder, "setup") },
                    { "Console::ClientInstall::CompressedDirectory", Path.Combine(this.folder, "packed") },
                }));
        }

        [Fact]
        public void ANewFolderIsCheckedThenGetsTheArchiveAndTheSetupFiles()
        {
            string target = Path.Combine(this.folder, "usb");
            Assert.Equal(CanUseDirectoryResponse.Yes, this.model.CanUseDirectory(target));
            // The check made the folder, so this file can be written; the install must then
            // overwrite it.
            File.WriteAllText(Path.Combine(target, "setup.exe"), "old");

            Assert.True(this.model.InstallToDirectory(target));

            Assert.Equal("setup", File.ReadAllText(Path.Combine(target, "setup.exe")));
            Assert.Equal("client", File.ReadAllText(Path.Combine(target, "bin", "client.dll")));
            using (var package = Package.Open(Path.Combine(target, "BririroFiles.zip"), FileMode.Open, FileAccess.Read))
            {
                // The code names parts ".\cfg\id.ini"; .NET makes that "/cfg/id.ini", Mono's
                // PackUriHelper keeps "/.\cfg\id.ini".
                var parts = package.GetParts().ToDictionary(part => part.Uri.ToString().Replace('\\', '/').Replace("/./", "/"), part => new StreamReader(part.GetStream()).ReadToEnd());
                Assert.Equal(new Dictionary<string, string> { { "/server.ini", "server" }, { "/cfg/id.ini", "id" } }, parts);
            }
        }

        [Fact]
        public void AFolderNotYetMadeIsMadeForTheInstallAndAUserFileThereIsKeptByTheCheck()
        {
            string target = Path.Combine(this.folder, "usb");
            // The folder does not exist yet, so the install makes it itself.
            Assert.True(this.model.InstallToDirectory(target));

            File.WriteAllText(Path.Combine(target, "test.txt"), "mine");
            Assert.Equal(CanUseDirectoryResponse.Yes, this.model.CanUseDirectory(target));
            Assert.Equal("mine", File.ReadAllText(Path.Combine(target, "test.txt")));
        }

        [Fact]
        public void AFolderThatCannotBeMadeHasNoWritePermission()
        {
            // The path runs through the file setup.exe, so no folder can be made there, and that
            // is reported as missing write permission.
            Assert.Equal(CanUseDirectoryResponse.NoWritePermission, this.model.CanUseDirectory(Path.Combine(this.folder, "setup", "setup.exe", "usb")));
        }

        [Fact]
        public void SetupFilesLargerThanTheFreeSpaceDoNotFit()
        {
            // A sparse file: it counts 8 TiB in length but takes no disk space.
            using (var file = File.Create(Path.Combine(this.folder, "packed", "big.bin")))
            {
                // 8L << 40 is 8 × 2⁴⁰ bytes.
                file.SetLength(8L << 40);
            }

            // The check counts the length of the files to be packed, and big.bin alone is larger
            // than the free space.
            Assert.Equal(CanUseDirectoryResponse.NotEnoughFreeSpace, this.model.CanUseDirectory(Path.Combine(this.folder, "usb")));
        }
    }
}
