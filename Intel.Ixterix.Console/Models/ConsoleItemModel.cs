using System;
using System.Diagnostics.CodeAnalysis;
using Intel.Ixterix.Common;
using Intel.Ixterix.Common.Extensions;
using Intel.Ixterix.Console.NotificationService;
using Unity;

namespace Intel.Ixterix.Console.Models
{
	/// <summary>
	/// Represents the data surfaced in the item.
	/// </summary>
	/// <remarks>
	/// The ModelType is the only object type that always needs to return a unique string.  Child objects can return
	/// the same string if using StatusMessageList, DataList or DataString and will not trigger the Model property change.
	/// </remarks>
	public class ConsoleItemModel : IModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConsoleItemModel" /> class.
		/// </summary>
		public ConsoleItemModel(PluginInfo status)
		{
			// Status must not be null, because ModelType reads Status.Name and notifications are
			// filtered against it.
			Status = status;
		}

		/// <summary>
		/// Event occurs when the client status changes.
		/// </summary>
		public event EventHandler<StatusChangedEventArgs> StatusChanged = (e, o) => { };

		/// <summary>
		/// Gets the console status.
		/// </summary>
		public PluginInfo Status { get; private set; }

		/// <summary>
		/// Gets the type of model being represented.
		/// </summary>
		public string ModelType
		{
			get { return Status.Name; }
		}

		/// <summary>
		/// Gets or sets the notification manager for the model.
		/// </summary>
		public INotificationManager NotificationManager { get; set; }

		/// <summary>
		/// Initializes the model.
		/// </summary>
		public void Initialize()
		{
			// If we've previously created and attached to a notification manager, detach from it.
			if (NotificationManager != null)
			{
				// Detaching first keeps a repeated Initialize from attaching the handler twice.
				NotificationManager.StatusChanged -= ManagerStatusChanged;
			}

			// If no notification manager is set, resolve it through the service locator.
			if (NotificationManager == null)
			{
				// A manager assigned before Initialize is kept. The locator is used only when none
				// was set.
				NotificationManager = ServiceLocator.Current.Resolve<INotificationManager>();
			}

			// Attach to the status changed event on the notification manager to update
			// our status within the app.
			NotificationManager.StatusChanged += ManagerStatusChanged;
		}

		/// <summary>
		/// Shuts down the model.
		/// </summary>
		public void Shutdown()
		{
			// Detach from the notification manager.
			NotificationManager.StatusChanged -= ManagerStatusChanged;
		}

		private void ManagerStatusChanged(object sender, StatusChangedEventArgs e)
		{
			// Notifications for other items are dropped. The name match ignores case, so "storage"
			// matches "Storage".
			if (!string.Equals(ModelType, e.Status.Name, StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			// Only a status with a matching name gets here, so ModelType stays the same, apart
			// from case, after Status is replaced.
			Status = e.Status;
			StatusChanged.Raise(sender, e);
		}
	}
}
