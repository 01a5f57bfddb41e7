/*
 * Declares the contract a service plugin implements: three events reporting status changes,
 * notifications and exceptions, a PluginInfo property, and Start and Stop methods.
 */
using System;

namespace Intel.Ixterix.Service.ServiceCore.Interfaces
{
    public interface IServicePlugin
    {
        event EventHandler<ServicePluginChangedEventArgs> StatusChanged;

        event EventHandler<ServicePluginNotificationEventArgs> Notification;

        event EventHandler<SourceCausedExceptionEventArgs> ExceptionOccurred;

        PluginInfo PluginInfo { get; }

        bool Start();

        void Stop();
    }
}
