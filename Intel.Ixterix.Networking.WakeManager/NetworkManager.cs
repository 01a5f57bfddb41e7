namespace Intel.Ixterix.Networking.WakeManager
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Globalization;
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    /// Implements INetwokManager
    /// </summary>
    internal class NetworkManager : INetworkManager
    {
        /// <summary>
        /// The length of a MAC Address, in bytes.
        /// </summary>
        private const int MacAddressLength = 6;

        /// <summary>
        /// Send a magic packet to the specified remote machine.
        /// </summary>
        /// <param name="remoteAddresses">MAC addresses of the remote machine.</param>
        public void WakeRemoteMachine(List<byte[]> remoteAddresses)
        {
            if (remoteAddresses == null)
            {
                throw new ArgumentNullException("remoteAddresses");
            }

            foreach (byte[] remoteAddress in remoteAddresses)
            {
                // All addresses are checked before anything is sent, so a bad entry sends nothing
                // at all instead of only part of the list.
                if (remoteAddress.Length != MacAddressLength)
                {
                    throw new ArgumentException(string.Format(
                        CultureInfo.InvariantCulture,
                        "MAC Address must be {0} bytes long.",
                        MacAddressLength),
                        "remoteAddresses");
                } 
            }

            // The socket is connected to the broadcast address on port 7, so each Send goes to
            // every host on the local segment. The appSettings value WakePacketAddress, when set,
            // takes the broadcast address's place.
            using (UdpClient xmitSocket = new UdpClient())
            {
                xmitSocket.Connect(IPAddress.Parse(ConfigurationManager.AppSettings["WakePacketAddress"] ?? IPAddress.Broadcast.ToString()), 7);

                ////            /* WakeOnLAN uses a magic packet: 
                ////             * 6 bytes of 0xFF followed by the remote machine MAC address repeated 16 times 
                ////             * (See http://en.wikipedia.org/wiki/Wake-on-LAN#Magic_packet for more info)
                ////             */

                byte[] magicPacket = new byte[(1 + 16) * MacAddressLength];
                for (int i = 0; i < MacAddressLength; i++)
                {
                    magicPacket[i] = 0xFF;
                }

                foreach (byte[] remoteAddress in remoteAddresses)
                {
                    // Slots 1 to 16 each take a copy of the address after the six 0xFF bytes, so
                    // the buffer is (1 + 16) * 6 = 102 bytes. The header stays in place and each
                    // address overwrites the same slots before its own send.
                    for (int i = 1; i < 17; i++)
                    {
                        Array.Copy(remoteAddress, 0, magicPacket, MacAddressLength * i, MacAddressLength);
                    }

                    // One packet goes out per configured address, and an empty list sends nothing.
                    xmitSocket.Send(magicPacket, magicPacket.Length);
                }
            }
        }
    }
}
