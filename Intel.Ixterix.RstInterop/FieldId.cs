/*
 * Numbers the parameter fields named in a request's FieldIndex; members are not in numeric order,
 * and None is -1.
 */
namespace Intel.Ixterix.RstInterop
{
    public enum FieldId
    {
        None = -1,
        DiskCheckBox = 102,
        DiskAction = 107,
        ConfigErrorNumber = 37,
        ConfigTrigger = 42,
        ConfigSelectArray = 44,
        ConfigSelectDisk = 40,
        VolumeAction = 77,
        RDevConfigSerial = 418,
        RDevConfigSizeInMB = 427
    };
}
