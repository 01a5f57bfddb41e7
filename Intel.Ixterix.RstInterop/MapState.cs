/*
 * States of a volume's map, 0 through 3; RaidDevSummary repeats these four names at the same
 * numbers.
 */
using System;

namespace Intel.Ixterix.RstInterop
{
    [Serializable]
    public enum MapState
    {
        Normal = 0,
        Uninitialized = 1,
        Degraded = 2,
        Failed = 3
    };
}
