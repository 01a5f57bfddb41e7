/*
 * Pairs the shared request header with a VolumeInformation payload, keeping the same field order
 * as every other GetSetRaidParameters struct.
 */
using System;
using System.Runtime.InteropServices;


namespace Intel.Ixterix.RstInterop
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct GetSetRaidParametersVolume
    {
        internal UInt32 Length;
        internal GroupNumber GroupId;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        internal UInt32[] InstanceId;

        internal UInt32 Key;
        internal UInt32 KeyLength;
        /// <summary>
        /// FieldIndex can hold FieldId.None, which is -1, stored in the same 4 bytes as its
        /// unsigned neighbors.
        /// </summary>
        internal FieldId FieldIndex;
        internal UInt32 Direction;
        internal UInt32 DataBufferOffset;
        internal UInt32 DataTransferLength;
        internal RaidStatus Status;
        internal VolumeInformation VolumeInformation;
    };
}
