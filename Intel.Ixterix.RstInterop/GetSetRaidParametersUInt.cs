/*
 * Smallest request block: the 52-byte header plus one 4-byte Value, 56 bytes in all.
 */
using System;
using System.Runtime.InteropServices;


namespace Intel.Ixterix.RstInterop
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct GetSetRaidParametersUInt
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
        /// Value is a signed Int32 while the header's plain fields are UInt32, so a number above
        /// 2,147,483,647 reads back negative here.
        /// </summary>
        internal Int32 Value;
    };
}
