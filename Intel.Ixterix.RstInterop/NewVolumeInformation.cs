using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Intel.Ixterix.RstInterop
{
    /// <summary>
    /// The layout a volume is migrated to; field order and sizes are the marshalled layout sent to
    /// the driver.
    /// </summary>
    public struct NewVolumeInformation
    {
        private uint groupLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        private byte[] serialNumber;
        private uint raidLevel;
        private uint sizeInMb;
        private uint stripSizeInKb;
        private uint numberMemberDisks;
        private uint numberDomainsOrMirrors;

        public uint GroupLength
        {
            get { return groupLength; }
            set { groupLength = value; }
        }

        public string SerialNumber
        {
            // Padded with NULs or cut to the 16 bytes the layout holds, as in VolumeInformation.
            set { serialNumber = Encoding.ASCII.GetBytes((value ?? String.Empty).PadRight(16, '\0').Substring(0, 16)); }
            get { return Encoding.ASCII.GetString(serialNumber); }
        }

        public uint RaidLevel
        {
            get { return raidLevel; }
            set { raidLevel = value; }
        }

        public uint SizeInMB
        {
            get { return sizeInMb; }
            set { sizeInMb = value; }
        }

        public uint StripSizeInKB
        {
            get { return stripSizeInKb; }
            set { stripSizeInKb = value; }
        }

        public uint NumberMemberDisks
        {
            get { return numberMemberDisks; }
            set { numberMemberDisks = value; }
        }

        public uint NumberDomainsOrMirrors
        {
            get { return numberDomainsOrMirrors; }
            set { numberDomainsOrMirrors = value; }
        }
    }
}
