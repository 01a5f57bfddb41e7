using System;
using System.ServiceModel;
using Intel.Ixterix.Common;
using Intel.Ixterix.Logging;
using Microsoft.VisualBasic.ApplicationServices;


namespace Intel.Ixterix.Console
{
	/// <summary>
	/// Provides the console application's main entry point.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// WPF needs the entry thread to be single-threaded apartment.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			try
			{
				ThreadManager.TryChangeCulture();
				var app = new App();
				var manager = new SingleInstanceManager<App>(app);
				// The manager's own handlers are attached before Run, so both the first launch and
				// any later launch are handled.
				manager.Startup += manager.ManagerStartup;
				manager.StartupNextInstance += manager.ManagerStartupNextInstance;
				manager.Run(args);
			}
			catch (NoStartupFormException)
			{
				// Nothing to do here.
			}
			catch (Exception ex)
			{
				// Log the unhandled exception and gracefully shutdown the application.
				LoggingManager.Logger.LogError(ex, "On Console Init");
				// The exception is logged first, then rethrown so the process still ends in
				// failure.
				throw;
			}
		}
	}
}
