/*
 * Reports whether a process runs elevated by reading the elevation flag from its access token
 * through native calls. IsElevated opens the token, has GetTokenInformation fill an unmanaged
 * buffer the size of TokenElevation, and copies the buffer back into the structure. The buffer and
 * the token handle are each released in a finally block, whether the calls succeed or throw.
 */
namespace Intel.Ixterix.Common
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    using Intel.Ixterix.Common.ManagedWrappers;

    /// <summary>
    /// Responsible for determining if a application's running status is elevated (running as administrator)
    /// </summary>
    public static class ElevationManager
    {
        /// <summary>
        /// Access mask requested from OpenProcessToken; query access is what GetTokenInformation
        /// needs.
        /// </summary>
        public const uint TokenQuery = 0x0008;
        
        /// <summary>
        /// Determines whether [is elevated].
        /// </summary>
        /// <param name="process">The process.</param>
        /// <returns>
        ///     <c>true</c> if [is elevated] the specified process; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsElevated(Process process)
        {
            if (null == process)
            {
                throw new ArgumentNullException("process");
            }
            
            IntPtr handle = IntPtr.Zero;
            try
            {
                // A failed open throws ElevationException rather than returning false, so an error
                // is never reported as a non-elevated process.
                if (!NativeMethods.OpenProcessToken(process.Handle, TokenQuery, out handle))
                {
                    throw new ElevationException("Error getting process token");
                }

                TokenElevation tokenElevation = new TokenElevation();
                tokenElevation.IsElevated = 0;
                int size = Marshal.SizeOf(tokenElevation);
                IntPtr tokenInformation = Marshal.AllocHGlobal(size);
                try
                {
                    Marshal.StructureToPtr(tokenElevation, tokenInformation, true);
                    uint returnLength;
                    uint expectedReturnLength = (uint)size;
                    // The call must succeed and must write exactly the structure's size; any other
                    // returned length is also treated as an error.
                    if (!NativeMethods.GetTokenInformation(handle, Privileges.TOKEN_INFORMATION_CLASS.TokenElevation, tokenInformation, expectedReturnLength, out returnLength) || returnLength != expectedReturnLength)
                    {
                        throw new ElevationException("Error getting Token Information");
                    }

                    tokenElevation = (TokenElevation)Marshal.PtrToStructure(tokenInformation, typeof(TokenElevation));
                    // The flag is an integer, so any nonzero value counts as elevated.
                    return tokenElevation.IsElevated != 0;
                }
                finally
                {
                    Marshal.FreeHGlobal(tokenInformation);
                }                
            }
            finally
            {
                NativeMethods.CloseHandle(handle);
            }
        }
    }
}
