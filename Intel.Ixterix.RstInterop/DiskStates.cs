/*
 * Bit flags describing a disk's condition, so one value can carry several at once, for example
 * Configured | Usable = 0x2 | 0x8 = 0xA.
 */
using System;

namespace Intel.Ixterix.RstInterop
{
    /// <summary>
    /// With Flags, ToString lists the set names separated by commas, but a value holding any bit
    /// that has no member, such as 0x4000, prints as a plain number.
    /// </summary>
    [Flags]
    public enum DiskStates
    {
        Spare = 0x1,
        Configured = 0x2,
        Failed = 0x4,
        Usable = 0x8,
        Detected = 0x10,
        Claimed = 0x20,
        Passthrough = 0x40,
        Offline = 0x80,
        ConfigOn = 0x100,
        SmartEventTriggered = 0x200,
        SmartEventSupported = 0x400,
        Formatting = 0x800,
        FormatSucceeded = 0x1000,
        FormatFailed = 0x2000,
        OfflineArrayMember = 0x8000,
        ConfigIsUpRev = 0x10000,
        DiskWriteCacheDisabled = 0x20000,
        UnknownDiskFailure = 0x40000,
        DoReadConfig = 0x80000,
        PoweredOff = 0x100000,
        Bootable = 0x200000,
        CloneDiskModified = 0x00400000,
        PassthroughWmpb = 0x00800000,
        Locked = 0x01000000,
        SingleRaidZeroHidden = 0x20000000
    };
}
