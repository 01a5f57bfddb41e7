/*
 * Flags for a disk's summary role; because ArrayMember is 0, HasFlag(ArrayMember) is true for any
 * value, so test it with equality.
 */
using System;

namespace Intel.Ixterix.RstInterop
{
    [Flags]
    public enum SummaryValues
    {
        ArrayMember = 0x0,
        NonRaid = 0x2,
        Spare = 0x4,
    };
}
