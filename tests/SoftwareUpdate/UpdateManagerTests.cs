/*
 * Runs UpdateManager end to end against a local HTTP server that serves files from a temp folder
 * of manifests and packages. MakePackages fills that folder once, on first use of the class, by
 * compiling an empty program and signing copies of it with openssl and osslsigncode. Each test
 * instance starts its own listener on a free loopback port. Update writes a manifest that points
 * at one package, starts the download, and returns the first outcome event the manager raises.
 */
namespace Intel.Ixterix.Tests
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    using Intel.Ixterix.SoftwareUpdateLib;
    using Microsoft.CSharp;

    using Xunit;

    /// <summary>
    /// Manifests and packages served on 127.0.0.1; packages are signed here with openssl and osslsigncode.
    /// </summary>
    public class UpdateManagerTests : IDisposable
    {
        /// <summary>
        /// Built once, when the class is first used, and shared by every test.
        /// </summary>
        private static readonly string Folder = MakePackages();
        private readonly HttpListener server = new HttpListener();
        private readonly string url;

        public UpdateManagerTests()
        {
            // Binding to port 0 lets the system pick a free port. The listener is then stopped so
            // that HttpListener can take that port.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            server.Prefixes.Add(url);
            server.Start();
            // Any exception, including the one GetContext throws once Dispose closes the server,
            // ends the loop. The thread is a background thread so it cannot keep the process
            // alive.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = server.GetContext();
                        // Serves the file whose name is the request path without its leading
                        // slash; a missing file throws and ends the loop.
                        var bytes = File.ReadAllBytes(Path.Combine(Folder, context.Request.Url.AbsolutePath.Substring(1)));
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            server.Close();
        }

        [Fact]
        public void OnlyANewerVersionIsAvailableAndTheOverrideUrlWins()
        {
            var older = Manifest("0.1", "setup.exe");
            // Version 0.1 is not newer, and with an empty override only ManifestUrl is read.
            Assert.False(Manager(older, string.Empty).IsUpdateAvailable());
            // The override URL points at a 999.0 manifest, and the answer follows it rather than
            // ManifestUrl.
            Assert.True(Manager(older, Manifest("999.0", "setup.exe")).IsUpdateAvailable());
        }

        [Fact]
        public void ASignedPackageIsStartedAndShutdownRequested()
        {
            Assert.Equal("ShutdownRequested", Update("signed.exe"));
        }

        [Fact]
        public void UnsignedTamperedOrForeignPackagesRaiseInvalidPackageSignature()
        {
            // setup.exe has no signature, tampered.exe was changed after signing, and foreign.exe
            // is signed by a certificate that ca.pem did not issue.
            foreach (var package in new[] { "setup.exe", "tampered.exe", "foreign.exe" })
                Assert.Equal("InvalidPackageSignature", Update(package));
        }

        [Fact]
        public void WithNoTrustedCertificatesASignedPackageIsRefused()
        {
            // The empty list replaces the default list holding ca.pem.
            Assert.Equal("InvalidPackageSignature", Update("foreign.exe", new string[0]));
        }

        private string Manifest(string version, string package)
        {
            // The manifest is written into the served folder as <version>.xml. The 999.0 manifest
            // is rewritten on every call, so its package is the one last asked for.
            File.WriteAllText(Path.Combine(Folder, version + ".xml"), "<Manifest><Update ProductName='p' Version='" + version + "' PublishDate='2024-05-01' InstallParameters='/quiet'><Download Language='en' Url='" + url + package + "' /></Update></Manifest>");
            return url + version + ".xml";
        }

        private IUpdateManager Manager(string manifestUrl, string overrideUrl, string[] certificates = null)
        {
            var manager = new UpdateManager { ManifestUrl = manifestUrl, OverrideUrl = overrideUrl };
            // By default the only trusted certificate is the PEM text of ca.pem.
            manager.Initialize("p", certificates ?? new[] { File.ReadAllText(Path.Combine(Folder, "ca.pem")) });
            return manager;
        }

        private string Update(string package, string[] certificates = null)
        {
            var manager = Manager(Manifest("999.0", package), string.Empty, certificates);
            // Outcome events may arrive on another thread, and BlockingCollection lets the test
            // wait for the first of them.
            var result = new BlockingCollection<string>();
            manager.ShutdownRequested += (sender, e) => result.Add("ShutdownRequested");
            manager.InvalidPackageSignature += (sender, e) => result.Add("InvalidPackageSignature");
            manager.OnStatusUpdate += (sender, e) =>
            {
                // Other statuses are not recorded, so only these two end the wait.
                if (e.Status == SoftwareUpdateStatus.DownloadError || e.Status == SoftwareUpdateStatus.Error)
                    result.Add(e.Status.ToString());
            };
            Assert.True(manager.IsUpdateAvailable());
            manager.BeginDownloadUpdate();
            string first;
            // Waits up to 60 seconds, and a timeout fails the assert.
            Assert.True(result.TryTake(out first, 60000));
            return first;
        }

        /// <summary>
        /// setup.exe (an empty program), signed.exe (signed by a certificate ca.pem issued),
        /// tampered.exe (signed.exe with one byte changed) and foreign.exe (signed by another certificate).
        /// </summary>
        private static string MakePackages()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // Compiles an empty program to serve as the unsigned package and as the input for
            // signing.
            new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { OutputAssembly = Path.Combine(folder, "setup.exe"), GenerateExecutable = true }, "class P { static void Main() { } }");
            Action<string, string> run = (file, arguments) =>
            {
                // Each tool runs in folder, so its relative file names land there, and any nonzero
                // exit code fails the setup.
                var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, WorkingDirectory = folder });
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            };
            // A self-signed CA certificate that is allowed to sign other certificates.
            run("openssl", "req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.pem -days 2 -subj /CN=CA -addext basicConstraints=critical,CA:true -addext keyUsage=critical,keyCertSign");
            run("openssl", "req -newkey rsa:2048 -nodes -keyout signer.key -out signer.csr -subj /CN=Signer");
            // The signer certificate is issued by the CA above.
            run("openssl", "x509 -req -in signer.csr -CA ca.pem -CAkey ca.key -CAcreateserial -out signer.pem -days 2");
            run("osslsigncode", "sign -certs signer.pem -key signer.key -in setup.exe -out signed.exe");
            // A self-signed certificate outside the CA's chain, used for foreign.exe.
            run("openssl", "req -x509 -newkey rsa:2048 -nodes -keyout other.key -out other.pem -days 2 -subj /CN=Other");
            run("osslsigncode", "sign -certs other.pem -key other.key -in setup.exe -out foreign.exe");
            var bytes = File.ReadAllBytes(Path.Combine(folder, "signed.exe"));
            // XOR with 1 flips one bit at that offset, and the test expects this to make the
            // signature check fail.
            bytes[0x300] ^= 1;
            File.WriteAllBytes(Path.Combine(folder, "tampered.exe"), bytes);
            return folder;
        }
    }
}
