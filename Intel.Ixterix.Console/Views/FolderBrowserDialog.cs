/*
 * Opens a fresh WinForms folder dialog on each call and disposes it afterwards. The chosen path is
 * kept in SelectedPath.
 */
using System;
using System.Windows.Forms;

namespace Intel.Ixterix.Console.Views
{
    /// <summary>
    /// Wrapper around the FolderBrowserDialog.
    /// </summary>
    public class FolderBrowserDialog : IFolderBrowserDialog
    {
        public string SelectedPath {get; private set; }

        public DialogResult ShowDialog()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                var result = dialog.ShowDialog();
                // Anything but OK sets SelectedPath to empty, which clears any path from an
                // earlier call.
                SelectedPath = result == DialogResult.OK ? dialog.SelectedPath : string.Empty;
                return result;
            }
        }
    }
}
