using System; using System.IO; using System.Threading; using Intel.Ixterix.SoftwareUpdateLib;
class Check { static void Main() {
  var done = new ManualResetEvent(false);
  var manager = new UpdateManager { ManifestUrl = "http://127.0.0.1:8000/manifest.xml" };
  manager.OnStatusUpdate += (s, e) => Console.WriteLine("{0} {1}", e.Status, e.UpdateVersion);
  manager.InvalidPackageSignature += (s, e) => { Console.WriteLine("invalid package signature"); done.Set(); };
  manager.ShutdownRequested += (s, e) => { Console.WriteLine("shutdown requested"); done.Set(); };
  manager.Initialize("demo", new[] { File.ReadAllText("ca.pem") });
  if (manager.IsUpdateAvailable()) { manager.BeginDownloadUpdate(); done.WaitOne(30000); Thread.Sleep(1000); }
} }
