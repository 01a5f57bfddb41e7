/*
 * Tests the backup plugin BackupSource, driven both over its REST service and through its
 * BackupService directly. The constructor registers a default configuration provider that holds
 * the system id and a "Registry" provider to which the plugin writes its REST base URI. Every
 * StatusChanged the plugin raises is recorded in seen, so the tests can check the latest status
 * and its property bag. The last test reads a PC's ini file from a folder given by an environment
 * variable.
 */
namespace Intel.Ixterix.Tests.Backup
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;

    using Intel.Ixterix.Common;
    using Intel.Ixterix.ConfigurationProviders;
    using Intel.Ixterix.Service.ServiceCore;
    using Intel.Ixterix.ServicePlugins.BririRo;

    using JALRINIX.Ixterix;

    using Unity;

    using Xunit;

    public class BackupTests
    {
        private readonly MemoryProvider registry = new MemoryProvider();
        private readonly List<PluginInfo> seen = new List<PluginInfo>();

        public BackupTests()
        {
            ServiceLocator.Current.RegisterInstance<ConfigurationProvider>(new MemoryProvider(new Dictionary<string, object> { { "BackupPlugin::ServiceSystemId", "box-1" } }));
            // The plugin writes its service's base URI to this provider on Start and clears it on
            // Stop.
            ServiceLocator.Current.RegisterInstance<ConfigurationProvider>("Registry", this.registry);
        }

        [Fact]
        public void ReportsOverTheRestServiceSetThePluginStatus()
        {
            using (var plugin = this.Start())
            {
                var uri = (string)this.registry["BririRoNotificationServiceV1BaseUri"];
                Send("PUT", uri + "client/7");
                Send("POST", uri + "client/status/7?status=3&state=0");
                Assert.Equal(PluginStatus.Error, this.seen.Last().Status);
                Assert.Equal("7", this.seen.Last().PropertyBag["ClientId"]);

                // With client 7 removed, the status the plugin reports follows the device state
                // alone.
                Send("DELETE", uri + "client/7");
                Send("POST", uri + "device/state/box?state=1");
                Assert.Equal(PluginStatus.Warning, this.seen.Last().Status);
                Assert.Equal("LowDiskSpace", this.seen.Last().PropertyBag["BackupDeviceState"]);

                Send("POST", uri + "device/state/box?state=0");
                Assert.Equal(PluginStatus.Ok, plugin.PluginInfo.Status);
                // This id comes from the ServiceSystemId set in the constructor.
                Assert.Equal("box-1", plugin.DiscoveryService.DiscoveryIdentification());

                plugin.Stop();
                Assert.Null(this.registry["BririRoNotificationServiceV1BaseUri"]);
            }
        }

        [Fact]
        public void AClientShortOfSpaceOutranksAMissedBackup()
        {
            // The worse of the two clients decides the status: a missed backup on client 1 gives a
            // Warning, then client 2's lack of space raises it to an Error, and ClientId names
            // client 2.
            using (var plugin = this.Start())
            {
                plugin.BackupService.AddClient("1");
                plugin.BackupService.AddClient("2");
                plugin.BackupService.SetClient("1", (int)Status.BackupMissed, 0);
                Assert.Equal(PluginStatus.Warning, this.seen.Last().Status);

                plugin.BackupService.SetClient("2", 0, (int)BackupSpaceStates.NotEnoughDiskSpace);
                Assert.Equal(PluginStatus.Error, this.seen.Last().Status);
                Assert.Equal("2", this.seen.Last().PropertyBag["ClientId"]);
            }
        }

        [Fact]
        public void PCInfoReadsThePCsIniAndRejectsAnUnknownId()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "3"));
            // The ini has no section for the next backup, so NextBackupTime keeps
            // DateTime.MinValue.
            File.WriteAllText(Path.Combine(folder, "3", "pguard.ini"), "[USER INFO]\r\nName=Kitchen\r\n[Last Backup]\r\nYear=2011\r\nMonth=4\r\nDay=2\r\nHour=13\r\nMinute=5\r\nSecond=9\r\n");
            // The variable is set for the whole process, and PCInfo finds a PC in the subfolder
            // named after its id. There is no folder "4", so PCInfo(4) throws.
            Environment.SetEnvironmentVariable("BRIRIRO_CFG_FOLDER", folder);

            var info = new PCInfo(3);

            Assert.Equal("Kitchen", info.Name);
            Assert.Equal(new DateTime(2011, 4, 2, 13, 5, 9), info.LastBackupTime);
            Assert.Equal(DateTime.MinValue, info.NextBackupTime);
            Assert.Throws<KeyNotFoundException>(() => new PCInfo(4));
        }

        /// <summary>
        /// Sends an empty JSON object; WebClient throws a WebException on an error status, so every
        /// call also asserts that the request succeeded.
        /// </summary>
        private static void Send(string method, string uri)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(uri, method, "{}");
            }
        }

        private BackupSource Start()
        {
            var plugin = new BackupSource();
            // Subscribed before Start, so statuses raised while the plugin starts are recorded
            // too.
            plugin.StatusChanged += (s, e) => this.seen.Add(e.PluginInfo);
            Assert.True(plugin.Start());
            return plugin;
        }
    }
}
