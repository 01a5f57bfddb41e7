#define CODE_ANALYSIS

namespace Intel.Common.Resources
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    /// <summary>
    /// WaitSpinner user control.
    /// </summary>
    public partial class WaitSpinner : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WaitSpinner"/> class.
        /// </summary>
        public WaitSpinner()
        {
            // Loads the layout from WaitSpinner.xaml, including the spinning animation; named
            // elements are unset until this runs.
            this.InitializeComponent();
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }
}
