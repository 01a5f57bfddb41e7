// Stand-in for JALRINIX.Ixterix.Bririro, the backup device's own software, for PCInfo (002), the
// backup plugin (014) and the console (006).
namespace JALRINIX.Ixterix
{
    using System;
    using System.IO;

    /// <summary>
    /// The backup device's software. Its settings folder (a folder per client PC) is named by the
    /// environment variable BRIRIRO_CFG_FOLDER; the device counts as there while that folder is.
    /// </summary>
    public class Bririro : IDisposable
    {
        public enum Result
        {
            success,
            error
        }

        /// <summary>
        /// Raised when the device's application has ended after Backup, Restore or Manage
        /// </summary>
        public event EventHandler ApplicationExitingEvent;

        public static string CfgFolderPath
        {
            get
            {
                return Environment.GetEnvironmentVariable("BRIRIRO_CFG_FOLDER")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Bririro");
            }
        }

        /// <summary>
        /// Gets the storage state of the device: 0 (ok) while it is there, 8 (unknown) otherwise
        /// </summary>
        public int GetDeviceStatus()
        {
            return Directory.Exists(CfgFolderPath) ? 0 : 8;
        }

        public Result Backup()
        {
            return this.Run();
        }

        public Result Restore()
        {
            return this.Run();
        }

        public Result Manage()
        {
            return this.Run();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The stand-in has no window to show, so its application ends at once; without the
        /// device there is nothing to start.
        /// </summary>
        private Result Run()
        {
            if (!Directory.Exists(CfgFolderPath))
            {
                return Result.error;
            }

            var exiting = this.ApplicationExitingEvent;
            if (exiting != null)
            {
                exiting(this, EventArgs.Empty);
            }

            return Result.success;
        }
    }
}
