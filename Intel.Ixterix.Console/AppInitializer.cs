using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Threading;
using Intel.Ixterix.Common;
using Intel.Ixterix.Common.Extensions;
using Intel.Ixterix.Common.Resources.Managers;
using Intel.Ixterix.ConfigurationProviders;
using Intel.Ixterix.Console.Models;
using Intel.Ixterix.Console.ViewModels;
using Intel.Ixterix.Logging;
using Intel.Ixterix.SoftwareUpdateLib;
using Unity;
using Unity.Injection;

namespace Intel.Ixterix.Console
{
	/// <summary>
	/// Handles the initialization of the client app
	/// </summary>
	public class AppInitializer : AppInitializerBase
	{
		private const string LogPrefix = "ixterix-console";

		/// <summary>
		/// These keys are read and written back at startup, so their values are loaded before the
		/// UI needs them.
		/// </summary>
		private static readonly string[] TouchList = new[]
		                                                {
															"Console::SoftwareUpdate::UpdateInterval",
															"Console::SoftwareUpdate::OverrideUrl"
		                                                };

		private readonly IDictionary<string, object> settings;
		private readonly IUnityContainer container;

		private static string logDirectory =
			Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				"Intel\\Ixterix\\Logs");

		/// <summary>
		/// Initializes a new instance of the <see cref="AppInitializer"/> class.
		/// </summary>
		public AppInitializer()
			: this(GetDefaultSettings())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AppInitializer"/> class.
		/// </summary>
		/// <param name="settings">The settings.</param>
		public AppInitializer(IDictionary<string, object> settings)
		{
			this.settings = settings;
			this.container = ServiceLocator.Current;
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000", Justification = "Handled in AppInitializer::Shutdown.")]
		public override void Initialize()
		{
			// With CommonApplicationData at C:\ProgramData, this gives
			// C:\ProgramData\Intel\Ixterix\settings.config.
			var productSettings = "{0}\\Intel\\Ixterix\\settings.config".FormatInvariant(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));

			// The in-memory defaults from the constructor are combined with the settings file
			// path.
			var provider = new LocalStorageProvider(new MemoryProvider(this.settings), productSettings);
			this.container.RegisterInstance<ConfigurationProvider>(provider);

			// Force the loading of critical properties for App startup
			foreach (var touch in TouchList)
			{
				// The value written is the value just read, so the setting stays the same. Only
				// loading is forced.
				provider.Write(touch, provider[touch]);
			}

			// Note, we bypass the internal ConfigurationProvider property of the LoggingManager.Logger. In this case,
			// we don't want to wait for the internal ServiceLocator, we want to manually set the configuration provider
			// to avoid locking up the UI trying to resolve the ConfigurationProvider.
			LoggingManager.Logger.ConfigurationProvider = provider;
			LoggingManager.Logger.LogInformation(
				"Registered an instance of type '{1}' as a resolver for type '{0}'",
				typeof(ConfigurationProvider).Name,
				provider.GetType().Name);

			// This runs after ConfigurationProvider is set, so the logger never has to resolve the
			// provider itself.
			LoggingManager.Logger.Initialize(LogPrefix, logDirectory);
			LoggingManager.Logger.LogInformation(
				"Starting with elevation status {0}",
				ElevationManager.IsElevated(Process.GetCurrentProcess()));

			this.container.RegisterType<IUpdateManager, UpdateManager>();
			this.container.RegisterType<IDialogManager, DialogManager>();

			// Set up the application manager.
			var applicationManager = new ApplicationManager();
			// A shutdown request may come from any thread. BeginInvoke queues it on the UI
			// dispatcher without blocking the caller and passes the requested exit code on.
			applicationManager.ApplicationShutdownRequested +=
				(sender, e) => System.Windows.Application.Current.Dispatcher.BeginInvoke(
					DispatcherPriority.Normal,
					new Action(delegate { System.Windows.Application.Current.Shutdown(e.ExitCode); }));
			this.container.RegisterInstance<IApplicationManager>(applicationManager);

			// Register the view models used for the user interface.
			this.container.RegisterType<ConsoleItemViewModel, BackupViewModel>("BririRoBackupPluginV1");
			this.container.RegisterType<ConsoleItemViewModel, NetworkViewModel>("Networking");
			this.container.RegisterType<ConsoleItemViewModel, StorageViewModel>("Storage");
			this.container.RegisterType<IClientInstallModel, ClientInstallModel>();
			this.container.RegisterType<ICommandLineParser, CommandLineParser>();

			// Register the ViewController as a singleton.
			Intel.Ixterix.Common.Extensions.UnityContainerExtensions.RegisterSingleton<IViewController, ViewController>(this.container);
			Intel.Ixterix.Common.Extensions.UnityContainerExtensions.RegisterSingleton<IStorageWatcher, StorageWatcher>(this.container);
			// InjectionMethod makes Unity call Initialize on the instance after it is built.
			// Because this is a singleton, that happens once.
			Intel.Ixterix.Common.Extensions.UnityContainerExtensions.RegisterSingleton<IPartitionManager, PartitionManager>(
				this.container, new InjectionMethod("Initialize"));

			LoggingManager.Logger.LogInformation(
				"Registered <{0}, {1}> as a type mapping through Unity.",
				typeof(IPartitionManager).Name,
				typeof(PartitionManager).Name);

			// Shutdown casts the resolved instance back to NotificationManager, so this
			// registration must stay the concrete type.
			var notificationManager = new NotificationManager();
			container.RegisterInstance<INotificationManager>(notificationManager);

			LoggingManager.Logger.LogInformation(
				"Registered an instance of type '{1}' as a resolver for type '{0}'",
				typeof(INotificationManager).Name,
				typeof(NotificationManager).Name);

			// Initialize the Ipc, register event handlers, etc.
			container.Resolve<INotificationManager>().Initialize();

			// Completion is signalled only after every registration and the notification manager's
			// Initialize, so the main window created in response finds a complete container.
			base.OnInitializationComplete();
		}

		/// <summary>
		/// Shuts down this instance.
		/// </summary>
		public override void Shutdown()
		{
			// Shutdown runs before Dispose. The cast fails if INotificationManager is registered
			// as any other type; it is not registered when startup ended before Initialize did.
			if (!ServiceLocator.Current.IsRegistered<INotificationManager>())
			{
				return;
			}

			var nm = (NotificationManager)ServiceLocator.Current.Resolve<INotificationManager>();
			nm.Shutdown();
			nm.Dispose();
		}

		private static IDictionary<string, object> GetDefaultSettings()
		{
			// All values are strings. The allocation interval is "10000" ms, the reconnection
			// timeout is "00:00:05" and the update interval is "06:00:00".
			return new Dictionary<string, object>
				{
					{ "Console::StorageAllocationUpdateInterval", TimeSpan.FromSeconds(10).TotalMilliseconds.ToString() },
					{ "Console::ServiceReconnectionTimeout", TimeSpan.FromSeconds(5).ToString() },
					{
						"Console::ClientInstall::UncompressedDirectory",
						Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) +
						"\\Intel\\Ixterix\\ClientSetup"
					},
					{
						"Console::ClientInstall::CompressedDirectory",
						Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) +
						"\\Bririro\\Ixterix"
					},
					{
						"Console::SoftwareUpdate::ManifestLocation",
						"http://updates.example/20194/eng/SoftwareUpdateManifest.xml"
					},
					{ "Console::SoftwareUpdate::OverrideUrl", string.Empty },
					{ "Console::SoftwareUpdate::UpdateInterval", TimeSpan.FromHours(6).ToString() },
					{
						"Console::SoftwareUpdate::ProductName",
						"00000000-0000-0000-0000-000000000000"
					},
				};
		}
	}
}
