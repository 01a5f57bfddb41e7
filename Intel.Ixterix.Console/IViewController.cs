namespace Intel.Ixterix.Console
{
	/// <summary>
	/// Opens the console's windows.
	/// </summary>
	public interface IViewController
	{
		void OpenFreeSpaceWindow();

		void OpenClientBackupWindow();

		void OpenSoftwareUpdateWindow();
	}
}
