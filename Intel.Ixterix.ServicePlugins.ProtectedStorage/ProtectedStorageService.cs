using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using Intel.Ixterix.Common;
using Intel.Ixterix.Logging;
using Intel.Ixterix.RstInterop;
using System.ServiceModel;

namespace Intel.Ixterix.ServicePlugins.ProtectedStorage
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ProtectedStorageService : ServiceHost, IProtectedStorageService
    {
        /// <summary>
        /// One progress sample: the percentage and when it was read, used to estimate speed.
        /// </summary>
        internal struct MigrationPercent
        {
            public DateTime Time { get; set; }
            public decimal Value { get; set; }
        };

        /// <summary>
        /// Provides an easier way to sync data
        /// </summary>
        private static readonly object SyncLocker = new object();

        /// <summary>
        /// List of clients that require callback faults.
        /// </summary>
        private static readonly List<IProtectedStorageServiceCallback> Clients = new List<IProtectedStorageServiceCallback>();


        /// <summary>
        /// Statics, so state tracking is shared across all instances of this service.
        /// </summary>
        private static ProtectedStorageVolumeState lastVolumeState = ProtectedStorageVolumeState.Normal;
        private static RaidDevSummary lastRstVolumeState = RaidDevSummary.Normal;
        /// <summary>
        /// Counts Normal readings suppressed right after a degraded migration; more than 3 in a row
        /// lets Normal through.
        /// </summary>
        private static int normalStatesSinceMigrationStopped = 0;

        /*
         *  During expansion, somehow we are constantly able to obtain a -1 percentage.  This combined
         *  with the current array rules limiting the size of the array will gaurantee that we can only
         *  lose at most 4 percentages.  These 4 percentages will spew across the 5 orders of magnitude
         *  in order to get a high enough precision.  The first 5 entries in the queues will be discarded
         *  (0,10e-6; 0,10e-4; 0,10e-3; 0,10e-2; 0,10e-1) as well as the -1s.  
         *  Remainder queue:
         *  (1, 10e0);  (2, 10e1);  (3, 10e2)
         */
        private const int MaxMigrationQueueItems = 5;
        /// <summary>
        /// Holds at most MaxMigrationQueueItems samples, oldest first, each not lower than the
        /// oldest.
        /// </summary>
        private readonly Queue<MigrationPercent> lastMigrationPercentQueue = new Queue<MigrationPercent>();

        /// <summary>
        /// Most recent sample, -1 included; set on every AddMigrationToQueue call.
        /// </summary>
        MigrationPercent lastMigrationPercent;

        public ProtectedStorageSource ProtectedStorageSource { get; set; }

        public ProtectedStorageService() { }

        /// <summary>
        /// Contains volume/storage information that is relevant.
        /// Status is in the EventsOccurred
        /// </summary>
        /// <returns></returns>
        public ProtectedStorageInformation GetInformation()
        {
            try
            {
                // Every failure reaches the client as a FaultException carrying the message and
                // stack trace.
                return GetInformationInternal();
            }
            catch (Exception exc)
            {
                LoggingManager.Logger.LogError(exc);
                ProtectedStorageFault fault = new ProtectedStorageFault
                {
                    Message = exc.Message,
                    StackTrace = exc.StackTrace,
                };

                throw new FaultException<ProtectedStorageFault>(fault, exc.Message);
            }
        }

        /// <summary>
        /// Provides same information as GetInformation, and registers the calling client
        /// for callbacks.  The client stays registered until it disconnects or a callback to it fails.
        /// </summary>
        /// 
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "String is message of an exception, not intended for user", MessageId = "Intel.Ixterix.ServicePlugins.ProtectedStorage.ProtectedStorageFault.set_Message(System.String)")]
        public ProtectedStorageInformation Connect()
        {
            // Refused before registration, so a client with no array is never added to Clients.
            if (!this.ProtectedStorageSource.RaidArrayValid)
            {
                ProtectedStorageFault fault = new ProtectedStorageFault
                {
                    Message = "No RST Array present in the System",
                    StackTrace = System.Environment.StackTrace,
                    ErrorNumber = 1
                };

                throw new FaultException<ProtectedStorageFault>(fault, "No RST Array present in the System");
            }
            try
            {
                // A client that calls Connect again on the same channel stays registered once.
                IProtectedStorageServiceCallback client = OperationContext.Current.GetCallbackChannel<IProtectedStorageServiceCallback>();
                if (client != null)
                {
                    lock (Clients)
                    {
                        if (!Clients.Contains(client))
                            Clients.Add(client);
                    } //lock
                } //if

                return GetInformationInternal();
            }
            catch (Exception exc)
            {
                LoggingManager.Logger.LogError(exc);
                ProtectedStorageFault fault = new ProtectedStorageFault
                {
                    Message = exc.Message,
                    StackTrace = exc.StackTrace,
                };

                throw new FaultException<ProtectedStorageFault>(fault, exc.Message);
            }
        }

        public void Disconnect()
        {
            try
            {
                IProtectedStorageServiceCallback callback = OperationContext.Current.GetCallbackChannel<IProtectedStorageServiceCallback>();
                // Checked under the lock, so no other thread changes the list meanwhile.
                lock (Clients)
                {
                    if (Clients.Contains(callback))
                    {
                        RemoveCallback(callback);
                    } //if
                } //lock
            }
            catch (Exception exc)
            {
                LoggingManager.Logger.LogError(exc);
                ProtectedStorageFault fault = new ProtectedStorageFault
                {
                    Message = exc.Message,
                    StackTrace = exc.StackTrace,
                };

                throw new FaultException<ProtectedStorageFault>(fault, exc.Message);
            }
        }

        /// <summary>
        /// Helper functions for determining migration states.
        /// Deprecated
        /// </summary>
        /// <returns></returns>
        public bool IsMigrating()
        {
            try
            {
                VolumeInformation volInformation = ProtectedStorageSource.GetVolumeInformation();
                return volInformation.MigrationState == MigrationState.Migrating;
            }
            catch (Exception exc)
            {
                LoggingManager.Logger.LogError(exc);
                ProtectedStorageFault fault = new ProtectedStorageFault
                {
                    Message = exc.Message,
                    StackTrace = exc.StackTrace,
                };

                throw new FaultException<ProtectedStorageFault>(fault, exc.Message);
            }
        }

        /// <summary>
        /// Helper functions for determining migration states.
        /// Deprecated
        /// </summary>
        /// <returns></returns>
        public decimal GetMigrationPercent()
        {
            try
            {
                VolumeInformation volInformation = ProtectedStorageSource.GetVolumeInformation();
                return volInformation.GetMigrationPercent();
            }
            catch (Exception exc)
            {
                LoggingManager.Logger.LogError(exc);
                ProtectedStorageFault fault = new ProtectedStorageFault
                {
                    Message = exc.Message,
                    StackTrace = exc.StackTrace,
                };

                throw new FaultException<ProtectedStorageFault>(fault, exc.Message);
            }
        }

        /// <summary>
        /// Repairs the volume with the disk on the given port.
        /// </summary>
        /// <param name="portNumber"></param>
        [WellKnownPrincipalPermission(SecurityAction.Demand)]
        public void RepairWithDisk(int portNumber)
        {
            try
            {
                List<DiskInformation> diskInformation = ProtectedStorageSource.GetDiskInformation();
                // Find returns null for an unknown port, and the log line then throws, which
                // surfaces as a fault.
                DiskInformation repairDisk = diskInformation.Find(di => di.BusId == portNumber);
                LoggingManager.Logger.LogInformation("Repairing with disk on port {0} serial number {1}", portNumber, repairDisk.SerialNumber);
                ProtectedStorageSource.ReplaceFailedDisk(repairDisk);
            }
            catch (Exception exc)
            {
                LoggingManager.Logger.LogError(exc);
                ProtectedStorageFault fault = new ProtectedStorageFault
                {
                    Message = exc.Message,
                    StackTrace = exc.StackTrace,
                };

                throw new FaultException<ProtectedStorageFault>(fault, exc.Message);
            }
        }

        /// <summary>
        /// Same lookup as RepairWithDisk, but adds the disk to grow the array instead of replacing
        /// a failed member.
        /// </summary>
        [WellKnownPrincipalPermission(SecurityAction.Demand)]
        public void ExtendWithDisk(int portNumber)
        {
            try
            {
                List<DiskInformation> diskInformation = ProtectedStorageSource.GetDiskInformation();
                // A null result for an unknown port ends in a fault before AddNewDisk is reached.
                DiskInformation newDisk = diskInformation.Find(di => di.BusId == portNumber);
                LoggingManager.Logger.LogInformation("Extending with disk on port {0} serial number {1}", portNumber, newDisk.SerialNumber);
                ProtectedStorageSource.AddNewDisk(newDisk);
            }
            catch (Exception exc)
            {
                LoggingManager.Logger.LogError(exc);
                ProtectedStorageFault fault = new ProtectedStorageFault
                {
                    Message = exc.Message,
                    StackTrace = exc.StackTrace,
                };

                throw new FaultException<ProtectedStorageFault>(fault, exc.Message);
            }
        }




        
        /// <summary>
        /// Maps RST disk data to the client contract; trimming removes fixed-width padding.
        /// </summary>
        internal static Disk CreateDisk(DiskInformation diskInfo, IdentifyData identifyData)
        {
            return new Disk
            {

                SerialNumber = diskInfo.SerialNumber.Trim(' ', '\0'),
                ModelNumber = identifyData.ModelNumber,
                DisplaySerialNumber = identifyData.SerialNumber,
                Description = diskInfo.Description.Trim(' ', '\0'),
                PortNumber = (byte)diskInfo.BusId,
                IsInVolume = (diskInfo.Summary == SummaryValues.ArrayMember),
                Size = diskInfo.TotalSizeInMB,
                State = ((diskInfo.State & RstInterop.State.DevRedundantDegraded)
                    > RstInterop.State.None)
                    ? DiskState.Failed : DiskState.Normal,
                VolumeId = diskInfo.ArrayOrdinal

            };
        }

        /// <summary>
        /// Also updates the migration history, so each call adds a progress sample and shifts the
        /// time estimate.
        /// </summary>
        internal ProtectedStorageInformation GetInformationInternal()
        {
            //We want to have all the RST information that we are going to need
            VolumeInformation volumeInformation = ProtectedStorageSource.GetVolumeInformation();
            // Read after the volume so both describe roughly the same moment.
            List<DiskInformation> diskInformation = ProtectedStorageSource.GetDiskInformation();

            //Don't care about disks don't know about
            diskInformation.RemoveAll(di => (di.State & RstInterop.State.KnownDisk) == RstInterop.State.None);

            //Some client side data pre-processing..  left over
            Volume volume = CreateVolume(volumeInformation);

            // Under SyncLocker, as the monitor thread's UpdateVolumeInformation changes the same
            // migration history.
            lock (SyncLocker)
            {
                //Update the resolution values so we are better aware
                //of the percentage
                AddMigrationToQueue(volume);

                //Calculate the time remaining as the last step
                volume.TimeRemaining = GetTimeRemaining();
            }

            // Indices in DiskIndexes refer to this list after unknown disks were removed, not to
            // the raw RST list.
            List<Disk> filledDisks = new List<Disk>();

            //I want to do this in a single pass of the data, so don't use "Linq"
            //to require multiple iterations.  This isn't quite a map/reduce, but 
            //the same robustness is encouraged.  Also, Linq does not provide a
            //good method for re-assembling our data struct conveniently.
            for (int i = 0; i < diskInformation.Count; ++i)
            {
                // One extended-information query per disk; a failure on any disk faults the whole
                // call.
                Disk disk = CreateDisk(diskInformation[i],
                    ProtectedStorageSource.GetDiskExtendedInformation(diskInformation[i]));

                //All client side pre-processing..
                filledDisks.Add(disk);
                if (disk.IsInVolume)
                {
                    // Only members of the reported array are indexed; disks in other arrays still
                    // appear in Disks.
                    if (diskInformation[i].ArrayOrdinal == volumeInformation.ArrayOrdinal)
                    {
                        //Need "i" for client side data struct.
                        volume.DiskIndexes.Add(i);
                    } //if
                } //if

            } //for
            
            ProtectedStorageInformation ret = new ProtectedStorageInformation
            {
                Volume = volume,
                Disks = filledDisks
            };

            return ret;
        }

        /// <summary>
        /// Fills StorageInformation before sending, so GetInformation here also adds a migration
        /// sample.
        /// </summary>
        public void SendEventsOccurred(EventsOccurredInformation information)
        {
            if (information == null) throw new ArgumentNullException("information");

            try
            {
                information.StorageInformation = GetInformation();
                var clientsCopy = new List<IProtectedStorageServiceCallback>();
                lock (Clients)
                {
                    // Sends go to a copy so failing clients can be removed while iterating.
                    clientsCopy = Clients.ToList();
                }
                foreach (IProtectedStorageServiceCallback callback in clientsCopy)
                {
                    try
                    {
                        callback.OnEventsOccurred(information);
                    }
                    catch (Exception exc)
                    {
                        LoggingManager.Logger.LogWarning(exc);
                        // A client that fails once is dropped and gets no further events until it
                        // reconnects.
                        RemoveCallback(callback);
                    }
                }
            }
            catch (Exception exc)
            {
                LoggingManager.Logger.LogError(exc);
                // Wraps the exception itself as fault detail, unlike the client-facing methods
                // that use ProtectedStorageFault.
                throw new FaultException<Exception>(exc);
            }
        }

        /// <summary>
        /// Removes a callback from the clients list.
        /// </summary>
        /// <param name="callback"></param>
        private static void RemoveCallback(IProtectedStorageServiceCallback callback)
        {
            // Takes the Clients lock, as Connect does, so Add and Remove never run at once.
            lock (Clients)
            {
                Clients.Remove(callback);
            } //lock
        }


        /// <summary>
        /// When the volume information is updated, propagate the information to all listeners.
        /// </summary>
        /// <param name="volumeInformation"></param>
        /// <param name="eventInformation"></param>
        public void UpdateVolumeInformation(VolumeInformation volumeInformation, EventsOccurredInformation eventInformation)
        {
            if (eventInformation == null) throw new ArgumentNullException("eventInformation");

            try
            {
                // Serialises updates so the migration history and last-state statics change as a
                // whole.
                lock (SyncLocker)
                {

                    Volume volume = CreateVolume(volumeInformation);
                    
                    // Kept before AddMigrationToQueue overwrites lastMigrationPercent, to detect a
                    // progress change.
                    MigrationPercent oldMigrationPercent = lastMigrationPercent;

                    //Update the resulution values so that we are better aware
                    //of the percentage
                    AddMigrationToQueue(volume);

                    //Calculate the time remaining as the last step
                    volume.TimeRemaining = GetTimeRemaining();

                    var clientsCopy = new List<IProtectedStorageServiceCallback>();
                    lock (Clients)
                    {
                        clientsCopy = Clients.ToList();
                    }
                    /*
                     * There is an issue here.
                     *  RR ==> returns to Normal, within 60 seconds, we need to announce Normal but
                     *  defer until the RST status is back to normal.
                     */
                    if(volume.ProtectedStorageState != lastVolumeState)
                    {
                        // Right after a degraded migration RST may briefly report Normal; up to
                        // four such readings are hidden and the old state and percent kept so
                        // clients do not see a false Normal during expansion.
                        if(volumeInformation.Summary == RstInterop.RaidDevSummary.Normal &&
                            lastRstVolumeState == RstInterop.RaidDevSummary.Rebuilding &&
                            normalStatesSinceMigrationStopped <= 3)
                        {
                            LoggingManager.Logger.LogInformation("Ignored Normal State in effort to hide it during Expand story.");
                            normalStatesSinceMigrationStopped++;
                            // Restoring the old percent also keeps the progress event below from
                            // firing.
                            volume.MigrationPercent = oldMigrationPercent.Value;
                            volume.ProtectedStorageState = lastVolumeState;
                        }else
                        {
                            ProtectedStorageVolumeState previousVolumeState = lastVolumeState;
                            normalStatesSinceMigrationStopped = 0;
                            // Last RST summary is recorded only when a state change is announced.
                            lastRstVolumeState = volumeInformation.Summary;
                            lastVolumeState = volume.ProtectedStorageState;

                            eventInformation.VolumeState = lastVolumeState;

                            LoggingManager.Logger.LogInformation("Volume state changed from {0} to {1}.  New RST State: {2}",
                                previousVolumeState, lastVolumeState, volumeInformation.Summary);

                            foreach (var callback in clientsCopy)
                            {
                                try
                                {
                                    callback.OnVolumeStateChanged(lastVolumeState);
                                }
                                catch (Exception exc)
                                {
                                    LoggingManager.Logger.LogWarning(exc);
                                    RemoveCallback(callback);
                                }
                            }
                        }
                    }
                    // Compares against the previous sample, so a move to or from -1 also raises
                    // the event.
                    if (volume.MigrationPercent != oldMigrationPercent.Value)
                    {
                        eventInformation.MigrationPercent = lastMigrationPercent.Value;
                        eventInformation.TimeRemaining = volume.TimeRemaining;

                        foreach (var callback in clientsCopy)
                        {
                            try
                            {
                                callback.OnMigrationPercentChanged(lastMigrationPercent.Value,
                                    volume.TimeRemaining);
                            }
                            catch (Exception exc)
                            {
                                LoggingManager.Logger.LogWarning(exc);
                                RemoveCallback(callback);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                LoggingManager.Logger.LogError(exc);
                throw new FaultException<Exception>(exc);
            }
        }


        /// <summary>
        ///     DiskAdded is called due to interop causes (as opposed to the external face which this
        ///     service implements).  This method notifies all clients that a disk has been added.
        /// </summary>
        /// <param name="diskInfo"></param>
        public void DiskAdded(DiskInformation diskInfo)
        {
            try
            {
                //If a client throws an exception, then we will remove their callback
                //for future announcements.  Needs to be locked..
                List<IProtectedStorageServiceCallback> clientsCopy =
                    new List<IProtectedStorageServiceCallback>();
                lock (Clients)
                {
                    clientsCopy = Clients.ToList();
                }
                // Disk is built once and shared by all clients, but GetInformation runs again for
                // each client.
                Disk disk = CreateDisk(diskInfo, this.ProtectedStorageSource.GetDiskExtendedInformation(diskInfo));
                foreach (IProtectedStorageServiceCallback callback in clientsCopy)
                {
                    try
                    {
                        callback.OnDiskAdded(disk, GetInformation());
                    }
                    catch (Exception exc)
                    {
                        LoggingManager.Logger.LogWarning(exc);
                        RemoveCallback(callback);
                    }
                }
            }
            catch (Exception exc)
            {
                LoggingManager.Logger.LogError(exc);
                throw new FaultException<Exception>(exc);
            }
        }

        //Must externalize for rest
        /// <summary>
        /// This method notifies all clients that a disk has been removed.
        /// </summary>
        /// <param name="diskSerial"></param>
        public void DiskRemoved(string diskSerial)
        {
            try
            {
                //If a client throws an exception, then we will remove their callback
                //for future announcements.  Needs to be locked..
                List<IProtectedStorageServiceCallback> clientsCopy = null;
                lock (Clients)
                {
                    clientsCopy = Clients.ToList();
                }
                foreach (IProtectedStorageServiceCallback callback in clientsCopy)
                {
                    try
                    {
                        // GetInformation per client adds a migration sample each time.
                        callback.OnDiskRemoved(diskSerial, GetInformation());
                    }
                    catch (Exception exc)
                    {
                        LoggingManager.Logger.LogWarning(exc);
                        RemoveCallback(callback);
                    }
                }
            }
            catch (Exception exc)
            {
                LoggingManager.Logger.LogError(exc);
                throw new FaultException<Exception>(exc);
            }
        }

        /// <summary>
        /// DiskIndexes is left empty; only GetInformationInternal fills it.
        /// </summary>
        static Volume CreateVolume(VolumeInformation volumeInfo)
        {
            Volume ret = new Volume();
            ret.VolumeId = volumeInfo.ArrayOrdinal;
            ret.VolumeName = volumeInfo.SerialNumber.Trim(' ', '\0');
            ret.MigrationPercent = volumeInfo.GetMigrationPercent();
            ret.RaidLevel = (byte)volumeInfo.RaidLevel;
            ret.Size = volumeInfo.SizeInMB;
            ret.ProtectedStorageState = DecodeRstVolumeState((RstVolumeState)volumeInfo.Summary);
            ret.DiskIndexes = new List<int>();
            return ret;
        }

        /// <summary>
        /// Any summary not listed, or added later, is reported as Failed.
        /// </summary>
        static ProtectedStorageVolumeState DecodeRstVolumeState(RstVolumeState state)
        {
            switch (state)
            {
                case RstVolumeState.Verifying:
                case RstVolumeState.VerifyingWithFixup:
                    return ProtectedStorageVolumeState.Verifying;
                case RstVolumeState.Normal:
                // A state change in progress is shown as Normal.
                case RstVolumeState.StateChanging:
                    return ProtectedStorageVolumeState.Normal;
                case RstVolumeState.Degraded:
                case RstVolumeState.UnknownMapState:
                case RstVolumeState.DiskReplace:
                case RstVolumeState.UnknownMigrationType:
                    return ProtectedStorageVolumeState.Degraded;
                case RstVolumeState.Initializing:
                case RstVolumeState.GeneralMigration:
                    return ProtectedStorageVolumeState.Expanding;
                case RstVolumeState.Rebuilding:
                    return ProtectedStorageVolumeState.Repairing;
                case RstVolumeState.Uninitialized:
                case RstVolumeState.Failed:
                    return ProtectedStorageVolumeState.Failed;
            }

            return ProtectedStorageVolumeState.Failed;
        }

        //Called before "GetTimeRemaining", adds the GUI facing migration percentage to the queue.
        void AddMigrationToQueue(Volume volume)
        {
            //This is used to calculate GetTimeRemaining and a basis for comparison
            lastMigrationPercent = new MigrationPercent
            {
                Time = DateTime.Now,
                Value = volume.MigrationPercent
            };

            //no need to add it if there is no data..
            if (volume.MigrationPercent == -1)
            {
                // Returns after lastMigrationPercent is set, so GetTimeRemaining still sees -1 and
                // yields zero.
                return;
            }

            /* 
             * This is to handle the case where migration has been removed and we have the old value
             * Entering this condition just resets the queue since that history is no longer valid.
             */
            if (lastMigrationPercentQueue.Count > 0)
            {
                // Value below the oldest queued sample means a new migration began; older samples
                // would make the speed wrong.
                if (lastMigrationPercent.Value < lastMigrationPercentQueue.Peek().Value)
                {
                    lastMigrationPercentQueue.Clear();
                }
            }

            lastMigrationPercentQueue.Enqueue(lastMigrationPercent);

            /* 
             * Effectively creates a queue of the last N migration states
             */
            while (lastMigrationPercentQueue.Count > MaxMigrationQueueItems)
            {
                // Drops the oldest, keeping the window at five samples.
                lastMigrationPercentQueue.Dequeue();
            }
        }

        /*
         * Calculates "average" velocity from the oldest and newest values.  An erronous spike would effectively
         * modify our expected end-time for the duration of the migration.
         */
        TimeSpan GetTimeRemaining()
        {
            //No need to calculate anything if we are not migrating.
            if (lastMigrationPercent.Value == -1 || lastMigrationPercentQueue.Count != MaxMigrationQueueItems)
            {
                // Needs a full window of five samples; until then the estimate is zero.
                return TimeSpan.Zero;
            }

            MigrationPercent oldMigrationPercent = lastMigrationPercentQueue.Peek();

            TimeSpan migrationDuration = lastMigrationPercent.Time - oldMigrationPercent.Time;

            // No progress across the window gives no speed to estimate from.
            if (lastMigrationPercent.Value == oldMigrationPercent.Value)
            {
                return TimeSpan.Zero;
            }

            //Assume a linear velocity.
            double millisecondsPerPercent;
            // Milliseconds per percent across the window. Example: 10% to 14% over 400000 ms gives
            // 100000 ms per percent.
            millisecondsPerPercent = migrationDuration.TotalMilliseconds 
                / (double)(lastMigrationPercent.Value - oldMigrationPercent.Value);

            LoggingManager.Logger.LogInformation("Velocity at {0}% was {1}",
                lastMigrationPercent.Value, millisecondsPerPercent);

            // With the example, at 14% there is 86% left, so 86 × 100000 ms is about 2.4 hours.
            double percentRemaining = (100 - (double)lastMigrationPercent.Value);

            // Cast to int caps the estimate near 24.8 days; larger products overflow.
            return TimeSpan.FromMilliseconds((int)(percentRemaining * millisecondsPerPercent));
        }


    }
}
