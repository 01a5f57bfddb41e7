using System.Windows.Controls;

namespace Intel.Ixterix.Console.Views
{
    /// <summary>
    /// Summary description for UpdateAvailableView.
    /// </summary>
    public partial class UpdateAvailableView : UserControl
    {
        /// <summary>
        /// This only loads the markup. There is no logic here.
        /// </summary>
        public UpdateAvailableView()
        {
            InitializeComponent();
        }
    }
}
