/*
 * Runs the service's Program.Main in process under Mono by replacing the hook that Mono's
 * ServiceBase.Run hands services to, so Main stores the service objects instead of running them.
 * The tests then call the service's non-public OnStart and OnStop through reflection. They talk to
 * the service over the WCF endpoints named in App.config. The constructor points the hook at the
 * current test and Dispose clears it.
 */
namespace Intel.Ixterix.Tests.Service
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.ServiceModel;
    using System.Threading;

    using Intel.Ixterix.Common;
    using Intel.Ixterix.Service;
    using Intel.Ixterix.Service.ServiceCore;
    using Intel.Ixterix.Service.ServiceCore.Interfaces;
    using Intel.Ixterix.Service.ServiceCore.Services;

    using Microsoft.Win32;

    using Unity;

    using Xunit;

    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// The service's base type, where OnStart, OnStop and the hook field are looked up.
        /// </summary>
        private static readonly Type ServiceBase = typeof(IxterixService).BaseType;

        // Mono's ServiceBase.Run hands the services to this hook, as mono-service sets it.
        private static readonly FieldInfo RunHook = ServiceBase.GetField("RunService", BindingFlags.Static | BindingFlags.NonPublic);

        /// <summary>
        /// Holds the services Main passed to the hook; it stays null if Main never called
        /// ServiceBase.Run.
        /// </summary>
        private object[] run;

        public ServiceTests()
        {
            ContractResolver.Install();
            // The hook is static, so each test instance points it at its own Run; xUnit makes a
            // new instance per test.
            RunHook.SetValue(null, Delegate.CreateDelegate(RunHook.FieldType, this, typeof(ServiceTests).GetMethod("Run", BindingFlags.Instance | BindingFlags.NonPublic)));
        }

        public void Dispose()
        {
            // Clears the hook so that a later ServiceBase.Run is not sent to a finished test.
            RunHook.SetValue(null, null);
        }

        [Fact]
        public void ServiceStartsThePluginsAndAnswersGetStatusUntilStopped()
        {
            Program.Main();
            // OnStart takes the service's string[] arguments, and here there are none.
            this.Call("OnStart", new object[] { new string[0] });
            // NotificationService is the endpoint configuration name the client is built from.
            var factory = new ChannelFactory<INotificationService>("NotificationService");
            try
            {
                var networking = factory.CreateChannel().GetStatus().Single(plugin => plugin.Name == "Networking");
                Assert.Equal(PluginStatus.Initialized, networking.Status);
            }
            finally
            {
                // OnStop runs in finally so the host is closed even when the status check fails.
                this.Call("OnStop", null);
            }

            // Mono refuses with a SocketException where .NET gives an EndpointNotFoundException.
            Assert.ThrowsAny<Exception>(() => factory.CreateChannel().GetStatus());
            // Abort tears the factory down without a graceful close.
            factory.Abort();
        }

        [Fact]
        public void SubscriberGetsAPluginsStatusChangesAndNotifications()
        {
            // The plugin stays registered in the shared container; later cores start it too.
            var plugin = new TestPlugin();
            // The plugin is registered before Main so the core built from the container includes
            // it.
            ServiceLocator.Current.RegisterInstance<IServicePlugin>("Test", plugin);
            Program.Main();
            this.Call("OnStart", new object[] { new string[0] });
            var subscriber = new Subscriber();
            // Callbacks from the service reach subscriber through this InstanceContext.
            var factory = new DuplexChannelFactory<IDuplexNotificationService>(new InstanceContext(subscriber), "DuplexNotificationService");
            try
            {
                factory.CreateChannel().Subscribe();
                // Raises a status change and a notification, and each one reaches the subscriber
                // as its own callback.
                plugin.Raise(new PluginInfo { Name = "Test", Status = PluginStatus.Warning }, new NotificationInfo { Message = "disk low" });

                // The wait ends only after both callbacks have signalled the count of two, or
                // after 10 seconds.
                Assert.True(subscriber.Received.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal(PluginStatus.Warning, subscriber.Status.Status);
                Assert.Equal("disk low", subscriber.Notification.Message);
            }
            finally
            {
                factory.Abort();
                this.Call("OnStop", null);
            }
        }

        [Fact]
        public void FactoryModeMakesMainReturnWithoutRunningTheService()
        {
            // Each step opens its own handle: under Mono, Main closing its handle to the key
            // invalidates every other open handle to it.
            using (var intel = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Intel"))
            {
                // With the FactoryMode value present, Main is expected to return before calling
                // ServiceBase.Run.
                intel.SetValue("FactoryMode", 0);
            }

            try
            {
                Program.Main();
            }
            finally
            {
                // The value is removed through a new handle, for the reason above, even when Main
                // throws.
                using (var intel = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Intel"))
                {
                    intel.DeleteValue("FactoryMode");
                }
            }

            // The hook never ran, so no services were handed over.
            Assert.Null(this.run);
        }

        [Fact]
        public void CoreLeavesOutPluginsThatFailToStartAndStillOpensTheHost()
        {
            // One plugin's Start returns false and the other's throws, yet Start on the core is
            // expected to complete.
            var core = new ServiceCore { AvailableServicePlugins = new IServicePlugin[] { new TestPlugin { Fails = true }, new TestPlugin { Throws = true } } };
            core.Start();
            core.Stop();
            // Neither plugin appears in the status list.
            Assert.Empty(core.GetStatus());
        }

        private void Run(object[] services)
        {
            this.run = services;
        }

        private void Call(string method, object[] arguments)
        {
            // Single throws unless Main passed exactly one service. The method is looked up on
            // ServiceBase, where OnStart and OnStop are non-public.
            ServiceBase.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this.run.Single(), arguments);
        }

        private class TestPlugin : IServicePlugin
        {
            public event EventHandler<ServicePluginChangedEventArgs> StatusChanged;

            public event EventHandler<ServicePluginNotificationEventArgs> Notification;

            public event EventHandler<SourceCausedExceptionEventArgs> ExceptionOccurred;

            public bool Fails { get; set; }

            public bool Throws { get; set; }

            public PluginInfo PluginInfo { get; } = new PluginInfo { Name = "Test" };

            public bool Start()
            {
                // Throws is checked first, so with both flags set Start throws.
                if (this.Throws)
                {
                    throw new InvalidOperationException("cannot start");
                }

                return !this.Fails;
            }

            public void Stop()
            {
            }

            public void Raise(PluginInfo status, NotificationInfo notification)
            {
                // Invokes the events directly, so the core must have subscribed to both before
                // Raise is called.
                this.StatusChanged(this, new ServicePluginChangedEventArgs(status));
                this.Notification(this, new ServicePluginNotificationEventArgs { Notification = notification });
            }
        }

        private class Subscriber : IDuplexNotificationServiceCallback
        {
            /// <summary>
            /// Counts down from two, once for StatusUpdate and once for InformationalNotification.
            /// </summary>
            public CountdownEvent Received { get; } = new CountdownEvent(2);

            public PluginInfo Status { get; private set; }

            public NotificationInfo Notification { get; private set; }

            public void StatusUpdate(PluginInfo status)
            {
                this.Status = status;
                this.Received.Signal();
            }

            public void InformationalNotification(NotificationInfo notification)
            {
                this.Notification = notification;
                this.Received.Signal();
            }
        }
    }
}
