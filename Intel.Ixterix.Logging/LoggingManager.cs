namespace Intel.Ixterix.Logging
{
    /// <summary>
    /// A central location where the application's logger resides.  Usage:  LoggingManager.Logger.LogWarning("Some Message.");
    /// </summary>
    public class LoggingManager
    {
        /// <summary>
        /// For debugging purposes, since we often log before the log file is set up.
        /// </summary>
        public const string UnityTypeRegistrationFormat = "Registered <{0}, {1}> as a type mapping through Unity.";

        /// <summary>
        /// For debugging purposes, since we often log before the log file is set up.
        /// </summary>
        public const string UnityInstanceRegistrationFormat = "Registered an instance of type '{1}' as a resolver for type '{0}'";

        /// <summary>
        /// Static constructor to initialize the logging.
        /// </summary>
        static LoggingManager()
        {
            //Default the logger functionality.
            Logger = new Logger();
        }

        /// <summary>
        /// Holds the logger for the application.
        /// </summary>
        public static ILogger Logger { get; set; }
    }// End Class -- LoggingManager.
}// End Namespace -- Intel.Ixterix.Logging.
