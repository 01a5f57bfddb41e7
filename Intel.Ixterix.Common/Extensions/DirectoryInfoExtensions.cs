namespace Intel.Ixterix.Common.Extensions
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;

    using Intel.Ixterix.Common.ManagedWrappers;

    /// <summary>
    /// Defines extension methods for the DirectoryInfo type
    /// </summary>
    public static class DirectoryInfoExtensions
    {
        /// <summary>
        /// Gets the amount of available free space on a drive
        /// </summary>
        /// <param name="directory">Indicates the directory to which free space will be obtained</param>
        /// <returns>Returns the amount of free space on the directory</returns>
        [SuppressMessage(
            "Microsoft.Design", 
            "CA1011:ConsiderPassingBaseTypesAsParameters", 
            Justification = "We require the object to be a valid directory")]
        public static ulong GetFreeSpace(this DirectoryInfo directory)
        {
            if (null == directory)
            {
                throw new ArgumentNullException("directory");
            }

            // Only freeBytesAvailable is returned. This is the space open to the calling user,
            // which can be less than totalNumberOfFreeBytes when disk quotas apply; the other two
            // outputs are discarded.
            ulong freeBytesAvailable, totalNumberOfBytes, totalNumberOfFreeBytes;

            // Get the available free space
            if (!NativeMethods.GetDiskFreeSpaceEx(directory.FullName, out freeBytesAvailable, out totalNumberOfBytes, out totalNumberOfFreeBytes))
            {
                throw new System.ComponentModel.Win32Exception();
            }

            return freeBytesAvailable;
        }
    }
}
