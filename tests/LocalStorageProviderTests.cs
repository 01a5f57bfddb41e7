/*
 * Checks the file-backed configuration providers. Values set on one instance are read back by a
 * new instance on the same file, and keys the file lacks fall back to a parent provider. A file
 * written by hand in Name = value form is also parsed. The isolated-storage variant keeps its file
 * inside the store rather than under the current directory.
 */
namespace Intel.Ixterix.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.IO.IsolatedStorage;

    using Intel.Ixterix.ConfigurationProviders;

    using Xunit;

    public class LocalStorageProviderTests
    {
        [Fact]
        public void ValuesRoundTripThroughTheFileWithParentFallback()
        {
            // The random directory does not exist yet, so the provider is expected to create it
            // when it writes.
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "settings.config");
            var parent = new MemoryProvider(new Dictionary<string, object> { { "Parent::Only", "p" }, { "Both", "parent" } });
            var provider = new LocalStorageProvider(parent, file);
            provider["Both"] = "mine";
            provider["Count"] = 7;
            provider["Macs"] = new List<string> { "00-11-22-AA-BB-CC", "00-11-22-AA-BB-CD" };
            // A string that looks like a typed value, like the list: form below, must come back as
            // that same string.
            provider["Odd"] = "int: not a number";

            // A second instance on the same file sees every earlier set, so each set is written to
            // the file at once.
            var reloaded = new LocalStorageProvider(parent, file);
            Assert.Equal("mine", reloaded["Both"]);
            Assert.Equal("p", reloaded["Parent::Only"]);
            Assert.Equal(7, reloaded["Count"]);
            Assert.Equal(new List<string> { "00-11-22-AA-BB-CC", "00-11-22-AA-BB-CD" }, reloaded["Macs"]);
            Assert.Equal("int: not a number", reloaded["Odd"]);
            Assert.Null(reloaded["Missing"]);

            reloaded.Remove("Both");
            // Removing the key from the file lets the parent's value show through again.
            Assert.Equal("parent", new LocalStorageProvider(parent, file)["Both"]);
        }

        [Fact]
        public void HandWrittenFileIsRead()
        {
            var file = Path.GetTempFileName();
            // The comment line and the blank line are skipped, spaces around = are trimmed, and
            // list: turns the rest of the line into a list.
            File.WriteAllLines(file, new[] { "# written by hand", "", "SystemIdentifier = YWJj==", "ServerMacAddressList = list: 00-11-22-AA-BB-CC" });
            var provider = new LocalStorageProvider(file);
            Assert.Equal("YWJj==", provider["SystemIdentifier"]);
            Assert.Equal(new List<string> { "00-11-22-AA-BB-CC" }, provider["ServerMacAddressList"]);
            // Keys keep the order of the file.
            Assert.Equal(new[] { "SystemIdentifier", "ServerMacAddressList" }, provider.Keys);
        }

        [Fact]
        public void IsolatedStorageKeepsTheFileInAFolderOfTheStore()
        {
            var folder = Path.GetRandomFileName();
            using (var store = IsolatedStorageFile.GetUserStoreForAssembly())
            {
                new IsolatedStorageProvider(store, Path.Combine(folder, "settings.config"))["Count"] = 7;

                Assert.Equal(7, new IsolatedStorageProvider(store, Path.Combine(folder, "settings.config"))["Count"]);
                // No file or folder of this name exists relative to the current directory, so the
                // file was kept in the store.
                Assert.False(Directory.Exists(folder));
                // The file is deleted before its folder, which must be empty to be removed.
                store.DeleteFile(Path.Combine(folder, "settings.config"));
                store.DeleteDirectory(folder);
            }
        }
    }
}
