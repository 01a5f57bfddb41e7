/*
 * Numbers the actions that can be requested for a disk, 0 through 18 without gaps; NoneDisk at 0
 * is also the value an unset field of this type holds by default.
 */
namespace Intel.Ixterix.RstInterop
{
    public enum DiskAction
    {
        NoneDisk = 0,
        ClaimDevice = 1,
        MarkAsPassthrough = 2,
        MarkAsFailed = 3,
        MarkAsFixed = 4,
        MarkAsSpare = 5,
        PingToLocate = 6,
        MarkAsFree = 7,
        BeginFormat = 8,
        MarkOffline = 9,
        MarkOnline = 10,
        EraseConfig = 11,
        EnableDiskWriteCache = 12,
        DisableDiskWriteCache = 13,
        SetSmartEvent = 14,
        ResetSmartEvent = 15,
        ReadDiskMpb = 16,
        SetDiskNvmCache = 17,
        BogusDiskAction = 18
    };
}
