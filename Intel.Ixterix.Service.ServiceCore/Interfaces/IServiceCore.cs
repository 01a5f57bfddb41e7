namespace Intel.Ixterix.Service.ServiceCore.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// Hosts the service plugins and the notification service
    /// </summary>
    public interface IServiceCore
    {
        void Start();

        void Stop();

        void Abort();

        IEnumerable<PluginInfo> GetStatus();
    }
}
