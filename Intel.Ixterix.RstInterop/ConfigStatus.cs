/*
 * Names each configuration result code by a fixed number from 0 through 44, each one step above
 * the last with no gaps. Because every value is written out, reordering the members keeps their
 * numbers, while editing a number changes what that name means for any value already stored or
 * exchanged.
 */
namespace Intel.Ixterix.RstInterop
{
    public enum ConfigStatus
    {
        Ok = 0,
        /// <summary>
        /// Help is nonzero like the failures, so code that treats only zero as success counts Help
        /// as a non-success.
        /// </summary>
        Help = 1,
        VolumeTableFull = 2,
        VolumeNameEmbeddedSpaces = 3,
        DiskTableFull = 4,
        VolumeNameTooShort = 5,
        VolumeNameTooLong = 6,
        VolumeNameNotUnique = 7,
        NoMembersSelected = 8,
        TooFewMembersSelected = 9,
        TooManyMembersSelected = 10,
        VolumeNeedsAtLeastThreeMembers = 11,
        TooManyDisksOnline = 12,
        ArrayNotStable = 13,
        NotEnoughAvailableDiskSpace = 14,
        Raid3StripeTooBig = 15,
        VolumeNameAllNumeric = 16,
        DiskTooSmallForArray = 17,
        VolumeNotFound = 18,
        OperationNotImplemented = 19,
        VolumeNameIllegalCharacters = 20,
        VolumeNameMustStartAlpha = 21,
        VolumeActionsStillInProgress = 22,
        NotEnoughResources = 23,
        AbortMigrationFailed = 24,
        InitializeParityFailed = 25,
        VerifyParityFailed = 26,
        ConfigHasChanged = 27,
        RequestOverlap = 28,
        UnspecifiedError = 29,
        VolumeAlreadyMigrating = 30,
        VolumeRsvRelResetError = 31,
        VolumeDeletedActionNotDone = 32,
        DiskDeletedActionNotDone = 33,
        DiskNotFound = 34,
        DiskActionsStillInProgress = 35,
        IllegalDiskAction = 36,
        RaidStripSizeInvalid = 37,
        ActionIgnoredDiskFailure = 38,
        ActionIgnoredArrayRebuilding = 39,
        ArrayNotNormal = 40,
        RaidLevelInvalid = 41,
        ArrayHasMultipleVolumes = 42,
        InvalidParameter = 43,
        /// <summary>
        /// A number above 44 or below 0 still casts to this type without error; Enum.IsDefined is
        /// what tells such values apart from real members.
        /// </summary>
        InvalidErrorCode = 44
    };
}
