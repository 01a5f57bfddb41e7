// Stand-in for the Intel RST RAID driver, a device: an INativeMethodsWrapper that answers the
// IOCTLs RstInteropDevice sends (open \\.\Scsi0:, the miniport version probe and identify data,
// the RAID get/set of config, volume, disk, integer fields and new volume) from a small array in
// memory: two disks in one mirrored volume. A caller can fail a disk, plug in a free one and set a
// migration's progress; marking a free disk as spare in a degraded volume starts its rebuild.
namespace RstDevice
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    using Intel.Ixterix.Common.ManagedWrappers;
    using Intel.Ixterix.RstInterop;

    using Microsoft.Win32.SafeHandles;

    /// <summary>
    /// Keeps all of its state (disk list, queued disk actions, checked disks, volume and pending
    /// new volume) under one lock, and each DeviceIOControl call picks its reply from a fixed
    /// request header. Setting a field only queues a disk action or checks a disk; a later
    /// ConfigTrigger field applies them, so actions come first and then the trigger. Reading any
    /// single field gives 0 whatever was set before, and bytesReturned is always the full output
    /// size. A disk index is used as given, so an index past the list throws.
    /// </summary>
    public class RstDeviceStandIn : INativeMethodsWrapper
    {
        private const uint TriIoctlVersion = 0x80000001;
        private const uint IoctlMpIdentify = 0x80000A01;
        private const int SrbHeaderSize = 28;
        private const uint DiskSizeInMB = 953869;

        private static readonly uint IoctlScsiMiniport = DriverHelpers.ControlCode(0x4, 0x402, 0, 3);
        private static readonly uint IoctlRaidGetSetConfig = DriverHelpers.ControlCode(50001, 0x804, 0, 0);

        private readonly object locker = new object();
        private readonly List<DiskInformation> disks = new List<DiskInformation>();
        private readonly Dictionary<int, DiskAction> diskActions = new Dictionary<int, DiskAction>();
        private readonly HashSet<int> checkedDisks = new HashSet<int>();
        private VolumeInformation volume;
        private NewVolumeInformation newVolume;

        public RstDeviceStandIn()
        {
            this.volume.SerialNumber = "Volume_0000";
            this.volume.RaidLevel = 1;
            this.volume.SizeInMB = DiskSizeInMB;
            this.volume.StripSizeInKB = 64;
            this.volume.NumberMemberDisks = 2;
            this.volume.NumberDomainsOrMirrors = 1;
            this.SetVolumeState(RaidDevSummary.Normal, -1);
            this.AddDisk(0);
            this.AddDisk(1);
            this.Join(0);
            this.Join(1);
        }

        /// <summary>The disk on this port fails: the volume is degraded.</summary>
        public void FailDisk(int port)
        {
            lock (this.locker)
            {
                int i = this.disks.FindIndex(d => d.BusId == port);
                DiskInformation disk = this.disks[i];
                disk.State |= State.DevRedundantDegraded;
                this.disks[i] = disk;
                this.SetVolumeState(RaidDevSummary.Degraded, -1);
            }
        }

        /// <summary>A free (non-RAID) disk is plugged in on this port.</summary>
        public void AddDisk(int port)
        {
            lock (this.locker)
            {
                DiskInformation disk = new DiskInformation();
                disk.SerialNumber = "STANDIN-" + port;
                disk.Description = "Stand-in disk " + DiskSizeInMB + " MB";
                disk.SummaryText = disk.VendorInfo = disk.ProductInfo = disk.ProductRevLevel = disk.PartitionInfo = string.Empty;
                disk.BusId = (uint)port;
                disk.TotalSizeInMB = DiskSizeInMB;
                disk.Summary = SummaryValues.NonRaid;
                disk.ArrayOrdinal = -1;
                disk.State = State.KnownDisk;
                this.disks.Add(disk);
            }
        }

        /// <summary>
        /// The volume's migration (a rebuild, or else a general migration it starts) is at this
        /// percent; 100 ends it and the volume is normal.
        /// </summary>
        public void SetMigrationPercent(int percent)
        {
            lock (this.locker)
            {
                RaidDevSummary summary = this.volume.MigrationState == MigrationState.Migrating ? this.volume.Summary : RaidDevSummary.GeneralMigration;
                this.SetVolumeState(percent < 100 ? summary : RaidDevSummary.Normal, percent < 100 ? percent : -1);
            }
        }

        public SafeHandle OpenDriver(string driverName)
        {
            return driverName == @"\\.\Scsi0:" ? new StandInHandle() : null;
        }

        public long DeviceIOControl(SafeHandle handle, uint functionId, byte[] inputBuffer, uint inputBufferSize, ref byte[] outBuffer, uint outBufferSize, ref uint bytesReturned, IntPtr overlapped)
        {
            lock (this.locker)
            {
                Array.Copy(inputBuffer, outBuffer, Math.Min(inputBuffer.Length, outBuffer.Length));
                bytesReturned = outBufferSize;
                if (functionId == IoctlScsiMiniport)
                {
                    uint code = BitConverter.ToUInt32(inputBuffer, 16);
                    if (code == IoctlMpIdentify)
                    {
                        uint bus = (BitConverter.ToUInt32(inputBuffer, 20) >> 16) & 0xff;
                        DiskInformation disk = this.disks.Find(d => d.BusId == bus);
                        IdentifyData identifyData = new IdentifyData();
                        identifyData.SerialNumber = disk.SerialNumber.Trim('\0');
                        identifyData.ModelNumber = disk.Description.Trim('\0');
                        Write(outBuffer, SrbHeaderSize, identifyData);
                    }

                    return code == TriIoctlVersion || code == IoctlMpIdentify ? 0 : 1;
                }

                if (functionId != IoctlRaidGetSetConfig)
                {
                    return 1;
                }

                // The request header: group at 4, instance at 8, field at 32, direction at 36 and
                // the offset of the data at 40.
                GroupNumber group = (GroupNumber)BitConverter.ToInt32(inputBuffer, 4);
                int instance = BitConverter.ToInt32(inputBuffer, 8);
                FieldId field = (FieldId)BitConverter.ToInt32(inputBuffer, 32);
                bool set = BitConverter.ToUInt32(inputBuffer, 36) == 1;
                int offset = BitConverter.ToInt32(inputBuffer, 40);
                if (field != FieldId.None)
                {
                    if (set)
                    {
                        this.SetField(field, instance, BitConverter.ToInt32(inputBuffer, offset));
                    }
                    else
                    {
                        Array.Copy(BitConverter.GetBytes(0), 0, outBuffer, offset, 4);
                    }
                }
                else if (group == GroupNumber.Config)
                {
                    ConfigInformation config = new ConfigInformation();
                    config.ErrorMessage = config.DiskSerialNumber = string.Empty;
                    config.NumberDisks = (uint)this.disks.Count;
                    config.NumberRaidDevices = 1;
                    Write(outBuffer, offset, config);
                }
                else if (group == GroupNumber.Volume)
                {
                    Write(outBuffer, offset, this.volume);
                }
                else if (group == GroupNumber.Disk)
                {
                    Write(outBuffer, offset, this.disks[instance]);
                }
                else if (group == GroupNumber.NewVolume)
                {
                    this.newVolume = StructSerializer.RawDeserialize<NewVolumeInformation>(inputBuffer, offset);
                }

                return 0;
            }
        }

        private static void Write(byte[] buffer, int offset, object value)
        {
            byte[] bytes = StructSerializer.RawSerialize(value);
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
        }

        private void SetField(FieldId field, int instance, int value)
        {
            if (field == FieldId.DiskAction)
            {
                this.diskActions[instance] = (DiskAction)value;
            }
            else if (field == FieldId.DiskCheckBox && value != 0)
            {
                this.checkedDisks.Add(instance);
            }
            else if (field == FieldId.DiskCheckBox)
            {
                this.checkedDisks.Remove(instance);
            }
            else if (field == FieldId.ConfigTrigger && value == (int)RaidConfigTrigger.DiskActions)
            {
                foreach (KeyValuePair<int, DiskAction> action in this.diskActions)
                {
                    this.DoDiskAction(action.Key, action.Value);
                }

                this.diskActions.Clear();
            }
            else if (field == FieldId.ConfigTrigger && value == (int)RaidConfigTrigger.MigrateVolume)
            {
                // The volume takes the new layout with the checked disks and starts migrating.
                this.volume.RaidLevel = this.newVolume.RaidLevel;
                this.volume.NumberMemberDisks = this.newVolume.NumberMemberDisks;
                this.volume.SizeInMB = this.newVolume.SizeInMB;
                foreach (int i in this.checkedDisks)
                {
                    this.Join(i);
                }

                this.SetVolumeState(RaidDevSummary.GeneralMigration, 0);
            }
        }

        private void DoDiskAction(int index, DiskAction action)
        {
            DiskInformation disk = this.disks[index];
            if (action == DiskAction.MarkAsFree)
            {
                disk.Summary = SummaryValues.NonRaid;
                this.disks[index] = disk;
            }
            else if (action == DiskAction.MarkAsSpare && this.volume.Summary == RaidDevSummary.Degraded)
            {
                // A spare in a degraded volume replaces the failed member and is rebuilt.
                int failed = this.disks.FindIndex(d => (d.State & State.DevRedundantDegraded) != State.None);
                DiskInformation failedDisk = this.disks[failed];
                failedDisk.State = State.KnownDisk;
                failedDisk.Summary = SummaryValues.NonRaid;
                failedDisk.ArrayOrdinal = -1;
                this.disks[failed] = failedDisk;
                this.Join(index);
                this.SetVolumeState(RaidDevSummary.Rebuilding, 0);
            }
            else if (action == DiskAction.MarkAsSpare)
            {
                disk.Summary = SummaryValues.Spare;
                this.disks[index] = disk;
            }
        }

        private void Join(int index)
        {
            DiskInformation disk = this.disks[index];
            disk.Summary = SummaryValues.ArrayMember;
            disk.ArrayOrdinal = 0;
            this.disks[index] = disk;
        }

        /// <summary>A percent of -1 means no migration.</summary>
        private void SetVolumeState(RaidDevSummary summary, int percent)
        {
            this.volume.Summary = summary;
            this.volume.MigrationState = percent < 0 ? MigrationState.Normal : MigrationState.Migrating;
            this.volume.SummaryText = percent < 0 ? summary.ToString() : summary + ": " + percent + "%";
        }

        private class StandInHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            public StandInHandle()
                : base(true)
            {
                // The value 1 only makes the handle count as valid; releasing it frees nothing.
                this.SetHandle(new IntPtr(1));
            }

            protected override bool ReleaseHandle()
            {
                return true;
            }
        }
    }
}
