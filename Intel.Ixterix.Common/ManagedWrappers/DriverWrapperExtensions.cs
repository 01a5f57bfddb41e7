namespace Intel.Ixterix.Common.ManagedWrappers
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Defines a set of extension methods for IDriverWrapper
    /// </summary>
    public static class DriverWrapperExtensions
    {
        /// <summary>
        /// Performs a low level Device IO Control into the wrapped driver; with no input.
        /// Extends IDriverWrapper using the C# 3 language extensions.
        /// </summary>
        /// <param name="wrapper">The IDriverWrapper instance on which to chain DeviceIOControl.</param>
        /// <param name="function">The function identifier for the IOCTL</param>
        /// <returns>Zero is returned for a failure to IOCTL, non-zero for success.</returns>
        public static long DeviceIOControl(this IDriverWrapper wrapper, uint function)
        {
            if (null == wrapper)
            {
                throw new ArgumentNullException("wrapper");
            }

            uint bytesReturned = 0;
            // No output is expected here, so the buffer is empty with size 0. The input is null
            // with size 0.
            byte[] outputBuffer = new byte[0];

            return wrapper.DeviceIOControl(function, null, 0, ref outputBuffer, 0, ref bytesReturned, IntPtr.Zero);
        }

        /// <summary>
        /// Performs a low level Device IO Control into the wrapped driver; with input.
        /// Extends IDriverWrapper using the C# 3 language extensions.
        /// </summary>
        /// <param name="wrapper">The IDriverWrapper instance on which to chain DeviceIOControl.</param>
        /// <param name="function">The function identifier for the IOCTL</param>
        /// <param name="input">The input object structure that will be serialised out to a byte array</param>
        /// <returns>Zero is returned for a failure to IOCTL, non-zero for success.</returns>
        public static long DeviceIOControl(this IDriverWrapper wrapper, uint function, object input)
        {
            if (null == wrapper)
            {
                throw new ArgumentNullException("wrapper");
            }

            // The size comes from the marshalled layout of the object's runtime type, and
            // Marshal.SizeOf throws ArgumentException for a type with no layout. A null input
            // sends an empty array with size 0.
            uint inputSize = (uint)(null == input ? 0 : Marshal.SizeOf(input));
            // The byte count returned by the driver is discarded by these overloads.
            uint bytesReturned = 0;

            byte[] inputBuffer = null == input ? new byte[0] : StructSerializer.RawSerialize(input);
            byte[] outputBuffer = new byte[0];

            return wrapper.DeviceIOControl(function, inputBuffer, inputSize, ref outputBuffer, 0, ref bytesReturned, IntPtr.Zero);
        }
        
        /// <summary>
        /// Performs a low level Device IO Control into the wrapped driver; with input.
        /// Extends IDriverWrapper using the C# 3 language extensions.
        /// </summary>
        /// <param name="wrapper">The IDriverWrapper instance on which to chain DeviceIOControl.</param>
        /// <param name="function">The function identifier for the IOCTL</param>
        /// <param name="input">The input object structure that will be serialised out to a byte array</param>
        /// <param name="returnBuffer">The bytes returned from the IOCTL after execution</param>
        /// <returns>Zero is returned for a failure to IOCTL, non-zero for success.</returns>
        public static long DeviceIOControl(this IDriverWrapper wrapper, uint function, object input, ref byte[] returnBuffer)
        {
            if (null == wrapper)
            {
                throw new ArgumentNullException("wrapper");
            }

            // returnBuffer must be allocated by the caller, because its length is the output size
            // offered to the driver; e.g. new byte[16] allows up to 16 bytes. The wrapper may
            // replace the array through ref.
            if (null == returnBuffer)
            {
                throw new ArgumentNullException("returnBuffer");
            }

            uint inputSize = (uint)(null == input ? 0 : Marshal.SizeOf(input));
            uint bytesReturned = 0;
            
            byte[] inputBuffer = null == input ? new byte[0] : StructSerializer.RawSerialize(input);
            uint outputSize = (uint)(null == returnBuffer ? 0 : returnBuffer.Length);

            return wrapper.DeviceIOControl(function, inputBuffer, inputSize, ref returnBuffer, outputSize, ref bytesReturned, IntPtr.Zero);
        }

        /// <summary>
        /// Performs a low level Device IO Control into the wrapped driver; without input.
        /// Extends IDriverWrapper using the C# 3 language extensions.
        /// </summary>
        /// <typeparam name="T">The structure type which should be returned from the driver IOCTL</typeparam>
        /// <param name="wrapper">The IDriverWrapper instance on which to chain DeviceIOControl.</param>
        /// <param name="function">The function identifier for the IOCTL</param>
        /// <param name="output">The output structure of type T that is returned from the IOCTL</param>
        /// <returns>Zero for a successful IOCTL, which fills output; else the driver's error code.</returns>
        public static long DeviceIOControl<T>(this IDriverWrapper wrapper, uint function, out T output)
        {
            if (null == wrapper)
            {
                throw new ArgumentNullException("wrapper");
            }

            output = default(T);
            // output is reset to default(T) and then overwritten by the overload that takes no
            // input.
            return DeviceIOControl<T>(wrapper, function, null, out output);
        }
        
        /// <summary>
        /// Performs a low level Device IO Control into the wrapped driver; with input.
        /// Extends IDriverWrapper using the C# 3 language extensions.
        /// </summary>
        /// <typeparam name="T">The structure type which should be returned from the driver IOCTL</typeparam>
        /// <param name="wrapper">The IDriverWrapper instance on which to chain DeviceIOControl.</param>
        /// <param name="function">The function identifier for the IOCTL</param>
        /// <param name="input">The input object structure that will be serialised out to a byte array</param>
        /// <param name="output">The output structure of type T that is returned from the IOCTL</param>
        /// <returns>Zero for a successful IOCTL, which fills output; else the driver's error code.</returns>
        public static long DeviceIOControl<T>(this IDriverWrapper wrapper, uint function, object input, out T output)
        {
            if (null == wrapper)
            {
                throw new ArgumentNullException("wrapper");
            }

            output = default(T);

            // The output buffer is exactly the marshalled size of T.
            uint outputSize = (uint)Marshal.SizeOf(typeof(T));
            byte[] outputBuffer = new byte[outputSize];

            long result = DeviceIOControl(wrapper, function, input, ref outputBuffer);
            
            // output is filled only when the call returns 0. Any other result leaves it at
            // default(T).
            if (0L == result)
            {
                // Read from offset 0 of the buffer.
                output = StructSerializer.RawDeserialize<T>(outputBuffer, 0);
            }
            
            return result;
        } 
    }
}
