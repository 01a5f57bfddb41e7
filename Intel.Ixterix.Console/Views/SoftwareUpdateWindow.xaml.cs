using System.Windows;
using Intel.Ixterix.Common;
using Unity;

namespace Intel.Ixterix.Console.Views
{
    /// <summary>
    /// Interaction logic for SoftwareUpdateWindow.xaml: the update available view, then the
    /// download view.
    /// </summary>
    public partial class SoftwareUpdateWindow : Window
    {
        public SoftwareUpdateWindow()
        {
            DataContext = ServiceLocator.Current.Resolve<ViewModels.UpdateViewModel>();
            InitializeComponent();
        }
    }
}
