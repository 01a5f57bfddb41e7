namespace Intel.Ixterix.Console.Models
{
    using System;
    using Intel.Ixterix.Console.NotificationService;

    /// <summary>
    /// StatusChangedEventArgs class
    /// </summary>
    public class StatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusChangedEventArgs"/> class.
        /// </summary>
        /// <param name="status">The status.</param>
        public StatusChangedEventArgs(PluginInfo status)
        {
            // Keeps the reference, so later in-place changes to this PluginInfo show through these
            // args.
            this.Status = status;
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public PluginInfo Status { get; private set; }
    }
}
