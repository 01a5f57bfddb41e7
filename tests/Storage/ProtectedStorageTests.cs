/*
 * Runs the protected storage plugin against RstDeviceStandIn, registered in ServiceLocator as the
 * native methods wrapper, and drives it through a duplex WCF client. Each test changes the
 * device's disks or migration percentage, then waits through Expect for the matching text. That
 * text is pushed into one BlockingCollection by the Callback class and by a StatusChanged handler.
 * The constructor registers the configuration and the device before any test starts the source.
 * Dispose aborts the client, if one was opened, before stopping the source.
 */
namespace Intel.Ixterix.Tests.Storage
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;

    using Intel.Ixterix.Common;
    using Intel.Ixterix.Common.ManagedWrappers;
    using Intel.Ixterix.ConfigurationProviders;
    using Intel.Ixterix.RstInterop;
    using Intel.Ixterix.ServicePlugins.ProtectedStorage;

    using RstDevice;
    using Unity;
    using Xunit;
    using Xunit.Abstractions;

    /// <summary>
    /// The protected storage plugin over the stand-in RST device, with a client connected as the
    /// console would; what the client and the plugin report is printed as it arrives.
    /// </summary>
    public class ProtectedStorageTests : IDisposable
    {
        private readonly ITestOutputHelper output;
        /// <summary>
        /// Registered with ServiceLocator in the constructor, so disks added or failed and
        /// migration set here are what the plugin reads.
        /// </summary>
        private readonly RstDeviceStandIn device = new RstDeviceStandIn();
        private readonly ProtectedStorageSource source = new ProtectedStorageSource();
        private readonly Callback callback = new Callback();
        /// <summary>
        /// Events that Expect has taken from callback.Events and printed but not yet matched; each
        /// match removes one entry.
        /// </summary>
        private readonly List<string> received = new List<string>();
        /// <summary>
        /// Stays null unless Start runs, which is why Dispose checks it.
        /// </summary>
        private IProtectedStorageService client;

        public ProtectedStorageTests(ITestOutputHelper output)
        {
            this.output = output;
            // The plugin's configuration comes from an in-memory provider holding only the volume
            // number 0 under this key.
            ServiceLocator.Current.RegisterInstance<ConfigurationProvider>(new MemoryProvider(new Dictionary<string, object> { { "IxterixService::ProtectedStorageSource::VolumeNumber", 0 } }));
            ServiceLocator.Current.RegisterInstance<INativeMethodsWrapper>(this.device);
        }

        public void Dispose()
        {
            if (this.client != null)
            {
                ((ICommunicationObject)this.client).Abort();
            }

            this.source.Stop();
        }

        [Fact]
        public void GetInformationReportsTheVolumeAndItsDisks()
        {
            // The assertions show disks 0 and 1 in the volume, so disk index 2 is reported among
            // the disks but with IsInVolume false.
            this.device.AddDisk(2);
            this.Start();

            ProtectedStorageInformation information = this.client.GetInformation();
            Assert.Equal("Volume_0000", information.Volume.VolumeName);
            Assert.Equal(ProtectedStorageVolumeState.Normal, information.Volume.ProtectedStorageState);
            Assert.Equal(new[] { 0, 1 }, information.Volume.DiskIndexes);
            Assert.Equal(new[] { "STANDIN-0", "STANDIN-1", "STANDIN-2" }, information.Disks.Select(d => d.SerialNumber));
            Assert.Equal("STANDIN-2", information.Disks[2].DisplaySerialNumber);
            Assert.False(information.Disks[2].IsInVolume);
        }

        [Fact]
        public void AFailedDiskMakesTheVolumeDegradedAndThePluginStatusChange()
        {
            this.StartAndConnect();

            this.device.FailDisk(1);
            // Expect keeps events that arrive out of order, so this pair passes whichever of the
            // two comes first.
            this.Expect("Volume Degraded");
            this.Expect("Storage Error Degraded");
            Assert.Equal(DiskState.Failed, this.client.GetInformation().Disks[1].State);
        }

        [Fact]
        public void RepairWithDiskOnAFreeDiskStartsTheRebuild()
        {
            this.StartAndConnect();

            this.device.FailDisk(1);
            this.device.AddDisk(2);
            this.Expect("Disk added STANDIN-2");
            // With disk 1 failed, extending the volume with disk 2 through a service built
            // directly on the same source must raise a fault, while the repair below is accepted.
            Assert.Throws<FaultException<ProtectedStorageFault>>(() => new ProtectedStorageService { ProtectedStorageSource = this.source }.ExtendWithDisk(2));

            this.client.RepairWithDisk(2);
            this.Expect("Volume Repairing");
            this.Expect("Storage Warning Repairing");
            Assert.True(this.client.GetInformation().Disks[2].IsInVolume);

            // Migration progress is driven from the device; at 100 the volume returns to Normal
            // and the plugin status to Ok.
            this.device.SetMigrationPercent(50);
            this.Expect("Migration 50");
            this.device.SetMigrationPercent(100);
            this.Expect("Volume Normal");
            this.Expect("Storage Ok Normal");
        }

        [Fact]
        public void AMigrationThatDoesNotMoveHasNoTimeRemaining()
        {
            Assert.True(this.source.Start());
            this.device.SetMigrationPercent(40);
            var service = new ProtectedStorageService { ProtectedStorageSource = this.source };
            // Repeated reads while the percentage stays at 40 must end with the sixth read
            // reporting TimeSpan.Zero remaining.
            for (int i = 0; i < 5; i++)
            {
                service.GetInformation();
            }

            Assert.Equal(TimeSpan.Zero, service.GetInformation().Volume.TimeRemaining);
        }

        [Fact]
        public void AVolumeNeverReadHashesAsAnEmptyOne()
        {
            Assert.Equal(new VolumeInformation { SerialNumber = string.Empty, SummaryText = string.Empty }.GetHashCode(), new VolumeInformation().GetHashCode());
        }

        [Fact]
        public void ConnectWithNoArrayPresentFaultsWithErrorNumber1()
        {
            // Registering NativeMethodsWrapper as the type replaces, for this test, the device
            // instance the constructor registered.
            ServiceLocator.Current.RegisterType<INativeMethodsWrapper, NativeMethodsWrapper>();
            Assert.True(this.source.Start());

            var fault = Assert.Throws<FaultException<ProtectedStorageFault>>(() => new ProtectedStorageService { ProtectedStorageSource = this.source }.Connect());
            Assert.Equal(1, fault.Detail.ErrorNumber);
        }

        /// <summary>
        /// Starts the plugin and opens a client to its service.
        /// </summary>
        private void Start()
        {
            Assert.True(this.source.Start());
            // Endpoint settings come from the configuration entry named ProtectedStorage, and the
            // InstanceContext routes server callbacks to this.callback.
            this.client = new DuplexChannelFactory<IProtectedStorageService>(new InstanceContext(this.callback), "ProtectedStorage").CreateChannel();
        }

        /// <summary>
        /// Starts the plugin, watches its status and connects the client for callbacks.
        /// </summary>
        private void StartAndConnect()
        {
            this.Start();
            // Status changes go into the same collection as the service callbacks, formatted as
            // Storage, status and description, for example Storage Error Degraded, so Expect can
            // wait for both kinds.
            this.source.StatusChanged += (sender, e) => this.callback.Events.Add("Storage " + e.PluginInfo.Status + " " + e.PluginInfo.Description);
            this.client.Connect();
        }

        /// <summary>
        /// Waits for the event, printing each one as it arrives; events come from several threads,
        /// so others may arrive first and are kept for later.
        /// </summary>
        private void Expect(string expected)
        {
            // Remove both checks for and consumes a match kept from an earlier wait; for example,
            // Storage Error Degraded arriving before Volume Degraded is kept by the first Expect
            // and found here by the next.
            while (!this.received.Remove(expected))
            {
                string next;
                // Fails with "no" plus the expected text if nothing arrives within 20 seconds.
                Assert.True(this.callback.Events.TryTake(out next, TimeSpan.FromSeconds(20)), "no " + expected);
                this.output.WriteLine(next);
                this.received.Add(next);
            }
        }

        /// <summary>
        /// Turns the callbacks the tests wait on into short strings in Events; the events-occurred
        /// and disk-removed notices add nothing.
        /// </summary>
        private class Callback : IProtectedStorageServiceCallback
        {
            /// <summary>
            /// Filled from whatever thread raises a callback or status change, and drained only by
            /// Expect.
            /// </summary>
            public readonly BlockingCollection<string> Events = new BlockingCollection<string>();

            public void OnEventsOccurred(EventsOccurredInformation events)
            {
            }

            public void OnMigrationPercentChanged(decimal migrationPercent, TimeSpan timeRemaining)
            {
                this.Events.Add("Migration " + migrationPercent);
            }

            public void OnVolumeStateChanged(ProtectedStorageVolumeState state)
            {
                this.Events.Add("Volume " + state);
            }

            public void OnDiskAdded(Disk disk, ProtectedStorageInformation information)
            {
                this.Events.Add("Disk added " + disk.SerialNumber);
            }

            public void OnDiskRemoved(string diskSerialNumber, ProtectedStorageInformation information)
            {
            }
        }
    }
}
