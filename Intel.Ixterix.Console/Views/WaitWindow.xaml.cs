/*
 * A window with no logic beyond loading its XAML.
 */
using System;
using System.Windows;

namespace Intel.Ixterix.Console.Views
{
    /// <summary>
    /// Wait window
    /// </summary>
    public partial class WaitWindow : Window
    {
        public WaitWindow()
        {
            InitializeComponent();
        }

    }
}
