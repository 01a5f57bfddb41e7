/*
 * Holds native constants and small helpers for building driver requests. ControlCode packs a
 * device type, access, function and transfer method into one 32-bit IOCTL code, and CreateCode
 * supplies a fixed device type with buffered, any-access defaults. CharToByte and AppendBuffer
 * check their input through Contract.Assert, which logs and then throws InvalidOperationException.
 */
namespace Intel.Ixterix.Common.ManagedWrappers
{
    using System;

    /// <summary>
    /// Defines a set of driver level helpers
    /// </summary>
    public static class DriverHelpers
    {
        public const uint FileAnyAccess = 0;
        public const uint MethodBuffered = 0;
        public const int FileDeviceIocBios = 0x89FF;
        public const int FileDeviceUnknown = 0x00000022;
        public const int FileDeviceAcpi = 0x00000032;

        public const uint FileShareRead = 0x00000001;
        public const uint FileShareWrite = 0x00000002;
        public const uint FileShareDelete = 0x00000004;

        public const int FileReadEA = 0x0008;

        public const long Synchronize = 0x00100000L;
        public const long ReadControl = 0x00020000L;

        public const uint OpenExisting = 0x3;
        public const int FileReadData = 0x00000001;
        public const long StandardRightsRead = 0x00020000L;
        public const long FileGenericRead = 0x00120089L;

        public const uint GenericRead = 0x80000000;
        public const uint GenericWrite = 0x40000000;

        public const uint FileFlagNoBuffering = 0x20000000;
        public const uint FileReadAttributes = 0x80;
        public const uint FileWriteAttributes = 0x100;

        public const uint ErrorInsufficientBuffer = 122;

        public const uint FileAttributeNormal = 0x00000080;

        /// <summary>
        /// Narrows a char to one byte: 'A' (65) gives 65, while a code of 256 or more fails the
        /// assertion and throws.
        /// </summary>
        public static byte CharToByte(char c)
        {
            Contract.Assert(c < 256, "Byte overflow");
            if (c < 256)
            {
                return (byte)c;
            }

            return 0;
        }

        /// <summary>
        /// Builds a new array holding the first buffer's bytes followed by the second's, so {1,2}
        /// and {3} give {1,2,3}.
        /// </summary>
        public static byte[] AppendBuffer(byte[] firstBuffer, byte[] secondBuffer)
        {
            Contract.Assert(null != firstBuffer, "First buffer was null");
            Contract.Assert(null != secondBuffer, "Second buffer was null");
            if (null == firstBuffer || null == secondBuffer)
            {
                return null;
            }

            byte[] result = new byte[firstBuffer.Length + secondBuffer.Length];

            for (int i = 0; i < firstBuffer.Length; i++)
            {
                result[i] = firstBuffer[i];
            }

            for (int i = 0; i < secondBuffer.Length; i++)
            {
                // The offset by the first buffer's length places the second buffer directly after
                // it.
                result[i + firstBuffer.Length] = secondBuffer[i];
            }

            return result;
        }

        public static uint ControlCode(uint deviceType, uint function, uint method, uint access)
        {
            // Device type starts at bit 16, access sits in bits 14–15, function in bits 2–13 and
            // method in bits 0–1.
            return (deviceType << 16) | (access << 14) | (function << 2) | method;
        }

        public static uint CreateCode(uint function)
        {
            // Both defaults are zero, so CreateCode(1) gives 0x89FF0000 | (1 << 2) = 0x89FF0004.
            return (ControlCode(FileDeviceIocBios, function, MethodBuffered, FileAnyAccess));
        }
    }
}
