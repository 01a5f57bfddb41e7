/*
 * Holds the console items shown in the main window. It uses the parsed command-line parameters to
 * give focus to the item named by the "show" parameter.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Intel.Ixterix.Common;
using Intel.Ixterix.Console.Models;
using Unity;

namespace Intel.Ixterix.Console.ViewModels
{
    public partial class MainWindowViewModel : ViewModel<MainWindowViewModel>
    {
        private readonly INotificationManager manager;
        private readonly ICommandLineParser parser;

        public MainWindowViewModel(INotificationManager manager, ICommandLineParser parser)
        {
            this.manager = manager;
            this.parser = parser;
            // Items is created before Initialize runs, so it already exists during that call.
            Items = new ObservableCollection<ConsoleItemViewModel>();
            Initialize();
        }

        public ObservableCollection<ConsoleItemViewModel> Items { get; private set; }

        public virtual bool HasItems
        {
            get
            {
                return Items.Count > 0;
            }
        }

        private void TryShowVisibleItem()
        {
            var parameters = parser.Parameters;
            if (!parameters.ContainsKey("show"))
                return;

            // The name match ignores case. No match gives null, and more than one match makes
            // SingleOrDefault throw.
            var item = Items.SingleOrDefault(x => string.Equals(x.Name, parameters["show"], System.StringComparison.OrdinalIgnoreCase));
            if (item != null)
            {
                // This has no effect while focus is locked, because the HasFocus setter returns
                // early.
                item.HasFocus = true;
            }
        }
    }
}
