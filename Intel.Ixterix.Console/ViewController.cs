/*
 * Opens modal dialogs centred over the main window; the free-space dialog is marshalled onto that
 * window's dispatcher, while the other two are shown on the calling thread.
 */
using System.Windows;
using System.Windows.Threading;
using Intel.Ixterix.Console.Views;

namespace Intel.Ixterix.Console
{
	public class ViewController : IViewController
	{
		private readonly Window mainWindow;

		public ViewController()
		{
			// Captured once, so the controller must be created after startup sets MainWindow;
			// later changes to MainWindow are not seen.
			mainWindow = Application.Current.MainWindow;
		}

		public void OpenFreeSpaceWindow()
		{
			// Invoke blocks the caller until the dialog closes.
			mainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(ShowFreeSpaceWindowInternal));
		}

		public void OpenClientBackupWindow()
		{
			var clientWindow = new ClientBackupWindow
				{
					Owner = Window.GetWindow(mainWindow),
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};

			clientWindow.ShowDialog();
		}

		public void OpenSoftwareUpdateWindow()
		{
			var updateWindow = new SoftwareUpdateWindow
				{
					Owner = Window.GetWindow(mainWindow),
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};

			updateWindow.ShowDialog();
		}

		private void ShowFreeSpaceWindowInternal()
		{
			var freeSpaceWindow = new FreeSpaceWindow
				{
					Owner = Window.GetWindow(mainWindow),
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};
			freeSpaceWindow.ShowDialog();
		}
	}
}
