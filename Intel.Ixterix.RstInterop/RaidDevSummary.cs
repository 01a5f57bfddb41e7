/*
 * Overall device states 0 through 12; values 0 to 3 match MapState, and 4 upward add unknown and
 * in-progress states such as Rebuilding at 6.
 */
namespace Intel.Ixterix.RstInterop
{
    public enum RaidDevSummary
    {
        Normal = 0,
        Uninitialized = 1,
        Degraded = 2,
        Failed = 3,
        UnknownMapState = 4,
        Initializing = 5,
        Rebuilding = 6,
        Verifying = 7,
        GeneralMigration = 8,
        StateChanging = 9,
        VerifyingWithFixup = 10,
        DiskReplace = 11,
        UnknownMigrationType = 12
    };
}
