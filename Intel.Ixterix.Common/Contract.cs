namespace Intel.Ixterix.Common
{
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    using Intel.Ixterix.Logging;
    
    /// <summary>
    /// Contract support mechanisms
    /// </summary>
    public static class Contract
    {
        /// <summary>
        /// Asserts the specified condition is true, throws InvalidOperationException if not
        /// </summary>
        /// <param name="condition">Indicates the condition that is being asserted</param>
        /// <param name="userMessage">The user message format string</param>
        /// <param name="parameters">The user message format parameters</param>
        public static void Assert(bool condition, string userMessage, params object[] parameters)
        {
            if (!condition)
            {
                // The message is formatted only on failure. A format string that does not fit its
                // parameters throws FormatException here instead of the InvalidOperationException.
                string message = string.Format(CultureInfo.InvariantCulture, userMessage, parameters);
                LoggingManager.Logger.LogError("ASSERT FAILURE: {0}", message);
                // Logged before throwing so the failure is recorded even when a caller catches the
                // exception.
                throw new System.InvalidOperationException(message);
            }
        }
    }
}
