namespace Intel.Ixterix.Common.Wpf
{
    using System.Windows;
    using System.Windows.Interop;

    using Intel.Ixterix.Common.Extensions;
    using Intel.Ixterix.Common.ManagedWrappers;

    /// <summary>
    /// Helpers for WPF windows
    /// </summary>
    public static class WindowHelper
    {
        /// <summary>
        /// Extends the window's frame into its client area (clear glass)
        /// </summary>
        public static void ExtendIntoClient(Window window, Margins margins)
        {
            NativeExtensions.ExtendIntoClient(new WindowInteropHelper(window).Handle, margins);
        }

        public static void MinimizeWindow(this Window window)
        {
            window.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Restores the window to its normal size and brings it to the front
        /// </summary>
        public static void RestoreWindow(this Window window)
        {
            window.WindowState = WindowState.Normal;
            window.Activate();
        }
    }
}
