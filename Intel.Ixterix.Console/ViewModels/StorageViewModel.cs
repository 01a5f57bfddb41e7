using System.Linq;
using System.Windows.Input;
using Intel.Ixterix.Common;
using Intel.Ixterix.Common.Wpf;
using Intel.Ixterix.Console.Models;
using Intel.Ixterix.Console.NotificationService;
using Unity;

namespace Intel.Ixterix.Console.ViewModels
{
    /// <summary>
    /// The protected storage item: the plugin's description, the space of the RAID volume and the
    /// free space window.
    /// </summary>
    public class StorageViewModel : ConsoleItemViewModel
    {
        private readonly IStorageWatcher storageWatcher;
        private readonly IPartitionManager partitionManager;

        public StorageViewModel(IStorageWatcher storageWatcher, IPartitionManager partitionManager)
        {
            this.storageWatcher = storageWatcher;
            this.partitionManager = partitionManager;
        }

        public long FreeSpace { get; private set; }

        public long TotalSpace { get; private set; }

        /// <summary>
        /// The view controller is resolved on use: it keeps the application's main window of the
        /// moment it is built.
        /// </summary>
        public ICommand FreeSpaceCommand
        {
            get { return new RelayCommand(parameter => ServiceLocator.Current.Resolve<IViewController>().OpenFreeSpaceWindow()); }
        }

        public override void SetModel(ConsoleItemModel consoleItemModel)
        {
            base.SetModel(consoleItemModel);

            storageWatcher.FreeSpaceChanged += (sender, e) =>
                {
                    FreeSpace = e.NewValue;
                    RaisePropertyChanged("FreeSpace");
                };
            storageWatcher.TotalSpaceChanged += (sender, e) =>
                {
                    TotalSpace = e.NewValue;
                    RaisePropertyChanged("TotalSpace");
                };
            storageWatcher.Start(partitionManager.GetVolumeSerialNumbers().FirstOrDefault());
        }

        protected override string GetDescriptionStatus(PluginInfo pluginInformation)
        {
            return pluginInformation.Description;
        }
    }
}
