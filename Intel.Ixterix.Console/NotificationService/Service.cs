using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Intel.Ixterix.Console.NotificationService
{
    [Serializable]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PluginInfo", Namespace = "http://schemas.datacontract.org/2004/07/Intel.Ixterix.Service.ServiceCore")]
    [DebuggerStepThrough]
    public class PluginInfo : IExtensibleDataObject, INotifyPropertyChanged
    {
        [NonSerialized]
        private ExtensionDataObject extensionDataField;

        [OptionalField]
        private string ConfigurationApplicationField;

        [OptionalField]
        private string DescriptionField;

        [OptionalField]
        private string NameField;

        [OptionalField]
        private Dictionary<string, string> PropertyBagField;

        [OptionalField]
        private PluginStatus StatusField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return extensionDataField; }
            set { extensionDataField = value; }
        }

        [DataMember]
        public string ConfigurationApplication
        {
            get { return ConfigurationApplicationField; }
            set
            {
                if (!ReferenceEquals(ConfigurationApplicationField, value))
                {
                    ConfigurationApplicationField = value;
                    RaisePropertyChanged("ConfigurationApplication");
                }
            }
        }

        [DataMember]
        public string Description
        {
            get { return DescriptionField; }
            set
            {
                if (!ReferenceEquals(DescriptionField, value))
                {
                    DescriptionField = value;
                    RaisePropertyChanged("Description");
                }
            }
        }

        [DataMember]
        public string Name
        {
            get { return NameField; }
            set
            {
                if (!ReferenceEquals(NameField, value))
                {
                    NameField = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        [DataMember]
        public Dictionary<string, string> PropertyBag
        {
            get { return PropertyBagField; }
            set
            {
                if (!ReferenceEquals(PropertyBagField, value))
                {
                    PropertyBagField = value;
                    RaisePropertyChanged("PropertyBag");
                }
            }
        }

        [DataMember]
        public PluginStatus Status
        {
            get { return StatusField; }
            set
            {
                if (!StatusField.Equals(value))
                {
                    StatusField = value;
                    RaisePropertyChanged("Status");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [Serializable]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThrough]
    [DataContract(Name = "NotificationInfo", Namespace = "http://schemas.datacontract.org/2004/07/Intel.Ixterix.Service.ServiceCore")]
    public class NotificationInfo : IExtensibleDataObject, INotifyPropertyChanged
    {
        [NonSerialized]
        private ExtensionDataObject extensionDataField;

        [OptionalField]
        private string ApplicationField;

        [OptionalField]
        private string ArgumentsField;

        [OptionalField]
        private string MessageField;

        [OptionalField]
        private int NotificationIdField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return extensionDataField; }
            set { extensionDataField = value; }
        }

        [DataMember]
        public string Application
        {
            get { return ApplicationField; }
            set
            {
                if (!ReferenceEquals(ApplicationField, value))
                {
                    ApplicationField = value;
                    RaisePropertyChanged("Application");
                }
            }
        }

        [DataMember]
        public string Arguments
        {
            get { return ArgumentsField; }
            set
            {
                if (!ReferenceEquals(ArgumentsField, value))
                {
                    ArgumentsField = value;
                    RaisePropertyChanged("Arguments");
                }
            }
        }

        [DataMember]
        public string Message
        {
            get { return MessageField; }
            set
            {
                if (!ReferenceEquals(MessageField, value))
                {
                    MessageField = value;
                    RaisePropertyChanged("Message");
                }
            }
        }

        [DataMember]
        public int NotificationId
        {
            get { return NotificationIdField; }
            set
            {
                if (!NotificationIdField.Equals(value))
                {
                    NotificationIdField = value;
                    RaisePropertyChanged("NotificationId");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class NotificationServiceClient : ClientBase<INotificationService>, INotificationService
    {
        public NotificationServiceClient()
        {
        }

        public NotificationServiceClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        public NotificationServiceClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public NotificationServiceClient(string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public NotificationServiceClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public PluginInfo[] GetStatus()
        {
            return Channel.GetStatus();
        }
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough]
    public class DuplexNotificationServiceClient : DuplexClientBase<IDuplexNotificationService>, IDuplexNotificationService
    {
        public DuplexNotificationServiceClient(InstanceContext callbackInstance)
            : base(callbackInstance)
        {
        }

        public DuplexNotificationServiceClient(InstanceContext callbackInstance, string endpointConfigurationName)
            : base(callbackInstance, endpointConfigurationName)
        {
        }

        public DuplexNotificationServiceClient(InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress)
            : base(callbackInstance, endpointConfigurationName, remoteAddress)
        {
        }

        public DuplexNotificationServiceClient(InstanceContext callbackInstance, string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(callbackInstance, endpointConfigurationName, remoteAddress)
        {
        }

        public DuplexNotificationServiceClient(InstanceContext callbackInstance, Binding binding, EndpointAddress remoteAddress)
            : base(callbackInstance, binding, remoteAddress)
        {
        }

        public void Subscribe()
        {
            Channel.Subscribe();
        }

        public void Unsubscribe()
        {
            Channel.Unsubscribe();
        }
    }
}
