namespace Intel.Ixterix.Common.ManagedWrappers
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The widths by which a window frame reaches into its client area
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Margins
    {
        public int Left;
        public int Right;
        public int Top;
        public int Bottom;

        public Margins(int left, int top, int right, int bottom)
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
        }
    }

    /// <summary>
    /// The TOKEN_ELEVATION information of an access token
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct TokenElevation
    {
        public int IsElevated;
    }

    /// <summary>
    /// Copies structures to and from the raw bytes a driver takes
    /// </summary>
    public static class StructSerializer
    {
        public static byte[] RawSerialize(object value)
        {
            int size = Marshal.SizeOf(value);
            byte[] buffer = new byte[size];
            IntPtr memory = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(value, memory, false);
                Marshal.Copy(memory, buffer, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(memory);
            }

            return buffer;
        }

        public static T RawDeserialize<T>(byte[] buffer, int offset)
        {
            GCHandle pinned = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(pinned.AddrOfPinnedObject() + offset, typeof(T));
            }
            finally
            {
                pinned.Free();
            }
        }
    }

    /// <summary>
    /// A driver opened by name, to which IOCTLs are sent
    /// </summary>
    public interface IDriverWrapper
    {
        bool IsValid { get; }

        long DeviceIOControl(uint functionId, byte[] inputBuffer, uint inputBufferSize, ref byte[] outBuffer, uint outBufferSize, ref uint bytesReturned, IntPtr overlapped);
    }

    /// <summary>
    /// Opens drivers and sends them IOCTLs; the result of an IOCTL is 0 for success, else the error code
    /// </summary>
    public interface INativeMethodsWrapper
    {
        SafeHandle OpenDriver(string driverName);

        long DeviceIOControl(SafeHandle handle, uint functionId, byte[] inputBuffer, uint inputBufferSize, ref byte[] outBuffer, uint outBufferSize, ref uint bytesReturned, IntPtr overlapped);
    }

    /// <summary>
    /// Reaches drivers through kernel32
    /// </summary>
    public class NativeMethodsWrapper : INativeMethodsWrapper
    {
        private const uint GenericRead = 0x80000000;
        private const uint GenericWrite = 0x40000000;
        private const uint FileShareReadWrite = 0x3;
        private const uint OpenExisting = 3;

        public SafeHandle OpenDriver(string driverName)
        {
            return NativeMethods.CreateFile(driverName, GenericRead | GenericWrite, FileShareReadWrite, IntPtr.Zero, OpenExisting, 0, IntPtr.Zero);
        }

        public long DeviceIOControl(SafeHandle handle, uint functionId, byte[] inputBuffer, uint inputBufferSize, ref byte[] outBuffer, uint outBufferSize, ref uint bytesReturned, IntPtr overlapped)
        {
            return NativeMethods.DeviceIoControl(handle, functionId, inputBuffer, inputBufferSize, outBuffer, outBufferSize, ref bytesReturned, overlapped)
                ? 0L
                : Marshal.GetLastWin32Error();
        }
    }
}
