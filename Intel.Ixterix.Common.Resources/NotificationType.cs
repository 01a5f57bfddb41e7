namespace Intel.Ixterix.Common.Resources
{
    /// <summary>
    /// Notification type
    /// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// none
        /// </summary>
        None,

        /// <summary>
        /// error
        /// </summary>
        Error,

        /// <summary>
        /// warning
        /// </summary>
        Warning,

        /// <summary>
        /// information
        /// </summary>
        Information,

        /// <summary>
        /// question
        /// </summary>
        Question,

        /// <summary>
        /// success
        /// </summary>
        Success
    }
}
