/*
 * Status codes held in the Status field of every GetSetRaidParameters struct.
 */
namespace Intel.Ixterix.RstInterop
{
    public enum RaidStatus
    {
        Ok = 0,
        Error = 1,
        /// <summary>
        /// From here numbers are implicit, each one above the previous, so StatusInvalidRequest is
        /// 10 and StatusInvalidParameter 11; inserting a member shifts every later value.
        /// </summary>
        ParamsStatusBadKeyContinue, // 2
        ParamsStatusBadKeyAbort, // 3
        ParamsStatusScalarError, // 4
        ParamsStatusInvalidGroupId, // 5
        ParamsStatusNoSuchField, // 6
        ParamsStatusTableError, // 7
        DiskTableFull, // 8
        StatusPending, // 9
        StatusInvalidRequest,
        StatusInvalidParameter
    };
}
