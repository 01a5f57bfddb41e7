using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Intel.Ixterix.ServicePlugins.ProtectedStorage
{
    /// <summary>
    /// Event payload pushed to every registered client; fields left at their constructor defaults
    /// mean "nothing changed" for that part.
    /// </summary>
    [DataContract]
    public class EventsOccurredInformation
    {
        public EventsOccurredInformation()
        {
            //Both added and removed are lists 
            //of empty/null disk lists is "invalid"
            DisksAdded = new List<Disk>();
            DisksRemoved = new List<string>();

            // Unchanged and -1 are the sentinels clients read as no volume state change and no
            // migration progress to report.
            VolumeState = ProtectedStorageVolumeState.Unchanged;
            //It would be weird to say that we are 0% done
            MigrationPercent = -1;
        }

        [DataMember]
        public decimal MigrationPercent { get; set; }

        [DataMember]
        public TimeSpan TimeRemaining { get; set; }

        [DataMember]
        public ProtectedStorageVolumeState VolumeState { get; set; }

        [DataMember]
        public List<Disk> DisksAdded { get; private set; }

        [DataMember]
        public List<string> DisksRemoved { get; private set; }

        [DataMember]
        public ProtectedStorageInformation StorageInformation { get; set; }
    }
}
