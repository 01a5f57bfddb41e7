/*
 * Tests helpers of the common library: the logger's file and the default it writes into its
 * settings, the command-line parser, the byte-unit converter, the IOCTL and buffer helpers, and
 * the Raise extension for events.
 */
namespace Intel.Ixterix.Tests
{
    using System.IO;
    using System.Linq;

    using System;

    using Intel.Ixterix.Common;
    using Intel.Ixterix.Common.Extensions;
    using Intel.Ixterix.Common.ManagedWrappers;
    using Intel.Ixterix.ConfigurationProviders;
    using Intel.Ixterix.Logging;

    using Xunit;

    public class CommonTests
    {
        [Fact]
        public void LoggerWritesItsLogFileUnderTheGivenDirectoryWithItsProviderSettings()
        {
            var directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var settings = new MemoryProvider();
            var logger = new Logger { ConfigurationProvider = settings };

            logger.Initialize("UnitTest", directory);
            logger.LogWarning("disk {0} is low", "C:");

            // Initialize writes the default size limit into the provider, here 5242880 bytes (5 ×
            // 1024 × 1024).
            Assert.Equal(5242880, settings["Common::Logging::MaximumLogSizePerApp"]);
            // A second file with IMMEDIATE in its name matches the pattern as well; Single keeps
            // only the main log.
            var log = Directory.GetFiles(directory, "UnitTest.*.log").Single(name => !name.Contains("IMMEDIATE"));
            string text;
            // ReadWrite sharing is needed because the logger is never closed and may still hold
            // the file open.
            using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                text = reader.ReadToEnd();
            }

            Assert.Contains("|INFO] *** LOG FILE STARTED ***", text);
            Assert.Contains("|WARN] disk C: is low", text);
        }

        [Fact]
        public void CommandLineParserReadsTheOptionsOfThisProcess()
        {
            // The test host is started with options such as "--port 1234": an option with no
            // ":value" reads as "enabled", and the program path is no option.
            var parameters = new CommandLineParser().Parameters;

            Assert.Equal("enabled", parameters["port"]);
            Assert.DoesNotContain(parameters.Keys, key => key.Contains("testhost"));
        }

        [Theory]
        [InlineData(1536L, 1.5, BytesExtension.KB)]
        [InlineData(0L, 0.0, BytesExtension.B)]
        [InlineData(5L * 1024 * 1024 * 1024, 5.0, BytesExtension.GB)]
        public void ByteConverterPicksTheUnitThatReadsBest(long bytes, double value, BytesExtension extension)
        {
            var simplified = ByteConverter.SimplifyBytes(bytes);
            Assert.Equal(value, simplified.Value);
            Assert.Equal(extension, simplified.Extension);
        }

        [Fact]
        public void DriverHelpersBuildIoctlCodesAndBuffersAndContractRefusesOverflow()
        {
            Assert.Equal(0x89FF0004u, DriverHelpers.CreateCode(1));
            Assert.Equal(new byte[] { 1, 2, 3 }, DriverHelpers.AppendBuffer(new byte[] { 1 }, new byte[] { 2, 3 }));
            Assert.Equal(65, DriverHelpers.CharToByte('A'));
            Assert.Equal("Byte overflow", Assert.Throws<InvalidOperationException>(() => DriverHelpers.CharToByte('\u0100')).Message);
        }

        [Fact]
        public void RaiseCallsTheSubscribersAndIgnoresAnEventWithNone()
        {
            object seen = null;
            EventHandler<EventArgs> handler = (sender, e) => seen = sender;
            handler.Raise(this, EventArgs.Empty);
            ((EventHandler)null).Raise(this, EventArgs.Empty);
            Assert.Same(this, seen);
        }
    }
}
