using System;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Intel.Ixterix.Common;
using Intel.Ixterix.Console.Views;
using Intel.Ixterix.Logging;

namespace Intel.Ixterix.Console
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		private readonly AppInitializerBase appInitializer;

		/// <summary>
		/// Initializes a new instance of the <see cref="App"/> class.
		/// </summary>
		public App()
		{
			InitializeComponent();
			appInitializer = new AppInitializer();
		}

		/// <summary>
		/// Application level unhandled exception catch all.
		/// </summary>
		/// <param name="sender">Sender object (unused)</param>
		/// <param name="e">Exception information</param>
		private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			LoggingManager.Logger.LogError(e.Exception);
			// Every unhandled UI exception ends the process with exit code -1 after it is logged;
			// marked handled, so WPF does not also treat it as unhandled.
			e.Handled = true;
			Shutdown(-1);
		}

		private void ApplicationStartup(object sender, StartupEventArgs e)
		{
			// The rest of startup waits for Loaded, so the wait window is on screen first.
			var wait = new WaitWindow();
			wait.Loaded += WaitWindowLoaded;
			wait.Show();
		}

		private void ApplicationExit(object sender, ExitEventArgs e)
		{
			appInitializer.Shutdown();
		}

		private void WaitWindowLoaded(object sender, RoutedEventArgs e)
		{
			var waitWindow = sender as Window;
			if (waitWindow == null)
			{
				return;
			}

			// Service start and initialization run on a pool thread so the wait window stays
			// responsive. All UI work is sent back through Dispatcher.Invoke.
			ThreadPool.QueueUserWorkItem(s =>
				{
					Thread.Sleep(500);

					var serviceStatus = new IxterixServiceStatus();
					if (serviceStatus.IsServiceInstalled() &&
					    serviceStatus.GetCurrentServiceStatus() != ServiceControllerStatus.Running)
					{
						// The 1 ms timeout keeps this call short. The real wait is the 60 second
						// WaitForStatus below.
						serviceStatus.StartService(TimeSpan.FromMilliseconds(1));

						// Wait for the init service to finish initializing before moving on.
						var scInitService = new ServiceController(serviceStatus.ServiceName);
						try
						{
							scInitService.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));
						}
						catch (System.ServiceProcess.TimeoutException toe)
						{
							// If the service is not running within 60 seconds, the app exits with
							// -1 instead of continuing without it.
							LoggingManager.Logger.LogError(toe);
							Current.Dispatcher.Invoke(new Action(() => Current.Shutdown(-1)));
							return;
						}
						finally
						{
							scInitService.Dispose();
						}
					}

					try
					{
						// The handler is attached before Initialize is called, so completion
						// cannot be missed.
						appInitializer.Initialized += (initializer, args) =>
							{
								waitWindow.Dispatcher.Invoke(new Action(() =>
									{
										// The main window is shown before the wait window closes,
										// so one window is always open under the default
										// OnLastWindowClose shutdown mode.
										var mw = new MainWindow();
										mw.Show();

										Application.Current.MainWindow = mw;
										waitWindow.Close();
									}));
							};

						appInitializer.Initialize();
					}
					catch (Exception ex)
					{
						LoggingManager.Logger.LogError(ex);
						Current.Dispatcher.Invoke(new Action(() => Current.Shutdown(-1)));
					}
				});
		}
	}
}
