using System;
using System.Windows;

using Intel.Ixterix.Common.Wpf;
using Intel.Ixterix.Logging;

namespace Intel.Ixterix.Common.Resources.Managers
{
    /// <summary>
    /// Registered Dialog Manager component to help with displaying dialogs based on user input
    /// </summary>
    public interface IDialogManager
    {
        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="title">The dialog title.</param>
        /// <param name="text">The dialog text.</param>
        /// <param name="notificationType">the dialog type.</param>
        /// <returns></returns>
        bool ShowDialog(string title, string text, NotificationType notificationType);

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="text">The text.</param>
        /// <param name="notificationType">Type of the notification.</param>
        /// <param name="buttonItems">The button items.</param>
        /// <returns>bool</returns>
        bool ShowDialog(string caption, string text, NotificationType notificationType, params ButtonItem[] buttonItems);
    }

    /// <summary>
    /// DialogManager implementation to help with displaying dialogs based on user input
    /// </summary>
    public class DialogManager: IDialogManager
    {
        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="text">The text.</param>
        /// <param name="notificationType">Type of the notification.</param>
        /// <returns></returns>
        public bool ShowDialog(string title, string text, NotificationType notificationType)
        {
            bool retVal = false;

            LoggingManager.Logger.LogInformation("Showing dialog:" + text);

            // Invoke blocks the caller until the dialog closes, so the method can be called from
            // any thread and still return the user's choice.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var window = new NotificationWindow();
                var applicationMainWindow = Application.Current.MainWindow;

                window.Title = ViewModelHelper.GetApplicationResource("NotificationWindow_WindowTitle");
                // An owner is set only when the main window exists and is loaded; otherwise the
                // dialog has no owner.
                window.Owner = applicationMainWindow != null && applicationMainWindow.IsLoaded ? applicationMainWindow : null;
                // retVal is written inside the dispatcher call, and Invoke returns only after that
                // call finishes.
                retVal = window.ShowDialog(title, text, notificationType);
            }));

            return retVal;
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="text">The text.</param>
        /// <param name="notificationType">Type of the notification.</param>
        /// <param name="buttonItems">The button items.</param>
        /// <returns></returns>
        public bool ShowDialog(string title, string text, NotificationType notificationType, params ButtonItem[] buttonItems)
        {
            bool retVal = false;

            LoggingManager.Logger.LogInformation("Showing dialog (with buttons): " + text);

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var window = new NotificationWindow();
                var applicationMainWindow = Application.Current.MainWindow;

                window.Title = ViewModelHelper.GetApplicationResource("NotificationWindow_WindowTitle");
                window.Owner = applicationMainWindow != null && applicationMainWindow.IsLoaded ? applicationMainWindow : null;
                // The button items are passed unchanged, so an empty array shows a dialog that can
                // only be closed with its own close button.
                retVal = window.ShowDialog(title, text, notificationType, buttonItems);
            }));

            return retVal;
        }
    }
}
