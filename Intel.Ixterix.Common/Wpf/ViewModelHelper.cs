namespace Intel.Ixterix.Common.Wpf
{
    using System.Windows;

    /// <summary>
    /// Helpers for view models
    /// </summary>
    public static class ViewModelHelper
    {
        /// <summary>
        /// Gets a string resource of the running application; throws when the key is not found
        /// </summary>
        public static string GetApplicationResource(string key)
        {
            return (string)Application.Current.FindResource(key);
        }
    }
}
