/*
 * Snapshot of the disks and the volume, whose DiskIndexes are positions in Disks.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Intel.Ixterix.ServicePlugins.ProtectedStorage
{
    public class ProtectedStorageInformation
    {
        public ProtectedStorageInformation()
        {
            // Starts non-null, so an object built without setting Disks still has an empty list.
            Disks = new List<Disk>();
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Only way that serialization will work for lists")]
        public IList<Disk> Disks { get; set; }
        public Volume Volume { get; set; }
    }
}
