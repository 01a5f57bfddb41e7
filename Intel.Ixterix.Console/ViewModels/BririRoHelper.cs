/*
 * Runs Bririro operations through one shared instance and logs the outcome of each. Each Start
 * method passes a lambda to Execute. Execute logs the returned Result and turns any non-success
 * result into an exception, which is logged as an error and rethrown to the caller. The instance's
 * exit event is republished as BririroExited.
 */
using System;
using System.Diagnostics.Contracts;
using System.Globalization;
using JALRINIX.Ixterix;
using Intel.Ixterix.Common.Extensions;
using Intel.Ixterix.Logging;

namespace Intel.Ixterix.Console.ViewModels
{
    internal static class BririRoHelper
    {
        /// <summary>
        /// Created once, so backup, manage and restore all act on the same instance.
        /// </summary>
        private static readonly Bririro bririro = new Bririro();

        /// <summary>
        /// The static constructor runs once, so the exit handler is attached exactly once.
        /// </summary>
        static BririRoHelper()
        {
            bririro.ApplicationExitingEvent += BririroExitingEvent;
        }

        internal static event EventHandler BririroExited;

        internal static void StartBackup()
        {
            Execute("Bririro::Backup()", () => bririro.Backup());
        }

        internal static void StartManage()
        {
            Execute("Bririro::Manage()", () => bririro.Manage());
        }

        internal static void StartRestore()
        {
            Execute("Bririro::Restore()", () => bririro.Restore());
        }

        /// <summary>
        /// Passes the device's exit notification on to BririroExited listeners.
        /// </summary>
        private static void BririroExitingEvent(object sender, EventArgs e)
        {
            BririroExited.Raise(sender, e);
        }

        private static void Execute(string methodName, Func<Bririro.Result> operation)
        {
            if (methodName == null)
                throw new ArgumentNullException("methodName");
            if (operation == null)
                throw new ArgumentNullException("operation");

            // Preset to error, so the catch message still names a result when the operation throws
            // before returning one.
            var result = Bririro.Result.error;

            try
            {
                result = operation();
                var message = string.Format(CultureInfo.InvariantCulture, "{0} returned {1}", methodName, result);

                LoggingManager.Logger.LogInformation(message);

                if (result != Bririro.Result.success)
                {
                    // Thrown inside the try, so a non-success result is logged twice: once at
                    // information level and again as an error.
                    throw new InvalidOperationException(message);
                }
            }
            catch (Exception ex)
            {
                var errorMessage = string.Format(CultureInfo.InvariantCulture, "{0} returned {1}", methodName, result);
                LoggingManager.Logger.LogError(ex, errorMessage);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
    }
}
