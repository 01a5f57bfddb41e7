/*
 * Starts the service core in the test process and checks that the console's notification manager
 * builds one model per plugin the core reports. It also checks that a model follows a status
 * change posted to the backup plugin's REST endpoint, and that the main window view model is built
 * from those models. The core and the manager share the ServiceLocator container, so the manager
 * is registered there, and both are shut down in finally, manager first.
 */
namespace Intel.Ixterix.Tests.Console
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;

    using Intel.Ixterix.Common;
    using Intel.Ixterix.ConfigurationProviders;
    using Intel.Ixterix.Console.Models;
    using Intel.Ixterix.Console.NotificationService;
    using Intel.Ixterix.Console.ViewModels;
    using Intel.Ixterix.Service;
    using Intel.Ixterix.Service.ServiceCore.Interfaces;

    using Unity;
    using Xunit;

    /// <summary>
    /// The console's notification manager against the service core started in the test process,
    /// as the service sets it up.
    /// </summary>
    public class NotificationManagerTests
    {
        public NotificationManagerTests()
        {
            // Runs ContractResolver's static constructor so the WCF clients made here can find
            // their contracts; later calls do nothing more.
            ContractResolver.Install();
        }

        [Fact]
        public void ManagerGivesAModelPerPluginThatFollowsItsStatus()
        {
            // Sets up the container as the service does, before the core is resolved from it.
            new ServiceInitializer().Initialize();
            var core = ServiceLocator.Current.Resolve<IServiceCore>();
            core.Start();
            var manager = new NotificationManager();
            // Code that resolves INotificationManager from the container gets this instance.
            ServiceLocator.Current.RegisterInstance<INotificationManager>(manager);
            try
            {
                manager.Initialize();

                // ToDictionary throws on a repeated ModelType, so this line also checks that each
                // plugin has only one model.
                var models = manager.NotificationSources.ToDictionary(model => model.ModelType);
                // Both sides are sorted, so the order of the core's status list does not matter.
                Assert.Equal(core.GetStatus().Select(plugin => plugin.Name).OrderBy(name => name), models.Keys.OrderBy(name => name));
                Assert.Contains("Networking", models.Keys);
                Assert.Contains("BririRoBackupPluginV1", models.Keys);
                Assert.Equal(PluginStatus.Initialized, models["Networking"].Status.Status);
                Assert.Equal(PluginStatus.Ok, models["BririRoBackupPluginV1"].Status.Status);

                // The backup device reports low disk space to the backup plugin's REST service.
                var changed = new ManualResetEventSlim();
                // The handler is attached before the POST so that a change raised while the
                // request is in flight is not missed.
                models["BririRoBackupPluginV1"].StatusChanged += (sender, e) => changed.Set();
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    // The base URI is read from the Registry configuration provider, and the
                    // posted body is an empty JSON object.
                    client.UploadString(ServiceLocator.Current.Resolve<ConfigurationProvider>("Registry")["BririRoNotificationServiceV1BaseUri"] + "device/state/box?state=1", "POST", "{}");
                }

                // Waits up to 20 seconds for the change to arrive.
                Assert.True(changed.Wait(TimeSpan.FromSeconds(20)));
                Assert.Equal(PluginStatus.Warning, models["BririRoBackupPluginV1"].Status.Status);
                Assert.Equal("LowDiskSpace", models["BririRoBackupPluginV1"].Status.Description);

                // The main window: an item per source that has a view model, --show:<name> focuses one.
                ServiceLocator.Current.RegisterType<ConsoleItemViewModel, NetworkViewModel>("Networking");
                var item = new MainWindowViewModel(manager, new Show()).Items.Single();
                Assert.Equal("Networking", item.Name);
                // The show parameter is networking in lower case while the item is Networking, so
                // the focus match ignores case.
                Assert.True(item.HasFocus);
            }
            finally
            {
                manager.Dispose();
                core.Stop();
                ((IDisposable)core).Dispose();
            }
        }

        private class Show : ICommandLineParser
        {
            public IDictionary<string, string> Parameters { get; } = new Dictionary<string, string> { { "show", "networking" } };
        }
    }
}
