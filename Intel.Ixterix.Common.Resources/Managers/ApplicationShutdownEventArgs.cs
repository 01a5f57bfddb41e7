using System;

namespace Intel.Ixterix.Common.Resources.Managers
{
    /// <summary>
    /// Event arguments for shutting down the application
    /// </summary>
    public class ApplicationShutdownEventArgs: EventArgs
    {
        /// <summary>
        /// EvenArgs instance with default parameters.
        /// </summary>
        public static readonly ApplicationShutdownEventArgs Empty =
            new ApplicationShutdownEventArgs(0);

        /// <summary>
        /// Default constructor for ApplicationShutdownEventArgs
        /// </summary>
        public ApplicationShutdownEventArgs(int exitcode)
        {
            ExitCode = exitcode;
        }

        public int ExitCode
        {
            get;
            private set;
        }
    }
}
