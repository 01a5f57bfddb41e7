/*
 * Runs WakeServer.Program.Main by reflection in a fresh temporary directory and listens on
 * loopback UDP port 7 for the wake packets it sends. The constructor switches the working
 * directory so that the ServerSetupValues.dat a test writes is the one Main reads. Dispose
 * switches the directory back and closes the listener. The first test turns each received datagram
 * into hyphenated hex and compares the set with the magic packets built for the two well-formed
 * MACs.
 */
namespace Intel.Ixterix.Tests.WakeServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;

    using Xunit;

    /// <summary>
    /// WakeServer.exe through its Main, with ServerSetupValues.dat in the working directory. The
    /// wake packets go to 127.0.0.1:7 (WakePacketAddress in the tests' App.config).
    /// </summary>
    public sealed class WakeServerTests : IDisposable
    {
        private readonly string previousDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// Bound before Main runs, so packets sent during the call are queued and read afterwards
        /// through Available.
        /// </summary>
        private readonly UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 7));

        public WakeServerTests()
        {
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(this.previousDirectory);
            this.listener.Close();
        }

        [Fact]
        public void MainSendsAMagicPacketPerMacAndEndsIn1WhenNoServerAnswers()
        {
            // The bogus entry must produce no packet, and the lowercase 0a-1b-2c-3d-4e-5f comes
            // back as uppercase hex.
            File.WriteAllText("ServerSetupValues.dat", "ServerMacAddressList = list: 00-11-22-AA-BB-CC, bogus, 0a-1b-2c-3d-4e-5f\nSystemIdentifier = server-1\n");
            Assert.Equal(1, Main("1"));

            // A set, so a MAC sent more than once counts once.
            var packets = new HashSet<string>();
            while (this.listener.Available > 0)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                packets.Add(BitConverter.ToString(this.listener.Receive(ref from)));
            }

            // A magic packet is six 0xFF bytes followed by the MAC repeated 16 times, 6 + 96 = 102
            // bytes, written in the same uppercase hyphenated form BitConverter.ToString produces.
            var expected = new[] { "00-11-22-AA-BB-CC", "0A-1B-2C-3D-4E-5F" }.Select(mac => "FF-FF-FF-FF-FF-FF-" + string.Join("-", Enumerable.Repeat(mac, 16)));
            Assert.Equal(expected.OrderBy(p => p), packets.OrderBy(p => p));
        }

        [Theory]
        [InlineData("0", true)]
        [InlineData("1", false)]
        public void MainEndsIn1WithoutSendingOnZeroDurationOrMissingFile(string seconds, bool writeFile)
        {
            if (writeFile)
            {
                File.WriteAllText("ServerSetupValues.dat", "ServerMacAddressList = list: 00-11-22-AA-BB-CC\nSystemIdentifier = server-1\n");
            }

            Assert.Equal(1, Main(seconds));
            Assert.Equal(0, this.listener.Available);
        }

        private static int Main(params string[] args)
        {
            // Main is static and non-public, hence the NonPublic flag; passing true makes
            // Type.GetType throw if the type cannot be found.
            MethodInfo main = Type.GetType("WakeServer.Program, WakeServer", true).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            return (int)main.Invoke(null, new object[] { args });
        }
    }
}
