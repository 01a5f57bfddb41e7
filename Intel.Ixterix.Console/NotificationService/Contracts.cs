using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Intel.Ixterix.Console.NotificationService
{
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PluginStatus", Namespace = "http://schemas.datacontract.org/2004/07/Intel.Ixterix.Service.ServiceCore")]
    public enum PluginStatus
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        NotInitialized = 1,

        [EnumMember]
        Initialized = 2,

        [EnumMember]
        Ok = 3,

        [EnumMember]
        Warning = 4,

        [EnumMember]
        Error = 5,
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://tempuri.org/", Name = "INotificationService")]
    public interface INotificationService
    {
        [OperationContract(Action = "http://tempuri.org/INotificationService/GetStatus", ReplyAction = "http://tempuri.org/INotificationService/GetStatusResponse")]
        PluginInfo[] GetStatus();
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://tempuri.org/", Name = "IDuplexNotificationService", CallbackContract = typeof(IDuplexNotificationServiceCallback))]
    public interface IDuplexNotificationService
    {
        [OperationContract(Action = "http://tempuri.org/IDuplexNotificationService/Subscribe", ReplyAction = "http://tempuri.org/IDuplexNotificationService/SubscribeResponse")]
        void Subscribe();

        [OperationContract(Action = "http://tempuri.org/IDuplexNotificationService/Unsubscribe", ReplyAction = "http://tempuri.org/IDuplexNotificationService/UnsubscribeResponse")]
        void Unsubscribe();
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public interface IDuplexNotificationServiceCallback
    {
        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IDuplexNotificationService/StatusUpdate")]
        void StatusUpdate(PluginInfo status);

        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IDuplexNotificationService/InformationalNotification")]
        void InformationalNotification(NotificationInfo notification);
    }
}
