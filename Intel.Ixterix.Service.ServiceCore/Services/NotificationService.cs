namespace Intel.Ixterix.Service.ServiceCore.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;

    using Intel.Ixterix.Common;
    using Intel.Ixterix.Logging;
    using Intel.Ixterix.Service.ServiceCore.Interfaces;

    using Unity;

    /// <summary>
    /// Answers status requests with the running core's plugins
    /// </summary>
    [ServiceContract]
    public interface INotificationService
    {
        [OperationContract]
        PluginInfo[] GetStatus();
    }

    /// <summary>
    /// Lets clients subscribe to plugin status changes and notifications
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IDuplexNotificationServiceCallback))]
    public interface IDuplexNotificationService
    {
        [OperationContract]
        void Subscribe();

        [OperationContract]
        void Unsubscribe();
    }

    /// <summary>
    /// What a subscriber is told
    /// </summary>
    public interface IDuplexNotificationServiceCallback
    {
        [OperationContract(IsOneWay = true)]
        void StatusUpdate(PluginInfo status);

        [OperationContract(IsOneWay = true)]
        void InformationalNotification(NotificationInfo notification);
    }

    /// <summary>
    /// The WCF notification service the core hosts
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class NotificationService : INotificationService, IDuplexNotificationService
    {
        /// <summary>
        /// The subscribers' callback channels, guarded by locking on the list
        /// </summary>
        private static readonly List<IDuplexNotificationServiceCallback> Subscribers = new List<IDuplexNotificationServiceCallback>();

        /// <summary>
        /// Sends a plugin's status to every subscriber
        /// </summary>
        public static void SendPluginNotification(PluginInfo status)
        {
            Send(subscriber => subscriber.StatusUpdate(status));
        }

        /// <summary>
        /// Sends a plugin's notification to every subscriber
        /// </summary>
        public static void SendNotificationInfo(NotificationInfo notification)
        {
            Send(subscriber => subscriber.InformationalNotification(notification));
        }

        public PluginInfo[] GetStatus()
        {
            return ServiceLocator.Current.Resolve<IServiceCore>().GetStatus().ToArray();
        }

        public void Subscribe()
        {
            var subscriber = OperationContext.Current.GetCallbackChannel<IDuplexNotificationServiceCallback>();
            lock (Subscribers)
            {
                if (!Subscribers.Contains(subscriber))
                {
                    Subscribers.Add(subscriber);
                }
            }
        }

        public void Unsubscribe()
        {
            var subscriber = OperationContext.Current.GetCallbackChannel<IDuplexNotificationServiceCallback>();
            lock (Subscribers)
            {
                Subscribers.Remove(subscriber);
            }
        }

        /// <summary>
        /// Calls every subscriber; one that cannot be reached is dropped
        /// </summary>
        private static void Send(Action<IDuplexNotificationServiceCallback> send)
        {
            IDuplexNotificationServiceCallback[] current;
            lock (Subscribers)
            {
                current = Subscribers.ToArray();
            }

            foreach (var subscriber in current)
            {
                try
                {
                    send(subscriber);
                }
                catch (Exception ex)
                {
                    LoggingManager.Logger.LogWarning("Dropping a subscriber that could not be reached: {0}", ex.Message);
                    lock (Subscribers)
                    {
                        Subscribers.Remove(subscriber);
                    }
                }
            }
        }
    }
}
