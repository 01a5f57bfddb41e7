using System.Windows;
using Intel.Ixterix.Common;
using Unity;

namespace Intel.Ixterix.Console.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: a tile per notification source.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            DataContext = ServiceLocator.Current.Resolve<ViewModels.MainWindowViewModel>();
            InitializeComponent();
        }
    }
}
