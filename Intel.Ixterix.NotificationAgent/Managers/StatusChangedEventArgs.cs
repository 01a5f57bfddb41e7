using System;
using System.Collections.Generic;
using Intel.Ixterix.Console.NotificationService;

namespace Intel.Ixterix.NotificationAgent.Managers
{
    /// <summary>
    /// Carries the plugin statuses that have not been seen yet.
    /// </summary>
    public class StatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusChangedEventArgs"/> class.
        /// </summary>
        /// <param name="statusList">The unseen statuses.</param>
        public StatusChangedEventArgs(IList<PluginInfo> statusList)
        {
            this.StatusList = statusList;
        }

        /// <summary>
        /// Gets the unseen statuses.
        /// </summary>
        public IList<PluginInfo> StatusList { get; private set; }
    }
}
