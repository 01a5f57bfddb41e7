/*
 * Numbers the actions that can be requested for a volume, 0 through 15 without gaps; NoneVolume at
 * 0 is the default of an unset field, and each number is written out so order does not set it.
 */
namespace Intel.Ixterix.RstInterop
{
    public enum VolumeAction
    {
        NoneVolume = 0,
        DeleteVolume = 1,
        RecoverVolume = 2,
        InitializeParity = 3,
        VerifyParity = 4,
        DisableParity = 5,
        AbortMigration = 6,
        MigrateVolumeAction = 7,
        ExpandVolumeAction = 8,
        SetCachePolicy = 9,
        SetCoalescerPolicy = 10,
        SetExportPolicy = 11,
        ReplaceVolumeWithDisk = 12,
        CngAction = 13,
        ConvertRaid1Cng = 14,
        BogusVolumeAction = 15
    };
}
