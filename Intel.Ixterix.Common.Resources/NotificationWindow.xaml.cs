using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Intel.Ixterix.Common.Resources
{
    /// <summary>
    /// Notification window
    /// </summary>
    public partial class NotificationWindow
    {
        /// <summary>
        /// Caption dependency property.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption",
                typeof(string), typeof(NotificationWindow), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Description dependency property.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description",
                typeof(string), typeof(NotificationWindow), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// IconSource dependency property.
        /// </summary>
        public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register("IconSource",
                typeof(string), typeof(NotificationWindow), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// NotificationType dependency property.
        /// </summary>
        public static readonly DependencyProperty NotificationTypeProperty =
                DependencyProperty.Register("NotificationType",
                typeof(NotificationType), typeof(NotificationWindow),
                new UIPropertyMetadata(NotificationType.None));

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationWindow"/> class.
        /// </summary>
        public NotificationWindow()
        {
            // Begins with NullButtonItem, so it reads as that item when the dialog is closed
            // without pressing a listed button.
            SelectedButtonItem = ButtonItem.NullButtonItem;
            // The collection exists before InitializeComponent, so the binding in the markup finds
            // it at once.
            ButtonItemCollection = new ObservableCollection<ButtonItem>();

            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description
        {
            get
            {
                return (string)GetValue(DescriptionProperty);
            }

            set
            {
                SetValue(DescriptionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>
        /// The caption.
        /// </value>
        public string Caption
        {
            get
            {
                return (string)GetValue(CaptionProperty);
            }

            set
            {
                SetValue(CaptionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the icon source.
        /// </summary>
        /// <value>
        /// The icon source.
        /// </value>
        public string IconSource
        {
            get
            {
                return (string)GetValue(IconSourceProperty);
            }

            set
            {
                SetValue(IconSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets the button item collection.
        /// </summary>
        /// <value>
        /// The button item collection.
        /// </value>
        public ObservableCollection<ButtonItem> ButtonItemCollection
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the selected button item.
        /// </summary>
        /// <value>
        /// The selected button item.
        /// </value>
        public ButtonItem SelectedButtonItem
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the type of the notification.
        /// </summary>
        /// <value>
        /// The type of the notification.
        /// </value>
        public NotificationType NotificationType
        {
            get
            {
                return (NotificationType)GetValue(NotificationTypeProperty);
            }

            set
            {
                SetValue(NotificationTypeProperty, value);
            }
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="text">The text.</param>
        /// <param name="notificationType">Type of the notification.</param>
        /// <returns></returns>
        public bool ShowDialog(string caption, string text, NotificationType notificationType)
        {
            IList<ButtonItem> buttonItems = new List<ButtonItem>();

            // Question gets Yes and No; Error and every other type get OK only.
            switch (notificationType)
            {
                case NotificationType.Error:
                    buttonItems.Add(ButtonItem.OkButtonItem);
                    break;

                case NotificationType.Question:
                    buttonItems.Add(ButtonItem.YesButtonItem);
                    buttonItems.Add(ButtonItem.NoButtonItem);
                    break;

                default:
                    buttonItems.Add(ButtonItem.OkButtonItem);
                    break;
            }

            return ShowDialog(caption, text, notificationType, buttonItems.ToArray());
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="text">The text.</param>
        /// <param name="notificationType">Type of the notification.</param>
        /// <param name="buttonItems">The button items.</param>
        /// <returns></returns>
        public bool ShowDialog(string caption, string text, NotificationType notificationType,
                                        params ButtonItem[] buttonItems)
        {
            Caption = caption;
            Description = text;

            // The notification type is recorded but does not change the icon, since IconSource is
            // never set here.
            SetValue(NotificationTypeProperty, notificationType);

            // Cleared first so a reused window never shows buttons from an earlier call.
            ButtonItemCollection.Clear();
            foreach (ButtonItem buttonItem in buttonItems)
            {
                ButtonItemCollection.Add(buttonItem);
            }

            BringIntoView();
            // Closing with the X button or by other means leaves DialogResult null, which counts
            // as false.
            return ShowDialog() ?? false;
        }

        /// <summary>
        /// Handles the ButtonClick event of the notification window Control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = e.Source as Button;
            if (button == null)
            {
                return;
            }

            // Tag is bound to the item itself, so it must always unbox to a ButtonItem.
            ButtonItem buttonItem = (ButtonItem)button.Tag;
            SelectedButtonItem = buttonItem;
            // Setting DialogResult on a modal window already closes it, so the following Close
            // call only matters if the window was not shown modally.
            DialogResult = buttonItem.ReturnsTrue;
            Close();
        }

        /// <summary>
        /// Close button Click event handler method for the Window.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Window MouseLeftButtonDown event handler method for the Window.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void WindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is already up when it runs. The exception is
                // ignored so a quick click does nothing.
                DragMove();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the Loaded event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // The dialog is activated when it loads so that it takes focus in front of its owner.
            Activate();
        }
    }
}
