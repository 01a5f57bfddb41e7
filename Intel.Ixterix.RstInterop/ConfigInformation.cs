/*
 * A mutable value type holding the driver's configuration group for marshalling. It carries the
 * counts of disks, RAID devices and actions in progress, a status code, and two fixed-width ASCII
 * byte fields exposed as strings. Field order sets the layout, and the properties only wrap the
 * fields.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Intel.Ixterix.RstInterop
{
    /// <summary>
    /// The controller's configuration group; field order and sizes are the marshalled layout
    /// shared with the driver.
    /// </summary>
    public struct ConfigInformation
    {
        private uint numberDisks;
        private uint numberRaidDevices;
        private uint numberOfVolumeActionsInProgress;
        private uint numberOfDiskActionsInProgress;
        private ConfigStatus errorNumber;
        /// <summary>
        /// A ByValArray must have exactly SizeConst bytes when marshalled; the string setters keep
        /// it at that length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        private byte[] diskSerialNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        private byte[] errorMessage;

        public uint NumberDisks
        {
            get { return numberDisks; }
            set { numberDisks = value; }
        }

        public uint NumberRaidDevices
        {
            get { return numberRaidDevices; }
            set { numberRaidDevices = value; }
        }

        public uint NumberOfVolumeActionsInProgress
        {
            get { return numberOfVolumeActionsInProgress; }
            set { numberOfVolumeActionsInProgress = value; }
        }

        public uint NumberOfDiskActionsInProgress
        {
            get { return numberOfDiskActionsInProgress; }
            set { numberOfDiskActionsInProgress = value; }
        }

        public ConfigStatus ErrorNumber
        {
            get { return errorNumber; }
            set { errorNumber = value; }
        }

        public string DiskSerialNumber
        {
            // Padded with NULs or cut to the 20 bytes the layout holds.
            set { diskSerialNumber = Encoding.ASCII.GetBytes((value ?? String.Empty).PadRight(20, '\0').Substring(0, 20)); }
            // All 20 bytes are decoded, so padding stays in the result: setting "AB" reads back as
            // "AB" followed by 18 NULs.
            get { return Encoding.ASCII.GetString(diskSerialNumber); }
        }

        public string ErrorMessage
        {
            // Same scheme at 64 bytes: a longer message keeps only its first 64 characters, and
            // characters outside ASCII encode as '?'.
            set { errorMessage = Encoding.ASCII.GetBytes((value ?? String.Empty).PadRight(64, '\0').Substring(0, 64)); }
            get { return Encoding.ASCII.GetString(errorMessage); }
        }
    }
}
