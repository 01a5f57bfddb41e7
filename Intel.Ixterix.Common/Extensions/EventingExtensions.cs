namespace Intel.Ixterix.Common.Extensions
{
    using System;
    using System.Threading;

    /// <summary>
    /// Defines extensions to the eventing methods
    /// </summary>
    public static class EventingExtensions
    {
        /// <summary>
        /// Raises the specified event in a thread safe way.
        /// </summary>
        /// <param name="handler">The event that should be raised.</param>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The arguments for the event.</param>
        /// <remarks>This doesn't require a null argument exception to be thrown if the event is null because its an extension method, not a delegate instance.</remarks>
        public static void Raise(this EventHandler handler, object sender, EventArgs e)
        {
            // handler is already a copy made by the call, so the null check and the invocation see
            // the same delegate even if subscribers change meanwhile. An event with no subscribers
            // is null and nothing is raised.
            EventHandler target = Interlocked.CompareExchange(ref handler, null, null);
            if (null != target)
            {
                target(sender, e);
            }
        }

        /// <summary>
        /// Raises the specified event in a thread safe way.
        /// </summary>
        /// <typeparam name="T">The arguments type for the event</typeparam>
        /// <param name="handler">The event that should be raised.</param>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The arguments for the event.</param>
        /// <remarks>This doesn't require a null argument exception to be thrown if the event is null because its an extension method, not a delegate instance.</remarks>
        public static void Raise<T>(this EventHandler<T> handler, object sender, T e)
            where T : EventArgs
        {
            // Same read-then-invoke rule as the non-generic overload.
            EventHandler<T> target = Interlocked.CompareExchange(ref handler, null, null);
            if (null != target)
            {
                target(sender, e);
            }
        }
    }
}
