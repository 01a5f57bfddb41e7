using System;
using Intel.Ixterix.Common.Wpf;
using Microsoft.VisualBasic.ApplicationServices;

namespace Intel.Ixterix.Console
{
	/// <summary>
	/// Runs the application once per user session; a later launch brings the running one to the
	/// front.
	/// </summary>
	public class SingleInstanceManager<T> : WindowsFormsApplicationBase where T : System.Windows.Application
	{
		private readonly T application;

		public SingleInstanceManager(T application)
		{
			this.application = application;
			IsSingleInstance = true;
		}

		/// <summary>
		/// Runs the application on the first launch. With no Windows Forms main form, the base
		/// class then ends in NoStartupFormException, which Program catches.
		/// </summary>
		public void ManagerStartup(object sender, StartupEventArgs e)
		{
			application.Run();
		}

		/// <summary>
		/// A later launch restores the running application's main window on its own thread.
		/// </summary>
		public void ManagerStartupNextInstance(object sender, StartupNextInstanceEventArgs e)
		{
			application.Dispatcher.BeginInvoke(new Action(() =>
				{
					if (application.MainWindow != null)
					{
						application.MainWindow.RestoreWindow();
					}
				}));
		}
	}
}
