/*
 * Holds one disk record as the driver marshals it. It has numeric ids, the size, a summary, an
 * array ordinal and State flags, plus fixed-width ASCII fields behind string properties that pad
 * or cut through ToBytes. Equality, the operators and the hash code all use only the decoded
 * serial number. Dictionaries, sets and == therefore ignore every other field.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Intel.Ixterix.RstInterop
{
    /// <summary>
    /// One disk as the driver reports it; field order and sizes are the marshalled layout shared
    /// with the driver. Two values are the same disk when their serial numbers match, so a copy
    /// read before a disk action still finds the disk after its state has changed.
    /// </summary>
    public struct DiskInformation
    {
        /// <summary>
        /// Twenty bytes, the same width as ConfigInformation's disk serial, so a serial written to
        /// either decodes to the same padded text.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        private byte[] serialNumber;
        private uint busId;
        private uint targetId;
        private uint totalSizeInMb;
        private SummaryValues summary;
        private int arrayOrdinal;
        /// <summary>
        /// The [Flags] State of this assembly, not the view models' State enum of the same name.
        /// </summary>
        private State state;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        private byte[] summaryText;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        private byte[] vendorInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        private byte[] productInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private byte[] productRevLevel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        private byte[] description;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        private byte[] partitionInfo;

        public string SerialNumber
        {
            set { serialNumber = ToBytes(value, 20); }
            // The text keeps its NUL padding: a serial set as "S1" reads back as "S1" plus 18
            // NULs.
            get { return Encoding.ASCII.GetString(serialNumber); }
        }

        public uint BusId
        {
            get { return busId; }
            set { busId = value; }
        }

        public uint TargetId
        {
            get { return targetId; }
            set { targetId = value; }
        }

        public uint TotalSizeInMB
        {
            get { return totalSizeInMb; }
            set { totalSizeInMb = value; }
        }

        public SummaryValues Summary
        {
            get { return summary; }
            set { summary = value; }
        }

        public int ArrayOrdinal
        {
            get { return arrayOrdinal; }
            set { arrayOrdinal = value; }
        }

        public State State
        {
            get { return state; }
            set { state = value; }
        }

        public string SummaryText
        {
            set { summaryText = ToBytes(value, 32); }
            get { return Encoding.ASCII.GetString(summaryText); }
        }

        public string VendorInfo
        {
            set { vendorInfo = ToBytes(value, 8); }
            get { return Encoding.ASCII.GetString(vendorInfo); }
        }

        public string ProductInfo
        {
            set { productInfo = ToBytes(value, 16); }
            get { return Encoding.ASCII.GetString(productInfo); }
        }

        public string ProductRevLevel
        {
            set { productRevLevel = ToBytes(value, 4); }
            get { return Encoding.ASCII.GetString(productRevLevel); }
        }

        public string Description
        {
            set { description = ToBytes(value, 32); }
            get { return Encoding.ASCII.GetString(description); }
        }

        public string PartitionInfo
        {
            set { partitionInfo = ToBytes(value, 32); }
            get { return Encoding.ASCII.GetString(partitionInfo); }
        }

        /// <summary>
        /// Delegates to Equals, so == is true for two records with equal serials even when their
        /// sizes or states differ.
        /// </summary>
        public static bool operator ==(DiskInformation left, DiskInformation right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DiskInformation left, DiskInformation right)
        {
            return !left.Equals(right);
        }

        public override bool Equals(object obj)
        {
            return obj is DiskInformation && Equals((DiskInformation)obj);
        }

        public bool Equals(DiskInformation info)
        {
            // An ordinal comparison of the padded strings. "S1" padded with NULs does not equal
            // "S1" padded with spaces, so both sides must be padded the same way.
            return SerialNumber == info.SerialNumber;
        }

        public override int GetHashCode()
        {
            // Uses the same string as Equals, so equal disks always hash alike.
            return SerialNumber.GetHashCode();
        }

        /// <summary>
        /// Pads with NULs or cuts the text to the fixed width the layout holds; null is empty.
        /// </summary>
        private static byte[] ToBytes(string value, int length)
        {
            // Example: ("ABC", 4) pads to "ABC\0", and ("ABCDE", 4) cuts to "ABCD". After PadRight
            // the string is never shorter than length, so Substring cannot fail.
            return Encoding.ASCII.GetBytes((value ?? String.Empty).PadRight(length, '\0').Substring(0, length));
        }
    }
}
