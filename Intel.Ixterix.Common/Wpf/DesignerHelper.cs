namespace Intel.Ixterix.Common.Wpf
{
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// Tells whether the code runs inside a XAML designer
    /// </summary>
    public static class DesignerHelper
    {
        public static bool IsInDesignMode
        {
            get
            {
                return DesignerProperties.GetIsInDesignMode(new DependencyObject());
            }
        }
    }
}
