using System.Collections.Generic;
using System.Diagnostics;
using Intel.Ixterix.Common;
using Intel.Ixterix.Console.Models;
using Intel.Ixterix.Console.NotificationService;
using Intel.Ixterix.Logging;

namespace Intel.Ixterix.Console.ViewModels
{
    /// <summary>
    /// This is the base class for all items (i.e. Backup, Software Updates) represented in the console.
    /// </summary>
    public abstract class ConsoleItemViewModel : ViewModel<ConsoleItemViewModel>, IFocusableViewModel
    {
        /// <summary>
        /// Shared by every console item; access is meant to go through SyncLock since it is static
        /// and not thread-safe on its own.
        /// </summary>
        private static readonly IList<ConsoleItemViewModel> Items = new List<ConsoleItemViewModel>();
        private static readonly object SyncLock = new object();
        /// <summary>
        /// Static, so locking focus on one item locks it for all console items at once.
        /// </summary>
        private static bool isFocusLocked;
        private ConsoleItemModel model;
        private bool? hasFocus;

        public bool IsFocusLocked
        {
            get
            {
                return isFocusLocked;
            }
            set
            {
                // Reassigning HasFocus after the lock changes lets the focus state be applied
                // again under the new lock value.
                isFocusLocked = value;
                HasFocus = hasFocus;
            }
        }

        /// <summary>
        /// Maps a plugin status to a display state; any status other than Error, Ok or Warning,
        /// including Unknown, gives Indeterminate.
        /// </summary>
        private static State GetState(PluginStatus status)
        {
            State state = State.Indeterminate;
            switch (status)
            {
                case PluginStatus.Error:
                    state = State.Error;
                    break;
                case PluginStatus.Ok:
                    state = State.Normal;
                    break;
                case PluginStatus.Warning:
                    state = State.Warning;
                    break;
                default:
                    break;
            }

            return state;
        }

        /// <summary>
        /// When true, this will indicate that the console item's start point will be visible
        /// in front of an overlay during a notification.
        /// </summary>
        /// <remarks>This is used to identify when a notification has been fired for the console item and vice-versa.</remarks>
        public bool? HasFocus
        {
            get
            {
                return hasFocus;
            }
            set
            {
                // While focus is locked the item keeps its focus state.
                if (isFocusLocked)
                {
                    return;
                }

                hasFocus = value;
                RaisePropertyChanged("HasFocus");
            }
        }

        /// <summary>
        /// A new ProcessStartInfo is built on each read from the model's current status, so the
        /// model must be set before this is read.
        /// </summary>
        public ProcessStartInfo ConfigurationApplication
        {
            get
            {
                return new ProcessStartInfo(model.Status.ConfigurationApplication);
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the model.
        /// </summary>
        public ConsoleItemModel Model
        {
            get
            {
                return model;
            }
        }

        /// <summary>
        /// Gets the Model type.
        /// </summary>
        public string ModelType { get; private set; }

        /// <summary>
        /// Gets the name of the view model.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the description of this console item's status.
        /// </summary>
        public string StatusDescription { get; protected set; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        public State State { get; set; }

        /// <summary>
        /// Each item type builds its own status text from the plugin information.
        /// </summary>
        protected abstract string GetDescriptionStatus(PluginInfo pluginInformation);

        /// <summary>
        /// Shows the given model and follows its status changes.
        /// </summary>
        public virtual void SetModel(ConsoleItemModel consoleItemModel)
        {
            model = consoleItemModel;
            Name = model.Status.Name;
            ModelType = model.ModelType;
            ShowStatus(model.Status);
            model.StatusChanged += (sender, e) => ShowStatus(e.Status);

            lock (SyncLock)
            {
                Items.Add(this);
            }
        }

        private void ShowStatus(PluginInfo status)
        {
            Description = status.Description;
            State = GetState(status.Status);
            StatusDescription = GetDescriptionStatus(status);
            RaisePropertyChanged("Description");
            RaisePropertyChanged("State");
            RaisePropertyChanged("StatusDescription");
        }
    }
}
