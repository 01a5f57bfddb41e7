/*
 * Numbers the configuration triggers 0 through 14; creation, expansion and migration each have a
 * Parse member one below its action, such as ParseExpand 7 and ExpandArray 8.
 */
namespace Intel.Ixterix.RstInterop
{
    public enum RaidConfigTrigger
    {
        NoneTrigger = 0,
        VolumeActions = 1,
        DiskActions = 2,
        ResetConfiguration = 3,
        ParseCreation = 4,
        CreateVolume = 5,
        CreateVolumeFromDisk = 6,
        ParseExpand = 7,
        ExpandArray = 8,
        ParseMigration = 9,
        MigrateVolume = 10,
        MigrateVolumeToDisk = 11,
        EnclosureActions = 12,
        SendArrayCachePolicy = 13,
        BogusTriggerAction = 14
    };
}
