/*
 * Tests the agent's NotificationManager, which gets plugin statuses from the service and raises
 * StatusChanged with a list of them. The first test starts a real service core in the shared
 * container with a test plugin and checks that the manager connects on its own and reports each
 * change once. The second test feeds a status to the manager directly and checks which dismissals
 * let it come back. Each raised list goes into a blocking queue, and the tests take lists from it
 * in order.
 */
extern alias agent;

namespace Intel.Ixterix.Tests.Agent
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using Intel.Ixterix.Common;
    using Intel.Ixterix.ConfigurationProviders;
    using agent::Intel.Ixterix.NotificationAgent.Managers;
    using Intel.Ixterix.Service;
    using Intel.Ixterix.Service.ServiceCore;
    using Intel.Ixterix.Service.ServiceCore.Interfaces;

    using Unity;

    using Xunit;

    // The agent links the console's client types; the console is referenced too.
    using Client = agent::Intel.Ixterix.Console.NotificationService;

    /// <summary>
    /// The agent's managers, without a WPF type. Under Mono, disposing a connected agent waits a
    /// minute: closing a duplex client there waits out a fixed timeout.
    /// </summary>
    public class AgentTests : IDisposable
    {
        /// <summary>
        /// Filled by the StatusChanged handlers; Next takes lists from it in the order they were
        /// raised, and ToArray sees only the lists not yet taken.
        /// </summary>
        private readonly BlockingCollection<IList<Client.PluginInfo>> raised = new BlockingCollection<IList<Client.PluginInfo>>();

        /// <summary>
        /// The window is three seconds, so the four-second sleep below outlasts one window.
        /// </summary>
        private readonly NotificationManager manager = new NotificationManager
            {
                ConfigurationProvider = new MemoryProvider(new Dictionary<string, object> { { "NotificationAgent::DisplayEventsWindow", "00:00:03" } })
            };

        public void Dispose()
        {
            this.manager.Dispose();
        }

        [Fact]
        public void AgentConnectsOnItsTimerKeepsTheStatusesAndRaisesAChangeOnce()
        {
            ContractResolver.Install();
            var plugin = new TestPlugin();
            // Registered in the static container before the initializer runs, so the core picks
            // this plugin up under the name "Agent".
            ServiceLocator.Current.RegisterInstance<IServicePlugin>("Agent", plugin);
            new ServiceInitializer().Initialize();
            var core = ServiceLocator.Current.Resolve<IServiceCore>();

            // As the agent's App does once it has shown an error.
            this.manager.StatusChanged += (sender, e) => { this.raised.Add(e.StatusList); this.manager.DismissAll(); };
            this.manager.Initialize();
            // Initialize alone does not connect; the connection comes only once the core has
            // started and the manager's timer has run.
            Assert.False(this.manager.ServiceManager.IsConnected);

            core.Start();
            try
            {
                // The first list raised holds the plugin's starting status, Initialized.
                Assert.Contains(this.Next(), status => status.Name == "Agent" && status.Status == Client.PluginStatus.Initialized);
                Assert.True(this.manager.ServiceManager.IsConnected);

                // The timer flushes again meanwhile; what was dismissed does not come back.
                plugin.Raise(PluginStatus.Warning);
                Thread.Sleep(4000);
                // The first list has already been taken, so among the lists left exactly one Agent
                // status is allowed: the Warning. A second Agent status in any list, or a repeat
                // of the dismissed one, fails Single.
                Assert.Equal(Client.PluginStatus.Warning, this.raised.ToArray().SelectMany(list => list).Single(status => status.Name == "Agent").Status);
            }
            finally
            {
                // Stopped even when an assertion fails, so the core does not keep running into the
                // next test.
                core.Stop();
            }
        }

        [Fact]
        public void AnErrorIsRaisedAgainAfterDismissWarnings()
        {
            this.manager.StatusChanged += (sender, e) => { this.raised.Add(e.StatusList); this.manager.DismissWarnings(); };
            this.manager.StatusUpdate(new Client.PluginInfo { Name = "Storage", Status = Client.PluginStatus.Error });
            Assert.Equal("Storage", this.Next().Single().Name);

            this.manager.FlushNotifications();
            // DismissWarnings left the Error in place, so the next flush raises it again.
            Assert.Equal("Storage", this.Next().Single().Name);
        }

        private IList<Client.PluginInfo> Next()
        {
            IList<Client.PluginInfo> list;
            // The 30-second limit turns an event that never comes into a failed assertion, not a
            // hung test.
            Assert.True(this.raised.TryTake(out list, TimeSpan.FromSeconds(30)));
            return list;
        }

        private class TestPlugin : IServicePlugin
        {
            public event EventHandler<ServicePluginChangedEventArgs> StatusChanged;

            public event EventHandler<ServicePluginNotificationEventArgs> Notification;

            public event EventHandler<SourceCausedExceptionEventArgs> ExceptionOccurred;

            /// <summary>
            /// This starting status is what the first test expects to see once the agent connects.
            /// </summary>
            public PluginInfo PluginInfo { get; } = new PluginInfo { Name = "Agent", Status = PluginStatus.Initialized };

            public bool Start()
            {
                return true;
            }

            public void Stop()
            {
            }

            public void Raise(PluginStatus status)
            {
                // The core subscribes to this event when it starts, so Raise is called only after
                // core.Start.
                this.StatusChanged(this, new ServicePluginChangedEventArgs(new PluginInfo { Name = "Agent", Status = status }));
            }
        }
    }
}
