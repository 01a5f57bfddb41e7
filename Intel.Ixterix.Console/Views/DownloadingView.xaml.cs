using System.Windows.Controls;

namespace Intel.Ixterix.Console.Views
{
    /// <summary>
    /// Interaction logic for DownloadingView.xaml
    /// </summary>
    public partial class DownloadingView : UserControl
    {
        /// <summary>
        /// This only loads the markup. There is no logic here.
        /// </summary>
        public DownloadingView()
        {
            InitializeComponent();
        }
    }
}
