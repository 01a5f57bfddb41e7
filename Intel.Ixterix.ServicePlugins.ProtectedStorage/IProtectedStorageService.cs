using System;
using System.Linq;
using System.ServiceModel;

namespace Intel.Ixterix.ServicePlugins.ProtectedStorage
{
    /// <summary>
    /// Defines the protected storage service contract.
    /// </summary>
    [ServiceContract(Namespace = "http://contracts.example/ixterix",
        SessionMode = SessionMode.Required,
        CallbackContract = typeof(IProtectedStorageServiceCallback))]
    public interface IProtectedStorageService
    {
        /// <summary>
        /// Connect to RAID manager, returns storage information.
        /// </summary>
        [FaultContract(typeof(ProtectedStorageFault))]
        [OperationContract]
        ProtectedStorageInformation Connect();

        /// <summary>
        /// Get the protected storage information.
        /// </summary>
        /// <returns>Protected Storage Information.</returns>
        [OperationContract]
        [FaultContract(typeof(ProtectedStorageFault))]
        ProtectedStorageInformation GetInformation();

        /// <summary>
        /// Determines whether this volume is migrating.
        /// </summary>
        /// <returns>True if the volume is migrating.</returns>
        [FaultContract(typeof(ProtectedStorageFault))]
        [OperationContract]
        bool IsMigrating();

        /// <summary>
        /// Gets the migration percent complete.
        /// </summary>
        /// <returns>The percent complete rounded to two decimal place</returns>
        [FaultContract(typeof(ProtectedStorageFault))]
        [OperationContract]
        decimal GetMigrationPercent();

        /// <summary>
        /// Repairs the volume with the specified disk.
        /// </summary>
        /// <param name="portNumber">The port number of the replacement disk.</param>
        [FaultContract(typeof(ProtectedStorageFault))]
        [OperationContract]
        void RepairWithDisk(int portNumber);

        /// <summary>
        /// Extends the volume with the specified disk.
        /// </summary>
        /// <param name="portNumber">The port number of the disk to extend with.</param>
        [OperationContract]
        [FaultContract(typeof(ProtectedStorageFault))]
        void ExtendWithDisk(int portNumber);

        /// <summary>
        /// Disconnect from the service.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ProtectedStorageFault))]
        void Disconnect();
    }

    /// <summary>
    /// Defines the Protected Storage service callback contract.
    /// </summary>
    public interface IProtectedStorageServiceCallback
    {
        /// <summary>
        /// Called back when events occur.
        /// </summary>
        /// <param name="events">The events that occurred.</param>
        [OperationContract(IsOneWay = true)]
        void OnEventsOccurred(EventsOccurredInformation events);

        /// <summary>
        /// Migration percent changed callback.
        /// </summary>
        /// <param name="migrationPercent">The migration percent (rounded to two decimal places)</param>
        /// <param name="timeRemaining">The time remaining.</param>
        [OperationContract(IsOneWay = true)]
        void OnMigrationPercentChanged(decimal migrationPercent, TimeSpan timeRemaining);

        /// <summary>
        /// Called back when the volume state has changed.
        /// </summary>
        /// <param name="state">The current volume state.</param>
        [OperationContract(IsOneWay = true)]
        void OnVolumeStateChanged(ProtectedStorageVolumeState state);

        /// <summary>
        /// Called back when a RAID disk is added.
        /// </summary>
        /// <param name="disk">The disk.</param>
        /// <param name="information">The storage information.</param>
        [OperationContract(IsOneWay = true)]
        void OnDiskAdded(Disk disk, ProtectedStorageInformation information);

        /// <summary>
        /// Called back when a RAID disk is removed.
        /// </summary>
        /// <param name="diskSerialNumber">The disk's serial number.</param>
        /// <param name="information">The storage information.</param>
        [OperationContract(IsOneWay = true)]
        void OnDiskRemoved(string diskSerialNumber, ProtectedStorageInformation information);
    }

    /// <summary>
    /// Defines the disk state.
    /// </summary>
    public enum DiskState
    {
        /// <summary>
        /// Normal disk state.
        /// </summary>
        Normal,

        /// <summary>
        /// Failed disk state.
        /// </summary>
        Failed
    }

    /// <summary>
    /// Defines the volume state.
    /// </summary>
    public enum ProtectedStorageVolumeState
    {
        /// <summary>
        /// The volume state is unchanged.
        /// </summary>
        Unchanged = -1,

        /// <summary>
        /// The volume state is unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// The volume state is normal.
        /// </summary>
        Normal,

        /// <summary>
        /// The volume state is degraded.
        /// </summary>
        Degraded,

        /// <summary>
        /// The volume is verifying.
        /// </summary>
        Verifying,

        /// <summary>
        /// The volume is expanding.
        /// </summary>
        Expanding,

        /// <summary>
        /// The volume is repairing.
        /// </summary>
        Repairing,

        /// <summary>
        /// The volume has failed.
        /// </summary>
        Failed
    }

    /// <summary>
    /// Contains the volume state
    /// </summary>
    public enum RstVolumeState
    {
        /// <summary>
        /// Normal state
        /// </summary>
        Normal = 0,
        /// <summary>
        /// The volume state is uninitialized
        /// </summary>
        Uninitialized = 1,
        /// <summary> The volume state is degraded
        /// </summary>
        Degraded,
        /// <summary>
        /// The volume state is failed
        /// </summary>
        Failed,
        /// <summary>
        /// When the Map state can not be determined
        /// </summary>
        UnknownMapState,
        /// <summary>
        /// The volume state is initializing
        /// </summary>
        Initializing,
        /// <summary>
        /// The volume state is rebuilding
        /// </summary>
        Rebuilding,
        /// <summary>
        /// The volume state is verifying
        /// </summary>
        Verifying,
        /// <summary>
        /// The general migrating state of the volume
        /// </summary>
        GeneralMigration,
        /// <summary>
        /// The volume state is changing.
        /// </summary>
        StateChanging,
        /// <summary>
        /// The volume state is verifying with fixup
        /// </summary>
        VerifyingWithFixup,
        /// <summary>
        /// The volume state is disk replacement.
        /// </summary>
        DiskReplace,
        /// <summary>
        /// The volume state is unknown migration type
        /// </summary>
        UnknownMigrationType,
    }

    /// <summary>
    /// Defines whether the disk was added or removed
    /// </summary>
    public enum ProtectedStorageDiskEventAction
    {
        /// <summary>
        /// Add disk event occurred
        /// </summary>
        Add,
        /// <summary>
        /// Remove disk event occurred
        /// </summary>
        Remove
    }
}
