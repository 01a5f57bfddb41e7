namespace Intel.Ixterix.ServicePlugins.BririRo
{
    using System;

    /// <summary>
    /// Defines the status enum
    /// </summary>
    [Serializable()]
    public enum Status : int
    {
        /// <summary>
        /// Values after Ok are implicit (BackupCompleted is 1 through BackupMissed at 4), and
        /// clients send them as plain ints. Inserting a member here renumbers the later ones;
        /// Unknown stays 8 because it is explicit.
        /// </summary>
        Ok = 0,
        BackupCompleted,
        BackupInProgress,
        BackupFailed,
        BackupMissed,
        Unknown = 8
    }
}
