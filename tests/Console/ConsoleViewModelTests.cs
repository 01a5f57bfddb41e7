/*
 * Runs the console's tile and update view models against in-process collaborators: a notification
 * manager fed by direct StatusUpdate calls, a fixed partition manager, and a manifest file in the
 * temp folder. The storage test pushes plugin statuses through the manager and checks that the
 * tile follows only its own plugin. The focus test records PropertyChanged events. The update test
 * shows the update view model checking the manifest again on each read of HasUpdate.
 */
namespace Intel.Ixterix.Tests.Console
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Intel.Ixterix.Common;
    using Intel.Ixterix.Common.Resources.Managers;
    using Intel.Ixterix.ConfigurationProviders;
    using Intel.Ixterix.Console.Models;
    using Intel.Ixterix.Console.NotificationService;
    using Intel.Ixterix.Console.ViewModels;
    using Intel.Ixterix.SoftwareUpdateLib;

    using Xunit;

    /// <summary>
    /// The console's view models that hold no WPF type, so they run under Mono.
    /// </summary>
    public class ConsoleViewModelTests
    {
        [Fact]
        public void StorageTileShowsThePluginStatusAndTheVolumeSpace()
        {
            var manager = new NotificationManager();
            var model = new ConsoleItemModel(new PluginInfo { Name = "Storage", Status = PluginStatus.Ok, Description = "Normal" }) { NotificationManager = manager };
            // The model is initialized before the tile receives it, and the tile then shows its Ok
            // status as State.Normal.
            model.Initialize();
            var volume = new Volume();
            // The same Volume serves both the watcher and the tile, so both see one volume, VOL1,
            // with the single partition D:.
            var tile = new StorageViewModel(new StorageWatcher { PartitionManager = volume }, volume);

            tile.SetModel(model);
            Assert.Equal(State.Normal, tile.State);
            // Volume returns 100 and 400 only when asked for the space of exactly ["D:"], so these
            // asserts also prove the tile went from volume serial to partition list to space.
            Assert.Equal(100, tile.FreeSpace);
            Assert.Equal(400, tile.TotalSpace);

            // A status for another plugin leaves the tile as it was.
            manager.StatusUpdate(new PluginInfo { Name = "Backup", Status = PluginStatus.Error });
            Assert.Equal(State.Normal, tile.State);
            // This name differs from the model's only in case, and the tile still takes it, so the
            // match is expected to ignore case.
            manager.StatusUpdate(new PluginInfo { Name = "storage", Status = PluginStatus.Warning, Description = "Rebuilding" });
            Assert.Equal(State.Warning, tile.State);
            Assert.Equal("Rebuilding", tile.StatusDescription);
            manager.Dispose();
        }

        [Fact]
        public void LockedFocusStaysAndFocusChangesAreAnnounced()
        {
            var tile = new NetworkViewModel();
            var changed = new List<string>();
            tile.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            // Exactly one PropertyChanged, for HasFocus, is expected from this set.
            tile.HasFocus = true;
            Assert.Equal(new[] { "HasFocus" }, changed);

            tile.IsFocusLocked = true;
            try
            {
                // With the lock on, clearing the focus is expected to leave it true.
                tile.HasFocus = null;
                Assert.True(tile.HasFocus);
            }
            finally
            {
                // This runs in finally, so the lock is undone even when the assertion throws.
                tile.IsFocusLocked = false;
            }
        }

        [Fact]
        public void UpdateViewModelFollowsTheManifest()
        {
            string manifest = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllText(manifest, "<Manifest><Update ProductName='p' Version='999.0' PublishDate='2024-05-01' InstallParameters='/quiet'><Download Language='en' Url='file:///none/setup.exe' /></Update></Manifest>");
            // ProductName p matches the ProductName of the manifest's Update element.
            var settings = new MemoryProvider(new Dictionary<string, object>
                {
                    { "Console::SoftwareUpdate::ManifestLocation", "file://" + manifest },
                    { "Console::SoftwareUpdate::OverrideUrl", string.Empty },
                    { "Console::SoftwareUpdate::ProductName", "p" },
                });
            var viewModel = new UpdateViewModel(new ApplicationManager(), new UpdateManager(), null, settings);

            // State stays NoUpdateAvailable until HasUpdate is read. The read checks the manifest,
            // where version 999.0 is taken as newer, and moves State to UpdateAvailable.
            Assert.Equal(ViewModelOperationState.NoUpdateAvailable, viewModel.State);
            Assert.True(viewModel.HasUpdate);
            Assert.Equal(ViewModelOperationState.UpdateAvailable, viewModel.State);
            // With the manifest gone, the next read of HasUpdate cannot load it, so it returns
            // false and State becomes Error.
            File.Delete(manifest);
            Assert.False(viewModel.HasUpdate);
            Assert.Equal(ViewModelOperationState.Error, viewModel.State);
        }

        /// <summary>
        /// One RAID volume of one partition, 100 of 400 bytes free.
        /// </summary>
        private class Volume : IPartitionManager
        {
            public void Initialize()
            {
            }

            public IEnumerable<string> GetVolumeSerialNumbers()
            {
                return new[] { "VOL1" };
            }

            public IEnumerable<string> GetPartitionList(string serialNumber)
            {
                // Any other serial number has no partitions.
                return serialNumber == "VOL1" ? new[] { "D:" } : new string[0];
            }

            public long GetFreeSpace(IEnumerable<string> drives)
            {
                // SequenceEqual needs the same items in the same order, so a list with D: twice,
                // or with more drives, gives 0.
                return drives.SequenceEqual(new[] { "D:" }) ? 100 : 0;
            }

            public long GetTotalSpace(IEnumerable<string> drives)
            {
                return drives.SequenceEqual(new[] { "D:" }) ? 400 : 0;
            }
        }
    }
}
