using System.Runtime.InteropServices;

namespace Intel.Ixterix.RstInterop
{
    /// <summary>
    /// A miniport request: the SRB control header followed by the identify data the driver fills
    /// in; Header.Length counts the bytes after the header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct GetIdData
    {
        internal ScsiRequestBlockIOControl Header;
        internal IdentifyData IdentifyData;
    };
}
