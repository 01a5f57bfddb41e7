namespace Intel.Ixterix.Common.ManagedWrappers
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using System.Threading;

    using Intel.Ixterix.Logging;
    using Unity;

    /// <summary>
    /// Wraps the native APIs to communicate with a driver
    /// </summary>
    public class DriverWrapper : IDriverWrapper
    {
        #region Instance details
        /// <summary>
        /// Initializes a new instance of the <see cref="DriverWrapper"/> class.
        /// </summary>
        /// <param name="driverName">The driver name</param>
        public DriverWrapper(string driverName)
            : this(ServiceLocator.Current.Resolve<INativeMethodsWrapper>(), driverName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DriverWrapper"/> class.
        /// </summary>
        /// <param name="driverNameFormat">The driver name in String.Format format</param>
        /// <param name="args">The arguments for the format</param>
        public DriverWrapper(string driverNameFormat, params object[] args)
            : this(ServiceLocator.Current.Resolve<INativeMethodsWrapper>(), driverNameFormat, args)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DriverWrapper"/> class.
        /// </summary>
        /// <param name="wrapper">The native methods wrapper used for low level interactions</param>
        /// <param name="driverNameFormat">The driver name in String.Format format</param>
        /// <param name="args">The arguments for the format</param>
        public DriverWrapper(INativeMethodsWrapper wrapper, string driverNameFormat, params object[] args)
            : this(wrapper, string.Format(CultureInfo.InvariantCulture, driverNameFormat, args))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DriverWrapper"/> class.
        /// </summary>
        /// <param name="wrapper">The native methods wrapper used for low level interactions</param>
        /// <param name="driverName">The driver name</param>
        public DriverWrapper(INativeMethodsWrapper wrapper, string driverName)
        {
            // If the driver name is null or empty, the wrapper is not valid.
            if (string.IsNullOrEmpty(driverName))
            {
                // With no driver name the instance stays invalid and the wrapper and driver name
                // fields remain null, so IsValid must be checked before issuing calls.
                LoggingManager.Logger.LogInformation("Null or empty driver name provided; Driver Wrapper marked as invalid");
                this.IsValid = false;
                return;
            }

            // Ensure the wrapper wasn't null (dev error)
            Contract.Assert(null != wrapper, "wrapper must not be null");

            this.driverName = driverName;
            this.wrapper = wrapper;

            // Replaces the principal of the constructing thread only, setting it to the current
            // Windows identity; other threads keep theirs.
            Thread.CurrentPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

            LoggingManager.Logger.LogInformation(
                "Initializing Driver Wrapper for driver {0}",
                string.IsNullOrEmpty(driverName) ? "<NullOrEmptyDriverName>" : driverName);
            // IsValid reflects only whether the driver could be opened during construction. Each
            // DeviceIOControl call opens the driver again.
            this.IsValid = this.TryInitialize();
        }
        #endregion

        #region Instance methods and members
        /// <summary>
        /// Gets a value indicating whether this instance is valid (driver exists).
        /// </summary>
        public bool IsValid { get; private set; }
        #endregion

        #region Private stuff
        /// <summary>
        /// The native NativeMethodsWrapper instance to which this instance delegates to (instance dependency injection, wrapper)
        /// </summary>
        private readonly INativeMethodsWrapper wrapper;

        /// <summary>
        /// The name of the driver that is going to be wrapped.
        /// </summary>
        private readonly string driverName;

        /// <summary>
        /// Performs a low level Device IO Control into the wrapped driver
        /// </summary>
        /// <param name="functionId">The function Id of the IOCTL to execute</param>
        /// <param name="inputBuffer">The input buffer passed into the driver</param>
        /// <param name="inputBufferSize">The size of the input buffer</param>
        /// <param name="outBuffer">The output buffer from the driver</param>
        /// <param name="outBufferSize">The desired size of the output buffer</param>
        /// <param name="bytesReturned">The number of bytes actually returned by the driver</param>
        /// <param name="overlapped">
        /// The overlapped structure to which this call is made
        /// More information here: http://msdn.microsoft.com/en-us/library/ms684342(VS.85).aspx
        /// </param>
        /// <returns>A non-zero value for a successful call, a zero result indicates a failure or an system busy response</returns>
        public long DeviceIOControl(uint functionId, byte[] inputBuffer, uint inputBufferSize, ref byte[] outBuffer, uint outBufferSize, ref uint bytesReturned, IntPtr overlapped)
        {
            long result = 0L;
            try
            {
                // Try to open a valid handle; if we can, perform the IOControl
                using (var handle = this.TryOpenHandle())
                {
                    // The handle is opened for this call only and closed when the using block
                    // ends. If the driver cannot be opened, the null from TryOpenHandle is passed
                    // on to the wrapper as is.
                    result = this.wrapper.DeviceIOControl(handle, functionId, inputBuffer, inputBufferSize, ref outBuffer, outBufferSize, ref bytesReturned, overlapped);
                }
            }
            catch (Exception ex)
            {
                // The driver name and the exception are logged, then throw; rethrows with the
                // original stack.
                LoggingManager.Logger.LogError("Exception encountered during Device Io Control for {0}", this.driverName);
                LoggingManager.Logger.LogError(ex);
                throw;
            }

            // The wrapper may replace outBuffer through ref, and a null result is only logged. The
            // function id prints as eight hex digits, e.g. 0x89FF0004.
            if (null == outBuffer)
            {
                LoggingManager.Logger.LogInformation("Device Io Control 0x{0:X8} for {1}: Output buffer was null", functionId, this.driverName);
            }

            return result;
        }

        /// <summary>
        /// Tries to initialized the wrapper
        /// </summary>
        /// <returns>True if the driver was found (and the wrapper initialized), false otherwise</returns>
        private bool TryInitialize()
        {
            // Check to see if the driver can be opened; does not require elevation
            using (var driver = this.TryOpenHandle())
            {
                // The handle is closed at once, because this only tests that the driver can be
                // opened.
                return null != driver;
            }
        }

        /// <summary>
        /// Tries to open a driver handle
        /// </summary>
        /// <returns>A valid, open native driver handle or null</returns>
        private SafeHandle TryOpenHandle()
        {
            SafeHandle retVal = null;
            SafeHandle handle = null;
            try
            {
                handle = this.wrapper.OpenDriver(this.driverName);
                // Only a handle that is non-null, valid and still open is handed out. Clearing
                // handle moves ownership to retVal, so the finally block will not dispose it.
                if (null != handle && !handle.IsInvalid && !handle.IsClosed)
                {
                    retVal = handle;
                    handle = null;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from OpenDriver are logged and swallowed, and the method then returns
                // null.
                LoggingManager.Logger.LogError("Unexpected error encountered opening driver handle for {0}", this.driverName);
                LoggingManager.Logger.LogError(ex);
            }
            finally
            {
                // If the handle was not handed over, close it so we're not retaining extra resources
                if (null != handle)
                {
                    // Reached only for a rejected handle, which is disposed so it is not kept
                    // open.
                    handle.Dispose();
                    handle = null;
                }
            }

            return retVal;
        }
        #endregion
    }
}
