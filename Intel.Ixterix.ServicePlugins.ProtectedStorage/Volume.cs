using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Intel.Ixterix.ServicePlugins.ProtectedStorage
{
    //Volume level base information.
    //RAID level indicates get out of recovery mode options
    //Volume ID helps determine if a set of disks can be expanded.
    public class Volume
    {
        /// <summary>
        /// Starts with an empty index list so an unfilled volume never serializes a null
        /// collection.
        /// </summary>
        public Volume()
        {
            DiskIndexes = new List<int>();
        }

        public int VolumeId { get; set; }
        public string VolumeName { get; set; }
        /// <summary>
        /// Narrowed to a byte from the source RAID level.
        /// </summary>
        public byte RaidLevel { get; set; }
        /// <summary>
        /// In megabytes, like Disk.Size.
        /// </summary>
        public ulong Size { get; set; }

        //Describes the relationship between the Disks collections 
        //and the Volume Id.
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Only way that serialization will work for lists")]
        public IList<int> DiskIndexes { get; set; }
        /// <summary>
        /// Already mapped from the RST summary by DecodeRstVolumeState.
        /// </summary>
        public ProtectedStorageVolumeState ProtectedStorageState { get; set; }


        /// <summary>
        /// -1 when no migration is running; otherwise 0 to 100.
        /// </summary>
        public decimal MigrationPercent { get; set; }
        /// <summary>
        /// Zero until five progress samples are queued.
        /// </summary>
        public TimeSpan TimeRemaining { get; set; }
    }
}
