/*
 * Two-value state telling whether a volume is migrating; Normal, at 0, is also the default.
 */
using System;

namespace Intel.Ixterix.RstInterop
{
    [Serializable]
    public enum MigrationState
    {
        Normal = 0,
        Migrating = 1
    };
}
