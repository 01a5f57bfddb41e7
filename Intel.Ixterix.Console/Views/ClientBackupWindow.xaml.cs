/*
 * Gives the window a ClientBackupViewModel from the service locator, set before
 * InitializeComponent so XAML bindings resolve against it from the start.
 */
using System;
using System.Windows;
using Intel.Ixterix.Common;
using Unity;

namespace Intel.Ixterix.Console.Views
{
    /// <summary>
    /// Interaction logic for ClientBackupWindow.xaml
    /// </summary>
    public partial class ClientBackupWindow : Window
    {
        public ClientBackupWindow()
        {
            DataContext = ServiceLocator.Current.Resolve<ViewModels.ClientBackupViewModel>();
            InitializeComponent();
        }
    }
}
