/*
 * Data contracts the service core exchanges with clients over WCF: the plugin status enum, a
 * plugin's self-description and a notification message. It also holds the event argument classes
 * that carry them inside the core. DataContract, DataMember and EnumMember mark exactly what
 * crosses the wire.
 */
namespace Intel.Ixterix.Service.ServiceCore
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// The state of a service plugin
    /// </summary>
    [DataContract]
    public enum PluginStatus
    {
        /// <summary>
        /// Every value carries EnumMember, so any of them can be serialized to clients by name.
        /// </summary>
        [EnumMember]
        Unknown,

        [EnumMember]
        NotInitialized,

        [EnumMember]
        Initialized,

        [EnumMember]
        Ok,

        [EnumMember]
        Warning,

        [EnumMember]
        Error
    }

    /// <summary>
    /// What a service plugin tells clients about itself
    /// </summary>
    [DataContract]
    public class PluginInfo
    {
        public PluginInfo()
        {
            // Starts with an empty bag so locally built instances never hold a null dictionary.
            // DataContractSerializer does not run constructors, so a received instance gets the
            // bag the sender sent.
            this.PropertyBag = new Dictionary<string, string>();
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string ConfigurationApplication { get; set; }

        [DataMember]
        public PluginStatus Status { get; set; }

        [DataMember]
        public Dictionary<string, string> PropertyBag { get; set; }
    }

    /// <summary>
    /// A message a service plugin sends to clients
    /// </summary>
    [DataContract]
    public class NotificationInfo
    {
        [DataMember]
        public string Application { get; set; }

        [DataMember]
        public string Arguments { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public int NotificationId { get; set; }
    }

    /// <summary>
    /// Carries one plugin's updated info; the private setter keeps it fixed once created.
    /// </summary>
    public class ServicePluginChangedEventArgs : EventArgs
    {
        public ServicePluginChangedEventArgs(PluginInfo pluginInfo)
        {
            this.PluginInfo = pluginInfo;
        }

        public PluginInfo PluginInfo { get; private set; }
    }

    /// <summary>
    /// Unlike the plugin change args, Notification has a public setter and is filled in after
    /// construction.
    /// </summary>
    public class ServicePluginNotificationEventArgs : EventArgs
    {
        public NotificationInfo Notification { get; set; }
    }

    public class SourceCausedExceptionEventArgs : EventArgs
    {
    }
}
