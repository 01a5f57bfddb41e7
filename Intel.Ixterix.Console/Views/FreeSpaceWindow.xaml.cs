/*
 * A window whose FreeSpaceViewModel is resolved before InitializeComponent, so the markup's
 * bindings find it; the cleanup button calls the view model.
 */
using System.Windows;
using Intel.Ixterix.Common;
using Intel.Ixterix.Console.ViewModels;
using Unity;

namespace Intel.Ixterix.Console.Views
{
    /// <summary>
    /// Interaction logic for FreeSpaceWindow.xaml
    /// </summary>
    public partial class FreeSpaceWindow : Window
    {
        public FreeSpaceWindow()
        {
            DataContext = ServiceLocator.Current.Resolve<FreeSpaceViewModel>();
            InitializeComponent();
        }

        /// <summary>
        /// The cast relies on DataContext still being the resolved view model.
        /// </summary>
        private void DiskCleanupClick(object sender, RoutedEventArgs e)
        {
            ((FreeSpaceViewModel)DataContext).StartDiskCleanup();
        }
    }
}
