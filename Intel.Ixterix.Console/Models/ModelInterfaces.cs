namespace Intel.Ixterix.Console.Models
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A model of the console.
    /// </summary>
    public interface IModel
    {
    }

    /// <summary>
    /// Keeps the status of the service's plugins, one model per notification source.
    /// </summary>
    public interface INotificationManager
    {
        event EventHandler<StatusChangedEventArgs> StatusChanged;

        IList<ConsoleItemModel> NotificationSources { get; }

        void Initialize();
    }

    /// <summary>
    /// Watches the free and total space of a volume's partitions.
    /// </summary>
    public interface IStorageWatcher
    {
        event EventHandler<ValueChangedEventArgs> FreeSpaceChanged;

        event EventHandler<ValueChangedEventArgs> TotalSpaceChanged;

        void Start(string volumeName);
    }

    /// <summary>
    /// Prepares a folder with the client setup.
    /// </summary>
    public interface IClientInstallModel
    {
        bool InstallToDirectory(string targetDirectory);

        CanUseDirectoryResponse CanUseDirectory(string directory);
    }

    /// <summary>
    /// Whether a folder can take the client setup.
    /// </summary>
    public enum CanUseDirectoryResponse
    {
        Yes,
        NoWritePermission,
        NotEnoughFreeSpace
    }
}
