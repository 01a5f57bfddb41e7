using System.Windows.Forms;

namespace Intel.Ixterix.Console.Views
{
    /// <summary>
    /// A dialog to pick a folder.
    /// </summary>
    public interface IFolderBrowserDialog
    {
        string SelectedPath { get; }

        DialogResult ShowDialog();
    }
}
