using System;

namespace Intel.Ixterix.ServicePlugins.BririRo {
	/// <summary>
	///Represents the defined states of space on the client backup device
	/// </summary>
	[Flags]
	[Serializable]
	public enum BackupSpaceStates {
		/// <summary>
		/// The portion of the disk designated for backups is OK
		/// </summary>
		Ok = 0,

		/// <summary>
		/// The portion of the disk designated for backups lacks sufficient space to
		/// complete a full backup
		/// </summary>
		NotEnoughDiskSpace = 1,

		/// <summary>
		/// Indicates that the system cannot determine the backup status.
		/// </summary>
		Unknown = 8
	}
}
