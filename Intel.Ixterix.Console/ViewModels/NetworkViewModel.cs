using Intel.Ixterix.Console.NotificationService;

namespace Intel.Ixterix.Console.ViewModels
{
    /// <summary>
    /// The networking item; its status text is the plugin's description.
    /// </summary>
    public class NetworkViewModel : ConsoleItemViewModel
    {
        protected override string GetDescriptionStatus(PluginInfo pluginInformation)
        {
            return pluginInformation.Description;
        }
    }
}
