// Stand-in for the Windows Firewall COM interop library (NetFwTypeLib): only the interfaces and
// enums that Intel.Ixterix.Common calls, so the firewall code compiles. The firewall COM objects
// exist on Windows only; activating them here fails, as the code expects off Windows.
namespace NetFwTypeLib
{
    using System.Collections;

    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17,
        NET_FW_IP_PROTOCOL_ANY = 256
    }

    public enum NET_FW_SCOPE_
    {
        NET_FW_SCOPE_ALL = 0,
        NET_FW_SCOPE_LOCAL_SUBNET = 1,
        NET_FW_SCOPE_CUSTOM = 2
    }

    public enum NET_FW_IP_VERSION_
    {
        NET_FW_IP_VERSION_V4 = 0,
        NET_FW_IP_VERSION_V6 = 1,
        NET_FW_IP_VERSION_ANY = 2
    }

    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
    }

    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    public interface INetFwProfile
    {
        bool FirewallEnabled { get; set; }

        INetFwOpenPorts GloballyOpenPorts { get; }
    }

    public interface INetFwOpenPorts : IEnumerable
    {
        void Add(INetFwOpenPort port);
    }

    public interface INetFwOpenPort
    {
        string Name { get; set; }

        int Port { get; set; }

        NET_FW_SCOPE_ Scope { get; set; }

        NET_FW_IP_PROTOCOL_ Protocol { get; set; }

        NET_FW_IP_VERSION_ IpVersion { get; set; }
    }
}
