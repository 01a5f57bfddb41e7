/*
 * Request block whose fields marshal in declared order: a 52-byte header made of nine 4-byte
 * fields and a 16-byte InstanceId, then a 16-byte Value, 68 bytes in all.
 */
using System;
using System.Runtime.InteropServices;


namespace Intel.Ixterix.RstInterop
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct GetSetRaidParametersByteArray16
    {
        internal UInt32 Length;
        internal GroupNumber GroupId;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        internal UInt32[] InstanceId;

        internal UInt32 Key;
        internal UInt32 KeyLength;
        internal FieldId FieldIndex;
        internal UInt32 Direction;
        internal UInt32 DataBufferOffset;
        internal UInt32 DataTransferLength;
        internal RaidStatus Status;

        /// <summary>
        /// ByValArray copies Value inline, so the array must be allocated with 16 elements; a
        /// shorter one fails to marshal.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        internal Byte[] Value;
    };
}
