using System;
using Intel.Ixterix.ConfigurationProviders;

namespace Intel.Ixterix.Logging
{
    /// <summary>
    /// All loggers will implement this interface.  All custom logging should derive from instances of ILogger.
    /// </summary>
    public interface ILogger
    {
        #region Properties.
        /// <summary>
        /// The configuration provider to use for process settings.  Must be constructed before the initialize method is called.
        /// </summary>
        ConfigurationProvider ConfigurationProvider { get; set; }
        #endregion Properties.

        #region Public Methods.
        /// <summary>
        /// This method must be called before logging will be enabled.  It performs the initial setup for the logging.
        /// </summary>
        /// <param name="logName">The name for the log.</param>
        /// <param name="logDirectory">The directory where the log(s) should reside.</param>
        void Initialize(string logName, string logDirectory);

        /// <summary>
        /// Takes a message and params arguments in the same form as LogInformation and LogError. A
        /// call with no arguments passes an empty array, but a caller can still pass null
        /// explicitly, so an implementation should not assume the array is non-null. Unlike the
        /// other levels, this method has no Exception overload, so a caller must put exception
        /// details into the message text itself.
        /// </summary>
        void LogImmediate(string logMessage, params object[] arguments);

        /// <summary>
        /// Log information, recommend for cross-product sweeps.
        /// </summary>
        /// <param name="logMessage">The message string, recommend to be compatible with String.Format</param>
        /// <param name="arguments">Any object parameters, the logged message will be passed through String.Format</param>
        void LogInformation(string logMessage, params object[] arguments);

        /// <summary>
        /// A convenience method for logging.  Logs an exception.
        /// </summary>
        /// <param name="ex">The exception to be logged, ToString is consumed for logging.</param>
        void LogInformation(Exception ex);

        /// <summary>
        /// Log an error where the error needs to be tracked, but isn't necessarily destructive.
        /// </summary>
        /// <param name="logMessage">The message string, recommend to be compatible with String.Format</param>
        /// <param name="arguments">Any object parameters, the logged message will be passed through String.Format</param>
        void LogError(string logMessage, params object[] arguments);

        /// <summary>
        /// A convenience method for logging.  Logs an exception.
        /// </summary>
        /// <param name="ex">The exception to be logged, ToString is consumed for logging.</param>
        void LogError(Exception ex);

        /// <summary>
        /// A convenience method for logging.  Logs an exception with an additional message.
        /// </summary>
        /// <param name="ex">The exception to be logged, ToString is consumed for logging.</param>
        /// <param name="logMessage">Additional log message to add to the exception record.</param>
        void LogError(Exception ex, string logMessage);

        /// <summary>
        /// Log a warning, recommended for tracking minor problems or possible problems when execution can continue.  Exceptions should *not* be used with warnings.
        /// </summary>
        /// <param name="logMessage">Message text, recommend composite string where {x} allows different arguments to be injected.</param>
        /// <param name="arguments">Message parameters, should match {0}...; used to construct the messge via String.Format.</param>
        void LogWarning(string logMessage, params object[] arguments);

        /// <summary>
        /// A convenience method for logging.  Logs an exception.
        /// </summary>
        /// <param name="ex">The exception to be logged, ToString is consumed for logging.</param>
        void LogWarning(Exception ex);
        #endregion Public Methods.
    }// End Class -- ILogger.
}// End Namespace -- Intel.Ixterix.Logging.
