namespace Intel.Ixterix.Networking.WakeManager
{
    using System.Collections.Generic;

    /// <summary>
    /// Responsible for sending network traffic to a system.
    /// </summary>
    public interface INetworkManager
    {
        /// <summary>
        /// Send a magic packet to the specified remote machine.
        /// </summary>
        /// <param name="remoteAddresses">MAC addresses of the remote machine.</param>
        void WakeRemoteMachine(List<byte[]> remoteAddresses);
    }
}
