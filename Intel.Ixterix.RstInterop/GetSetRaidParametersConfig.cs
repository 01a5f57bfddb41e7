/*
 * Request block with the same header fields, in the same order and sizes, as the other
 * GetSetRaidParameters structs, followed inline by a ConfigInformation payload.
 */
using System;
using System.Runtime.InteropServices;

namespace Intel.Ixterix.RstInterop
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct GetSetRaidParametersConfig
    {
        internal UInt32 Length;
        internal GroupNumber GroupId;

        /// <summary>
        /// ByValArray embeds four UInt32 values, 16 bytes, in place, so InstanceId needs four
        /// elements before marshaling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        internal UInt32[] InstanceId;

        internal UInt32 Key;
        internal UInt32 KeyLength;
        internal FieldId FieldIndex;
        internal UInt32 Direction;
        internal UInt32 DataBufferOffset;
        internal UInt32 DataTransferLength;
        internal RaidStatus Status;
        internal ConfigInformation ConfigInformation;
    };
}
