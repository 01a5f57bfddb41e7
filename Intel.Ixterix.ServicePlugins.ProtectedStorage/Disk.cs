using System;

namespace Intel.Ixterix.ServicePlugins.ProtectedStorage
{
    //Describes an individual disk in the Raid.  This object it self describes a disk that was
    //cross-referenced for each RAID disk.  
    public class Disk
    {
        /// <summary>
        /// Failed when the redundant-degraded flag is set on the disk, otherwise Normal.
        /// </summary>
        public DiskState State { get; set; }
        /// <summary>
        /// Trimmed of spaces and NUL padding; this is the value DiskRemoved sends.
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// Taken from identify data, not trimmed, so it may differ from SerialNumber.
        /// </summary>
        public string DisplaySerialNumber { get; set; }

        public string ModelNumber { get; set; }
        public string Description { get; set; }

        //0 Based	
        public byte PortNumber { get; set; }
        /// <summary>
        /// True only when the disk summary is Normal.
        /// </summary>
        public bool IsInVolume { get; set; }
        //The RAID level allows the client to figure out if they can expand or 
        //validate their data.  The volume ID will help them to determine this
        //but isn't 100% reliable.  If the last volume with disks is degraded
        //then the volume ID will be some weird number.
        //Size is also required to help determine expansion data.  volume ID and size
        //are bound by RAID level.
        public int VolumeId { get; set; }

        /// <summary>
        /// In megabytes, copied from TotalSizeInMB.
        /// </summary>
        public UInt64 Size { get; set; }

    }
}
