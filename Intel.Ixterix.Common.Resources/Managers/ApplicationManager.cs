using System;
using System.Threading;

namespace Intel.Ixterix.Common.Resources.Managers
{
    /// <summary>
    /// Interface to ApplicationManager
    /// </summary>
    public interface IApplicationManager
    {
        /// <summary>
        /// Occurs when the application shutdown is requested.
        /// </summary>
        event EventHandler<ApplicationShutdownEventArgs> ApplicationShutdownRequested;

        /// <summary>
        /// Shutdowns the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ApplicationShutdownEventArgs"/> instance containing the event data.</param>
        void Shutdown(object sender, ApplicationShutdownEventArgs e);
    }

    /// <summary>
    /// Application manager
    /// </summary>
    public class ApplicationManager: IApplicationManager
    {
        /// <summary>
        /// Adding and removing use a compare-exchange loop, so concurrent subscribers never
        /// overwrite each other's change to the delegate list.
        /// </summary>
        public event EventHandler<ApplicationShutdownEventArgs> ApplicationShutdownRequested
        {
            add
            {
                EventHandler<ApplicationShutdownEventArgs> initial;
                EventHandler<ApplicationShutdownEventArgs> combined;
                do
                {
                    initial = applicationShutdownRequested;
                    combined = (EventHandler<ApplicationShutdownEventArgs>)Delegate.Combine(initial, value);
                } while (initial != Interlocked.CompareExchange(ref applicationShutdownRequested, combined, initial));
            }

            remove
            {
                EventHandler<ApplicationShutdownEventArgs> initial;
                EventHandler<ApplicationShutdownEventArgs> removed;
                do
                {
                    initial = applicationShutdownRequested;
                    removed = (EventHandler<ApplicationShutdownEventArgs>)Delegate.Remove(initial, value);
                } while (initial != Interlocked.CompareExchange(ref applicationShutdownRequested, removed, initial));
            }
        }

        /// <summary>
        /// Shutdowns the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ApplicationShutdownEventArgs"/> instance containing the event data.</param>
        public void Shutdown(object sender, ApplicationShutdownEventArgs e)
        {
            // The field starts as an empty delegate, so this call never meets a null list, even
            // with no subscribers. Subscribers run on the calling thread, in the order they
            // subscribed.
            applicationShutdownRequested(sender, e);
        }

        /// <summary>
        /// Payload for the Application.
        /// </summary>
        private EventHandler<ApplicationShutdownEventArgs> applicationShutdownRequested = delegate { };
    }
}
