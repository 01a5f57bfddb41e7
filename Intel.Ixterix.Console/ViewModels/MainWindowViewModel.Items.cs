using System.Windows.Input;
using Intel.Ixterix.Common;
using Intel.Ixterix.Common.Wpf;
using Unity;

namespace Intel.Ixterix.Console.ViewModels
{
    public partial class MainWindowViewModel
    {
        /// <summary>
        /// The view controller is resolved on use: it keeps the application's main window of the
        /// moment it is built.
        /// </summary>
        public ICommand ClientBackupCommand
        {
            get { return new RelayCommand(parameter => ServiceLocator.Current.Resolve<IViewController>().OpenClientBackupWindow()); }
        }

        public ICommand SoftwareUpdateCommand
        {
            get { return new RelayCommand(parameter => ServiceLocator.Current.Resolve<IViewController>().OpenSoftwareUpdateWindow()); }
        }

        /// <summary>
        /// One item per notification source, from the view model registered under the source's
        /// name; a source with no registered view model gets no item.
        /// </summary>
        private void Initialize()
        {
            foreach (var source in manager.NotificationSources)
            {
                if (!ServiceLocator.Current.IsRegistered<ConsoleItemViewModel>(source.ModelType))
                {
                    continue;
                }

                var item = ServiceLocator.Current.Resolve<ConsoleItemViewModel>(source.ModelType);
                item.SetModel(source);
                Items.Add(item);
            }

            TryShowVisibleItem();
        }
    }
}
