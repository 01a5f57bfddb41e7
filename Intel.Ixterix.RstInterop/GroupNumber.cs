/*
 * Numbers the parameter groups stored in each request's GroupId; the values run 1 through 4, then
 * skip to 13.
 */
namespace Intel.Ixterix.RstInterop
{
    public enum GroupNumber
    {
        Config = 1,
        Volume = 2,
        Disk = 3,
        NewVolume = 4,
        RDevConfig = 13
    };
}
