using System;

namespace Intel.Ixterix.RstInterop
{
    /// <summary>
    /// State bits the driver reports for a disk; test them with a mask, as several can be set.
    /// </summary>
    [Flags]
    public enum State
    {
        None = 0x0,
        KnownDisk = 0x1,
        DevRedundantDegraded = 0x2
    };
}
