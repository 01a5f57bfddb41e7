namespace Intel.Ixterix.RstInterop
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Intel.Ixterix.Common;
    using Intel.Ixterix.Common.ManagedWrappers;
    using Intel.Ixterix.ConfigurationProviders;
    using Intel.Ixterix.Logging;
    using Unity;

    /// <summary>
    /// An Intel RST Device
    /// </summary>
    public class RstInteropDevice : IRstInteropDevice
    {
        /// <summary>
        /// Windows File Device Controller Value
        /// </summary>
        private const uint FileDeviceController = 0x00000004;

        /// <summary>
        /// IOCTL SCSI Base
        /// </summary>
        private const uint IoctlScsiBase = 0x00000004;

        /// <summary>
        /// Method Buffered
        /// </summary>
        private const uint MethodBuffered = 0;

        /// <summary>
        /// Method In Direct
        /// </summary>
        private const uint MethodInDirect = 1;

        /// <summary>
        /// Method Out Direct
        /// </summary>
        private const uint MethodOutDirect = 2;

        /// <summary>
        /// Method Neither
        /// </summary>
        private const uint MethodNeither = 3;

        /// <summary>
        /// Tri IOCTL Version value
        /// </summary>
        private const uint TriIoctlVersion = 0x80000001;

        /// <summary>
        /// IOCTL Identify Device data 
        /// </summary>
        private const uint IoctlMpIdentify = 0x80000A01;

        /// <summary>
        /// RAID device type (used to open the driver)
        /// </summary>
        private const uint RaidCfgType = 50001;

        /// <summary>
        /// IOCTL Manager (windows Device IO Controller control message)
        /// </summary>
        private static readonly uint IoctlScsiMiniport = DriverHelpers.ControlCode(IoctlScsiBase, 0x402, MethodBuffered, MethodNeither);

        /// <summary>
        /// IOCTL raid configuration message
        /// </summary>
        private static readonly uint IoctlRaidGetSetConfig = DriverHelpers.ControlCode(RaidCfgType, 0x804, MethodBuffered, DriverHelpers.FileAnyAccess);

        /// <summary>
        /// Cached value for the default volume number, which is safe as it won't change once the 
        /// service has started
        /// </summary>
        private static int? defaultVolumeNumber;

        /// <summary>
        /// Lock for the default volume number
        /// </summary>
        private static readonly object defaultVolumeNumberLock = new object();

        /// <summary>
        /// The Driver wrapper instance.
        /// </summary>
        private IDriverWrapper driverWrapper;

        /// <summary>
        /// Gets or sets the Disk Information
        /// </summary>
        /// <value>The Disk Information</value>
        public List<DiskInformation> DiskInformation { get; private set; }

        /// <summary>
        /// Gets or sets the Volume Information
        /// </summary>
        /// <value>
        /// The Volume Information
        /// </value>
        public VolumeInformation VolumeInformation { get; set; }

        /// <summary>
        /// Gets the volume migration percent (-1 if not migrating)
        /// </summary>
        /// <value>
        /// The percentage of the volume migration in progress
        /// </value>
        public decimal MigrationPercent
        {
            get
            {
                return this.GetMigrationPercent(DefaultVolumeNumber);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether RST is present in the system.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is RST present; otherwise, <c>false</c>.
        /// </value>
        public bool IsRstPresent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a valid volume is present.
        /// </summary>
        /// <value>
        /// <c>true</c> if a valid volume is present; otherwise, <c>false</c>.
        /// </value>
        public bool HasValidVolume { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance can expand RAID disks but background 
        /// migration enabled or more worth having to compute is to expand (<c>false</c>).
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can expand; otherwise, <c>false</c>.
        /// </value>
        /// <example>
        /// A false return value doesn't mean that the raid disk is the same size as before but that 
        /// there is no point do upgrade.
        /// </example>
        /// <exception cref="System.InvalidOperationException">Only RAID 1 and 5 supported</exception>
        public bool CanExpand
        {
            get
            {
                // Each read of this property goes to the driver several times, refreshing
                // VolumeInformation and DiskInformation as a side effect, and throws when no valid
                // volume has been found.
                VolumeInformation volumeStatus = this.UpdateVolumeStatus();

                if (volumeStatus.Summary != RaidDevSummary.Normal)
                {
                    // can't resize if the RAID is in a non "ok" status
                    return false;
                }
                
                // if the RAID currently is at the same size (or within 5%) of what it would be if the new
                // resize it works out that there is no point is doing it            
                uint maximumRaidArraySize = this.CalcNewRaidArraySize(
                    DefaultVolumeNumber,
                    volumeStatus.RaidLevel,
                    volumeStatus.NumberMemberDisks);

                // Ratio of current size to the size a resize would reach; below 0.95 counts as
                // worth expanding. Example: 900000 MB now against 1000000 MB possible gives 0.90,
                // so true. A maximum of 0 gives infinity or NaN, and both compare false.
                return (((double)volumeStatus.SizeInMB / (double)maximumRaidArraySize) < 0.95);
            }
        }

        /// <summary>
        /// Gets or sets the default volume number.
        /// </summary>
        /// <value>
        /// The default volume number.
        /// </value>
        private static int DefaultVolumeNumber
        {
            get
            {
                // Double-checked lazy load: the configuration value is read once per process and
                // shared by every instance, because the field is static.
                if (!defaultVolumeNumber.HasValue)
                {
                    lock (defaultVolumeNumberLock)
                    {
                        if (!defaultVolumeNumber.HasValue)
                        {
                            // The configuration value is unboxed to int, so a setting stored as
                            // any other boxed type throws InvalidCastException here rather than
                            // converting.
                            defaultVolumeNumber = (int)ServiceLocator.Current.Resolve<ConfigurationProvider>()["IxterixService::ProtectedStorageSource::VolumeNumber"];
                        }
                    }
                }

                return defaultVolumeNumber.Value;
            }

            set
            {
                // The setter skips the lock. Connect uses it to overwrite the configured number
                // with 0 when that volume does not exist, and every later call in the process then
                // targets volume 0.
                defaultVolumeNumber = value;
            }
        }

        /// <summary>
        /// Replaces the failed disk.
        /// </summary>
        /// <param name="newDisk">The new disk.</param>
        public void ReplaceFailedDisk(DiskInformation newDisk)
        {
            if (!this.HasValidVolume)
            {
                throw new InvalidOperationException("No RST RAID Volume Present.");
            }

            this.ReplaceFailedDisk(DefaultVolumeNumber, newDisk);
        }

        /// <summary>
        /// This function adds new disk to the RAID volume.
        /// </summary>
        /// <param name="newDisk">
        /// The new disk.
        /// </param>
        /// <exception cref="System.InvalidOperationException">No RST RAID Volume Present.</exception>
        public void AddNewDisk(DiskInformation newDisk)
        {
            if (!this.HasValidVolume)
            {
                throw new InvalidOperationException("No RST RAID Volume Present.");
            }

            this.AddNewDisk(DefaultVolumeNumber, newDisk);
        }

        /// <summary>
        /// This function will try to connect to the driver then 
        /// connect and start services
        /// </summary>
        /// <returns>True - on success (connection was made), False - on failure</returns>
        public bool Connect()
        {
            this.IsRstPresent = false;
            this.HasValidVolume = false;

            GetIdData getIdData = new GetIdData();

            // The header length covers only the SRB control header, while Length covers the
            // payload after it. The two must add up to the size of GetIdData or the miniport
            // rejects or truncates the request.
            getIdData.Header.HeaderLength = (uint)Marshal.SizeOf(typeof(ScsiRequestBlockIOControl));
            getIdData.Header.Timeout = 10;
            getIdData.Header.ControlCode = TriIoctlVersion;
            getIdData.Header.Length = (uint)(Marshal.SizeOf(typeof(GetIdData)) - Marshal.SizeOf(typeof(ScsiRequestBlockIOControl)));
            getIdData.Header.Signature = "IntelATA"; // need this
            // During probing the header's ReturnCode slot carries the packed port/bus/target/LUN
            // address. Here it is all zeros, which addresses port 0, bus 0, target 0.
            getIdData.Header.ReturnCode = CreateScsiId(0, 0, 0, 0);

            // note in C# we don't need the pointer manipulating that is in C++ as the 
            // Device IO Control is done in a more managed way.
            // Also there is no check for max_device_driver_id as there was in the C++ code
            // because based on past experience it never needed to go past 10.
            for (int i = 0; i < 10; i++)
            {
                // Probes \\.\Scsi0: to \\.\Scsi9: and keeps the first port whose miniport answers
                // the version request. driverWrapper is left pointing at the last handle tried, so
                // on failure it refers to Scsi9.
                this.driverWrapper = new DriverWrapper(@"\\.\Scsi{0}:", new object[] { i });

                if (this.driverWrapper.IsValid)
                {
                    // getIdData is passed in and also received back through out, so a later
                    // iteration sends whatever the previous call returned.
                    long result = this.driverWrapper.DeviceIOControl<GetIdData>(IoctlScsiMiniport, getIdData, out getIdData);

                    if (result == 0)
                    {
                        this.IsRstPresent = true;

                        ConfigInformation configInformation = this.GetConfigurationInformation();

                        // The configured volume number is zero-based, so it is valid only while it
                        // is below NumberRaidDevices. Example: 2 devices allow volumes 0 and 1.
                        if ((int)configInformation.NumberRaidDevices <= DefaultVolumeNumber)
                        {
                            if (configInformation.NumberRaidDevices == 0)
                            {
                                LoggingManager.Logger.LogError("No RST RAID device present in the system", new object[0]);
                                // IsRstPresent stays true here while HasValidVolume stays false,
                                // so callers can tell "no controller" apart from "controller with
                                // no volume".
                                return false;
                            }
                            else
                            {
                                LoggingManager.Logger.LogWarning("Configured RAID volume doesn't exist, so defaulting to 0", new object[0]);
                                DefaultVolumeNumber = 0;
                            }
                        }
                        
                        this.HasValidVolume = true;
                        return true;
                    }
                }
            }

            LoggingManager.Logger.LogError("Intel RST Device not found", new object[0]);
            return false;
        }

        /// <summary>
        /// This function updates the disk status values in the interop class.
        /// </summary>
        /// <returns>List of Disk Information</returns> 
        public List<DiskInformation> UpdateDiskStatus()
        {
            // A fresh list is built so that DiskInformation is swapped in whole. Indices in this
            // list are the driver's disk instance ids, and SetDiskCheckedStatus and DoDiskAction
            // depend on that.
            List<DiskInformation> diskInfo = new List<DiskInformation>();

            // get number of disks
            uint count = this.GetNumberOfDisks();

            // loop through each disk
            for (uint i = 0; i < count; i++)
            {
                // saving the disk information to the driver classes data structure.
                DiskInformation disk = this.GetDiskStatus(i);
                diskInfo.Add(disk);
            }

            this.DiskInformation = diskInfo;
            return this.DiskInformation;
        }

        /// <summary>
        /// Updates the volume status.
        /// </summary>
        /// <returns>Volume Information</returns>
        public VolumeInformation UpdateVolumeStatus()
        {
            if (!this.HasValidVolume)
            {
                throw new InvalidOperationException("No RST RAID Volume Present.");
            }

            VolumeInformation volumeInformation = this.UpdateVolumeStatus(DefaultVolumeNumber);
            this.VolumeInformation = volumeInformation;

            return volumeInformation;
        }

        /// <summary>
        /// This function gets the configuration information.
        /// </summary>
        /// <returns>Configuration Information</returns>
        public ConfigInformation GetConfigurationInformation()
        {
            ConfigInformation info = new ConfigInformation();

            info.ErrorMessage = string.Empty;
            info.DiskSerialNumber = string.Empty;

            GetSetRaidParametersConfig data = new GetSetRaidParametersConfig();
            data.InstanceId = new uint[4];
            // Length and DataBufferOffset are both the size of the request header, which is the
            // wrapper minus the payload struct. The driver expects the payload to start straight
            // after the header.
            data.Length = (uint)(Marshal.SizeOf(typeof(GetSetRaidParametersConfig)) - Marshal.SizeOf(typeof(ConfigInformation)));
            data.GroupId = GroupNumber.Config;
            data.InstanceId[0] = 0;
            data.InstanceId[1] = 0;
            data.InstanceId[2] = 0;
            data.InstanceId[3] = 0;
            data.KeyLength = 0;
            data.FieldIndex = FieldId.None;
            data.DataBufferOffset = (uint)(Marshal.SizeOf(typeof(GetSetRaidParametersConfig)) - Marshal.SizeOf(typeof(ConfigInformation)));
            data.DataTransferLength = (uint)Marshal.SizeOf(typeof(ConfigInformation));
            // Direction 0 reads from the driver and 1 writes to it, as SetVolume and SetField do.
            data.Direction = 0;
            data.ConfigInformation = info;

            long result = this.driverWrapper.DeviceIOControl<GetSetRaidParametersConfig>(IoctlRaidGetSetConfig, data, out data);
            if (result != 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "RST Get Config Information returned with result {0}", result));
            }

            return data.ConfigInformation;
        }

        /// <summary>
        /// Resizes the volume to the maximum JBOD RAID-5 / RAID-1 size possible in the current
        /// configuration.  
        /// 
        /// This assumes that there is no background
        /// migration in progress.  If there is a background migration, State-Check calls will fail 
        /// until the background migration is stopped.
        /// </summary>
        public void ResizeVolume()
        {
            if (!this.HasValidVolume)
            {
                throw new InvalidOperationException("No RST RAID Volume Present.");
            }

            this.ResizeVolume(DefaultVolumeNumber);
        }

        /// <summary>
        /// Resizes the volume to the maximum JBOD RAID-5 / RAID-1 size possible in the current
        /// configuration.  
        /// 
        /// This assumes that there is no background
        /// migration in progress.  If there is a background migration, State-Check calls will fail 
        /// until the background migration is stopped.
        /// </summary>
        /// <param name="array">The array ordinal.</param>
        /// <exception cref="System.InvalidOperationException">Only RAID 1 and 5 supported</exception>
        public void ResizeVolume(int array)
        {
            // Quick sanity check: Verify that IO controller is not migrating,
            // and that the out-of-range JBOD for RAID-5 recovery is not going to
            // be triggered.
            this.FailIfMigrating(array);
            
            // Clean up old state - there should be no checked disks at this point or
            // the result will be undefined
            this.ClearAllDiskCheckedStatus();

            this.SelectArray(array);

            // Find the volume that we are trying to expand, and pass the command to
            // the volume
            this.DoVolumeAction(VolumeAction.ExpandVolumeAction, array, false);
                         
            // Clean up any disk information we had selected before when the disks were checked
            this.SetField(GroupNumber.Config, (uint)array, FieldId.ConfigSelectDisk, -1);
            
            // The volume is read again after the expand action so the new layout copies the
            // current serial number, strip size and member count, changing only the size.
            VolumeInformation volumeStatus = this.UpdateVolumeStatus(array);

            NewVolumeInformation newVolumeInformation = new NewVolumeInformation();
            newVolumeInformation.SerialNumber = volumeStatus.SerialNumber;
            newVolumeInformation.GroupLength = (uint)Marshal.SizeOf(typeof(NewVolumeInformation));
            newVolumeInformation.NumberDomainsOrMirrors = volumeStatus.NumberDomainsOrMirrors;
            newVolumeInformation.StripSizeInKB = volumeStatus.StripSizeInKB;
            newVolumeInformation.NumberMemberDisks = volumeStatus.NumberMemberDisks;
            newVolumeInformation.RaidLevel = volumeStatus.RaidLevel;
            newVolumeInformation.SizeInMB = this.CalcNewRaidArraySize(array, newVolumeInformation.RaidLevel, newVolumeInformation.NumberMemberDisks);
            
            this.SetVolume(array, newVolumeInformation);

            // Drive the parse migration action
            // this will perform the action to parse the disks to see if they are available to 
            // participate in the RAID.
            this.DoTrigger(RaidConfigTrigger.ParseMigration);

            // reinterpret the metadata
            this.DoTrigger(RaidConfigTrigger.MigrateVolume);
        }

        /// <summary>
        /// This function updates the volume status within the interop class.
        /// </summary>
        /// <param name="array">the array to request the data from</param>
        /// <returns>Updated Volume Information</returns>
        public VolumeInformation UpdateVolumeStatus(int array)
        {
            VolumeInformation info = new VolumeInformation();
            // The string fields are pre-padded to their fixed marshalled widths of 16 and 32
            // characters before the structure is sent to the driver.
            info.SerialNumber = string.Empty.PadRight(16);
            info.SummaryText = string.Empty.PadRight(32);
            
            GetSetRaidParametersVolume data = new GetSetRaidParametersVolume();
            data.InstanceId = new uint[4];
            data.Length = (uint)(Marshal.SizeOf(typeof(GetSetRaidParametersVolume)) - Marshal.SizeOf(typeof(VolumeInformation)));
            data.GroupId = GroupNumber.Volume;
            data.InstanceId[0] = (uint)array;
            data.InstanceId[1] = 0;
            data.InstanceId[2] = 0;
            data.InstanceId[3] = 0;
            data.KeyLength = 0;
            data.FieldIndex = FieldId.None;
            data.DataBufferOffset = (uint)(Marshal.SizeOf(typeof(GetSetRaidParametersVolume)) - Marshal.SizeOf(typeof(VolumeInformation)));
            data.DataTransferLength = (uint)Marshal.SizeOf(typeof(VolumeInformation));
            data.Direction = 0;
            data.VolumeInformation = info;

            long result = this.driverWrapper.DeviceIOControl<GetSetRaidParametersVolume>(IoctlRaidGetSetConfig, data, out data);
            if (result != 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "RST Update Volume Status returned with result {0}", result));
            }

            // Updates the cached VolumeInformation even when called for an array other than the
            // default one, so that property reflects whichever array was read last.
            this.VolumeInformation = data.VolumeInformation;
            return this.VolumeInformation;
        }

        /// <summary>
        /// Gets the disk identify data.
        /// </summary>
        /// <param name="disk">The disk.</param>
        /// <returns>Identification Data</returns>
        public IdentifyData GetDiskIdentifyData(DiskInformation disk)
        {
            GetIdData getIdData = new GetIdData();

            getIdData.Header.HeaderLength = (uint)Marshal.SizeOf(typeof(ScsiRequestBlockIOControl));
            getIdData.Header.Timeout = 10;
            getIdData.Header.ControlCode = IoctlMpIdentify;
            getIdData.Header.Length = (uint)(Marshal.SizeOf(typeof(GetIdData)) - Marshal.SizeOf(typeof(ScsiRequestBlockIOControl)));
            getIdData.Header.Signature = "IntelATA"; // need this
            // Addresses the disk by its bus and target on port 0, LUN 0. Each part is truncated to
            // 8 bits by CreateScsiId.
            getIdData.Header.ReturnCode = CreateScsiId(0, disk.BusId, disk.TargetId, 0);

            long result = this.driverWrapper.DeviceIOControl<GetIdData>(IoctlScsiMiniport, getIdData, out getIdData);
            if (result != 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "RST Get Disk Identify Data returned with result {0}", result));
            }

            return getIdData.IdentifyData;
        }

        /// <summary>
        /// Prepares the raid parameters.
        /// </summary>
        /// <param name="groupNumber">The group number.</param>
        /// <param name="instanceId">The instance id.</param>
        /// <param name="operation">The operation.</param>
        /// <returns>GetSetRaidParametersUInt structure</returns>
        private static GetSetRaidParametersUInt PrepareRaidParameters(GroupNumber groupNumber, uint instanceId, FieldId operation)
        {
            GetSetRaidParametersUInt arg = new GetSetRaidParametersUInt();
            // The payload is a single uint, so the header is the wrapper size minus 4 bytes.
            arg.Length = (uint)(Marshal.SizeOf(typeof(GetSetRaidParametersUInt)) - Marshal.SizeOf(typeof(uint)));
            arg.InstanceId = new uint[4];
            arg.GroupId = groupNumber;
            arg.InstanceId[0] = instanceId;
            arg.InstanceId[1] = 0;
            arg.InstanceId[2] = 0;
            arg.InstanceId[3] = 0;
            arg.KeyLength = 0;
            arg.FieldIndex = operation;
            arg.DataBufferOffset = (uint)(Marshal.SizeOf(typeof(GetSetRaidParametersUInt)) - Marshal.SizeOf(typeof(uint)));
            arg.DataTransferLength = (uint)Marshal.SizeOf(typeof(uint));

            return arg;
        }

        /// <summary>
        /// This function gets the migration percentage of the volume
        /// </summary>
        /// <param name="volumeStatus">The volume status</param>
        /// <returns>The migration percentage</returns>
        private static decimal GetMigrationPercent(VolumeInformation volumeStatus)
        {
            // -1 is the "not migrating" sentinel that MigrationPercent promises callers.
            if (volumeStatus.MigrationState == MigrationState.Normal)
            {
                return -1;
            }

            // The percentage is parsed from the driver's summary text: everything after the first
            // ':' up to the next '%'. Example: "Migrating:42%" gives 42. Text lacking '%' after
            // the colon makes Substring throw, and a non-numeric middle part makes Parse throw.
            string text = volumeStatus.SummaryText;
            string percent = text.Substring(text.IndexOf(':') + 1);
            percent = percent.Substring(0, percent.IndexOf('%'));

            return decimal.Parse(percent, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Create SCSI Id.
        /// </summary>
        /// <param name="prt">The Port</param>
        /// <param name="bus">The Bus</param>
        /// <param name="tgt">The target</param>
        /// <param name="lun">The Ligical Unit Name (LUN)</param>
        /// <returns>SCSI ID</returns>
        private static uint CreateScsiId(uint prt, uint bus, uint tgt, uint lun)
        {
            // Packs four 8-bit fields into one uint as port, bus, target, LUN, high byte to low.
            // Example: bus 1, target 2 gives 0x00010200. Bits above 8 in any argument are dropped
            // by the masks.
            prt = (prt << 24) & 0xff000000;
            bus = (bus << 16) & 0x00ff0000;
            tgt = (tgt << 8) & 0x0000ff00;
            lun &= 0x000000ff;

            uint id = prt | bus | tgt | lun;

            return id;
        }

        /// <summary>
        /// The function will try to replace a failed disk with a new disk in the system based on the
        /// replace failed disk command
        /// </summary>
        /// <param name="array">The array</param>
        /// <param name="newDisk">The new disk to replace the failed one</param>
        private void ReplaceFailedDisk(int array, DiskInformation newDisk)
        {
            this.PrepareDiskForAdditionToArray(array, newDisk);
            // Order matters: the disk is first freed, set to passthrough and claimed, then marked
            // as a spare so the driver rebuilds onto it.
            this.DoDiskAction(newDisk, DiskAction.MarkAsSpare);
        }

        /// <summary>
        /// A simple utility function to add a new disk to the RAID array and start migration to it
        /// </summary>
        /// <param name="array">The array to add the new disk to</param>
        /// <param name="newDisk">The new disk to add (should be in the new disk list from os)</param>
        private void AddNewDisk(int array, DiskInformation newDisk)
        {
            // Preparing the disk clears every checkbox, so the new disk must be checked after this
            // call and not before.
            this.PrepareDiskForAdditionToArray(array, newDisk);

            this.SetDiskCheckedStatus(newDisk, true);

            this.SelectArray(array);

            // Volume health is checked only after the disk has been claimed and checked, so a
            // failure here leaves the disk prepared but not in the array.
            VolumeInformation volumeStatus = this.UpdateVolumeStatus(array);      

            // Check if the array is already broken, in this case a migration would mark part of the 
            // array invalid
            if (volumeStatus.Summary != RaidDevSummary.Normal)
            {
                throw new InvalidOperationException("Disk addition not permitted when the volume is in an error state");
            }

            // get ready for the migration to the new disk
            this.DoVolumeAction(VolumeAction.MigrateVolumeAction, array, false);

            NewVolumeInformation newVolumeInformation = new NewVolumeInformation();
            newVolumeInformation.SerialNumber = volumeStatus.SerialNumber;
            newVolumeInformation.GroupLength = (uint)Marshal.SizeOf(typeof(NewVolumeInformation));
            // A single domain is always requested, whatever the volume reported.
            newVolumeInformation.NumberDomainsOrMirrors = 1;
            newVolumeInformation.StripSizeInKB = volumeStatus.StripSizeInKB;
            newVolumeInformation.NumberMemberDisks = volumeStatus.NumberMemberDisks + 1;
            // Adding a disk to one disk gives RAID 1, and to two or more gives RAID 5. Example: 2
            // members become 3, so RAID 5. The size is kept, so capacity grows only through a
            // later ResizeVolume.
            newVolumeInformation.RaidLevel = newVolumeInformation.NumberMemberDisks == 2 ? 1u : 5u; // if two disks in a RAID they should (by default be in a RAID 1 volume)
            newVolumeInformation.SizeInMB = volumeStatus.SizeInMB;

            // -1 is written to the ConfigSelectDisk field before the new layout is set.
            // ResizeVolume writes the same value at the same point.
            this.SetField(GroupNumber.Config, (uint)array, FieldId.ConfigSelectDisk, -1);
            
            // set the new volume settings in the driver (this makes sure that the metadata is correct when it goes to the new disk)
            this.SetVolume(array, newVolumeInformation);

            // Drive the parse migration action
            // this will perform the action to parse the disks to see if they are available to 
            // participate in the RAID.
            this.DoTrigger(RaidConfigTrigger.ParseMigration);

            // reinterpret the metadata
            this.DoTrigger(RaidConfigTrigger.MigrateVolume);
        }

        /// <summary>
        /// This function prepare the specified disk for addition to the specified array.  Essentially
        /// This function just put the disk in to the correct state for the other functions to 
        /// work with.
        /// </summary>
        /// <param name="array">The array we are adding the disk to</param>
        /// <param name="newDisk">The disk we are adding</param>
        private void PrepareDiskForAdditionToArray(int array, DiskInformation newDisk)
        {
            // Sanity checks: If migrating arrays for RAID5 recovery verify that it is done
            // and verify if the array in Out-of-range JBOD for RAID recovery do not migrate
            this.FailIfMigrating(array);

            // A healthy disk already in another array is freed by deleting that whole volume,
            // because the driver refuses a disk that belongs to any array. This destroys the other
            // volume.
            if (newDisk.Summary == SummaryValues.ArrayMember && newDisk.ArrayOrdinal != array)
            {
                // Disk is in some other RAID device  Release it from that device
                // NOTE:  If the disk is in a RAID device, it cannot be added to another
                // one.  This is not allowed in the driver.

                this.DoVolumeAction(VolumeAction.DeleteVolume, newDisk.ArrayOrdinal, true);
            }
            else if (newDisk.Summary == SummaryValues.Spare)
            {
                // Free up the disk if the disk is in another array such as a spare.
                // If we do not do this, the disk action will fail as the driver checks
                // that the disk is not in any arrays.  
                this.DoDiskAction(newDisk, DiskAction.MarkAsFree);
            }

            // Make sure we don't mark non-RAID disks as Passthrough members.
            if (newDisk.Summary != SummaryValues.NonRaid)
            {
                // Passthrough is applied only to disks that are not already non-RAID. Claiming
                // then follows for every disk.
                this.DoDiskAction(newDisk, DiskAction.MarkAsPassthrough);
            }

            this.DoDiskAction(newDisk, DiskAction.ClaimDevice);

            // Alter the saved status' of all the disks to deselect them.
            this.ClearAllDiskCheckedStatus();
        }

        /// <summary>
        /// This function sets the volume details.
        /// </summary>
        /// <param name="array">The array ordinal.</param>
        /// <param name="newVolume">The new volume information.</param>
        private void SetVolume(int array, NewVolumeInformation newVolume)
        {
            GetSetRaidParametersNewVolume data = new GetSetRaidParametersNewVolume();
            data.InstanceId = new uint[4];
            // Direction 1: this writes the new-volume group, which the following MigrateVolume
            // trigger applies.
            data.Length = (uint)(Marshal.SizeOf(typeof(GetSetRaidParametersNewVolume)) - Marshal.SizeOf(typeof(NewVolumeInformation)));
            data.GroupId = GroupNumber.NewVolume;
            data.InstanceId[0] = (uint)array;
            data.InstanceId[1] = 0;
            data.InstanceId[2] = 0;
            data.InstanceId[3] = 0;
            data.KeyLength = 0;
            data.FieldIndex = FieldId.None;
            data.DataBufferOffset = (uint)(Marshal.SizeOf(typeof(GetSetRaidParametersNewVolume)) - Marshal.SizeOf(typeof(NewVolumeInformation)));
            data.DataTransferLength = (uint)Marshal.SizeOf(typeof(NewVolumeInformation));
            data.Direction = 1;
            data.NewVolume = newVolume;

            long result = this.driverWrapper.DeviceIOControl<GetSetRaidParametersNewVolume>(IoctlRaidGetSetConfig, data, out data);
            if (result != 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "RST Set Volume returned with result {0}", result));
            }
        }

        /// <summary>
        /// Calculates the new RAID array size based on the smallest disk and the RAID type
        /// </summary>
        /// <param name="array">The array ordinal</param>
        /// <param name="raidLevel">The RAID level</param>
        /// <param name="diskCount">The disk count</param>
        /// <returns>The size in MB</returns>
        [SuppressMessage(
            "Microsoft.Performance", 
            "CA1811",
            Justification = "Will be used in the future")]
        private uint CalcNewRaidArraySize(int array, uint raidLevel, uint diskCount)
        {
            // RAID 1 mirrors, so capacity equals the smallest member.
            if (raidLevel == 1)
            {
                // RAID 1 so just return the smallest disk size
                return this.SmallestDiskInArray(array);
            }

            // RAID 5 spends one disk's worth on parity. Example: 3 disks with the smallest at
            // 1000000 MB give 2000000 MB. The uint product can overflow silently when the array is
            // large.
            if (raidLevel == 5)
            {
                // RAID 5 n - 1 disks
                return this.SmallestDiskInArray(array) * (diskCount - 1);
            }

            throw new InvalidOperationException("Only RAID 1 and 5 supported");
        }

        /// <summary>
        /// Gets the smallest disk in array.
        /// </summary>
        /// <param name="array">The array ordinal.</param>
        /// <returns>The smallest disk</returns>
        private uint SmallestDiskInArray(int array)
        {
            // Stays uint.MaxValue when no disk matches the array's ordinal, and callers then get
            // that value as the size.
            uint smallist = uint.MaxValue;

            VolumeInformation volumeStatus = this.UpdateVolumeStatus(array);

            foreach (DiskInformation disk in this.UpdateDiskStatus())
            {
                if (disk.ArrayOrdinal == volumeStatus.ArrayOrdinal)
                {
                    if (disk.TotalSizeInMB < smallist)
                    {
                        smallist = disk.TotalSizeInMB;
                    }
                }
            }

            return smallist;
        }

        /// <summary>
        /// This function gets the migration percentage of the volume
        /// </summary>
        /// <param name="array">The array ordinal</param>
        /// <returns>The migration percentage</returns>
        private decimal GetMigrationPercent(int array)
        {
            VolumeInformation volumeStatus = this.UpdateVolumeStatus(array);
            return GetMigrationPercent(volumeStatus);
        }

        /// <summary>
        /// This function returns the number of disk drives in the RST.
        /// </summary>
        /// <returns>
        /// The number of Disks as reported in the ConfigInformation.NumberDisks.
        /// </returns>
        private uint GetNumberOfDisks()
        {
            ConfigInformation config = this.GetConfigurationInformation();
            return config.NumberDisks;
        }

        /// <summary>
        /// This function gets the disk status.
        /// </summary>
        /// <param name="instanceId">The instance Id.</param>
        /// <returns>Disk Information</returns>
        private DiskInformation GetDiskStatus(uint instanceId)
        {
            DiskInformation info = new DiskInformation();

            info.SerialNumber = string.Empty;
            info.SummaryText = string.Empty;
            info.VendorInfo = string.Empty;
            info.ProductInfo = string.Empty;
            info.Description = string.Empty;
            info.ProductRevLevel = string.Empty;
            info.PartitionInfo = string.Empty;
            
                GetSetRaidParametersDisk data = new GetSetRaidParametersDisk();
                    data.InstanceId = new uint[4];
                    data.Length = (uint)(Marshal.SizeOf(typeof(GetSetRaidParametersDisk)) - Marshal.SizeOf(typeof(DiskInformation)));
                    data.GroupId = GroupNumber.Disk;
                    data.InstanceId[0] = instanceId;
                    data.InstanceId[1] = 0;
                    data.InstanceId[2] = 0;
                    data.InstanceId[3] = 0;
                    data.KeyLength = 0;
                    data.FieldIndex = FieldId.None;
                    data.DataBufferOffset = (uint)(Marshal.SizeOf(typeof(GetSetRaidParametersDisk)) - Marshal.SizeOf(typeof(DiskInformation)));
                    data.DataTransferLength = (uint)Marshal.SizeOf(typeof(DiskInformation));
                    data.Direction = 0;
                    data.DiskInformation = info;

                    long result = this.driverWrapper.DeviceIOControl<GetSetRaidParametersDisk>(IoctlRaidGetSetConfig, data, out data);
                        if (result != 0)
                        {
                            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "RST Get Disk Status returned with result {0}", result));
                        }

            return data.DiskInformation;
        }

        /// <summary>
        /// This function throws an Exception if the volume is migrating
        /// </summary>
        /// <param name="array">The array</param>
        private void FailIfMigrating(int array)
        {
            VolumeInformation volumeStatus = this.UpdateVolumeStatus(array);
            if (volumeStatus.MigrationState == MigrationState.Migrating)
            {
                throw new InvalidOperationException("Cannot do an operation until the current migration is complete.");
            }
        }

        /// <summary>
        /// Selects the arry to work with.
        /// </summary>
        /// <param name="array">The array.</param>
        private void SelectArray(int array)
        {
            this.SetField(GroupNumber.Config, 0, FieldId.ConfigSelectArray, array);            
        }

        /// <summary>
        /// This function sets the specified volume to do the selected action within the driver,
        /// clearing the action on all other volumes.
        /// </summary>
        /// <param name="action">The action to do</param>
        /// <param name="instanceId">The instance id of the volume to do the action on</param>
        /// <param name="trigger">if set to <c>true</c> the volume actions are triggered straight away</param>
        private void DoVolumeAction(VolumeAction action, int instanceId, bool trigger)
        {
            // Each volume's action field is written: the target gets the action and all others are
            // reset to 0, so no stale action from an earlier call fires with the trigger.
            uint count = this.GetConfigurationInformation().NumberRaidDevices;

            for (uint i = 0; i < count; i++)
            {
                // instanceId is int and i is uint, so both are compared as long. A negative
                // instanceId never matches and every volume is cleared.
                if (i == instanceId)
                {
                    this.SetField(GroupNumber.Volume, i, FieldId.VolumeAction, (int)action);
                }
                else
                {
                    this.SetField(GroupNumber.Volume, i, FieldId.VolumeAction, (int)VolumeAction.NoneVolume);
                }
            }

            if (trigger)
            {
                this.DoTrigger(RaidConfigTrigger.VolumeActions);
            }
        }

        /// <summary>
        /// This function sets the specified disk to do the selected action within the driver.
        /// </summary>
        /// <param name="disk">The disk to do the action on</param>
        /// <param name="action">The action to do</param>
        private void DoDiskAction(DiskInformation disk, DiskAction action)
        {
            List<DiskInformation> diskInformation = this.UpdateDiskStatus();

            for (int i = 0; i < diskInformation.Count; i++)
            {
                // Equality here is whatever DiskInformation's == defines. Reference equality would
                // never match, because freshly read objects are compared with the caller's copy,
                // and then no disk would get the action.
                if (diskInformation[i] == disk)
                {
                    this.SetDiskField((uint)i, FieldId.DiskAction, (int)action);
                }
                else
                {
                    this.SetDiskField((uint)i, FieldId.DiskAction, (int)DiskAction.NoneDisk);
                }
            }

            // The wait loop sleeps after each read and has no timeout, so a driver that never
            // clears its pending counts blocks this call forever.
            DoTrigger(RaidConfigTrigger.DiskActions);

            ConfigInformation configInformation = GetConfigurationInformation();

            while (configInformation.NumberOfVolumeActionsInProgress != 0 || configInformation.NumberOfDiskActionsInProgress != 0)
            {
                configInformation = GetConfigurationInformation();
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// WARNING: this method isn't multi-thread safe
        /// </summary>
        /// <param name="trigger">
        /// Trigger type to do
        /// </param>
        /// <exception cref="InvalidOperationException">
        /// RST Driver error
        /// </exception>
        private void DoTrigger(RaidConfigTrigger trigger)
        {
            ConfigInformation configInformation = GetConfigurationInformation();
            // Refuses to trigger while earlier actions are pending, so the loop below normally
            // exits on its first pass.
            if (configInformation.NumberOfVolumeActionsInProgress != 0 || configInformation.NumberOfDiskActionsInProgress != 0)
            {
                throw new InvalidOperationException("Trigger actions are pending, cannot trigger another action");
            }

            if (configInformation.ErrorNumber != ConfigStatus.Ok)
            {
                // A leftover error code is cleared first, so HandleTriggerError reports only the
                // result of this trigger.
                this.SetField(GroupNumber.Config, 0, FieldId.ConfigErrorNumber, (int)ConfigStatus.Ok);
            }

            int timeout = 0;

            // Block until all Volume and Disk Actions are finished.
            do
            {
                configInformation = GetConfigurationInformation();

                // sleep so we don't get in a spin lock
                Thread.Sleep(100);

                // check for stuck driver
                timeout++;
                // 500 polls of 100 ms, about 50 seconds, before the driver is treated as stuck.
                if (timeout == 500)
                {
                    string message = "RST Driver timed out waiting for " + trigger + " action to complete";
                    throw new TimeoutException(message);
                }
            }
            while (configInformation.NumberOfVolumeActionsInProgress != 0 || configInformation.NumberOfDiskActionsInProgress != 0);

            // Writing the trigger field is what makes the driver run the staged volume, disk or
            // migration actions.
            this.SetField(GroupNumber.Config, 0, FieldId.ConfigTrigger, (int)trigger);

            this.HandleTriggerError();
        }

        /// <summary>
        /// Run the configuration information check for a configuration error and throw an exception to indicate the error.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// The trigger operation failed
        /// </exception>
        private void HandleTriggerError()
        {
            // The error field is read back right after the trigger is written, so only errors the
            // driver reports at once are caught.
            ConfigStatus errorNumber = (ConfigStatus)GetField(GroupNumber.Config, 0, FieldId.ConfigErrorNumber);
            if (errorNumber != ConfigStatus.Ok)
            {
                throw new InvalidOperationException("Trigger operation failed: " + errorNumber.ToString());
            }
        }

        /// <summary>
        /// Clears all disk checked status.
        /// </summary>
        private void ClearAllDiskCheckedStatus()
        {
            // DiskInformation is refreshed first so the indices that SetDiskCheckedStatus uses
            // match the driver's current order.
            this.UpdateDiskStatus();

            foreach (DiskInformation disk in this.DiskInformation)
            {
                this.SetDiskCheckedStatus(disk, false);
            }
        }

        /// <summary>
        /// This function will get the value of the given Group / Operation pair.
        /// </summary>
        /// <param name="groupNumber">The group number.</param>
        /// <param name="instanceId">The instance id.</param>
        /// <param name="operation">The operation.</param>
        /// <returns>Value of Field</returns>
        private object GetField(GroupNumber groupNumber, uint instanceId, FieldId operation)
        {
            GetSetRaidParametersUInt data = PrepareRaidParameters(groupNumber, instanceId, operation);

            data.Direction = 0;
            long result = this.driverWrapper.DeviceIOControl<GetSetRaidParametersUInt>(IoctlRaidGetSetConfig, data, out data);
            
            // check the return code
            if (result != 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "RST Set Disk field returned with result {0}", result));
            }

            return data.Value;
        }

        /// <summary>
        /// This function sets the value of the given Group / Operation pair to the specified value.
        /// </summary>
        /// <param name="groupNumber">The group number.</param>
        /// <param name="instanceId">The instance id.</param>
        /// <param name="operation">The operation.</param>
        /// <param name="value">The value to set it to</param>
        private void SetField(GroupNumber groupNumber, uint instanceId, FieldId operation, int value)
        {
            GetSetRaidParametersUInt data = PrepareRaidParameters(groupNumber, instanceId, operation);
            data.Direction = 1;
            data.Value = value;
            
            long result = this.driverWrapper.DeviceIOControl<GetSetRaidParametersUInt>(IoctlRaidGetSetConfig, data, out data);
            
            // check the return code
            if (result != 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "RST Set field returned with result {0}", result));
            }
        }

        /// <summary>
        /// This function sets the specified field on the specified disk within the driver.
        /// </summary>
        /// <param name="diskIndex">The index of the disk</param>
        /// <param name="operation">The field to set</param>
        /// <param name="value">The value to set the field to</param>
        private void SetDiskField(uint diskIndex, FieldId operation, int value)
        {
            this.SetField(GroupNumber.Disk, diskIndex, operation, value);
        }

        /// <summary>
        /// This function sets the checkbox for a particular disk instance.  Note that this selection
        /// is effected by other selections (undocumented . . .).
        /// </summary>
        /// <param name="disk">The disk to set as checked or not</param>
        /// <param name="status">The status of the disk</param>
        private void SetDiskCheckedStatus(DiskInformation disk, bool status)
        {
            // The disk's position in the cached DiskInformation is used as its driver instance id.
            // A disk not in that list gives IndexOf -1, which becomes uint.MaxValue.
            this.SetDiskField((uint)this.DiskInformation.IndexOf(disk), FieldId.DiskCheckBox, status ? 1 : 0);
        }
    }
}
